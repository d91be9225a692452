/*
 * Draws one army's march line on the map and moves an army object from its start tile to its end
 * tile so that it arrives at the end time. SetData computes both world end points and the
 * remaining time in milliseconds. It then builds or repositions the army object, and creating it
 * dispatches a CreateLine event. Start launches a coroutine that calls Update_test each frame;
 * that method only works after SetData has set Data. Update_test steps the army toward the end and
 * destroys the object on arrival, and OnDestroy hides a related function menu and dispatches
 * DestroyLine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Basic;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.Resource;





/// <summary>
/// 行军线渲染器
/// </summary>
public class MapLineRender : MonoBehaviour
{
    public MapArmyData Data
    {
        get { return data; }
        private set { data = value; }
    }
    MapArmyData data;
    public GameObject armyObj;
    public int armyObjScale;
    FloatingItemHandler floatingCollider;
    MapTileView mapView;
    int startTileSize;
    int endTileSize;
    Vector2 beginPos;
    Vector2 endPos;
    /// <summary>
    /// Per-frame check; when it returns true for this line's data the camera follows the army.
    /// </summary>
    public Func<MapArmyData, bool> isOpenFunc;

    #region 行军线图片
    public const string GreenLine = "Textures/Map/Line_Green";
    public const string BlueLine = "Textures/Map/Line_Blue";
    public const string RedLine = "Textures/Map/Line_Red";
    #endregion

    bool IsLoadMaterialTexturEnd;
    /// <summary>
    /// 是否是不同的线?
    /// </summary>
    bool IsDiffentLine = false;
    Texture _MainTexture;
    bool needPlayedAudio;
    FrameWork.FResourceRef objRef;

    void Awake()
    {
        transform.position = Vector3.zero;
        IsLoadMaterialTexturEnd = false;
    }

    void Start()
    {
        StartCoroutine(iEUpdate());
    }

    public void SetData(MapTileView _mapView, MapArmyData _data, CallBack OnArmyClick, Func<MapArmyData, bool> _isOpenFunc = null)
    {
        YoukiaCore.Log.Info(string.Format("设置了行军线:{0}\n玩家Uid:{1}\n部队id:{2}\n起点:{3}\n终点:{4}\n开始时间:{5}\n当前时间:{6}\n结束时间:{7}\n",
            _data.ServerState,
            _data.userUid,
            _data.armySid,
            _data.startPos,
            _data.endPos,
            _data.startTime,
            TimeKit.GetSecondTime(),
            _data.endTime));

        // Lines with no duration, no distance or a stationary state are not drawn, and their
        // object is removed immediately.
        if (
            _data.endTime == -1 ||
            _data.State == FormationState.Collect ||
            _data.State == FormationState.HelpDefense ||
            _data.State == FormationState.Mapcity_Defense ||
            _data.State == FormationState.Map_Explore ||
            _data.startPos == _data.endPos ||
            _data.endTime == _data.startTime)
        {
            DestroyImmediate(gameObject);
            return;
        }
        IsStart = false;
        if (MapModel.Inst.DummyMap)
        {
            needPlayedAudio = _data.needPlaySound;
        }
        else
        {
            // Sound plays only for the player's own marching army whose start time has not passed
            // yet.
            needPlayedAudio = _data.IsMineArmy && _data.State == FormationState.March && _data.startTime >= TimeKit.GetSecondTime();
        }

        IsDiffentLine = Data == null || Data.State != _data.State || _data.startPos != Data.startPos || _data.endPos != Data.endPos;


        this.Data = _data;
        this.mapView = _mapView;
        this.isOpenFunc = _isOpenFunc;
        beginPos = mapView.getWorldPosByUVIndex((int)Data.startPos.x, (int)Data.startPos.y);
        startTileSize = MapUtils.GetMapInfoTypeSize(Data.startPosType);
        endTileSize = MapUtils.GetMapInfoTypeSize(Data.endPosype);

        // On a return march the two sizes are exchanged, so the start-type size offsets the end
        // point and the end-type size offsets the start.
        if (_data.State == FormationState.March_GoBack)
        {
            var temp = startTileSize;
            startTileSize = endTileSize;
            endTileSize = temp;
        }


        if (_data.IsExploreMarchBackLine())
            startTileSize = MapTownModel.Inst.TownDataS[_data.endPosInfo].config.type;

        // Multi-tile targets are raised by half a tile per extra size; with a tile height of 1 and
        // size 3 the point moves up by 1.
        beginPos.y += (mapView.tileSize.y * 0.5f * (startTileSize - 1));

        endPos = mapView.getWorldPosByUVIndex((int)Data.endPos.x, (int)Data.endPos.y);

        if (_data.IsExploreMarchLine())
            endTileSize = MapTownModel.Inst.TownDataS[_data.endPosInfo].config.type;

        endPos.y += (mapView.tileSize.y * 0.5f * (endTileSize - 1));

        // Times are in seconds and leftTime is kept in milliseconds: 20 seconds left gives 20000.
        leftTime = (Data.endTime - TimeKit.GetSecondTime()) * 1000;

        CreateArmy(OnArmyClick);
    }

    string LinePicPath
    {
        get
        {
            // Own armies get the green line, friendly ones the blue line, and all others the red
            // line.
            if (this.Data.IsMineArmy || this.Data.ArmyAttribute == MapArmyData.ArmyAtrr.Mine)
            {
                return GreenLine;
            }
            else if (this.Data.IsFriendArmy || this.Data.ArmyAttribute == MapArmyData.ArmyAtrr.Fri)
            {
                return BlueLine;
            }
            else
            {
                return RedLine;
            }
        }
    }

    public void LoadLineMaterialPic(Action call = null)
    {
        var rend = GetComponent<LineRenderer>();

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(LinePicPath, (obj) =>
        {
            objRef = obj as FrameWork.FResourceRef;
            if (obj == null)
                return;
            _MainTexture = objRef.Asset as Texture;

            // Unity reports a destroyed component as null, so a load that finishes after this line
            // is gone releases its keeper object instead of setting the texture.
            if (this == null)
            {
                GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }

            rend.material.SetTexture("_MainTex", _MainTexture);
            IsLoadMaterialTexturEnd = true;
        });
        // call runs as soon as the load is requested, without waiting for the texture callback.
        if (call != null)
            call();
    }

    public void SetPosition(Vector3 position1, Vector3 position2)
    {
    }

    void CreateArmy(CallBack click)
    {
        if (armyObj == null)
        {
            // The army is created only once per line; later SetData calls only move it via
            // SetArmy.
            armyObj = new GameObject("armyObj");
            armyObj.transform.SetParent(transform);
            SetArmy(click, IsDiffentLine);

            var animPath = GetAnimDirection();

            Camera gameCamera = null;
            gameCamera = mapView.viewCamera;
            Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.CreateLine, data, armyObj, gameCamera, animPath, mapView);
        }
        else
        {
            SetArmy(click, IsDiffentLine);
        }
    }

    void SetArmy(CallBack click, bool NeedInitPos)
    {
        if (NeedInitPos)
        {
            leftTime = (Data.endTime - TimeKit.GetSecondTime()) * 1000;
            // Remaining time is capped at the full march time, so a march that has not started is
            // placed at the start point.
            if (leftTime > Data.NeedTime * 1000)
                leftTime = Data.NeedTime * 1000;

            // Fraction travelled is (distance - whole seconds left * speed) / distance. With
            // distance 100, speed 2 and 30000 ms left, that is (100 - 60) / 100 = 0.4 of the way.
            var s = ((float)Data.MoveDistance - (int)(leftTime / 1000) * Data.RunSpeed) / (float)Data.MoveDistance;
            armyObj.transform.position = Vector2.Lerp(beginPos, endPos, s);
        }
    }

    /// <summary>
    /// 在某个时间线上的坐标
    /// </summary>
    /// <returns></returns>
    public int GetNowArmyPos()
    {
        // Returns 0 while no army object exists; otherwise the tile under the army, packed into
        // one int.
        if (armyObj == null)
            return 0;

        var arr = mapView.getLiveTileInWorldPos(armyObj.transform.position);
        return MapUtils.UVToInt(arr[0], arr[1]);
    }

    public string GetAnimDirection()
    {
        // The y index is negated before the conversion to diamond coordinates; each extra tile
        // size lifts the point by 0.63.
        Vector3 endUIPos = (mapView.dmCore.QuadToDiamond(new Vector2((int)Data.endPos.x, -(int)Data.endPos.y)));
        Vector3 beginUIPos = (mapView.dmCore.QuadToDiamond(new Vector2((int)Data.startPos.x, -(int)Data.startPos.y)));
        beginUIPos += Vector3.up * 0.63f * (startTileSize - 1);
        endUIPos += Vector3.up * 0.63f * (endTileSize - 1);

        Vector2 dir = (endUIPos - beginUIPos).normalized;
        // Halving x before picking one of 16 direction names fits the diamond map's wide aspect.
        dir.x /= 2f;
        // The name format has two entries: index 1 is used on the night map and index 0 otherwise.
        var dirName = Data.Config.animNameFormatStr[MapModel.Inst.IsNightMap ? 1 : 0];
        return string.Format(dirName, GameUtils.GetMapArmyDirectionName(dir, 16, 45f));
    }


    void CreateFloatingCollide(Transform trans, CallBack click)
    {
        // Only armies marked as the player's own get a clickable overlay.
        if (data.ArmyAttribute != MapArmyData.ArmyAtrr.Mine)
            return;

        if (floatingCollider == null)
        {
            var go = new GameObject();
            go.name = "armyFloatingCollider";
            var rt = go.AddComponent<RectTransform>();
            var img = go.AddComponent<AorImage>();
            // Nearly transparent, so the 128 by 128 button is practically invisible yet still a UI
            // element that can be clicked.
            img.Alpha = 2f / 255f;
            rt.sizeDelta = new Vector2(128, 128);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            var btn = go.AddComponent<AorButton>();
            floatingCollider = YKApplication.Instance.GetManager<AorUIManager>()
                                             .AddFloatingUiItem(trans, rt, mapView.viewCamera, Vector2.zero, Vector3.zero, isFloatingBig: true, scale: 40f, isRestrict: false, scaleMode: ScaleModeType.Normal);
        }

        floatingCollider.gameObject.SetActive(IsStartMove());
        var button = floatingCollider.gameObject.GetComponent<AorButton>();
        // Listeners are cleared first so repeated calls leave a single click handler.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => { click(); });
    }

    IEnumerator iEUpdate()
    {
        // Runs every frame until the object is destroyed, which stops its coroutines.
        while (true)
        {
            Update_test();
            yield return null;
        }
    }

    bool IsStart = false;


    public void Update_test()
    {

        if (this == null || this.Data == null)
            return;

        if (armyObj != null)
        {
            if ((isOpenFunc != null) && isOpenFunc(Data))
            {
                // All components equal to -1 is the position set when the step below yields NaN,
                // and the camera is not moved there.
                if (armyObj.transform.position != Vector3.one * -1)
                    mapView.SetCameraPosition(armyObj.transform.position, true);
            }

            if (!IsStart)
            {
                IsStart = IsStartMove();
                armyObj.SetActive(IsStart);
                if (floatingCollider != null)
                {
                    floatingCollider.gameObject.SetActive(IsStart);
                }
                if (IsStart)
                {
                    // Zeroing temp and deltaTime makes the first moving frame a no-op step:
                    // leftTime stays as is and the lerp factor is 0.
                    temp = 0;
                    deltaTime = 0;
                }
                else
                    return;
            }

            if (needPlayedAudio)//这一帧需要播放声音
            {
                needPlayedAudio = false;
                GameAudioManager.Inst.PlaySoundWithConfigID(10);
            }

            // temp is non-zero only after a moving frame has completed, so elapsed time is
            // subtracted from the second moving frame on.
            if (temp > 0)
            {
                deltaTime = Time.deltaTime * 1000f;
                leftTime -= (int)deltaTime;

            }


            // Moves the share of the remaining distance equal to the frame's share of the
            // remaining time. With 1000 ms left and a 20 ms frame, the army covers 2% of the gap,
            // so it reaches the end when leftTime runs out.
            tempArmyPos = Vector2.Lerp(armyObj.transform.position, endPos, deltaTime / leftTime);

            // A factor of 0 / 0 gives NaN, and the position falls back to -1 on every axis.
            if (float.IsNaN(tempArmyPos.x))
            {
                tempArmyPos = Vector3.one * -1;
            }
            armyObj.transform.position = tempArmyPos;

            // The line ends when time runs out, when the step would overshoot, or when the army is
            // within 0.05 units of the end.
            if (leftTime < 0 || deltaTime / leftTime > 1 || Vector3.Magnitude((Vector2)armyObj.transform.position - endPos) <= 0.05f)
            {
                DestroyImmediate(this.gameObject);
                return;
            }

            temp = TimeKit.CurrentTimeMillis();

            if (floatingCollider != null)
            {
                floatingCollider.FloatingTarget = armyObj.transform;
                // Keeps the click overlay first among its siblings and attached to the moving
                // army.
                floatingCollider.transform.SetAsFirstSibling();
            }
        }
    }

    public void OnDestroy()
    {
        if (floatingCollider != null)
            GameObject.Destroy(floatingCollider.gameObject);

        // A function menu opened for this army is closed together with its line.
        if (MapFuncMenuManage.Inst.IsOpenArmyFuncMenu(Data))//如果该行军线是菜单开启的，关闭
        {
            MapFuncMenuManage.Inst.HideFuncMenu(true);
        }
        objRef = null;
        Destroy(armyobj);
        Main.Inst.GlobalEvent.DispatchEvent(MapLineEventType.DestroyLine, data);
        StopCoroutine(iEUpdate());
    }

    bool IsStartMove()
    {
        return true;
    }
    GameObject armyobj;
    /// <summary>
    /// Milliseconds until arrival; reduced each frame by the frame time.
    /// </summary>
    long leftTime;
    float deltaTime;
    /// <summary>
    /// Timestamp of the last moving frame in milliseconds; zero means no frame has moved yet.
    /// </summary>
    long temp;
    Vector3 tempArmyPos;
}
