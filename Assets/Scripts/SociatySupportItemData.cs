/*
 * Holds one support request and turns it into display text. SociatySupportModel fills the fields
 * from server arrays. Progress reads the model's shared TotalCanSupportCount. IsLVupDesc,
 * GetTitleDesc and the private mDesc property branch the same way. When QueueType equals
 * MSGQueueType.BuildingUpgrade, the name comes from a BuildingConfig looked up by FunctionSID.
 * Otherwise QueueType is cast to BuildingSID and each building case takes its name from its own
 * model or config. Level cases show CurLvOrNum and CurLvOrNum + 1, and the other cases fill a
 * localized template.
 */
using YoukiaCore;
using System.Collections.Generic;
using System;

public class SociatySupportItemData
{
  /// <summary>
  /// Key of this entry in the model's MySelfSupportDatas and OtherSupportDatas dictionaries.
  /// </summary>
  public int SID;
  /// <summary>
  /// The model compares this with PlayerModel.Inst.Uid to decide whether the entry is the player's
  /// own request or another member's.
  /// </summary>
  public string AskerUID;
  public string AskerName;
  /// <summary>
  /// Holds either the MSGQueueType.BuildingUpgrade value or a value that the describe methods cast
  /// to BuildingSID.
  /// </summary>
  public int QueueType;
  /// <summary>
  /// Config id looked up according to QueueType. In the model's own asked records it is -1 for
  /// every type except building upgrades.
  /// </summary>
  public int FunctionSID;
  /// <summary>
  /// Current level in the level branches. For Barrack, Invalides and BlackMarket it is the number
  /// passed into the Lang template.
  /// </summary>
  public int CurLvOrNum;
  /// <summary>
  /// Incremented by the model once per help received and compared with TotalCanSupportCount to
  /// decide removal.
  /// </summary>
  public int HasHelpCount;
  /// <summary>
  /// Set to true by AddMySelfSupportData and by SetAllOtherDataClicked.
  /// </summary>
  public bool HasClicked;

  /// <summary>
  /// Formats the help progress against the global limit. For example, HasHelpCount 3 with
  /// TotalCanSupportCount 10 gives "3/10". Reading it creates the model singleton if it does not
  /// exist yet.
  /// </summary>
  public string Progress
  {
    get
    {
      string _consume = "";
      _consume = HasHelpCount + "/" + SociatySupportModel.Inst.TotalCanSupportCount;
      return _consume;
    }
  }

