/*
 * Works out and charges the premium currency (ResType.Res_Rmb) needed to finish a building upgrade
 * at once, and removes the item cost of starting one. GetUpgradeNeedGoldIngot prices either the
 * time left on a running BuildingUpgrade queue, or the buffed full duration plus the resource cost
 * of an upgrade not yet started. In both cases the VIP free speed-up time is subtracted first, and
 * DeductGoldIngot charges that same figure through PlayerModel.
 */
using System.Collections.Generic;

public  class  BuildingAccountingCenter   
{  
	public  static  void DeductGoldIngot(long _BuildingSID,bool _IsInUpgrade) 
	{
		PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, GetUpgradeNeedGoldIngot(_BuildingSID, _IsInUpgrade));
	}

	public static int GetUpgradeNeedGoldIngot(long _BuildingSID, bool _IsInUpgrade)
	{		
		
		int lefttime = 0;
		int needGoldIngot = 0;
		if (_IsInUpgrade)
		{
			
			// Assumes a BuildingUpgrade queue exists for this SID. A running upgrade is priced on
			// remaining time alone, with a null resource list.
			lefttime = MSGQuequeManager.Inst.GetMSGQueue(_BuildingSID, MSGQueueType.BuildingUpgrade).LeftTime;
			lefttime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
			if (lefttime <= 0)
			{
				needGoldIngot = 0;
			}
			else
			{
				needGoldIngot = GameUtils.GetTimeAndResChangeRmb(lefttime, (List<ItemData>)null);
			}

		}
		else
		{			
			var buildingItemData = BuildingManager.Inst.GetMatchBuildingModel(_BuildingSID);
			lefttime = buildingItemData.GetUpgradeTimeAfterBuff();
			lefttime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
			var resCost = buildingItemData.GetUpgradeResourceCost();
			if (lefttime <= 0)
			{
				// When the VIP free time covers the whole duration, only the resource cost is
				// converted.
				needGoldIngot = GameUtils.GetTimeAndResChangeRmb(0, resCost);
			}
			else
			{
				needGoldIngot = GameUtils.GetTimeAndResChangeRmb(lefttime, resCost);
			}
		}
		return needGoldIngot;
    }

	public  static  void DeductUpgradeResourceCost(long _BuildingSID) 
	{
		var item = BuildingManager.Inst.GetMatchBuildingModel(_BuildingSID);
		var cost = item.GetUpgradeResourceCost();
		BagManager.Inst.RemoveItemDataForConfig(cost, 1);
	}

	public  static  void ReturnUpgradeResourceCost(long _BuildingSID) 
	{
	}
}    
