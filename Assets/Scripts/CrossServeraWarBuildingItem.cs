/*
 * Fills one UI list entry for a map tile, which is either a building or a resource tile. The entry
 * shows the name, level, coordinates and view range, plus a colour-coded durability line and a
 * state icon for buildings, and one of three detail panels (personal, army group or city). OnAwake
 * must run first because it looks up every child widget by hierarchy path. After that, InitView is
 * the entry point. It subscribes ShowSelect to the global CrossBattleBuildView_Update event, hides
 * all panels, fills the shared rows through InitPublicData and then turns on the matching panel.
 * The chosen tile is kept in alldata, which is shared by the refreshing HpDes timer, the selection
 * handlers and the locate button. OnDisable undoes both the event subscription and the timer.
 */
using UnityEngine;
using System;
using YoukiaUnity.CsAgent;
using Youkia;
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AOTGenerated;


/// <summary>
/// One entry per tile; the same instance can be filled again by later InitView calls, which is why
/// every panel and row is reset each time.
/// </summary>
public class CrossServeraWarBuildingItem:MonoSwitch
{
    private GameObject P_panel;
    private Text production, productiondes, productiondes1;
    private AorImage icon;
    private Text capacity;

    private Transform SelectIcon;   //选中图标
    private AorButton SelectBtn;    //选中时点击的按钮

    private Text Hp;                //耐久度
    private Transform Hproot;
    private AorImage State;         //建筑物状态
    private Transform stateroot;

    private Text ViewRange;         //视野范围
    private RectTransform ViewRangeroot;
                    
    private Text VectorPoint;       //位置
    private Text VectorPointdes;
    private AorButton PointBtn;     //定位按钮


    private Text buildName;         //建筑名称
    private Text buildLv;           //Lv.1
 
    //===============军团兵营面板=========================
    private GameObject A_panel;       //军团兵营面板

    private GameObject ChongCheYingObj; //冲车营显示
    private Text AttackRank;            //攻打区域范围
    private Text AttackRankdes;
    private Text UseTimes;              //使用次数
    private Text UseTimesdes;
    private Text CdTime;                //cd
    private Text CdTimedes;

    private GameObject JijieYingObj;  //集结营显示
    private Text AffectRank;          //影响区域范围
    private Text AffectRankdes;
    private Text Massbuilsdes;

    private GameObject LiaoWangShaoObj; //瞭望哨显示
    private Text outposts_des;



    //===============城市兵营面板=========================
    private GameObject C_panel;       //城市兵营面板

    private GameObject LiaoWangTaObj; //瞭望塔显示
    private Text watchtower_des;

    private GameObject XunLuoYingObj; //巡逻营显示
    private Text PatrolRanl;          //巡逻范围
    private Text PatrolRanldes;
    private Text PatrolCdtimes;        //巡逻cd
    private Text PatrolCdtimesdes;
    private Text Onceforces;          //一次出动兵力
    private Text Onceforcesdes;


    /// <summary>
    /// Tile last passed to InitPublicData. It is set only for building or resource data; for any
    /// other type it keeps its previous value.
    /// </summary>
    private MapTileData alldata;

    /// <summary>
    /// Looks up children by fixed paths. If a child is renamed or moved, Find returns null and the
    /// following GetComponent call throws.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        production = transform.Find("Content/Content/PersonItem/production/productionNum").GetComponent<Text>();
        icon = transform.Find("Content/Content/PersonItem/production/Icon").GetComponent<AorImage>();
        capacity = transform.Find("Content/Content/PersonItem/capacity/capacityNum").GetComponent<Text>();


        Hp = transform.Find("Content/Content/durability/CurdurabilityNum").GetComponent<Text>();
        Hproot = transform.Find("Content/Content/durability").transform;
        State = transform.Find("Content/headInfo/State/BG1").GetComponent<AorImage>();
        stateroot = transform.Find("Content/headInfo/State").transform;