  /// <summary>
  /// Returns true when the list holds two lines, the current level and the next level, and false
  /// when it holds one formatted line. The out list is always a new list, and no case leaves it
  /// empty. For example, name "X" with CurLvOrNum 4 gives "XLv.4" and "XLv.5", with no space before
  /// "Lv.".
  /// </summary>
  public bool IsLVupDesc(out List<string> _OutString)
  {
    _OutString = new List<string>();

    if (QueueType == (int)MSGQueueType.BuildingUpgrade)
    {
      BuildingConfig mTarget = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(FunctionSID);

      _OutString.Add(mTarget.Name + "Lv." + CurLvOrNum);
      _OutString.Add(mTarget.Name + "Lv." + (CurLvOrNum + 1));
      return true;

    }
    else
    {
      // Any value that matches no case reaches default, which adds "Data Error" and returns false.
      BuildingSID _BuildingSID = (BuildingSID)QueueType;

      switch (_BuildingSID)
      {
        case BuildingSID.TechnologyAcademy:
          string mResearchName = TechnologyModel.Instance.GetConfig(FunctionSID).name;
          int mResearchCurLv = CurLvOrNum;

          _OutString.Add(mResearchName + "Lv." + mResearchCurLv);
          _OutString.Add(mResearchName + "Lv." + (mResearchCurLv + 1));

          return true;
        case BuildingSID.Armoury:
          string mEquipResearchName = ArmamentModel.Instance.GetConfig(FunctionSID).name;
          int mEquipReseachCurLv = CurLvOrNum;

          _OutString.Add(mEquipResearchName + "Lv." + mEquipReseachCurLv);
          _OutString.Add(mEquipResearchName + "Lv." + (mEquipReseachCurLv + 1));
          return true;
        case BuildingSID.Barrack:
          // Barrack and Invalides produce a single localized line holding CurLvOrNum rather than a
          // level pair.
          _OutString.Add(Lang.get("QueueSpeed_Title2", CurLvOrNum));
          return false;
        case BuildingSID.Invalides:
          _OutString.Add(Lang.get("QueueSpeed_Title1", CurLvOrNum));
          return false;
        case BuildingSID.StrategyAcademy:
          string mStrategyName = StrategyModel.Instance.GetConfig(FunctionSID).name;
          int mStrategyCurLv = CurLvOrNum;

          _OutString.Add(mStrategyName + "Lv." + mStrategyCurLv);
          _OutString.Add(mStrategyName + "Lv." + (mStrategyCurLv + 1));
          return true;
        case BuildingSID.DefensiveWall:
          string mCityDefence = CityDefenceModel.Instance.GetConfig(FunctionSID).name;
          int mitydefenceLv = CurLvOrNum;

          _OutString.Add(mCityDefence + "Lv." + mitydefenceLv);
          _OutString.Add(mCityDefence + "Lv." + (mitydefenceLv + 1));
          return true;
        case BuildingSID.Treasury:
          EquipConfig mEquipineConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(FunctionSID);

          // Colours the equipment name by its quality before inserting it into the template.
          string mFormatQualityName = ColorTools.HandlerTextAddColorForquality(mEquipineConfig.quality, mEquipineConfig.name);
          _OutString.Add(Lang.get("QueueSpeed_Title3", mFormatQualityName));
          return false;
        case BuildingSID.BlackMarket:
          ItemConfig mItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(FunctionSID);

          // BlackMarket passes both the item name and CurLvOrNum into the template.
          _OutString.Add(Lang.get("QueueSpeed_Title4", mItemConfig.name, CurLvOrNum));

          return false;
        default:
          _OutString.Add("Data Error");
          return false;
      }
    }
  }

  /// <summary>
  /// Builds a one-line title with the name written once. For example, "XLv.4→Lv.5". An unknown
  /// QueueType returns an empty string. The model uses this text in its help tips.
  /// </summary>
  public string GetTitleDesc()
  {
    string mTitleDesc = "";

    if (QueueType == (int)MSGQueueType.BuildingUpgrade)
    {
      BuildingConfig _BuildingConfig = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(FunctionSID);

      mTitleDesc = _BuildingConfig.Name + "Lv." + CurLvOrNum + "→Lv." + (CurLvOrNum + 1);

    }
    else
    {
      BuildingSID _BuildingSID = (BuildingSID)QueueType;

      switch (_BuildingSID)
      {
        case BuildingSID.TechnologyAcademy:
          string mResearchName = TechnologyModel.Instance.GetConfig(FunctionSID).name;
          int mResearchCurLv = CurLvOrNum;

          mTitleDesc = mResearchName + "Lv." + mResearchCurLv + "→Lv." + (mResearchCurLv +1);
          break;
        case BuildingSID.Armoury:
          string mEquipResearchName = ArmamentModel.Instance.GetConfig(FunctionSID).name;
          int mEquipReseachCurLv = CurLvOrNum;

          mTitleDesc = mEquipResearchName + "Lv." + mEquipReseachCurLv + "→Lv." + (mEquipReseachCurLv + 1);
          break;
        case BuildingSID.Barrack:
          mTitleDesc = Lang.get("QueueSpeed_Title2", CurLvOrNum);
          break;
        case BuildingSID.Invalides:
          mTitleDesc = Lang.get("QueueSpeed_Title1", CurLvOrNum);
          break;
        case BuildingSID.StrategyAcademy:
          string mStrategyName = StrategyModel.Instance.GetConfig(FunctionSID).name;
          int mStrategyCurLv = CurLvOrNum;

          mTitleDesc = mStrategyName + "Lv." + mStrategyCurLv + "→Lv." + (mStrategyCurLv + 1);
          break;
        case BuildingSID.DefensiveWall:
          string mCityDefence = CityDefenceModel.Instance.GetConfig(FunctionSID).name;
          int mitydefenceLv = CurLvOrNum;

          mTitleDesc = mCityDefence + "Lv." + mitydefenceLv + "→Lv." +  (mitydefenceLv +1);
          break;
        case BuildingSID.Treasury:
          EquipConfig mEquipineConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(FunctionSID);

          string mFormatQualityName = ColorTools.HandlerTextAddColorForquality(mEquipineConfig.quality, mEquipineConfig.name);
          mTitleDesc =  Lang.get("QueueSpeed_Title3", mFormatQualityName);
          break;
        case BuildingSID.BlackMarket:
          ItemConfig mItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(FunctionSID);
       
          mTitleDesc = Lang.get("QueueSpeed_Title4", mItemConfig.name, CurLvOrNum);
          break;
        default:
          break;
      }
    }
    return mTitleDesc;
  }

