/*
 * Turns pointer input on an EventTrigger into panning and zooming of a 45-degree tile map view,
 * and passes tile show, hide, click, move and scale changes to callbacks and global events.
 * Initialization must run first: it wires the pointer handlers, adds a disabled UITweenSpring that
 * pans the map for drag momentum, and applies the current zoom. The points list holds up to two
 * pressed pointers: one pans, two pinch-zoom, and a single press released without dragging becomes
 * a tile click. Tile coordinates handed out are the base indices minus 10, and LocateToUV adds 10
 * back. Tiles and background are tinted with a night color while the map model is in night mode.
 */
using System.Collections.Generic;
using YoukiaCore;
using UnityEngine.EventSystems;
using MsgStruct;
using YoukiaUnity.App;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;


public class MapTileView : TileMap2DView45R
{
    UITweenSpring moveTween;
    Vector2 scalePoint;
    Vector3 movedPoint;
    /// <summary>
    /// Pressed pointers, capped at two; it is emptied on the DisableEventSystem event because the
    /// matching pointer-up events may then never arrive.
    /// </summary>
    List<PointerEventData> points = new List<PointerEventData>(2);
    EventTrigger tirgger;
    float targetScale;
    bool isClickedMap;
    /// <summary>
    /// Starts at -0.2 so the very first click always passes the 0.2 second gap check in
    /// OnPointerUp.
    /// </summary>
    float lastClickTime = -0.2f;
	public CallBack<int, int> OnMoveCallBack;
	public CallBack<int, int> OnMoveEndCallBack;
    public CallBack OnInitOkCallBack;