        ViewRange = transform.Find("Content/Content/View/ViewNum").GetComponent<Text>();
        ViewRangeroot = transform.Find("Content/Content/View").GetComponent<RectTransform>();

        VectorPoint = transform.Find("Content/Content/coordinates/coordinates").GetComponent<Text>();
        PointBtn=transform.Find("Content/Content/coordinates/BG").GetComponent<AorButton>();
        // The locate button moves the map view to this entry's coordinates (see PointClick).
        GameUtils.JustAddOneButtonEvent(PointBtn,PointClick);

    

    //====名字等级================
        buildName = transform.Find("Content/headInfo/Name").GetComponent<Text>();
        buildLv = transform.Find("Content/headInfo/Lv").GetComponent<Text>();
        //===============军团兵营面板=========================
        AttackRank = transform.Find("Content/Content/legionItem/BluntCarCamp/Attack/Attack").GetComponent<Text>();        //攻打区域范围
        UseTimes = transform.Find("Content/Content/legionItem/BluntCarCamp/useTimes/useTimesNum").GetComponent<Text>();       //使用次数
        CdTime = transform.Find("Content/Content/legionItem/BluntCarCamp/CDtimes/CDtimesNum").GetComponent<Text>();      //cd

        AffectRank = transform.Find("Content/Content/legionItem/GatherCamp/scope/scopeNum").GetComponent<Text>();       //影响区域范围
        Massbuilsdes = transform.Find("Content/Content/legionItem/GatherCamp/des").GetComponent<Text>();

        outposts_des = transform.Find("Content/Content/legionItem/outposts/des").GetComponent<Text>();


        //===============城市兵营面板=========================

        watchtower_des = transform.Find("Content/Content/CityItem/TheWatchTower/des").GetComponent<Text>();       //瞭望塔

        PatrolRanl = transform.Find("Content/Content/CityItem/PatrolTheCamp/PatrolArea/PatrolAreaNum").GetComponent<Text>();             //巡逻范围
        PatrolCdtimes = transform.Find("Content/Content/CityItem/PatrolTheCamp/CDtimes/CDtimesNum").GetComponent<Text>();            //巡逻cd
        Onceforces = transform.Find("Content/Content/CityItem/PatrolTheCamp/OnceForces/useTimesNum").GetComponent<Text>();            //一次出动兵力

        //================对象=============
        SelectIcon = transform.Find("Content/curMark").transform;        //选中图标
        ChongCheYingObj = transform.Find("Content/Content/legionItem/BluntCarCamp").gameObject;
        JijieYingObj = transform.Find("Content/Content/legionItem/GatherCamp").gameObject;
        LiaoWangShaoObj = transform.Find("Content/Content/legionItem/outposts").gameObject;
        LiaoWangTaObj = transform.Find("Content/Content/CityItem/TheWatchTower").gameObject;
        XunLuoYingObj = transform.Find("Content/Content/CityItem/PatrolTheCamp").gameObject;


        //=====================选中对象=============
        SelectBtn = transform.Find("Content/Content/coordinates/SelectBtn").GetComponent<AorButton>();
        // The select button broadcasts this entry's tile to all listeners (see ShowSelectBtn).
        GameUtils.JustAddOneButtonEvent(SelectBtn, ShowSelectBtn);


