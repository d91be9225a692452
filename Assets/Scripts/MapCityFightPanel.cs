/*
 * Shows a floating marker over every tile of a city's square footprint on the map view, with flag,
 * army count and fight tag. SetPanelInfo stores the tile view and city data and then rebuilds the
 * markers through Show. Queue-change events and army-number network messages later refresh single
 * markers through UpdataFloating. Each marker lives in flagDic under its tile key while shown, and
 * moves to flagPoolList for reuse when hidden. The marker on the FloatKey tile also hosts the
 * fight float panel.
 */
using System.Collections.Generic;

using UMM;

using UnityEngine;
using UnityEngine.UI;

using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Components;

public class MapCityFightPanel : MonoSwitch
{
    /// <summary>
    /// The keys are tile strings from MapUtils.UVToStr; a key is removed as soon as its marker goes
    /// back to the pool.
    /// </summary>
    private Dictionary<string, FloatingItemHandler> flagDic; 
    /// <summary>
    /// These hidden markers are reused from index 0 before any new one is instantiated.
    /// </summary>
    private List<FloatingItemHandler> flagPoolList;           
    
    private MapTileTownData data;
    private MSGQueueItemData magquedata;

    private MapTileView mapView;
    /// <summary>
    /// This is the tile at (u+len-1, v-(len-1)), the last tile visited by Show's loops. For type 3
    /// at UV (10,20) it is (12,18). It is null until data is set.
    /// </summary>
    private string FloatKey
    {
        get
        {
            if (data == null)
            {
                return null;
            }
            Dictionary<string, OtherPlayerInfoData> dic = data.CityPiontInfo;
            int len = data.Config.type;
            int u = data.Config.UVCoord[0];
            int v = data.Config.UVCoord[1];
            return MapUtils.UVToStr(u + len - 1, v - (len - 1));
        }
    }
    public override void OnAwake()
    {
        base.OnAwake();
        
        flagDic = new Dictionary<string, FloatingItemHandler>();
        flagPoolList = new List<FloatingItemHandler>();
    }
    protected override void Initialization()
    {
        base.Initialization();

        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueChange);
        GameNetBase.getNet<MapNet>().AddMapCityPointArmyNumChangeListen(UpdateMapCityPointArmyNumChange);
    }

    /// <summary>
    /// args[0] holds the queue type. A MapCityState change rebuilds everything, and a Formation
    /// change refreshes one marker using the army data in args[2]; other types are ignored.
    /// </summary>
    void OnQueueChange(params object[] args)
    {
        if (mapView == null || data == null)
        {
            return;
        }
        MSGQueueType mtype = (MSGQueueType)args[0];

        if (mtype == MSGQueueType.MapCityState)
        {
            SetPanelInfo(mapView, data);
            return;
        }

        if (mtype == MSGQueueType.Formation)
        {
            MapArmyData dat = args[2] as MapArmyData;
            string _key = null;
            if (dat.State == FormationState.Mapcity_Defense)        //留守
            {
                // Defending armies are matched by their end position and returning ones by their
                // start position; the string must equal a flagDic key for any refresh to happen.
                _key = dat.endPosInt.ToString();                 
            }
            else if (dat.State == FormationState.March_GoBack)      //返回
            {
                _key = dat.startPosInt.ToString();                
            }

            if (!string.IsNullOrEmpty(_key) && flagDic.ContainsKey(_key))
            {
                UpdataFloating(_key);
            }

            return;
        }
    }

    public void SetPanelInfo(MapTileView _mapView,MapTileTownData _data)
    {
        data = _data;
        mapView = _mapView;
        // The view and data are stored even when hiding, so a later MapCityState queue change can
        // call SetPanelInfo again with them.
        if (data == null || data.IsAllInFog())
        {
            Hide();
            return;
        }
        
        magquedata = MSGQuequeManager.Inst.GetMSGQueue(data.GetPosInt, MSGQueueType.MapCityState);

        Show();
    }

    void Show()
    {
        // All markers go to the pool first and are taken back tile by tile. For len 2 at (10,20)
        // the order is (10,20), (10,19), (11,20), (11,19).
        HideAllFloating();
        Dictionary<string, OtherPlayerInfoData> dic = data.CityPiontInfo;
        int len = data.Config.type;
        int u = data.Config.UVCoord[0];
        int v = data.Config.UVCoord[1];

        string key = MapUtils.UVToStr(u + len - 1, v - (len - 1));

        for (int i = 0; i < len; i++)
        {
            for (int j = 0; j < len; j++)
            {
                string _key = MapUtils.UVToStr(u + i, v - j);
                if (!flagDic.ContainsKey(_key))
                {
                    CreateFloating(_key);
                }
                UpdataFloating(_key);
            }
        }
    }

    void UpdateMapCityPointArmyNumChange(ErlArray message)
    {
        if (data == null)
        {
            return;
        }

        // Each element is a pair of tile key and army number. Keys without a shown marker still
        // update the data, but UpdataFloating returns early for them.
        for (int i = 0; i < message.Value.Length; i++)
        {
            ErlArray element = message.Value[i] as ErlArray;
            string j = element.Value[0].getValueString();
            int num = GameUtils.Str2Int(element.Value[1].getValueString());
            data.AddCityPiontArmyNum(j,num);
            UpdataFloating(j);
        }
    }

    void CreateFloating(string key)
    {
        Vector2 uv = MapUtils.StrToUV(key);
        TileDataInfo tile = mapView.GetLiveTile((int)uv.x, (int)uv.y);
        // When the tile is not live, no marker is made, so the key stays out of flagDic and later
        // refreshes of it do nothing.
        if (tile == null)
        {
            return;
        }
        Transform tileTfm = tile.transform;

        FloatingItemHandler item = null;
        if (flagPoolList.Count == 0)
        {
            // A new marker is cloned from the sibling "TestShowItem" and registered with
            // AorUIManager to follow the tile transform through the map view camera.
            GameObject testGameObj = transform.parent.Find("TestShowItem").gameObject;

            GameObject obj = GameObject.Instantiate<GameObject>(testGameObj);
            obj.SetActive(true);
            RectTransform objrtm = obj.GetComponent<RectTransform>();
            item = YKApplication.Instance.GetManager<AorUIManager>().AddFloatingUiItem(
                tileTfm, objrtm,
                mapView.viewCamera,
                new Vector2(0, 0),
                Vector3.zero,
                true,100f,false,ScaleModeType.Shrink);
        }
        else
        {
            item = flagPoolList[0];
            item.gameObject.SetActive(true);
            item.FloatingTarget = tileTfm;
            // A pooled marker is pointed at the new tile, and its screen position is recalculated
            // only once it has been initialised.
            if (item.IsInit)
            {
                item.setPostionOnScreen();
            }
            flagPoolList.RemoveAt(0);
        }
        // The base scale is 40 times the menu UI scale; OnScaleChange reapplies the same formula
        // when that scale changes.
        item.ItemScaleDef = 40.0f * MapFuncMenuManage.Inst.UIScale;
        flagDic.Add(key, item);
    }

    public void OnScaleChange()
    {
        if (flagDic == null || flagDic.Count == 0)
        {
            return;
        }
        // The values are copied to a list before the loop, so the loop does not run over the
        // dictionary itself.
        List<FloatingItemHandler> fs = new List<FloatingItemHandler>(flagDic.Values);
        for (int i = 0; i < fs.Count; i++)
        {
            fs[i].ItemScaleDef = 40.0f * MapFuncMenuManage.Inst.UIScale;
        }
    }

    void UpdataFloating(string key)
    {
        if (!flagDic.ContainsKey(key))
        {
            return;
        }
        if (flagDic[key] == null)
        {
            return;
        }
        FloatingItemHandler item = flagDic[key];

        if (data == null)
        {
            return;
        }
        item.name = key;

        Transform flagRoot = item.transform.Find("MapCityPoint");
        AorImage flag = flagRoot.Find("Flag").GetComponent<AorImage>();
        Text num = flagRoot.Find("Flag/Num/Writing").GetComponent<Text>();

        AorImage tagSp = flagRoot.Find("Tag").GetComponent<AorImage>();
        // A key present in CityPiontInfo marks a contested tile, and only then is its owner looked
        // up.
        bool isFgihting = data.CityPiontInfo.ContainsKey(key.ToString());

        flagRoot.gameObject.SetActive(true);
        OtherPlayerInfoData owner = null;
        if (isFgihting)
        {
            owner = data.CityPiontInfo[key.ToString()];
        }
        string path = data.GetPiontFlagName(key.ToString());
        // The tile key is parsed as an integer point for the fog check. The flag needs an unfogged
        // tile and a flag name, while the tag needs only an unfogged tile.
        bool isInMap = MapModel.Inst.IsNotFogPoint(GameUtils.Str2Int(key));
        bool isShowFlag = isInMap && !string.IsNullOrEmpty(path);
        flag.gameObject.SetActive(isShowFlag);
        tagSp.gameObject.SetActive(isInMap);

        if (isShowFlag)
        {
            flag.LoadImage("Ui/MapView/MapView_RGB", path);
            num.text = data.GetPiontArmyNum(key.ToString()).ToString();
        }

        // Green marks a tile held by the player's own guild, matched by army group uid against the
        // player's sociaty uid; every other fighting owner gets red. owner is non-null here
        // because isFgihting is true.
        if (isFgihting && data.State == MapCityState.Fighting)
        {
            string color = "Red";
            if (SociatySystemModel.Inst.HasSociaty() && owner.armyGroupUid.ToString() ==
                SociatySystemModel.Inst.MySociatyData.Uid)
            {
                color = "Green";
            }

            tagSp.LoadImage("Ui/MapView/MapView_RGB", "MapView_TileBg_" + color);
        }
        else
        {
            tagSp.LoadImage();
        }



        Transform t = item.transform.Find("MapCityPoint/CityFightPoint");
        string fk = FloatKey;
        // The active state is changed only when it differs, so only the FloatKey marker shows its
        // CityFightPoint.
        if (t.gameObject.activeSelf != (key == fk))
        {
            t.gameObject.SetActive(key == fk);
        }
        // The corner marker gets the fight panel and is moved last among its siblings, so it draws
        // above the other markers.
        if (key == fk)
        {
            SetFloatFightPanel(data, fk.ToString());
            item.transform.SetAsLastSibling();
        }
       
    }

    private void SetFloatFightPanel(MapTileTownData data,string _key)
    {
        if (!flagDic.ContainsKey(_key.ToString()))
        {
            return;
        }
        Transform pare = flagDic[_key].transform;

        // The panel is shown when the city has a city-state queue by position or a giving-up queue
        // by config id. With neither, any old panel children are cleared.
        MSGQueueItemData city = MSGQuequeManager.Inst.GetMSGQueue(data.GetPosInt, MSGQueueType.MapCityState);
        MSGQueueItemData rescue = MSGQuequeManager.Inst.GetMSGQueue(data.Config.id, MSGQueueType.GivingUpCity);
        Transform tempPare = pare.Find("MapCityPoint/CityFightPoint");
        if (city == null && rescue == null)
        {
            GameUtils.ClearChildren(tempPare);
            return;
        }
        // The callback destroys the new panel if the marker has been renamed meanwhile (pooled as
        // "Hide" or reused for another key), or if a panel child is already present.
        MapCityFightFloatPanel.LoadAndSetPref(tempPare, data, (GameObject obj) =>
        {
            //平复刻后进的，杀掉刚生成的, 同样复刻先进的，杀掉刚生成的
            if (pare.name != _key || tempPare.childCount > 1)
            {
                GameObject.Destroy(obj);
            }
        });
    }

    /// <summary>
    /// This destroys both shown and pooled markers, and is called only from OnDestroy.
    /// </summary>
    private void ClearAllFloating()
    {
        List<string> keys = new List<string>(flagDic.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (flagDic[keys[i]] != null)
            {
                GameObject.Destroy(flagDic[keys[i]].gameObject);
            }
        }
        
        for (int i = 0; i < flagPoolList.Count; i++)
        {
            if (flagPoolList[i] != null)
            {
                GameObject.Destroy(flagPoolList[i].gameObject);
            }
        }
        flagPoolList.Clear();
        flagDic.Clear();
    }
    private void HideAllFloating()
    {
        List<string> keys = new List<string>(flagDic.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            HideFloating(keys[i]);
        }
    }
    public void HideFloating(string key)
    {
        if (!flagDic.ContainsKey(key))
        {
            return;
        }
        FloatingItemHandler item = flagDic[key];
        if (item != null)
        {
            item.gameObject.SetActive(false);
            // Renaming the marker to "Hide" makes a pending SetFloatFightPanel callback see a name
            // mismatch and discard its panel.
            item.name = "Hide";
            flagPoolList.Add(item);
        }
        flagDic.Remove(key);
    }
    public void Hide()
    {
        HideAllFloating();
    }


    protected override void OnDestroy()
    {
        // The event and network listeners are removed before the markers are destroyed.
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnQueueChange);
        GameNetBase.getNet<MapNet>().RemoveMapCityPointArmyNumChangeListen();
        ClearAllFloating();
        base.OnDestroy();
    }
}