  /// <summary>
  /// Same branching as GetTitleDesc, but the name is repeated on both sides of the arrow, for
  /// example "XLv.4→XLv.5". Building upgrades go to GetBuildingUpgradeDesc.
  /// </summary>
  string mDesc
  {
    get
    {
      string mDesc = "";

      if (QueueType == (int)MSGQueueType.BuildingUpgrade)
      {
        mDesc = GetBuildingUpgradeDesc();

      }
      else
      {
        BuildingSID _BuildingSID = (BuildingSID)QueueType;

        switch (_BuildingSID)
        {
          case BuildingSID.TechnologyAcademy:
            string mResearchName = TechnologyModel.Instance.GetConfig(FunctionSID).name;
            int mResearchCurLv = CurLvOrNum;

            mDesc = mResearchName + "Lv." + mResearchCurLv + "→" + mResearchName + "Lv." + (mResearchCurLv + 1);
            break;
          case BuildingSID.Armoury:
            string mEquipResearchName = ArmamentModel.Instance.GetConfig(FunctionSID).name;
            int mEquipReseachCurLv = CurLvOrNum;

            mDesc = mEquipResearchName + "Lv." + mEquipReseachCurLv + "→" + mEquipResearchName + "Lv." + (mEquipReseachCurLv + 1);
            break;
          case BuildingSID.Barrack:
            mDesc = Lang.get("QueueSpeed_Title2", CurLvOrNum);
            break;
          case BuildingSID.Invalides:
            mDesc = Lang.get("QueueSpeed_Title1", CurLvOrNum);
            break;
          case BuildingSID.StrategyAcademy:
            string mStrategyName = StrategyModel.Instance.GetConfig(FunctionSID).name;
            int mStrategyCurLv = CurLvOrNum;

            mDesc = mStrategyName + "Lv." + mStrategyCurLv + "→" + mStrategyName + "Lv." + (mStrategyCurLv + 1);
            break;
          case BuildingSID.DefensiveWall:
            string mInjuredName = CityDefenceModel.Instance.GetConfig(FunctionSID).name;
            int mMinjuredCurLv = CurLvOrNum;

            mDesc = mInjuredName + "Lv." + mMinjuredCurLv + "→" + mInjuredName + "Lv." + (mMinjuredCurLv + 1);
            break;
          case BuildingSID.Treasury:
            EquipConfig mEquipineConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(FunctionSID);

            string mFormatQualityName = ColorTools.HandlerTextAddColorForquality(mEquipineConfig.quality, mEquipineConfig.name);
            mDesc = Lang.get("QueueSpeed_Title3", mFormatQualityName);
            break;
          case BuildingSID.BlackMarket:
            ItemConfig mItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(FunctionSID);

            mDesc = Lang.get("QueueSpeed_Title4", mItemConfig.name, CurLvOrNum);
            break;
          default:
            break;
        }
      }
      return mDesc;
    }
  }

  /// <summary>
  /// Unlike the other branches, this puts a colon after the first name, for example "X:Lv.4→XLv.5".
  /// </summary>
  string GetBuildingUpgradeDesc()
  {
    BuildingConfig _BuildingConfig = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(FunctionSID);

    return _BuildingConfig.Name + ":Lv." + CurLvOrNum +  "→" + _BuildingConfig.Name + "Lv." + (CurLvOrNum + 1);
  }
}