        P_panel = transform.Find("Content/Content/PersonItem/").gameObject;
        A_panel = transform.Find("Content/Content/legionItem/").gameObject;
        C_panel = transform.Find("Content/Content/CityItem/").gameObject;
    }



    /// <summary>
    /// Fills the rows that both tile kinds share. For building data it also starts the durability
    /// refresh; for resource data it hides the durability and state rows.
    /// </summary>
    private void InitPublicData(ChooseBuildType BUildtype,MapTileData _data)
    {
        // Both rows are switched on first because the resource branch below hides them, and a
        // reused entry may show a building next.
        Hproot.gameObject.SetActive(true);
        stateroot.gameObject.SetActive(true);
        if (_data is MapTileBuildingData)
        {
            MapTileBuildingData data = _data as MapTileBuildingData;
            alldata = data;
            // Personal buildings skip the name here; InitPersonalData sets it from the same data
            // afterwards.
            if (BUildtype != ChooseBuildType.personal)
            {
                buildName.text = data.Name;
            }
            buildLv.text = "Lv." + data.Lv.ToString();
            VectorPoint.text = data.u + "," + data.v;
            // The view range is read from the building's attribute table at its current level.
            // Resource tiles read it from their config instead.
            ViewRange.text = data.GetAttrValue(data.Lv, MapBuildingAttributeType.ViewSize).ToString();
            // HpDes runs once now so the text is filled straight away. It is then re-registered
            // with TimerManager (first argument 1) to keep refreshing; OnDisable removes it again.
            HpDes();
            TimerManager.RemoveTimer(HpDes);
            TimerManager.AddTimer(1, HpDes, false, false);

            State.LoadImage("Ui/CrossBattle/CrossBattle_png_RGB", StateName(data), null, "");
            // With the durability row visible, the view row sits at y = -128.4. The resource
            // branch uses -95.4, moving it 33 units up into the space left by the hidden row.
            ViewRangeroot.anchoredPosition = new Vector2(ViewRangeroot.anchoredPosition.x, -128.4f);
        }
        else if(_data is  MapTileResourceData)
        {
            MapTileResourceData data = _data as MapTileResourceData;
            alldata = data;
            buildName.text = data.Config.name;
            buildLv.text = "Lv." + data.Lv.ToString();
            VectorPoint.text = data.u + "," + data.v;
            ViewRange.text = (data.Config.viewAreaSize).ToString();
            ViewRangeroot.anchoredPosition = new Vector2(ViewRangeroot.anchoredPosition.x, -95.4f);

            Hproot.gameObject.SetActive(false);
            stateroot.gameObject.SetActive(false);
        }
    }

     /// <summary>
     /// Writes "current/max" durability, with the current value tinted by how full it is. It does
     /// nothing while alldata is not building data, so the timer is harmless on resource tiles.
     /// </summary>
     private void HpDes()
     {
         MapTileBuildingData data = null;
         if (alldata is MapTileBuildingData)
         {
             data = alldata as MapTileBuildingData;

         }
         if (data == null)
             return;

         // Level 0 is looked up as level 1, so the maximum is read from a real level row.
         int templv=data.Lv==0?1:data.Lv;
    
         // If current HP is above this level's maximum, the next level's maximum is used instead.
         // It steps up only once. For example, a level 3 maximum of 1000 with 1200 current HP uses
         // the level 4 maximum.
         if (data.GetCurrentHP() > data.GetAttrValue(templv, MapBuildingAttributeType.HP))
         {
             templv++;
         }

         //HP颜色
         if (data.GetCurrentHP() <= data.GetAttrValue(templv, MapBuildingAttributeType.HP) * 0.2f)
         {
             Hp.text = ColorTools.HandlerTextAddColor(Color.red, data.GetCurrentHP().ToString()) + "/" + data.GetAttrValue(templv, MapBuildingAttributeType.HP).ToString();
         }
         else if (data.GetCurrentHP() > data.GetAttrValue(templv, MapBuildingAttributeType.HP) * 0.2f && data.GetCurrentHP() <= data.GetAttrValue(templv, MapBuildingAttributeType.HP) * 0.6f)
         {
             Hp.text = ColorTools.HandlerTextAddColor(Color.yellow, data.GetCurrentHP().ToString()) + "/" + data.GetAttrValue(templv, MapBuildingAttributeType.HP).ToString();
         }
         else if (data.GetCurrentHP() > data.GetAttrValue(templv, MapBuildingAttributeType.HP) * 0.6f)
         {
             Hp.text = ColorTools.HandlerTextAddColor(Color.green, data.GetCurrentHP().ToString()) + "/" + data.GetAttrValue(templv, MapBuildingAttributeType.HP).ToString();
         }
     }



    /// <summary>
    /// Maps the building state to a sprite name in the CrossBattle atlas. Any state not listed
    /// returns an empty string.
    /// </summary>
    private string StateName(MapTileBuildingData buildingData)
    {
        string stateName = "";
        MapBuildingState state = buildingData.GetBuildingState();
        if (state == MapBuildingState.Idle)
            stateName = "peace";
        else if (state == MapBuildingState.Atk)
            stateName = "be_attacked";
        else if (state == MapBuildingState.Building)
            stateName = "xiujianzhongBg";
        else if (state == MapBuildingState.Repairing)
            stateName = "repairing";
        else if (state == MapBuildingState.Destory)
            stateName = "destring";
        else if (state == MapBuildingState.Upgrade)
            stateName = "uplving";

        return stateName;
    }


    /// <summary>
    /// 设置资源产出速度与资源图标
    /// </summary>
    private void InitPersonalData(MapTileData _data=null)
    {
        if (_data is MapTileRoleResBuildingData)
        {
            MapTileRoleResBuildingData roleResBuildingData = _data as MapTileRoleResBuildingData;
            // The building type number is read directly as a ResType and picks the icon sprite.
            ResType type = (ResType)roleResBuildingData.BuildingType;
            buildName.text = roleResBuildingData.Name;
            // The raw ResOut attribute at the current level goes through AddAttrModel, together
            // with the resource type from Config.effect, before it is shown.
            production.text = AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(roleResBuildingData.GetAttrValue(roleResBuildingData.Lv, MapBuildingAttributeType.ResOut), (ResType)roleResBuildingData.Config.effect).ToString();

            icon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(type), null, "Ui/Common_New/CommonMat_New");
        }
        else if (_data is MapTileResourceData)
        {
            MapTileResourceData tileResourceData = _data as MapTileResourceData;
            buildName.text = tileResourceData.Name;
            // The icon's resource type is taken from the first entry of the config's output list.
            ResType type = (ResType)(int)tileResourceData.Config.output[0];
            // resource2 tiles show GetLocalAmryCollectSpeedAdditionFortype(0); all other resource
            // tiles show the base collection speed.
            if(tileResourceData.Type == MapInfoType.resource2)
            {
                production.text = tileResourceData.GetLocalAmryCollectSpeedAdditionFortype(0).ToString();
            }
            else
            {   
                production.text = tileResourceData.GetAmryCollectBaseSpeed().ToString();
            }
            
            icon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(type), null, "Ui/Common_New/CommonMat_New");
        }

    }

    /// <summary>
    /// Handler for CrossBattleBuildView_Update; args[0] is the tile that was just chosen. Every
    /// subscribed entry compares the coordinates with its own tile, so one dispatch shows the mark
    /// on the matching entry and hides it on the rest.
    /// </summary>
    void ShowSelect(params object[] args)
    {
        MapTileData data=(MapTileData)args[0];
        // Entries that have not yet received building or resource data ignore the event.
        if (alldata == null)
            return;
        SelectIcon.gameObject.SetActive(data.u == alldata.u && data.v == alldata.v);

    }

    /// <summary>
    /// Dispatches first so the other entries clear their marks. This entry's own ShowSelect runs
    /// during that dispatch if it is subscribed, and the mark is then forced on.
    /// </summary>
    void ShowSelectBtn()
    {
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CrossBattleBuildView_Update, alldata);
        SelectIcon.gameObject.SetActive(true);
    }

    void PointClick()
    {
        // Jumps the map to this entry's tile coordinates, using JustShowSelect as the jump type.
        FunctionGuide.Instance.GuideMapView_Pos(alldata.u, alldata.v,null, MapJumpType.JustShowSelect);
    }





    /// <summary>
    /// _DataP is the tile to show; curData is the currently selected tile and only drives the
    /// selection mark. type chooses which panel is used for building data.
    /// </summary>
    public void InitView(ChooseBuildType type, MapTileData _DataP = null,MapTileData curData=null)
    {
         // The check stops a second subscription when InitView runs again. Because OnDisable
         // unsubscribes, calling this again after re-enabling restores selection updates.
         if (!YKApplication.Instance.GlobalEvent.ContainedEvent(eNameUI.CrossBattleBuildView_Update, ShowSelect))
         {
             YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.CrossBattleBuildView_Update, ShowSelect);
         }
        // When curData is non-null, _DataP is dereferenced here for the coordinate comparison.
        SelectIcon.gameObject.SetActive(curData != null && curData.u == _DataP.u && curData.v == _DataP.v);
        //===个人
        P_panel.SetActive(false);
        //===军团
        A_panel.SetActive(false);
        //===城市
        C_panel.SetActive(false);




        // Every sub-object is hidden so a reused entry shows only the section chosen below.
        ChongCheYingObj.SetActive(false);
        JijieYingObj.SetActive(false);
        LiaoWangShaoObj.SetActive(false);
        LiaoWangTaObj.SetActive(false);
        XunLuoYingObj.SetActive(false);


        InitPublicData(type, _DataP);

        MapTileBuildingData _data=null;
        if (_DataP is MapTileBuildingData)
        {
            _data = _DataP as MapTileBuildingData;
        }
        else if (_DataP is MapTileResourceData)
        {
            // Resource tiles always use the personal panel, whatever type was passed, and return
            // before the type branches.
            MapTileResourceData resourceData = _DataP as MapTileResourceData;
            P_panel.SetActive(true);
            InitPersonalData(resourceData);
            return;
        }


        if (type == ChooseBuildType.personal)
        {
            P_panel.SetActive(true);
            // _data here is building data or null. InitPersonalData only acts when it is a
            // MapTileRoleResBuildingData.
            InitPersonalData(_data);
        }
        else if (type == ChooseBuildType.armygroup)
        {
            A_panel.SetActive(true);
            // Only one sub-object is shown, chosen by effect type. Other effect types leave the
            // army group panel open but empty.
            if (_data.BuildingType == MapBuildingEffectType.SocArmament)
            {
                ChongCheYingObj.SetActive(true);
                AttackRank.text = _data.GetAttrValue(_data.Lv, MapBuildingAttributeType.Area).ToString();
                UseTimes.text = _data.GetAttrValue(_data.Lv, MapBuildingAttributeType.Times).ToString();
                CdTime.text = _data.GetAttrValue(_data.Lv, MapBuildingAttributeType.CD).ToString();
            }
            else if (_data.BuildingType == MapBuildingEffectType.SocMustere)
            {
                JijieYingObj.SetActive(true);
                AffectRank.text = _data.GetAttrValue(_data.Lv, MapBuildingAttributeType.Area).ToString();
                Massbuilsdes.text = _data.Config.describe;
            }
            else if (_data.BuildingType == MapBuildingEffectType.Outposts)
            {
                LiaoWangShaoObj.SetActive(true);
                outposts_des.text = _data.Config.describe;
            }
        }
        else if (type == ChooseBuildType.City)
        {
            C_panel.SetActive(true);
            if (_data.BuildingType == MapBuildingEffectType.WatchTower)
            {
                LiaoWangTaObj.SetActive(true);
                watchtower_des.text = _data.Config.describe;
            }
            else if (_data.BuildingType == MapBuildingEffectType.PatrolTheCamp)
            {
                XunLuoYingObj.SetActive(true);

                PatrolRanl.text = _data.GetAttrValue(_data.Lv, MapBuildingAttributeType.Area).ToString();
                // The patrol cooldown is shown with an "s" suffix; the army group cooldown above
                // has none.
                PatrolCdtimes.text = _data.GetAttrValue(_data.Lv, MapBuildingAttributeType.CD).ToString() + "s";

            }
        }

    }



    /// <summary>
    /// Stops selection updates and the durability refresh. After the entry is re-enabled, both come
    /// back only through another InitView call.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.CrossBattleBuildView_Update, ShowSelect);

        TimerManager.RemoveTimer(HpDes);
    }
}
