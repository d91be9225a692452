/*
 * Keeps the player's inventory as one Bag per ItemBagType and turns server data, config tables and
 * equip or unequip requests into changes to those bags. Reads go through GetBag, which maps a bag
 * type to its array slot; many queries then scan the card or equipment bags for role and equipment
 * conditions. Adds and removals share a two-step path: resource items go to PlayerModel coin
 * totals, other items go to their bag, and each item raises its own event before one batch event
 * names the bags touched. Equip, treasure and mount changes first send a HeroNet or MountNet
 * request and only move items between bag and role inside its success callback. A single shared
 * instance lives in Inst, and Dispose swaps in a fresh one.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

public class BagManager : ModelBase {
        #region fields
        /// <summary>
        /// One Bag per ItemBagType, filled in the constructor in Enum.GetValues order; GetBag
        /// reaches a bag by its enum value minus one.
        /// </summary>
        private Bag[] _bags;
        #endregion

        #region methods

        /// <summary>
        /// Picks the ItemData subclass from the bag type and lets it parse the server array:
        /// equipment and treasure both become EquipData, told apart by the bool flag; cards become
        /// RoleData; mounts and mount equipment get their own types. Any other bag type is read as
        /// a plain ItemData. Called once per non-empty entry by ReadBagInfo and AddBagInfo.
        /// </summary>
        public static ItemData ReadItemInfo(ItemBagType serverType, ErlArray array){
			ItemData itemData = null;
			if (serverType == ItemBagType.equipment) {
				itemData = new EquipData (array, false);
			} else if (serverType == ItemBagType.treasure) {
				itemData = new EquipData (array,true);
            }else if(serverType == ItemBagType.card){
                itemData = new RoleData(array);
            }else if (serverType == ItemBagType.mount) {
				itemData = new MountData(array);
			}else if (serverType == ItemBagType.mount_equipment) {
				itemData = new MountEquipData(array);
			} else {
				itemData = new ItemData (array);
			}
			return itemData;
		}


        #region RedPackage
        /// <summary>
        /// 红色礼包道具集合，存储给策划工具用
        /// </summary>
        public List<ItemData> RedPackList = new List<ItemData>();
        #endregion

        /// <summary>
        /// Builds one Bag for every value of ItemBagType, including the end value, which
        /// getBagMaxCapacity gives capacity 0. Because Inst is created when the type is first used,
        /// the global bag capacity definition must be readable at that moment.
        /// </summary>
        public BagManager() {
			// Enum.GetValues returns the values sorted by their unsigned magnitude, so slot i
			// holds the i-th smallest value; GetBag's minus-one lookup finds the right bag when
			// those values run 1, 2, 3 upward.
			Array bagTypes = Enum.GetValues (typeof(ItemBagType));
			_bags = new Bag[bagTypes.Length];
			for (int i = 0; i < _bags.Length; i++) {
				int maxCount = getBagMaxCapacity ((ItemBagType)bagTypes.GetValue (i));
				_bags [i] = new Bag ((ItemBagType)bagTypes.GetValue (i),maxCount);
			}
        }


        /// <summary>
        /// 通过索引获取相应的包裹
        /// </summary>
		public Bag GetBag(ItemBagType bagType) {
			// Turns the enum value into an array slot: a value of 1 maps to slot 0, a value of 4
			// to slot 3.
			int index = (int)bagType;
			index -= 1;
			// Values outside the array log a warning and yield null. Most wrappers below call a
			// member on the result right away, so they expect a valid type.
			if (index < 0 || index >= _bags.Length) {
				Log.Warning("GetBag error,bagType is" + bagType);
				return null;
			}
            return _bags[index];
        }


        /// <summary>
        /// Clears every bag of this instance, then points the static Inst at a brand-new manager
        /// with fresh bags. RedPackList is cleared after the swap, so it is this old instance's
        /// list that is emptied; the new instance starts with its own empty list.
        /// </summary>
        public override void Dispose() {
			base.Dispose ();
			for(int i =0; i <_bags.Length;i++){

				_bags [i].Clear ();
			}
			Inst = new BagManager ();
            RedPackList.Clear();
        }
		/// <summary>
		/// Builds items from config rows, not from the bags: every row of config type T whose
		/// quality and bagType match yields a new count-1 ItemData. The result therefore lists what
		/// can exist, whether or not the player owns any.
		/// </summary>
		public List<ItemData> GetAllItemDataByBagTypeAndQuality<T>(ItemBagType type,ItemQuality Quality) where T : ItemConfig{
			List<ItemData> ItemDataList = new List<ItemData>();

			T[] configs = ConfigManager.Instance.GetConfigDic<T>();

			for (int i = 0;i < configs.Length;i++) {
				// quality is compared through Equals against the boxed int of the enum, so both
				// sides are taken as int values of the same number.
				if (configs [i].quality.Equals((int)Quality)&&configs [i].bagType == (int)type) {
					ItemDataList.Add(ItemData.GetNewItemData (configs[i].id, null, 1));
				}
			}
			return ItemDataList;
		}


        /// <summary>
        /// 通过sid获取具体物品(碎片除外)
        /// </summary>
        public ItemData GetItemDataBySid(long sid) {
            // Non-positive sids are rejected here and in GetItemDatasBySid before any bag is
            // searched.
            if (sid <= 0) {
                return null;
            }
			List<ItemData> items = GetItemDatasBySid (sid);
			if (items == null||items.Count == 0) {
				return null;
			}
			// Returns the first match in bag order, since GetItemDatasBySid concatenates results
			// bag by bag.
			return items [0];
        }

        /// <summary>
        /// 通过类型和二级类型获取物品列表
        /// </summary>
        public List<ItemData> GetItemListWithBagTypeAndChildType(ItemBagType bagType, ItemChildType childType) {
            return GetBag(bagType).GetItemListWithChildType(childType);
        }

        /// <summary>
        /// 通过类型获取物品列表
        /// </summary>
        public List<ItemData> GetItemListWithBagType(ItemBagType bagType) {
            return GetBag(bagType).GetAllList;
        }

        /// <summary>
        /// 通过资源类型获取恢复道具列表
        /// </summary>
        public List<ItemData> GetRecoveryItemListWithResType(ResType resType) {
            // Collects goods of both recovery and resource-box child types, then keeps only those
            // whose first use result names the wanted resource.
            List<ItemData> list = GetBag(ItemBagType.goods).GetItemListWithChildType(ItemChildType.recovery_goods,ItemChildType.box_Res);
            List<ItemData> finalList = new List<ItemData>();
            for (int i = 0; i < list.Count; i++) {
                ItemData tempData = list[i];
                // The resource type is read as the first field of the first useResult row, parsed
                // to int; every item of these child types is expected to have at least one such
                // row.
                ResType type = (ResType)tempData.baseData.useResult[0][0].Str2Int();
                if (type == resType) {
                    finalList.Add(tempData);
                }
            }
            return finalList;
        }

        /// <summary>
        /// 通过sid获取相应的物品
        /// </summary>
        public List<ItemData> GetItemDatasBySid(long sid) {
            // Searches every bag, not just the one the sid belongs to, and merges all hits. Bags
            // returning null are skipped; the result is an empty list, never null, once sid is
            // positive.
            if (sid <= 0) {
                return null;
            }
			List<ItemData> list = new List<ItemData> ();
			List<ItemData> temp = null;
			for (int i = 0; i < _bags.Length; i++) {
				temp = _bags [i].GetItemDatasBySid (sid);
				if (temp != null) {
					list.AddRange (temp);
				}
			}
			return list;
        }

        /// <summary>
        /// Reads the card-part bag. PlayerCountry.None keeps every entry; otherwise the RoleConfig
        /// country is compared with the enum's integer value, which is what GetHashCode returns for
        /// an enum.
        /// </summary>
        public List<ItemData> GetItemDatasByCountry(PlayerCountry country) {
            List<ItemData> temp = new List<ItemData>();
            Bag bag = GetBag(ItemBagType.card_part);
            for (int i = 0; i < bag.GetAllList.Count; i++) {
                if (country == PlayerCountry.None) {
                    temp.Add(bag.GetAllList[i]);
                } else {
                    if (bag.GetAllList[i].GetBaseData<RoleConfig>().country == country.GetHashCode()) {
                        temp.Add(bag.GetAllList[i]);
                    }
                }
            }
            return temp;
        }

        /// <summary>
        /// 通过sid获取相应的物品的数量
        /// </summary>
        public int GetItemDataCountBySid(long sid) {
            // A count-1 template is built only to learn whether the sid exists and whether it is a
            // resource; an unknown sid gives null and a count of 0.
            ItemData temBd = ItemData.GetNewItemData(sid, null, 1);
          
         
            if (temBd == null)
            {
                return 0;
            }
            if (temBd.IsRes)
            {
                // Resource counts come from PlayerModel's coin store, with the sid cast to
                // ResType, and are narrowed to int.
                return (int)PlayerModel.Inst.GetCoinCount((ResType)(int)sid);
            }
            int count = 0;
			List<ItemData> items = GetItemDatasBySid (sid);
			if (items == null || items.Count == 0) {
                return count;
			}

			// Stacks are summed over every bag that holds the sid: stacks of 3 and 7 give 10.
			for (int i = 0; i < items.Count; i++) {
				count += items [i].count;
			}
			return count;
        }

		/// <summary>
		/// Both overloads hand the config array and multiplier to GameUtils; Rate scales the listed
		/// amounts.
		/// </summary>
		public List<ItemData> GetItemListForConfig (long[][] arr,int Rate  = 1){
			return GameUtils.GetItemListForConfig (arr,Rate);
		}

		public List<ItemData> GetItemListForConfig (string[][] arr,int Rate  = 1){
			return GameUtils.GetItemListForConfig (arr,Rate);
		}

		/// <summary>
		/// num is passed as the rate, so num 2 checks double every listed amount.
		/// </summary>
		public bool CheckItemCountEnough(long[][] arr ,bool bNotice = false,int num = 1){
			List<ItemData> datalist = GetItemListForConfig (arr,num);
			return CheckItemCountEnough (datalist, bNotice);
		}

		/// <summary>
		/// Builds an item of the wanted sid and count and checks it through the single-item check.
		/// </summary>
		public bool CheckItemCountEnough(long sid ,int count ,bool bNotice = false){
			ItemData data = ItemData.GetNewItemData(sid,null,count);

			return CheckItemCountEoungh (data, bNotice);
		}

		/// <summary>
		/// Stops at the first short item, so with bNotice only that item's float message is shown.
		/// An empty list returns true.
		/// </summary>
		public bool CheckItemCountEnough(List<ItemData> data,bool bNotice = false){
			for (int i = 0;i < data.Count; i++) {
				
				if (!CheckItemCountEoungh (data [i],bNotice)) {
					return false;
				}
				
			}

			return true;
		}

		/// <summary>
		/// Resources are checked by PlayerModel with the same notice flag and suffix; other items
		/// compare the total held across all bags with data.count. A null item counts as not
		/// enough.
		/// </summary>
		public bool CheckItemCountEoungh(ItemData data ,bool bNotice = false,string _noticeAdd = ""){
            if (data == null) {
                return false;
            }
            if (data.IsRes) {
				return PlayerModel.Inst.CheckCoinEnough ((ResType)(int)data.sid,data.count,bNotice,_noticeAdd);
			}

			bool isEnough = GetItemDataCountBySid (data.sid) >= data.count;
            if (!isEnough && bNotice)
            {
                // The message is the item name, a localized text and the optional suffix, shown
                // for half a second.
                PopViewManager.Instance.ShowFloatView(data.name + Lang.get("BagManager_1")+ _noticeAdd, 0.5f);
            }
            return isEnough;
		}

		/// <summary>
		/// Per-item half of adding: resources only raise the coin total with a true flag and
		/// return, so they raise no bag event. Other items go to the bag chosen by their own bag
		/// type, with true as the last flag, and then OnBagItemAdd is raised with that item.
		/// </summary>
		private void AddItemDataB(ItemData itemData,bool isNew = false) {
			if (itemData.IsRes) {
				PlayerModel.Inst.AddCoinResource ((ResType)(int)itemData.sid, itemData.count, true);
				return;
			}
			ItemBagType bagType = itemData.GetBagType;
			GetBag(bagType).AddItemData(itemData,isNew,true);
			Main.Inst.GlobalEvent.DispatchEvent (eName.OnBagItemAdd, itemData);
		}

		/// <summary>
		/// Wraps one item in a list so that the batch path runs its sorting and batch event.
		/// </summary>
		public void AddItemData(ItemData itemData,bool isNew = false) {
			List<ItemData> temp = new List<ItemData> ();
			temp.Add (itemData);
			AddItemData (temp, isNew);
        }

		/// <summary>
		/// Creates the item from sid, count and optional uid. Unlike the other overloads, isNew
		/// defaults to true here.
		/// </summary>
		public void AddItemData(long sid,int count,string uid = null,bool isNew = true) {
			ItemData itemData = ItemData.GetNewItemData(sid,uid,count);
			AddItemData (itemData,isNew);
		}

		/// <summary>
		/// Adds each item, then sorts every touched bag and raises one OnBagItemAddOutBagList event
		/// carrying the bag types. The type list is not deduplicated: three items of one bag sort
		/// that bag three times and put the type into the event list three times. A list of only
		/// resources skips sorting and the batch event.
		/// </summary>
		public  void AddItemData(List<ItemData> _list,bool isNew = false){
			List<ItemBagType> bags = new List<ItemBagType> ();
			for (int i = 0; i < _list.Count; i++) {
				AddItemDataB (_list [i],isNew);
				if (!_list [i].IsRes) {
					bags.Add(_list[i].GetBagType);
				}
			}

			if (bags.Count > 0) {
				for (int j = 0; j < bags.Count; j++) {
					GetBag (bags [j]).ItemSortBySortid ();
				}
				Main.Inst.GlobalEvent.DispatchEvent (eName.OnBagItemAddOutBagList, bags);
			}
		}

        /// <summary>
        /// Adds the item reference only when it is not already present, so repeats are ignored.
        /// </summary>
        public void AddRedPackItem(ItemData _data) {
            if (!RedPackList.Contains(_data)) {
                RedPackList.Add(_data);
            }
        }

		/// <summary>
		/// Per-item half of removal: resources are spent from PlayerModel by count and return at
		/// once; other items are removed from their bag by the given count, and OnBagItemDel
		/// follows with the item.
		/// </summary>
		private void RemoveItemDataB(ItemData itemData, int count, bool isEvent = true) {
			if (itemData.IsRes) {
				PlayerModel.Inst.UseCoinResource ((ResType)(int)itemData.sid, count);
				return;
			}

			ItemBagType bagType = itemData.GetBagType;
			GetBag (bagType).RemoveItemData(itemData,count,isEvent);
			
			Main.Inst.GlobalEvent.DispatchEvent (eName.OnBagItemDel,itemData);
		}

		/// <summary>
		/// Works on a clone, so setting count to the amount to remove leaves the caller's object
		/// unchanged. The clone is passed on, so the bag must match it by identity data rather than
		/// by reference.
		/// </summary>
		public void RemoveItemData(ItemData itemData,int count,bool isEvent = true) {
			List<ItemData> temp = new List<ItemData> ();
			itemData = itemData.Clone ()  as ItemData;
			itemData.count = count;
			temp.Add (itemData);
			RemoveItemData (temp, isEvent);
        }

		/// <summary>
		/// The count-1 template only supplies sid and bag type; the real count to remove is set on
		/// its clone by the overload above.
		/// </summary>
		public void RemoveItemData(long sid,int count,bool isEvent = true) {
			ItemData itemData = ItemData.GetNewItemData(sid, null, 1);

			RemoveItemData (itemData,count,isEvent);
        }

		/// <summary>
		/// Removes each item by its own count and raises OnBagItemDelOutBagList with the touched
		/// bag types, duplicates included. Unlike the add path, no bag is re-sorted here.
		/// </summary>
		public  void RemoveItemData<T>(List<T> itemDatas, bool isEvent = true) where T:ItemData {
			List<ItemBagType> bags = new List<ItemBagType>();
			for (int i = 0;i < itemDatas.Count;i++) {
				var temp = itemDatas [i];
				RemoveItemDataB (temp, temp.count, isEvent);
				if (!temp.IsRes) {
					bags.Add (temp.GetBagType);
				}
			}
			
			if (bags.Count > 0) {
				
				Main.Inst.GlobalEvent.DispatchEvent (eName.OnBagItemDelOutBagList, bags);
			}
		}

		/// <summary>
		/// Turns a config cost array into items, scaled by num, and removes them all with events.
		/// </summary>
		public void RemoveItemDataForConfig (long[][] arr,int num = 1){
			List<ItemData> datalist = GetItemListForConfig (arr, num);
			RemoveItemData (datalist, true);
		}

        /// <summary>
        /// Removes one exact item by uid from the given bag and returns whatever the bag returns
        /// for it.
        /// </summary>
        public ItemData RemoveItemDataByUid(ItemBagType bagType, string uid, bool isEvent = true) {
            return GetBag(bagType).RemoveItemDataByUid(uid, isEvent);
        }

        /// <summary>
        /// Removes the item only when it is present, so a missing item is ignored.
        /// </summary>
        public void RemoveRedPackItem(ItemData _data) {
            if (RedPackList.Contains(_data)) {
                RedPackList.Remove(_data);
            }
        }
        /// <summary>
        /// 通过物品数据获取索引
        /// </summary>
        public int GetIndexByItemData(ItemBagType bagType, ItemData itemData) {
			// Delegates the index lookup to the item's bag.
			return GetBag(bagType).GetIndexByItemData(itemData);
        }

        public int GetIndexByItemData(ItemData itemData) {
            // Chooses the bag from the item's own bag type.
            ItemBagType bagType = itemData.GetBagType;
            return GetIndexByItemData(bagType, itemData);
        }

        /// <summary>
        /// 通过物品编号获取索引
        /// </summary>
        public List<int> GetIndexsBySid(ItemBagType bagType, long sid) {
            // Delegates to the bag, which lists the slots holding that sid.
            return GetBag(bagType).GetIndexsBySid(sid);
        }

        /// <summary>
        /// 通过物品uid获取物品
        /// </summary>
        public ItemData GetItemDataByUid(ItemBagType bagType, string uid) {
            // Delegates the uid lookup to the given bag.
            return GetBag(bagType).GetItemDataByUid(uid);
        }

        public ItemData GetItemByIndex(ItemBagType bagType, int index) {
            // Delegates the slot lookup to the given bag.
            return GetBag(bagType).GetItemByIndex(index);
        }

        public RoleData GetRoleDataByUid(string uid) {
            // Cards live in the card bag as RoleData; any other entry under that uid gives null
            // through the as cast.
            return GetBag(ItemBagType.card).GetItemDataByUid(uid) as RoleData;
        }

        public List<RoleData> GetAllRole() {
            // PlayerCountry.None is the no-filter case of GetRoleDataByCountry.
            return GetRoleDataByCountry(PlayerCountry.None);
        }

        public int GetAllRoleCount() {
            List<RoleData> list = GetAllRole();
            // GetAllRole as shown always returns a list, so the null branch is only a guard.
            if (list != null) { return list.Count; }

            return 0;
        }

        /// <summary>
        /// Every entry of the card bag is cast to RoleData and used directly, so the card bag is
        /// expected to hold only RoleData.
        /// </summary>
        public List<RoleData> GetRoleDataByCountry(PlayerCountry country) {
            List<RoleData> temp = new List<RoleData>();
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;

            for (int i = 0; i < list.Count; i++) {
                RoleData data = list[i] as RoleData;
                if (country == PlayerCountry.None) {
                    temp.Add(data);
                } else {
                    // The config country is compared with the enum's integer value from
                    // GetHashCode.
                    if (data.baseConfig.country.Equals(country.GetHashCode())) {
                        temp.Add(data);
                    }
                }
            }
            return temp;
        }

        /// <summary>
        /// Returns true on the first card with CurrentFormationIndex 0 whose commander type is
        /// Tank, Cavalryman or Pikeman, the same set GetRoleDataByAttackDistance calls Near.
        /// </summary>
        public bool HasIdleAttackNearRole() {
            List<RoleData> temp = new List<RoleData>();
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            for (int i = 0; i < list.Count; i++) {
                RoleData data = list[i] as RoleData;
                if (data.CurrentFormationIndex == 0) {
                    SoldierType type = (SoldierType)data.baseConfig.commanderType;
                    if (type == SoldierType.Tank
                        || type == SoldierType.Cavalryman
                        || type == SoldierType.Pikeman
                        ) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Near keeps Tank, Cavalryman and Pikeman; Far keeps only Archer. Other soldier types are
        /// never kept, and any other AttackDistance value returns an empty list.
        /// </summary>
        public List<RoleData> GetRoleDataByAttackDistance(List<RoleData> list, AttackDistance type) {
            List<RoleData> temp = new List<RoleData>();
            for (int i = 0; i < list.Count; i++) {
                RoleData data = list[i];
                SoldierType stype = (SoldierType)data.baseConfig.commanderType;
                if (type == AttackDistance.Near) {
                    if (stype == SoldierType.Tank
                        || stype == SoldierType.Cavalryman
                        || stype == SoldierType.Pikeman) {
                        temp.Add(data);
                    }

                } else if (type == AttackDistance.Far) {
                    if (stype == SoldierType.Archer) {
                        temp.Add(data);
                    }
                }
            }
            return temp;
        }

        /// <summary>
        /// Matches on the role config id rather than the item sid, and returns every card with that
        /// id.
        /// </summary>
        public List<RoleData> GetRolesBySid(long sid) {
            List<RoleData> temp = new List<RoleData>();
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            for (int i = 0; i < list.Count; i++) {
                RoleData data = list[i] as RoleData;
                long tsid = data.baseConfig.id;
                if (tsid.Equals(sid)) {
                    temp.Add(data);
                }
            }
            return temp;
        }

        /// <summary>
        /// Same scan as GetRoleBySID, but only reports whether a match exists.
        /// </summary>
        public bool HasRoleBySID(long _SID) {
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            for (int i = 0; i < list.Count; i++) {
                RoleData data = list[i] as RoleData;
                if (data.sid == _SID) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first card in bag order whose sid matches, or null.
        /// </summary>
        public RoleData GetRoleBySID(long _SID) {
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            for (int i = 0; i < list.Count; i++) {
                RoleData data = list[i] as RoleData;
                if (data.sid == _SID) {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Exact stage match; GetRolesBeyondByStage below keeps stage or higher.
        /// </summary>
        public List<RoleData> GetRolesByStage(int stage) {
            List<RoleData> temp = new List<RoleData>();
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            for (int i = 0; i < list.Count; i++) {
                RoleData data = list[i] as RoleData;
                if (data.Stage.Equals(stage)) {
                    temp.Add(data);
                }
            }
            return temp;
        }

        /// <summary>
        /// Stage 3 keeps roles at stage 3, 4 and up.
        /// </summary>
        public List<RoleData> GetRolesBeyondByStage(int stage) {
            List<RoleData> temp = new List<RoleData>();
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            for (int i = 0; i < list.Count; i++) {
                RoleData data = list[i] as RoleData;
                if (data.Stage >= stage) {
                    temp.Add(data);
                }
            }
            return temp;
        }

        /// <summary>
        /// Exact level match; GetRolesBeyondByLv keeps level or higher.
        /// </summary>
        public List<RoleData> GetRolesByLv(int lv) {
            List<RoleData> temp = new List<RoleData>();
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            for (int i = 0; i < list.Count; i++) {
                RoleData data = list[i] as RoleData;
                if (data.Lv.Equals(lv)) {
                    temp.Add(data);
                }
            }
            return temp;
        }

        /// <summary>
        /// Gathers equipment worn by every card, not only those in a formation, whose intensify is
        /// at least the threshold. Used by GetEquipDataBeyondByStrength to add worn pieces to bag
        /// pieces.
        /// </summary>
        private List<EquipData> GetRolesHasEquipmentStrenthBy(int strenth) {
            List<EquipData> temp = new List<EquipData>();
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            for (int i = 0; i < list.Count; i++) {
                RoleData role = list[i] as RoleData;
                List<EquipData> equips = role.GetEquipmentDataList();
                for (int j = 0; j < equips.Count; j++) {
                    if (equips[j].intersify >= strenth) {
                        temp.Add(equips[j]);
                    }
                }
            }
            return temp;
        }

        /// <summary>
        /// Counts formation heroes that wear at least _ReachEuipmentCount pieces of quality
        /// _ReachQuality or higher. With a threshold of quality 4 and two pieces, a hero wearing
        /// qualities 5, 4 and 2 counts, because two pieces pass.
        /// </summary>
        public int GetInformationEquipmentReachQualityHeroCount(int _ReachQuality,int _ReachEuipmentCount) {
            int _ReachQualityHeroCount = 0;
            List<RoleData> _AllHeroInFormation = FormationManager.Instance.GetAllRoleInFormation();
            for(int i = 0;i < _AllHeroInFormation.Count;i++) {
                if(ReachQualityEquipmentCountIn(_AllHeroInFormation[i],_ReachQuality) >= _ReachEuipmentCount) {
                    _ReachQualityHeroCount++;
                }
            }
            return _ReachQualityHeroCount;
        }

        /// <summary>
        /// Same count as above, with intensify in place of quality.
        /// </summary>
        public int GetInformationEquipmentReachIntersifyHeroCount(int _ReachIntersify, int _ReachEquipmentCount) {
            int _ReachIntersifyHeroCount = 0;
            List<RoleData> _AllHeroInFormation = FormationManager.Instance.GetAllRoleInFormation();
            for (int i = 0; i < _AllHeroInFormation.Count; i++) {
                if (ReachIntersifyEquipmentCountIn(_AllHeroInFormation[i], _ReachIntersify) >= _ReachEquipmentCount) {
                    _ReachIntersifyHeroCount++;
                }
            }
            return _ReachIntersifyHeroCount;
        }

        /// <summary>
        /// Counts a role's worn pieces at or above the quality threshold.
        /// </summary>
        private int ReachQualityEquipmentCountIn(RoleData _Role,int _ReachQuality) {
            int _ReachEquipmentCount = 0;
            List<EquipData> _EquipmentList = _Role.GetEquipmentDataList();
            for (int j = 0; j < _EquipmentList.Count; j++) {
                if (_EquipmentList[j].quality >= _ReachQuality) {
                    _ReachEquipmentCount++;
                }
            }
            return _ReachEquipmentCount;
        }

        /// <summary>
        /// Counts a role's worn pieces at or above the intensify threshold.
        /// </summary>
        private int ReachIntersifyEquipmentCountIn(RoleData _Role, int _ReachIntersify) {
            int _ReachIntersifyEquipmentCount = 0;
            List<EquipData> _EquipmentList = _Role.GetEquipmentDataList();
            for (int j = 0; j < _EquipmentList.Count; j++) {
                if (_EquipmentList[j].intersify >= _ReachIntersify) {
                    _ReachIntersifyEquipmentCount++;
                }
            }
            return _ReachIntersifyEquipmentCount;
        }

        /// <summary>
        /// Level 10 keeps roles at level 10 and above.
        /// </summary>
        public List<RoleData> GetRolesBeyondByLv(int lv) {
            List<RoleData> temp = new List<RoleData>();
            Bag bag = GetBag(ItemBagType.card);
            List<ItemData> list = bag.GetAllList;
            for (int i = 0; i < list.Count; i++) {
                RoleData data = list[i] as RoleData;
                if (data.Lv >= lv) {
                    temp.Add(data);
                }
            }
            return temp;
        }

        /// <summary>
        /// Filters the whole RoleConfig table, not the player's cards; the card bag fetched on the
        /// next line is not read.
        /// </summary>
        public List<RoleConfig> GetRoleConfigByCountry(PlayerCountry country) {
            List<RoleConfig> temp = new List<RoleConfig>();
            Bag bag = GetBag(ItemBagType.card);
            RoleConfig[] configs = ConfigManager.Instance.GetConfigDic<RoleConfig>();
            for (int i = 0; i < configs.Length; i++) {
                if (country == PlayerCountry.None) {
                    temp.Add(configs[i]);
                } else {
                    if (configs[i].country.Equals(country.GetHashCode())) {
                        temp.Add(configs[i]);
                    }
                }
            }
            return temp;
        }

        /// <summary>
        /// Refreshes props only for roles in a formation, passing PropModelType.Others with true.
        /// </summary>
        public void UpdateAllHeroAttr() {
            List<RoleData> formationList = FormationManager.Instance.GetAllRoleInFormation();
            for (int i = 0; i < formationList.Count; i++) {
                formationList[i].OnUpdateProp(RoleData.PropModelType.Others, true);
            }
        }

        /// <summary>
        /// Walks every formation role and returns whether any can be improved. The special-window
        /// flags are set for every qualifying role, even after result is true; only the improvement
        /// checks are skipped then. Outside a cross-server battle a role qualifies by star rise,
        /// one-key stage rise, an activatable stage cell, better equipment or a better treasure;
        /// inside one, only equipment and treasure count.
        /// </summary>
        public Boolean IsExistHeroEnableStrengthen() {
            List<RoleData> formationList = new List<RoleData>();
            formationList = FormationManager.Instance.GetAllRoleInFormation();

            // The windows may be requested only while the matching guide entry is false; the
            // dictionary must already hold both keys, or the indexer throws.
            bool _RisetarEnabled = !SpecialWindowModel.Inst.mGuideDataDics[GuideDataType.HERORISESTAR];
            bool _RisestageEnabled = !SpecialWindowModel.Inst.mGuideDataDics[GuideDataType.HERORISESTAGE];
            bool result = false;
            for (int i = 0; i < formationList.Count; i++) {
                Boolean issStar = formationList[i].CanRiseStar(false);
                Boolean issStage = formationList[i].CanOneKeyRiseStage(false);

               
                // Both operands are plain bools computed above, so & gives the same result as &&.
                if (_RisestageEnabled & issStage) {
                    SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.HERORISESTAGE,true);
                }

                if (_RisetarEnabled & issStar)
                {
                    SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.HERORISESTAR, true);
                }
                if (result) {
                    continue;
                }
                if (!CrossBattleModel.Inst.IsInServer) {
                    if (issStar || issStage || formationList[i].CanActiveStageCell() || CheckHeroHasBetterEquip(formationList[i]) || CheckHasTreasureEnableWearOrReplace(formationList[i])) {
                        result = true;
                    }
                }
                else {
                    if (CheckHeroHasBetterEquip(formationList[i]) || CheckHasTreasureEnableWearOrReplace(formationList[i])) {
                        result = true;
                    }
                }
              
                

            }
            return result;
        }

        /// <summary>
        /// Passes the role's own sid and level to CheckHasBetterTreasure as the role id and level
        /// limit. The current treasure's sid and star level become the baseline; with no treasure
        /// worn the baseline is 0 and 0, so any usable treasure counts as better.
        /// </summary>
        public bool CheckHasTreasureEnableWearOrReplace(RoleData data) {
            long newTreasureSID = data.sid;
            int newTreasureLv = data.Lv;
            long oldTreasureSID = 0;
            int oldTreasureLv = 0;
            if (data.IsWearingTreasure && data.TreasureData != null) {
                oldTreasureSID = data.TreasureData.sid;
                oldTreasureLv = data.TreasureData.StarLv;
            }
            return Inst.CheckHasBetterTreasure(newTreasureSID, newTreasureLv, oldTreasureSID, oldTreasureLv);
        }

        /// <summary>
        /// Always reports true, whatever the role.
        /// </summary>
        public bool CheckHasMountEnableWearOrReplace(RoleData data) {
			return true;
        }

        /// <summary>
        /// 获得武将重生功能所需的费用
        /// </summary>
        public int GetRebirthCostGold() {
            // All three rebirth values come from the RebirthConfig row with key 1.
            RebirthConfig _RebirthConfigData = ConfigManager.Instance.GetConfigFromDic<RebirthConfig>(1);
            return _RebirthConfigData.cost;
        }

        /// <summary>
        /// 获得武将重生功能所需的最小等级
        /// </summary>
        public int GetRebirth_RiseStarReqLv() {
            RebirthConfig _RebirthConfigData = ConfigManager.Instance.GetConfigFromDic<RebirthConfig>(1);
            return _RebirthConfigData.riseStageReqLv;
        }

        /// <summary>
        /// 获得武将重生功能所需的最小阶级
        /// </summary>
        public int GetRebirth_RiseStarReqStar() {
            RebirthConfig _RebirthConfigData = ConfigManager.Instance.GetConfigFromDic<RebirthConfig>(1);
            return _RebirthConfigData.riseStageReqStage;
        }

        public MountData GetMountDataByUid(string uid) {
            return GetBag(ItemBagType.mount).GetItemDataByUid(uid) as MountData;
        }

        /// <summary>
        /// True when the bag's free slot count covers count; count 1 needs one free slot.
        /// </summary>
        public bool CheckBagHasSpace(ItemBagType bagType, int count = 1) {
            return GetBag(bagType).GetNullSize() >= count;
        }

        /// <summary>
        /// add bag items
        /// </summary>
        public void AddBagInfo(ItemBagType bagType, ErlArray array) {
            ErlArray subArray = null;
            Bag bag = GetBag(bagType);
            ItemData data = null;
            for (int i = 0; i < array.Value.Length; i++) {
                subArray = (ErlArray)array.Value[i];
                if (subArray.Value.Length != 0) {
                    data = ReadItemInfo(bagType,subArray);
                    // Passes false for the flag that per-item adds through AddItemDataB pass as
                    // true.
                    bag.AddItemData(data, false, false);
                }
            }

            bag.ItemSortBySortid();
        }

		/// <summary>
		/// Same parsing as AddBagInfo, but clears the bag first, so the server list replaces its
		/// contents.
		/// </summary>
		public void ReadBagInfo(ItemBagType bagType,ErlArray array){
			ErlArray subArray = null;
			Bag bag = GetBag(bagType);
			bag.Clear();
			ItemData data = null;
			for (int i = 0; i < array.Value.Length; i++) {
				subArray = (ErlArray)array.Value[i];
				if (subArray.Value.Length != 0) {
					data = ReadItemInfo(bagType,subArray);
					bag.AddItemData(data, false, false);
				}
			}
			
			bag.ItemSortBySortid();
		}

		/// <summary>
		/// The capacity definition is '|'-separated: the first field is the default and each later
		/// field is type+capacity. With "200|3+500", the bag whose enum value is 3 gets 500 and
		/// every other bag gets 200. The end value always gets 0.
		/// </summary>
		public int getBagMaxCapacity(ItemBagType type){
			if (type == ItemBagType.end) {
				return 0;
			}
			string config = GameUtils.GetGlobalDef (GlobalDef.Bag_MaxCount);
			string[] arr = config.Split ('|');
			for (int i = 1; i < arr.Length; i++) {
				string[] arrChild = arr [i].Split('+');
				if (arrChild [0].Str2Int () == (int)type) {
					return arrChild [1].Str2Int ();
				}
			}
			return arr [0].Str2Int ();
		}

        /// <summary>
        /// Checks locally that both the role and the bag equipment exist, logging and returning
        /// without a request otherwise. The bag and role are only changed inside the network
        /// callback, after the server accepts.
        /// </summary>
        public void PutEquip(string roleUid, string equipUid, CallBack callback) {
           RoleData role = GetItemDataByUid(ItemBagType.card, roleUid) as RoleData;
            if(role == null) {
                Log.Error("未找到目标武将数据:" + roleUid);
                return;
            }
            EquipData equip = GetItemDataByUid(ItemBagType.equipment, equipUid) as EquipData;
            if (equip == null) {
                Log.Error("未找到穿戴装备数据:" + equipUid);
                return;
            }
            GameNetBase.getNet<HeroNet>().PutEquipment(roleUid,equipUid,delegate(){
                // Any piece already worn in the same part goes back to the bag with state 0 and is
                // taken off the role before the new piece is attached.
                EquipData old = role.FindEquipmentWithPart((EquipPart)equip.GetBaseData<EquipConfig>().equipPart);
                if(old !=null) {
                    old.state = 0;
                    AddItemData(old,false);
					role.RemoveEquipment(Int64.Parse(old.uid));
                }
                // The role stores worn equipment as {sid, uid, intensify}; CheckHeroHasBetterEquip
                // reads fields 0 and 2 of this layout.
                long[] serverInfo = new long[3]{equip.sid,Int64.Parse(equip.uid),equip.intersify};
                role.AddEquipment(serverInfo);
                // The piece leaves the bag only after the role holds it, with events raised.
                RemoveItemDataByUid(ItemBagType.equipment,equipUid,true);
                if(callback != null) {
                    callback();
                }
            });
        }

        /// <summary>
        /// Looks for the equipment on the role, not in the bag, by its uid parsed as a long; the
        /// request names the part, not the uid.
        /// </summary>
        public void OffEquip(string roleUid, string equipUid, CallBack callback) {
            RoleData role = GetItemDataByUid(ItemBagType.card, roleUid) as RoleData;
            if (role == null) {
                Log.Error("未找到目标武将数据:" + roleUid);
                return;
            }
            ItemData equip = role.FindEquipment(Int64.Parse(equipUid));
            if (equip == null) {
                Log.Error("未找到卸载装备数据:" + equipUid);
                return;
            }
            GameNetBase.getNet<HeroNet>().OffEquipment(roleUid, equip.GetBaseData<EquipConfig>().equipPart, delegate(){
                (equip as EquipData).state = 0;
                role.RemoveEquipment(Int64.Parse(equipUid));
                AddItemData(equip, false);
                if (callback != null) {
                    callback();
                }
            });
        }

        /// <summary>
        /// Exact intensify match, bag only; worn pieces are not included.
        /// </summary>
        public List<EquipData> GetEquipDataByStrength(int strength) {
            List<EquipData> list = new List<EquipData>();
            Bag bag = GetBag(ItemBagType.equipment);
            List<ItemData> itemList = bag.GetAllList;
            for (int i = 0; i < itemList.Count; i++) {
                EquipData eData = itemList[i] as EquipData;
                if (eData.intersify.Equals(strength)) {
                    list.Add(eData);
                }
            }
            return list;
        }

        /// <summary>
        /// Bag pieces at or above the threshold, followed by pieces worn by any card at or above
        /// it.
        /// </summary>
        public List<EquipData> GetEquipDataBeyondByStrength(int strength) {
			List<EquipData> list = new List<EquipData>();
            Bag bag = GetBag(ItemBagType.equipment);
            List<ItemData> itemList = bag.GetAllList;
            for (int i = 0; i < itemList.Count; i++) {
                EquipData eData = itemList[i] as EquipData;
                if (eData.intersify >= strength) {
                    list.Add(eData);
                }
            }
            list.AddRange(GetRolesHasEquipmentStrenthBy(strength));
            return list;
        }

		/// <summary>
		/// Copies the equipment bag into a typed list; each entry is cast with as, so a
		/// non-EquipData entry would appear as null.
		/// </summary>
		public List<EquipData> GetAllEquipData(){
			List<EquipData> list = new List<EquipData>();
			Bag bag = GetBag(ItemBagType.equipment);
			List<ItemData> itemList = bag.GetAllList;
			for (int i = 0; i < itemList.Count; i++) {
				EquipData eData = itemList[i] as EquipData;
					list.Add(eData);
			}
			return list;
		}
        /// <summary>
        /// Same copy for the treasure bag, whose entries ReadItemInfo also builds as EquipData.
        /// </summary>
        public List<EquipData> GetAllTreasureData()
        {
            List<EquipData> list = new List<EquipData>();
            Bag bag = GetBag(ItemBagType.treasure);
            List<ItemData> itemList = bag.GetAllList;
            for (int i = 0; i < itemList.Count; i++)
            {
                EquipData eData = itemList[i] as EquipData;
                list.Add(eData);
            }
            return list;
        }

		/// <summary>
		/// Returns the bag's own list, so a caller that changes it changes the bag's contents too.
		/// </summary>
		public List<ItemData> GetAllItemDataByBagType(ItemBagType type){
			Bag bag = GetBag(type);
			return bag.GetAllList;
		}

        /// <summary>
        /// Scans every bag and keeps the items whose base data allows dealing.
        /// </summary>
        public List<ItemData> GetAllCanDealItemData() {
            List<ItemData> temp = new List<ItemData>();
            for (int i = 0, length = _bags.Length; i < length;i++) {
                Bag bag = _bags[i];
                List<ItemData> items = bag.GetAllList;
                for (int j = 0, length2 = items.Count;j<length2;j++) {
                    if (items[j].baseData.CanDeal) {
                        temp.Add(items[j]);
                    }
                }
            }
            return temp;
        }

        /// <summary>
        /// Starts from the dealable owned items, then adds a count-0 placeholder for each dealable
        /// ItemConfig row whose id is not already present. Owned items keep their real counts, and
        /// unowned dealable items still appear with zero.
        /// </summary>
        public List<ItemData> GetAllCanDealItemDataAddConfig() {
            List<ItemData> temp = new List<ItemData>();
            for (int i = 0, length = _bags.Length; i < length; i++) {
                Bag bag = _bags[i];
                List<ItemData> items = bag.GetAllList;
                for (int j = 0, length2 = items.Count; j < length2; j++) {
                    if (items[j].baseData.CanDeal) {
                        temp.Add(items[j]);
                    }
                }
            }
            ItemConfig[] configs = ConfigManager.Instance.GetConfigDic<ItemConfig>();
            
            for (int m = 0; m < configs.Length; m++) {
                // Find rescans the growing list for every config row, so the cost grows with
                // configs times items.
                if ((temp.Find(data => {
                    return data.sid.Equals(configs[m].id);
                }) == null)) {
                    if (configs[m].canDeal.Equals(1)) {
                        temp.Add(ItemData.GetNewItemData(configs[m].id, null, 0));
                    }
                    
                }
            }
           


            return temp;
        }

        /// <summary>
        /// Same shape as PutEquip for the single treasure slot: validate locally, request, and on
        /// success return any old treasure to the bag with state 0 before putting on the new one
        /// and removing it from the treasure bag.
        /// </summary>
        public void PutOnTreasure(string roleUid, string treasureUid, CallBack callback) {
            RoleData role = GetItemDataByUid(ItemBagType.card, roleUid) as RoleData;
            if (role == null) {
                Log.Error("未找到目标武将数据:" + roleUid);
                return;
            }
            EquipData _treasure = GetItemDataByUid(ItemBagType.treasure, treasureUid) as EquipData;
            if (_treasure == null) {
                Log.Error("未找到穿戴宝物数据:" + treasureUid);
                return;
            }
            GameNetBase.getNet<HeroNet>().PutOnTreasure(roleUid, treasureUid, delegate() {
                EquipData old = role.FindTreasure();
                if (old != null) {
                    old.state = 0;
                    AddItemData(old, false);
                    role.PutOffTreasure();
                }
                role.PutOnTreasure(_treasure);
                RemoveItemDataByUid(ItemBagType.treasure, treasureUid, true);
                if (callback != null) {
                    callback();
                }
            });
        }

        /// <summary>
        /// Takes the treasure from the role, not the bag; treasureUid is used only in the log
        /// message.
        /// </summary>
        public void PutOffTreasure(string roleUid, string treasureUid, CallBack callback) {
            RoleData role = GetItemDataByUid(ItemBagType.card, roleUid) as RoleData;
            if (role == null) {
                Log.Error("未找到目标武将数据:" + roleUid);
                return;
            }
            ItemData _treasure = role.FindTreasure();
            if (_treasure == null) {
                Log.Error("未找到卸载宝物数据:" + treasureUid);
                return;
            }
            GameNetBase.getNet<HeroNet>().PutOffTreasure(roleUid, delegate () {
                (_treasure as EquipData).state = 0;
                role.PutOffTreasure();
                AddItemData(_treasure, false);
                if (callback != null) {
                    callback();
                }
            });
        }


        /// <summary>
        /// On success, any current mount goes back to the bag and is detached, the new mount is
        /// attached by its uid parsed as a long, and it is then removed from the mount bag. The old
        /// mount's state is not reset here.
        /// </summary>
        public void PutMountOn(string roleUid, string mountUid, CallBack callback) {
            RoleData role = GetItemDataByUid(ItemBagType.card, roleUid) as RoleData;
            if (role == null) {
                Log.Error("未找到目标武将数据:" + roleUid);
                return;
            }
            MountData _mountData = GetItemDataByUid(ItemBagType.mount, mountUid) as MountData;
            if (_mountData == null) {
                Log.Error("未找到穿戴坐骑数据:" + mountUid);
                return;
            }
            GameNetBase.getNet<HeroNet>().PutMountOn(roleUid, mountUid, delegate () {
                MountData old = role.CurrentMountData;
                if (old != null)
                {
                   
                    AddItemData(old, false);
                    role.RemoveMount();
                }
                role.AddMount(GameUtils.Str2Long(mountUid));
                RemoveItemDataByUid(ItemBagType.mount, mountUid, true);
                if (callback != null) {
                    callback();
                }
            });
        }

        /// <summary>
        /// The mount to return is the role's current mount; the callback puts it in the bag before
        /// detaching it.
        /// </summary>
        public void PutMountOff(string roleUid, string mountUid, CallBack callback) {
            RoleData role = GetItemDataByUid(ItemBagType.card, roleUid) as RoleData;
            if (role == null) {
                Log.Error("未找到目标武将数据:" + roleUid);
                return;
            }
            MountData _mountData = role.CurrentMountData;
            if (_mountData == null) {
                Log.Error("未找到卸载坐骑数据:" + mountUid);
                return;
            }
            GameNetBase.getNet<HeroNet>().PutMountOff(roleUid, mountUid, delegate () {
                AddItemData(_mountData, false);
                role.RemoveMount();
                if (callback != null) {
                    callback();
                }
            });
        }

		/// <summary>
		/// Mount version of PutEquip, sent through MountNet with the mount's uid; the caller
		/// supplies the mount data itself.
		/// </summary>
		public void PutMountEquipOn (MountData _mountData, string equipUid, CallBack callback) {
			if (_mountData == null) {
				Log.Error("坐骑数据不能为空"); 
				return;
			}
			MountEquipData equip = GetItemDataByUid(ItemBagType.mount_equipment, equipUid) as MountEquipData;
			if (equip == null) {
				Log.Error("未找到坐骑穿戴装备数据:" + equipUid);
				return;
			}
			GameNetBase.getNet<MountNet>().PutEquipment(_mountData.uid,equipUid,delegate(){
				MountEquipData old = _mountData.FindEquipmentWithPart((MountEquipPart)equip.GetBaseData<MountEquipConfig>().equipPart);
				if(old !=null) {
					old.state = 0;
					AddItemData(old,false);
					_mountData.RemoveEquipment(Int64.Parse(old.uid));
				}
				// The third field sent to the mount is the equipment's current quality, where hero
				// equipment stores intensify.
				long[] serverInfo = new long[3]{equip.sid,Int64.Parse(equip.uid),equip.CurrentQuality};
				_mountData.AddEquipment(serverInfo);
				RemoveItemDataByUid(ItemBagType.mount_equipment,equipUid,true);
				if(callback != null) {
					callback();
				}
			});
		}

		/// <summary>
		/// Looks for the equipment on the mount by its uid parsed as a long; the request sends both
		/// the part and the uid.
		/// </summary>
		public void PutMountEquipOff(MountData _mountData, string equipUid, CallBack callback) {
			if (_mountData == null) {
				Log.Error("坐骑数据不能为空"); 
				return;
			}
			MountEquipData equip = _mountData.FindEquipment(Int64.Parse(equipUid));
			if (equip == null) {
				Log.Error("未找到卸载装备数据:" + equipUid);
				return;
			}
			GameNetBase.getNet<MountNet>().OffEquipment(_mountData.uid, equip.GetBaseData<MountEquipConfig>().equipPart, equipUid, delegate(){
				equip.state = 0;
				_mountData.RemoveEquipment(Int64.Parse(equipUid));
				AddItemData(equip, false);
				if (callback != null) {
					callback();
				}
			});
		}

        /// <summary>
        /// Simulates adding one of each id: it counts the ids per bag and fails as soon as a bag's
        /// count exceeds its free slots. With one free slot, the second id for that bag makes the
        /// count 2 and returns false. Resource ids need no slot and are skipped.
        /// </summary>
        public bool CanBagAddItems(List<long> idList) {
            Dictionary<ItemBagType, int> dic = new Dictionary<ItemBagType, int>();
            for (int i = 0; i < idList.Count; i++) {
                // Every id is expected to resolve, because IsRes is read without a null check.
                ItemData itemData = ItemData.GetNewItemData(idList[i], null, 1);
                if (!itemData.IsRes) {
                    if (!dic.ContainsKey(itemData.GetBagType)) {
                        dic.Add(itemData.GetBagType, 0);
                    }
                    dic[itemData.GetBagType]++;
					int nullSize = GetBag(itemData.GetBagType).GetNullSize();
                    if (dic[itemData.GetBagType] > nullSize) {
                        return false;
                    }
                }
            }
            return true;
        }

		/// <summary>
		///  检测碎片是否能合成
		/// </summary>
		public bool CanCompound(ItemData item,bool needNotice = false){
			// Only fragment items can be combined.
			if (!item.IsPart) {
				return false;
			}
			// The compound recipe is keyed by the fragment's roleId field; with no recipe the
			// answer is false.
			CompoundConfig cfg = ConfigManager.Instance.GetConfigFromDic<CompoundConfig> (item.baseData.roleId);
            bool canCompond = false;
            if (cfg != null) {
                canCompond = Inst.CheckItemCountEnough(cfg.CostPropArray, needNotice);
            }
            return canCompond;
		}

		/// <summary>
		/// The four fragment bag types; all other bags are not fragment bags.
		/// </summary>
		public bool IsPartBag(ItemBagType bagtype){
            if (bagtype == ItemBagType.equipment_part
                    || bagtype == ItemBagType.mount_part_and_mount_equipment_part
                    || bagtype == ItemBagType.card_part
                    || bagtype == ItemBagType.treasure_blueprint_part) {
                return true;
            }
            return false;
        }

		/// <summary>
		/// 是否有碎片可以合成
		/// </summary>
		public bool HasCanCompound(ItemBagType bagtype = ItemBagType.equipment_part){
			// Returns false for non-fragment bags; otherwise true on the first fragment whose
			// recipe costs are fully covered, checked with no notice.
			if (!IsPartBag (bagtype)) {
				return false;
			}
			List<ItemData> items = Inst.GetBag (bagtype).GetAllList;
			for (int i = 0; i < items.Count; i++) {
				ItemData itemData = items [i];
				CompoundConfig compoundCfg = itemData.CompoundConfig;
				if (compoundCfg != null && Inst.CheckItemCountEnough(compoundCfg.CostPropArray)) {
	                return  true;
                }
			}
			return false;
		}

        /// <summary>
        /// Scans speed items in the goods bag. For upgrades, an item helps if it serves all queues
        /// or the upgrade queue; for building functions, the building sid itself is cast to the
        /// queue type to match.
        /// </summary>
        public bool HasRelativeSpeedItem(BuildingSpeedOnType _mUpgradeOrFucntion,BuildingSID _BuildingSID) {
            List<ItemData> _GoodsList = GetItemListWithBagTypeAndChildType(ItemBagType.goods, ItemChildType.speed_item);
            if (_mUpgradeOrFucntion == BuildingSpeedOnType.BuildingUpgrade) {
                for (int i = 0; i < _GoodsList.Count; i++) {
                    Dictionary<MSGQueueType, int> QueueInfo = _GoodsList[i].GetQueueSpeedItemUseResult();
                    if (QueueInfo.ContainsKey(MSGQueueType.All)) {
                        return true;
                    } else if (QueueInfo.ContainsKey(MSGQueueType.BuildingUpgrade)) {
                        return true;
                    }
                }
                
            } else if (_mUpgradeOrFucntion == BuildingSpeedOnType.BuildingFunction) {
                for (int i = 0; i < _GoodsList.Count; i++) {
                    Dictionary<MSGQueueType, int> QueueInfo = _GoodsList[i].GetQueueSpeedItemUseResult();
                    MSGQueueType queueType = (MSGQueueType)_BuildingSID;
                    if (QueueInfo.ContainsKey(MSGQueueType.All)) {
                        return true;
                    } else if (QueueInfo.ContainsKey(queueType)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// First compares each worn piece with bag pieces for the same part, using the worn sid and
        /// intensify from fields 0 and 2. Then, for every part from the one after UNKOWN through
        /// YUJU that has nothing worn, any fitting bag piece counts as better.
        /// </summary>
        public bool CheckHeroHasBetterEquip(RoleData data) {
            List<long[]> equipList = data.EquipList;
            List<EquipPart> equippedList = new List<EquipPart>();
            for (int i = 0; i < equipList.Count; i++) {
                EquipConfig econfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(equipList[i][0]);
                equippedList.Add((EquipPart)econfig.equipPart);
                int equipIntensify = (int)equipList[i][2];
                if (CheckHasBetterEquip((EquipPart)econfig.equipPart, data.Lv, econfig.id, equipIntensify)) {
                    return true;
                }
            }
            for (int j = (int)EquipPart.UNKOWN + 1; j <= (int)EquipPart.YUJU; j++) {
                EquipPart type = (EquipPart)j;
                if (!equippedList.Contains(type)) {
                    if (CheckHasBetterEquip(type, data.Lv, 0, 0)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// When the requested part is worn, the answer is decided by that piece alone. Otherwise
        /// the second loop reaches the check only if some part in range is unworn, and each pass
        /// asks the same question about the requested part with a zero baseline.
        /// </summary>
        public bool CheckHeroHasBetterEquipInSpecPart(RoleData data,EquipPart part) {
            List<long[]> equipList = data.EquipList;
            List<EquipPart> equippedList = new List<EquipPart>();
            for (int i = 0; i < equipList.Count; i++) {
                EquipConfig econfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(equipList[i][0]);
                equippedList.Add((EquipPart)econfig.equipPart);
                if (econfig.equipPart == (int)part) {
                    int equipIntensify = (int)equipList[i][2];
                    if (CheckHasBetterEquip((EquipPart)econfig.equipPart, data.Lv, econfig.id, equipIntensify)) {
                        return true;
                    }
                    return false;
                }
            }
            for (int j = (int)EquipPart.UNKOWN + 1; j <= (int)EquipPart.YUJU; j++) {
                EquipPart type = (EquipPart)j;
                if (!equippedList.Contains(type)) {
                    if (CheckHasBetterEquip(part, data.Lv, 0, 0)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A bag piece counts as better when it fits the part and the role's level, and has higher
        /// quality, or equal quality with higher intensify. With a baseline of quality 3 and
        /// intensify 5, a quality-3 piece at intensify 6 passes and one at intensify 5 does not.
        /// sid 0 means nothing is worn, so the quality baseline stays 0.
        /// </summary>
        public bool CheckHasBetterEquip(EquipPart pos, int roleLv, long sid = 0, int lv = 0) {
            int quality = 0;
            if (sid != 0) {
                EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(sid);
                quality = config.quality;
            }
            List<EquipData> list = GetAllEquipData();
            for (int i = 0; i < list.Count; i++) {
                if (list[i].baseConfig.equipPart == (int)pos && list[i].baseConfig.limitLevel <= roleLv) {
                    if (list[i].baseConfig.quality > quality || (list[i].baseConfig.quality == quality && list[i].intersify > lv)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Answers false while the treasure GM feature is closed. Otherwise a bag treasure within
        /// the role's level counts as better when the worn treasure belongs to another role and
        /// this one belongs to roleId, or when it beats the baseline by quality then intensify, as
        /// in CheckHasBetterEquip.
        /// </summary>
        public bool CheckHasBetterTreasure(long roleId,int roleLv, long sid = 0, int lv = 0) {
            if (!PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure)) {
                return false;
            }
            int quality = 0;
            EquipConfig config = null;
            if (sid != 0) {
                config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(sid);
                quality = config.quality;
            }
            
           
            List<EquipData> list = GetAllTreasureData();
            for (int i = 0; i < list.Count; i++) {
                if (list[i].baseConfig.limitLevel <= roleLv) {
                    // The ownership check needs a worn treasure; with sid 0 the config stays null
                    // and only the quality test applies.
                    if (config != null && (config.roleId != roleId && list[i].baseConfig.roleId == roleId)) {
                        return true;
                    }
                    if (list[i].baseConfig.quality > quality || (list[i].baseConfig.quality == quality && list[i].intersify > lv)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the sid resolves to an item and that item's bag type matches; an unknown
        /// sid gives false.
        /// </summary>
        public bool IsSameTypeForSid(long sid,ItemBagType ItemBagType) {
            ItemData itemData = ItemData.GetNewItemData(sid, null, 1);
            if (itemData == null) {
                return false;
            }
            return itemData.GetBagType == ItemBagType;
        }

        /// <summary>
        /// Keeps each config row whose childType equals the integer value of any requested type;
        /// the break stops a row from being added twice when several requested types match it.
        /// </summary>
        public static List<T> GetItemConfigListByChildType<T>(params ItemChildType[] childType) where T : ItemConfig {
            List<T> list = new List<T>();
            T[] configs = ConfigManager.Instance.GetConfigDic<T>();
            for (int i = 0; i < configs.Length; i++) {
                for (int j = 0; j < childType.Length; j++) {
                    if (configs[i].childType.Equals(childType[j].GetHashCode())) {
                        list.Add(configs[i]);
                        break;
                    } 
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first ItemConfig of that child type in table order, or logs a warning and
        /// returns null when none exists.
        /// </summary>
        public static ItemConfig GetItemConfigByChildType(ItemChildType childType) {
            List<ItemConfig> list = GetItemConfigListByChildType<ItemConfig>(childType);
            if (list.Count == 0) {
                Log.Warning("未找到指定分类道具："+ childType.ToString()+"_"+ childType.GetHashCode());
                return null;
            }
            return list[0];
        }
        #endregion

        #region properties
        /// <summary>
        /// Shared instance, created when the type is first used; Dispose replaces it, so keep no
        /// long-lived references to an earlier value.
        /// </summary>
        public static BagManager Inst = new BagManager();
        #endregion
    }
