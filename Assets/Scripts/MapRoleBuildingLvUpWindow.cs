/*
 * Shows the upgrade window for one player resource building. It reads the tile data from the
 * window's start arguments and displays current and next-level output, upgrade time and cost, or a
 * max-level marker. The upgrade button sends the request with the cost placed in a food, wood or
 * gold slot chosen by building type. On the reply it shows a message, deducts the cost locally and
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.util;

public class MapRoleBuildingLvUpWindow : YoukiaUnity.GUI.GuiTreeController
{
		AorButton _closeBtn;
		AorButton _lvUpBtn;

		Text _preBuildingNameLv;
		Text _preOutputText;
		Text _preOutputLabel;
		AorImage _preResIcon;

		Transform _lvPanel;
		Text _buildingNameLv;
		Text _outputText;
		Text _outputLabel;
		AorImage _resIcon;

		Transform _consumePanel;
		Text _useTimeText;
		Text _costCounText;
		AorImage _costResIcon;

		GameObject _maxLv;

		int _buildingLv;

		MapBuildingEffectType _buildingType;

		/// <summary>
		/// Output at the current level and at the next level, plus the time and amount for that
		/// step, cached from the config in Initialization.
		/// </summary>
		int _preOutput;
		int _output;
		int _useTime;
		int _costCount;

		/// <summary>
		/// Widgets are found by fixed hierarchy paths under this window.
		/// </summary>
		public override void OnAwake()
		{
				base.OnAwake();
				_closeBtn = transform.Find("Btn_Close").GetComponent<AorButton>();
				_lvUpBtn = transform.Find("BtnLvUp").GetComponent<AorButton>();

				_preBuildingNameLv = transform.Find("PreLvUpPanel/Name").GetComponent<Text>();
				_preOutputText = transform.Find("PreLvUpPanel/OutputCount").GetComponent<Text>();
				_preOutputLabel = transform.Find("PreLvUpPanel/OutputLabel").GetComponent<Text>();
				_preResIcon = transform.Find("PreLvUpPanel/OutputIcon").GetComponent<AorImage>();
				_lvPanel = transform.Find("LvUpPanel");
				_buildingNameLv = _lvPanel.Find("Name").GetComponent<Text>();
				_outputText = _lvPanel.Find("OutputCount").GetComponent<Text>();
				_outputLabel = _lvPanel.Find("OutputLabel").GetComponent<Text>();
				_resIcon = _lvPanel.Find("OutputIcon").GetComponent<AorImage>();

				_consumePanel = transform.Find("ConsumePanel");
				_useTimeText = _consumePanel.Find("useTime").GetComponent<Text>();
				_costCounText = _consumePanel.Find("costCount").GetComponent<Text>();
				_costResIcon = _consumePanel.Find("resIcon").GetComponent<AorImage>();

				_maxLv = transform.Find("MaxLv").gameObject;
		}

		protected override void Initialization()
		{
				// The close listener is added before the argument check, so the window can still
				// close when the argument is missing or of another type.
				_closeBtn.onClick.AddListener(() =>
				{
					ShowWindowManager.Instance.CloseUI(Def.eWindowType.RoleBuildingLvUpWindow);
				});
				var data = GetComponent<AorWindowBase>().StartArgs[0] as MapTileData;
				if (data == null || data is MapTileRoleResBuildingData == false)
						return;
				var roleData = data as MapTileRoleResBuildingData;
				_buildingLv = roleData.Lv;
				_buildingType = roleData.BuildingType;
				// Arrays are indexed by the current level; for example, at Lv 3 the displayed time
				// and cost are upLvTimeCost[3] and upLvCost[3]. These entries are read before the
				// max-level check, so they must exist even at max level.
				_preOutput = roleData.Config.GetAttrValue(_buildingLv, MapBuildingAttributeType.ResOut);
				_output = roleData.Config.GetAttrValue(_buildingLv + 1, MapBuildingAttributeType.ResOut);
				_useTime = roleData.Config.upLvTimeCost[_buildingLv];
				_costCount = roleData.Config.upLvCost[_buildingLv];

				_preBuildingNameLv.text = roleData.Name + string.Format(" Lv.{0}", _buildingLv);
				_buildingNameLv.text = roleData.Name + string.Format(" Lv.{0}", _buildingLv + 1);

				_preOutputLabel.text = _outputLabel.text = Lang.get("RoleBuildingLvUp3");
				_preOutputText.text = _preOutput + Lang.get("RoleBuildingLvUp4");
				_outputText.text = _output + Lang.get("RoleBuildingLvUp4");
				_useTimeText.text = Lang.get("RoleBuildingLvUp5", GameUtils.ConvertSecondSTo_h_m_s(_useTime));
				// Same affordability rule as the info panel: only the first cost resource is
				// compared against the player's count.
				bool checkNoNeed = roleData.Config.repairOrUpLvUseId.Length > 0 && _costCount > PlayerModel.Inst.GetCoinCount((ResType)roleData.Config.repairOrUpLvUseId[0]);
				var _cc = checkNoNeed ? ColorTools.Qulity_red : ColorTools.GemColor_Green;
				_costCounText.text = ColorTools.HandlerTextAddColor(_cc, _costCount.ToString());
				_preResIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)roleData.Config.effect));
				_resIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)roleData.Config.effect));
				// 建造所需
				long[] costResIds = roleData.Config.repairOrUpLvUseId;
				if (costResIds.Length > 0) {
					var _type = (ResType)costResIds[0];
					_costResIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(_type));
				}

				// At or above openMaxLv, the next-level and cost panels are replaced by the
				// max-level marker.
				if (_buildingLv >= roleData.Config.openMaxLv) {
						_lvPanel.gameObject.SetActive(false);
						_consumePanel.gameObject.SetActive(false);
						_maxLv.SetActive(true);
				} else {
						_lvPanel.gameObject.SetActive(true);
						_consumePanel.gameObject.SetActive(true);
						_maxLv.SetActive(false);
				}


				_lvUpBtn.SetGray(checkNoNeed || !(_buildingLv < roleData.Config.openMaxLv));
				_lvUpBtn.onClick.AddListener(() => {

						// Both checks repeat the gray-out conditions so a gray button still
						// explains itself with a message.
						if (checkNoNeed) {
								PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_31", roleData.Config.name));
								return;
						}
						if (_buildingLv >= roleData.Config.openMaxLv) {
								PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_11"));
								return;
						}

						int _food = 0;
						int _wood = 0;
						int _gold = 0;
						// Exactly one amount is set by building type; any other type sends all
						// zeros.
						switch (_buildingType) {
								case MapBuildingEffectType.RoleRes_A:
									_food = roleData.Config.upLvCost[_buildingLv];
									break;
								case MapBuildingEffectType.RoleRes_B:
									_wood = roleData.Config.upLvCost[_buildingLv];
									break;
								case MapBuildingEffectType.RoleRes_C:
									_gold = roleData.Config.upLvCost[_buildingLv];
									break;
						}

						// The request amounts come from the building type, while the local
						// deduction uses repairOrUpLvUseId[0] and _costCount. The window closes
						// only inside this reply callback.
						GameNetBase.getNet<MapBuildingNet>().UpgradeDonateMapBuilding(roleData.GetPosInt, _food, _wood, _gold, arr =>
						{
								PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_32"));
								if (costResIds.Length > 0) {
									var _type = (ResType)costResIds[0];
									PlayerModel.Inst.UseCoinResource(_type, _costCount);
								}
								ShowWindowManager.Instance.CloseUI(Def.eWindowType.RoleBuildingLvUpWindow);
						});
				});
		}




}