	public CallBack<int,int,int> OnShowTileCallBack;
	public CallBack<int,int> OnHideTileCallBack;
	public CallBack<int, int> OnClickTileCallBack;
	public CallBack<float> OnScaleCallBack;
    public System.Func<bool> isShieldDrag;
    /// <summary>
    /// 点击监控鼠标滚轮事件
    /// </summary>
    /// <param name="tirgger"></param>
    public void Initialization(EventTrigger tirgger)
    {
        this.tirgger = tirgger;
        tirgger.triggers = new List<EventTrigger.Entry>();

        GameUtils.AddUnityEvent(tirgger, EventTriggerType.Scroll, OnScrollMouse);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.PointerDown, OnPointerDown);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.PointerUp, OnPointerUp);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.BeginDrag, OnBeginDarg);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.Drag, OnDarg);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.EndDrag, OnEndDarg);

        moveTween = this.gameObject.AddComponent<UITweenSpring>();
        moveTween.enabled = false;
        moveTween.OnCallBack = SetMapPosition2;
        moveTween.OnMoveEndBack = OnMapTweenEnd;
        moveTween.momentumAmount = 0.099999994f;
        moveTween.strength = 8f;
        movedPoint = Vector3.zero;
        SetMapScale(MapZoom);
        // This subscription is removed again in OnDestroy.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.DisableEventSystem, ClearPointersEvent);
    }

    void ClearPointersEvent(params object[] _Args)
    {
        points.Clear();
    }

    protected override void OnInitComplete()
    {
        if (OnInitOkCallBack != null)
        {
            OnInitOkCallBack();
        }
    }

    void OnMapTweenEnd()
    {
        // A zero move with invokeCall set, so OnMoveEndCallBack reports the position where the
        // momentum glide stopped.
        SetMapPosition(Vector3.zero, true);
    }

    public void OnPointerDown(BaseEventData data)
    {
        PointerEventData _data = data as PointerEventData;
        _data.Use();
        // A third or later pointer is ignored, so it can neither pan nor click.
        if (points.Count < 2)
        {
            points.Add(_data);

            if (points.Count >= 2)
            {
                // A second pointer halts the momentum tween so it does not pan the map during a
                // pinch.
                moveTween.enabled = false;
            }

            // Only a lone pointer that pressed directly on the trigger's own object can become a
            // click.
            isClickedMap = points.Count == 1
                && _data.pointerEnter == tirgger.gameObject;
        }
    }

    public void OnPointerUp(BaseEventData data)
    {
        PointerEventData _data = data as PointerEventData;
        _data.Use();
        points.Remove(_data);

		// A click needs every pointer lifted and at least 0.2 s since the last click; a release at
		// 5.1 s after a click at 5.0 s is ignored. The time is also shared with
		// AorButton.lastClickTime.
		if (isClickedMap && points.Count == 0
			&& Time.realtimeSinceStartup - lastClickTime >= 0.2f)
        {
			OnClickMapTile(_data.pressPosition);
			lastClickTime = Time.realtimeSinceStartup;
            AorButton.lastClickTime = lastClickTime;
		}

		isClickedMap = false;
    }

    public void OnBeginDarg(BaseEventData data)
    {
        PointerEventData _data = data as PointerEventData;

        if (points.Contains(_data))
        {
            if (points.Count <= 1)
            {
                // The tween runs during a one-pointer drag to collect momentum, but with
                // IsUseCallBack off it does not move the map until the drag ends.
                moveTween.enabled = true;
                moveTween.Momentum = Vector3.zero;
                moveTween.IsUseCallBack = false;
            }

            // Any drag by a tracked pointer cancels the pending click.
            isClickedMap = false;
        }
        _data.Use();

		Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapDragStart);

    }
   
    public void OnDarg(BaseEventData data)
    {
        PointerEventData _data = data as PointerEventData;

        if (points.Contains(_data))
        {
            if (points.Count >= 2)
            {
                // Pinch zoom compares the current finger distance with the distance at press time,
                // anchored at the midpoint. With a 1000 px wide screen, fingers pressed 200 px
                // apart and now 300 px apart raise the zoom by 100/1000/10 = 0.01 on each drag
                // event.
                float currDistance = MathUtils.GetDistance(points[0].position, points[1].position);
                float lastDistance = MathUtils.GetDistance(points[0].pressPosition, points[1].pressPosition);
                if (lastDistance <= 0)
                {
                    // A zero press distance would divide nothing useful; returning also skips Use
                    // and the OnMapDrag event.
                    return;
                }
                scalePoint = Vector2.Lerp(points[0].position, points[1].position, 0.5f);
                float newScale = MapZoom - (lastDistance - currDistance) / Screen.width / 10;
                SetMapScale(newScale);
            }
            else
            {
                // Momentum is still collected while dragging is shielded, but the map stays put
                // and the early return skips the OnMapDrag event.
                moveTween.LerpMomentum(_data.delta);
				if (isShieldDrag () == true)
				{
					return;
				}
                SetMapPosition(_data.delta);               
            }
        }
        _data.Use();
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapDrag,_data.delta);
    }

    public void OnEndDarg(BaseEventData data)
    {
        PointerEventData _data = data as PointerEventData;

        // With no tracked pointer left, the last delta is applied with the move-end callback, and
        // IsUseCallBack lets the tween glide on the collected momentum.
        if (points.Count == 0)
        {
			if (isShieldDrag () == true)
			{
				return;
			}
            SetMapPosition(_data.delta, true);
            moveTween.IsUseCallBack = true;
        }
        else if (points.Count == 1)
        {
            // When a pinch ends with one pointer still down and zoom is outside 0.75–1.25, the
            // nearer bound is stored in targetScale.
            if (MapZoom > 1.25f)
            {
                targetScale = 1.25f;
            }
            else if (MapZoom < 0.75)
            {
                targetScale = 0.75f;
            }
        }
        _data.Use();
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapDragEnd);
    }

    /// <summary>
    /// 滚轮滚动时
    /// </summary>
    /// <param name="data"></param>
    private void OnScrollMouse(BaseEventData data)
    {
        PointerEventData _data = data as PointerEventData;
        scalePoint = _data.position;
        // The zoom is anchored at the cursor; a scrollDelta.y of 10 adds 0.1 before SetMapScale
        // clamps it.
        SetMapScale(MapZoom + _data.scrollDelta.y / 100);
    }

    /// <summary>
    /// Single-argument wrapper for the tween's callback, so momentum steps never fire
    /// OnMoveEndCallBack.
    /// </summary>
    public void SetMapPosition2(Vector3 delta)
    {
        SetMapPosition(delta);
    }

    /// <summary>
    /// 地图移动
    /// </summary>
    /// <param name="delta"></param>
    public void SetMapPosition(Vector3 delta, bool invokeCall = false)
    {
        // The delta is cut to whole pixels, so a 0.7 px move is dropped; updateBaseData refreshes
        // indexU and indexV before the callbacks read them.
        CameraMoveByPixel((int)delta.x, (int)delta.y);
        updateBaseData();
        if (OnMoveCallBack != null)
        {
            OnMoveCallBack(indexU - 10, indexV - 10);
        }
        movedPoint += delta;
		// updateFunc runs only after the accumulated move passes a quarter of the screen height,
		// e.g. 270 px at 1080 px, and then the tally restarts.
		if (movedPoint.magnitude > Screen.height / 4) {
			updateFunc();
			movedPoint = Vector3.zero;
		}
        if (invokeCall)
        {
            if (OnMoveEndCallBack != null)
            {
                OnMoveEndCallBack(indexU - 10, indexV - 10);
            }
        }
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapPointChange);
    }

    /// <summary>
    /// Unlike SetMapPosition, a jump always calls updateFunc and resets the accumulated move.
    /// </summary>
    public void SetCameraPosition(Vector2 diamond,bool IsWorldPos, bool invokeCall = false)
    {
        if (IsWorldPos)
            viewCameraPos.position = new Vector3(diamond.x, diamond.y, viewCameraPos.localPosition.z);
        else
        viewCameraPos.localPosition = new Vector3(diamond.x,diamond.y, viewCameraPos.localPosition.z);
        updateBaseData();
        updateFunc();
    
        movedPoint = Vector3.zero;
         
        if (OnMoveCallBack != null)
        {
            OnMoveCallBack(indexU - 10, indexV - 10);
        }
        if (invokeCall)
        {
            if (OnMoveEndCallBack != null)
            {
                OnMoveEndCallBack(indexU - 10, indexV - 10);
            }
        }
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapPointChange);
    }


	protected override void DrawTile(GameObject tileGo, int u, int v, int type)
	{
		base.DrawTile(tileGo, u, v, type);
		// Each tile object must have "tile#" and "tilebg#" children; if Find returns null, reading
		// gameObject throws.
		GameObject _child = tileGo.transform.Find ("tile#").gameObject;
        // The tile sprite takes a night color by the gray level of its type, the background sprite
        // the BackGround level; by day both stay white.
        MapNightGrayLevel _nightType = MapUtils.TileDataTypeChangeGrayLevel(type);
        Color _nightColor = Color.white;
        SpriteRenderer _renderer = _child.GetComponent<SpriteRenderer>();
        if (MapModel.Inst.IsNightMap)
                _nightColor = DayAndNightModel.Inst.GetNightCurrColorForMap(_nightType);
            
        if(_renderer != null)
        {
                _renderer.color = _nightColor;
        }
        _child = tileGo.transform.Find ("tilebg#").gameObject;
        _renderer = _child.GetComponent<SpriteRenderer>();
        if (MapModel.Inst.IsNightMap)
            _nightColor = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BackGround);
        if (_renderer != null)
        {
            _renderer.color = _nightColor;
        }
        if (OnShowTileCallBack != null)
        {
			// Listeners get the base indices shifted down by 10, matching the move callbacks.
			OnShowTileCallBack (u - 10, v - 10, type);
        }
    }

    protected override void OnDespawnTile(int u, int v)
    {
        base.OnDespawnTile(u, v);
        if (OnHideTileCallBack != null)
        {
            OnHideTileCallBack(u - 10, v - 10);
        }
    }

    protected override void DrawBackground()
    {
        base.DrawBackground();
        Color _color = Color.white;
        if (MapModel.Inst.IsNightMap)
            _color = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BackGround);

        UpdateBackgroundColor(_color);
    }

    /// <summary>
    /// 设置地图缩放
    /// </summary>
    /// <param name="scale"></param>
    private void SetMapScale(float scale)
    {
        // Zoom is held to 0.9–1.3, so 1.5 becomes 1.3, and the callbacks get the clamped value.
        scale = Mathf.Clamp(scale, 0.9f, 1.3f);
        CameraZoomByScreenPoint(scalePoint, scale);
        if(OnScaleCallBack != null)
        {
            OnScaleCallBack (scale);
        }
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnMapScaleChange, scale);
    }

    /// <summary>
    /// 定位到某一格子坐标
    /// </summary>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public void LocateToUV(int u, int v, bool isLogicUV = true)
    {
        moveTween.enabled = false;
        moveTween.Momentum = Vector3.zero;
        if (isLogicUV)
        {
            // Logic coordinates are shifted into base indices; v is negated into quad space before
            // the diamond conversion.
            u += 10;
            v += 10;
        }
        Vector2 _vec2 = dmCore.QuadToDiamond(new Vector2(u, -v));
        SetCameraPosition(_vec2, false, true);
        
    }

    public void OnClickMapTile(Vector2 screenPos)
    {
        int[] _point;
        // The returned pair is passed on as it is, without the -10 shift used by the other
        // callbacks.
        _point = getLiveTileInScreenPos(screenPos, true);
        if (OnClickTileCallBack != null)
        {
            OnClickTileCallBack(_point[0], _point[1]);
        }
    }

    public void UpdateAllLiveTileColorWithDayAndNight()
    {
        // The keys are copied first so the pool is not enumerated while tiles are recolored.
        List<int> _tileIndexKey = new List<int>(_tileLivePool.Keys);
        for(int i = 0; i < _tileIndexKey.Count; i++)
        {
            TileDataInfo _data = _tileLivePool[_tileIndexKey[i]];
            Color _nightColor = Color.white;
            // The color is worked out again from the tile data, but unlike DrawTile the same color
            // goes to both the tile and background sprites.
            MapNightGrayLevel _nightType = MapUtils.TileDataTypeChangeGrayLevel(GetDataForUV(_data.u, _data.v, true));
            if (MapModel.Inst.IsNightMap)
                _nightColor = DayAndNightModel.Inst.GetNightCurrColorForMap(_nightType);
            UpdateLiveTileColor(_data.gameObject, _nightColor);
        }
    }

    private void UpdateLiveTileColor(GameObject _tileGo, Color _color)
    {
        GameObject _child = _tileGo.transform.Find("tile#").gameObject;
        SpriteRenderer _renderer = _child.GetComponent<SpriteRenderer>();
        if (_renderer != null)
        {
            _renderer.color = _color;
        }
        _child = _tileGo.transform.Find("tilebg#").gameObject;
        _renderer = _child.GetComponent<SpriteRenderer>();
        if (_renderer != null)
        {
            _renderer.color = _color;
        }
    }

    public override void OnDestroy()
    {
        // Unsubscribes so the event no longer reaches a destroyed view.
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.DisableEventSystem, ClearPointersEvent);
        base.OnDestroy();
    }
}
