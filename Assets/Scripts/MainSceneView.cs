/*
 * Runs a pannable, pinch-zoomable main-city scene from UI EventTrigger callbacks. Initialization
 * wires the pointer and drag handlers, finds the scene root, its LookAt transform and camera, and
 * caches the starting field of view. A one-finger drag moves LookAt across the ground, and a
 * UITweenSpring carries momentum after release. Two fingers set targetScale, which LateUpdate
 * springs toward by lowering the field of view. A tap raycasts to pick a building area by collider
 * name. Camera flights run as a DOTween sequence that blocks input until it completes or is
 * rewound, while OnUpdate culls mesh renderers by their distance from the main camera.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.Graphics;
using YoukiaUnity.Profile;
using YoukiaUnity.Scene;
using YoukiaUnity.Scene.Elements;

public class MainSceneView : MonoSwitch
{
    /// <summary>
    /// Static gate read by OnPointerUp before a tap is handled; set by
    /// Disable/EnableMajorCityControll and reset to true in OnDestroy.
    /// </summary>
    public static bool IsMainSceneCanClick = true;

	private enum TouchType
	{
		None,		//非点击状态
		Click,		//触碰状态
		Move,		//拖动状态
		Scale		//捏图状态
	}

	private AorUIManager mManager;

    private EventTrigger tirgger;
    private UITweenSpring moveTween;
    private Vector2 scalePoint;
    private float defaultZoom;
    private float scaleZoom;
    private float targetScale;
    private TouchType touchType = TouchType.None;
    public GameObject scene;
    public Transform lookat;
    public Camera sceneCamera;
    /// <summary>
    /// Holds at most two pointers, because OnPointerDown adds only while Count &lt; 2; any pointer
    /// up clears it, so lifting one finger of a pinch drops both.
    /// </summary>
    private List<PointerEventData> points = new List<PointerEventData>(2);
    private static bool mIsInCameraMove = false;
    public static bool IsInCameraMove
    {
        get
        {
            return mIsInCameraMove;
        }
        // MainSceneViewMoveFinish is dispatched only on a true-to-false change, so setting false
        // twice in a row dispatches once.
        set
        {
            if(mIsInCameraMove != value)
            {
                mIsInCameraMove = value;                
                if(!value)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.MainSceneViewMoveFinish);
                }
            }
        }
    }

    /// <summary>
    /// Must run before any pointer event or camera call, because every handler uses tirgger,
    /// moveTween, lookat and sceneCamera assigned here; it also replaces the trigger's entry list,
    /// discarding entries already on it.
    /// </summary>
    public void Initialization()
    {
        mManager = YKApplication.Instance.GetManager<AorUIManager>();
        tirgger = GetComponent<EventTrigger>();
        tirgger.triggers = new List<EventTrigger.Entry>();
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.PointerDown, OnPointerDown);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.PointerUp, OnPointerUp);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.BeginDrag, OnBeginDarg);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.Drag, OnDarg);
        GameUtils.AddUnityEvent(tirgger, EventTriggerType.EndDrag, OnEndDarg);
        moveTween = gameObject.AddComponent<UITweenSpring>();
        moveTween.enabled = false;
        // The spring's output goes back through SetMapPosition, so coasting stays inside the same
        // pan bounds as dragging.
        moveTween.OnCallBack = SetMapPosition;
        moveTween.momentumAmount = 0.099999994f;
        moveTween.strength = 8;
        SceneManager sceneManager = YKApplication.Instance.GetManager<SceneManager>();
        scene = Demo.Stage.MainStage.MainStageScene.SceneRoot;
        scene.transform.localPosition = new Vector3(10000, 0);
        lookat = scene.transform.Find("LookAt");
        sceneCamera = lookat.Find("Main Camera").GetComponent<Camera>();
        // Kept so MapCameraFCPAndFOVPlayBack can restore the camera's angles after rewinding.
        mCameraEuler = sceneCamera.transform.eulerAngles;
        lookat.localPosition = Vector3.zero;
        // Zoom is applied as fieldOfView = defaultZoom - scaleZoom, so this is the zero-zoom
        // baseline.
        defaultZoom = sceneCamera.fieldOfView;
        getRenderObj();

        YKApplication.Instance.GlobalEvent.AddEvent(eName.DisableEventSystem, ClearPointersEvent);
    }

    /// <summary>
    /// Builds a full-screen, near-transparent image parented beside this view; a pointer up on it
    /// dispatches GuideMainSceneClickMask, and DestroyShowClickMask removes the mask last created
    /// here.
    /// </summary>
    public Transform ShowClickMask()
    {
        mClickMask = new GameObject("ClickMask");
        mClickMask.transform.SetParent(transform.parent,false);
        RectTransform rect = mClickMask.AddComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        mClickMask.AddComponent<Image>().color = new Color(1, 1, 1, 1 / 255f);
        EventTrigger trigger = mClickMask.AddComponent<EventTrigger>();
        trigger.triggers = new List<EventTrigger.Entry>();
        GameUtils.AddUnityEvent(trigger,EventTriggerType.PointerUp,(BaseEventData _Data)=>
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideMainSceneClickMask);
        });
        return mClickMask.transform;
    }

    public void DestroyShowClickMask()
    {
        if(mClickMask != null)
        {
            Destroy(mClickMask);
        }
    }

    //关闭操作
    public void DisableMajorCityControll()
    {
        if (tirgger != null)
        {
            tirgger.enabled = false;
        }
        IsMainSceneCanClick = false;
    }
    //响应操作
    public void EnableMajorCityControll()
    {
        tirgger.enabled = true;
        IsMainSceneCanClick = true;
    }

    //事件处理
    private void ClearPointersEvent(params object[] _Args)
    {
        points.Clear();
        targetScale = 0;
    }

    private void OnPointerDown(BaseEventData data)
    {
        PointerEventData eventData = data as PointerEventData;
        eventData.Use();

        // Only presses that land on the trigger's own object count; the first sets Click, and the
        // second turns the pan spring off so momentum does not run during a pinch.
        if (eventData.pointerEnter == tirgger.gameObject && points.Count < 2)
        {
            points.Add(eventData);
            if (points.Count == 1)
            {
                touchType = TouchType.Click;
            }
            else if (points.Count >= 2)
            {
                moveTween.enabled = false;
            }
        }
    }

    private void OnPointerUp(BaseEventData data)
    {
        PointerEventData eventData = data as PointerEventData;
        eventData.Use();

        points.Clear();
        // A tap fires only if the gesture never became Move or Scale, clicks are allowed, and at
        // least 0.2 s of real time passed since the last tap (taps at 1.00 s and 1.15 s: the
        // second is ignored); the time is shared with AorButton.
        if (touchType == TouchType.Click && points.Count == 0 && IsMainSceneCanClick && Time.realtimeSinceStartup - lastClickTime >= 0.2f)
        {
            OnClickScene(eventData.pressPosition);
            lastClickTime = Time.realtimeSinceStartup;
            AorButton.lastClickTime = lastClickTime;
        }

    }
    /// <summary>
    /// With one tracked pointer, the spring is re-armed with zero momentum and its callback off, so
    /// the drag sets the position directly while beginPoint anchors the drag on the "devel" ground;
    /// a second pointer switches to Scale.
    /// </summary>
    private void OnBeginDarg(BaseEventData data)
    {
        PointerEventData eventData = data as PointerEventData;

        if (points.Contains(eventData))
        {
            if (points.Count <= 1)
            {
                moveTween.enabled = true;
                moveTween.Momentum = Vector3.zero;
                moveTween.IsUseCallBack = false;
                beginPoint = GetScenePoint(eventData.position, true);
                touchType = TouchType.Move;
            }
            else
            {
                touchType = TouchType.Scale;
            }
        }
        // Any drag start deselects the current building area.
        mGameController.ClickNoBuildingArea();
        data.Use();
    }
    private void OnDarg(BaseEventData data)
    {
        PointerEventData eventData = data as PointerEventData;
        if (points.Contains(eventData))
        {
            if (points.Count >= 2)
            {
                // Zoom comes from the change in finger spacing: pressed 200 px apart and now 300
                // px gives (300-200)/10 = 10, clamped to [-15, 25]; a press spacing of zero is
                // skipped.
                float distance = MathUtils.GetDistance(points[0].position, points[1].position);
                float pressDistance = MathUtils.GetDistance(points[0].pressPosition, points[1].pressPosition);

                if (pressDistance <= 0)
                {
                    return;
                }

                scalePoint = Vector2.Lerp(points[0].position, points[1].position, .5f);
                targetScale = Mathf.Clamp((distance - pressDistance) / 10,-15,25);
            }
            else if (touchType == TouchType.Move)
            {
                SetMapPosition(eventData);
            }
        }
        data.Use();
    }
    private void OnEndDarg(BaseEventData data)
    {
        PointerEventData eventData = data as PointerEventData;
        // OnPointerUp has already emptied points here, so a pan release applies a last position
        // and turns on the spring callback, letting the remaining momentum keep moving the map.
        if (touchType == TouchType.Move && points.Count == 0)
        {
            SetMapPosition(eventData);
            moveTween.IsUseCallBack = true;
        }
        touchType = TouchType.None;
        data.Use();
    }
    //移动地图位置
    private void SetMapPosition(PointerEventData eve)
    {
        // Vector3.zero means "no ground hit", both for the drag anchor and for the current point,
        // so a real hit at the origin is treated the same way.
        if (beginPoint.Equals(Vector3.zero))
        {
            return;
        }

        Vector3 endPose = GetScenePoint(eve.position, true);
        if (endPose.Equals(Vector3.zero))
        {
            return;
        }
        // The ground-plane offset from the anchor is clamped to ±50 per axis, and the momentum is
        // scaled by (scaleZoom+100)/100; at scaleZoom 20 that is 1.2 times the offset.
        Vector3 offset = new Vector3(beginPoint.x - endPose.x, 0, beginPoint.z - endPose.z);
        offset.x = Mathf.Clamp(offset.x, -50, 50);
        offset.z = Mathf.Clamp(offset.z, -50, 50);
        SetMapPosition(offset);
        moveTween.LerpMomentum(offset * ((scaleZoom + 100)/100));
    }

    /// <summary>
    /// Keeps LookAt strictly inside x (-150, 160) and z (-280, 190): an axis that would leave the
    /// range keeps its old value, and while coasting that axis's momentum is zeroed; y is forced to
    /// 0.
    /// </summary>
    private void SetMapPosition(Vector3 offset)
    {
        if (this == null || lookat == null)
        {
            return;
        }
        float minx = -150f;
        float maxx = 160;

        float minz = -280f;
        float maxz = 190f;
        Vector3 startPose = lookat.localPosition;
        Vector3 endPose = startPose + offset;

        // Example: x at 155 with offset 10 gives 165 ≥ 160, so x stays 155.
        if (endPose.x <= minx || endPose.x >= maxx)
        {
            endPose.x = startPose.x;
            //反弹
            if (moveTween.enabled)
            {
                if(moveTween.IsUseCallBack)
                {
                    moveTween.Momentum.x = 0;
                }
            }
        }

        if (endPose.z <= minz || endPose.z >= maxz)
        {
            endPose.z = startPose.z;
            //反弹
            if (moveTween.enabled)
            {
                if (moveTween.IsUseCallBack)
                {
                    moveTween.Momentum.z = 0;
                }
            }
        }
        endPose.y = 0;

        if (endPose.Equals(startPose))
        {
            return;
        }

        lookat.localPosition = endPose;
    }

    /// <summary>
    /// Blocks all input, then moves LookAt and tweens far clip, field of view and rotation
    /// together; distances under 100 shorten the time proportionally (distance 50, duration 2 gives
    /// 1); _CameraEulerX of -400 keeps the current x angle, and y is always -180.
    /// </summary>
    public void SetMapCameraFCPAndFOV(Vector3 _Position, float _CameraFCP, float _CameraFOV, int _CameraEulerX, float _Duration, CallBack _CallBack = null, bool _IsCanInteractiveOnComplete = true)
    {
        IsInCameraMove = true;
        //重置场景点和鼠标点
        points.Clear();
        targetScale = 0;
        moveTween.enabled = false;
        tirgger.enabled = false;
        AorButton.IsDisableAllBtn = true;
        mManager.CanRaycast = false;

        Vector3 sourcePos = lookat.position;
        float distence = Vector3.Distance(lookat.position, _Position);
        _Duration = distence >= 100 ? _Duration : ((distence / 100f) * _Duration);

        float cameraEulerXValues = _CameraEulerX == -400 ? sceneCamera.transform.eulerAngles.x : _CameraEulerX;
        Vector3 cameraEuler = new Vector3(cameraEulerXValues, -180, 0f);

        // The previous sequence is marked for auto-kill because its reference is replaced next;
        // the new one is kept alive after completion so MapCameraFCPAndFOVPlayBack can still play
        // it backwards.
        mySequence.SetAutoKill(true);     //自动回收

        mySequence = DOTween.Sequence();
        mySequence.SetAutoKill(false);
        mySequence.OnComplete(() =>
        {
            tirgger.enabled = _IsCanInteractiveOnComplete;
            mManager.CanRaycast = _IsCanInteractiveOnComplete;
            AorButton.IsDisableAllBtn = !_IsCanInteractiveOnComplete;

            if (_CallBack != null)
            {
                _CallBack();
                _CallBack = null;
            }
            IsInCameraMove = false;
        });
        mySequence.Append(lookat.DOMove(_Position, _Duration))
            .Insert(0.0f, sceneCamera.DOFarClipPlane(_CameraFCP, _Duration));
        mySequence.Insert(0.0f, sceneCamera.DOFieldOfView(_CameraFOV, _Duration))
            .Insert(0.0f, sceneCamera.transform.DOLocalRotate(cameraEuler, _Duration));
    }

    /// <summary>
    /// Reverses the most recent flight, so SetMapCameraFCPAndFOV must have run first; on rewind,
    /// input is restored and the camera angles cached in Initialization are put back, and only then
    /// may the sequence be killed.
    /// </summary>
    public void MapCameraFCPAndFOVPlayBack()
    {
        IsInCameraMove = true;
        moveTween.enabled = false;
        tirgger.enabled = false;
        mManager.CanRaycast = false;
        AorButton.IsDisableAllBtn = true;

        mySequence.OnRewind(() =>
        {
            tirgger.enabled = true;
            mManager.CanRaycast = true;
            IsInCameraMove = false;
            AorButton.IsDisableAllBtn = false;

            sceneCamera.transform.eulerAngles = mCameraEuler;
        });
        mySequence.PlayBackwards();

        mySequence.SetAutoKill(true);     //自动回收
    }

    //获取场景内坐标
    private Vector3 GetScenePoint(Vector2 screenPoint, bool hitDevel = false)
    {
        // Returns Vector3.zero when nothing suitable is hit; with hitDevel only a collider named
        // "devel" is accepted, otherwise the first hit of any name.
        Ray ray = sceneCamera.ScreenPointToRay(screenPoint);
        RaycastHit hit = new RaycastHit();

        if (!FindCollider(ref ray, ref hit, hitDevel ? "devel" : null))
        {
            return Vector3.zero;
        }
        Vector3 worldPoint = sceneCamera.WorldToScreenPoint(hit.point);
        return sceneCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, worldPoint.z));
    }

    /// <summary>
    /// Each hit collider with another name is disabled and the ray is cast again, and colliders are
    /// re-enabled as the recursion unwinds, so recursion depth equals the number of blocking
    /// colliders.
    /// </summary>
    private bool FindCollider(ref Ray ray, ref RaycastHit hit, string colliderName)
    {
        if (Physics.Raycast(ray, out hit))
        {
            Collider col = hit.collider;
            if (colliderName == null || col.name.Equals(colliderName))
            {
                return true;
            }
            col.enabled = false;
            bool tmpl = this.FindCollider(ref ray, ref hit, colliderName);
            col.enabled = true;

            return tmpl;
        }

        return false;
    }

    //scale计算 LateUpdate
    private void LateUpdate()
    {
        // Springs scaleZoom toward targetScale at strength 2 on unscaled time and stops once a
        // step is 0.01 or less; while it runs, the ground under scalePoint is sampled before and
        // after each FOV change, and LookAt is shifted by that difference when it reaches 0.5.
        if (targetScale != 0)
        {
            float next = MathUtils.SpringLerp(scaleZoom, targetScale, 2, Time.unscaledDeltaTime);
            float durationDistance = Mathf.Abs(scaleZoom - next);

            if (durationDistance > 0.01f)
            {
                //设置锚点
                Vector3 currentPos = GetScenePoint(scalePoint);
                currentPos.y = 0;
                scaleZoom = next;
                sceneCamera.fieldOfView = defaultZoom - next;
                //计算偏差
                Vector3 nextPos = GetScenePoint(scalePoint);
                nextPos.y = 0;
                if (Vector3.Distance(currentPos, nextPos) >= 0.5)
                {
                    SetMapPosition(nextPos - currentPos);
                }
            }
            else
            {
                targetScale = 0;
            }
        }
    }

    //开始进行射线检测
    private void OnClickScene(Vector2 screenPos)
    {
        Ray ray = sceneCamera.ScreenPointToRay(screenPos);
        RaycastHit hit = new RaycastHit();
        if (!Physics.Raycast(ray, out hit, 300))
        {
            return;
        }
        //判断点击了那个区域
        if (mGameController != null)
        {
            int index = 0;

            if (int.TryParse(hit.collider.gameObject.name, out index))
            {
                //点击建筑区域但是还没有开启此区域
                if(BuildingManager.Inst.GetMatchBuildingAreaModel(index) == null)
                {
                    mGameController.ClickNoBuildingArea();
                }
                else if (mGameController.IsCircleSelectBuildingAndShow(index))
                {
                    mGameController.ClickNoBuildingArea();
                }
                else
                {
                    FunctionGuide.Instance.GuideBuildingAreaAndOpenCircleFunction(index);
                }
                return;
            }
            else
            {
                //取消选中建筑
                mGameController.ClickNoBuildingArea();
                return;
            }
        }
    }
	
	/// <summary>
	/// Mesh优化
	/// </summary>
    MeshRenderer[] MeshRenders;
    /// <summary>
    /// Collects each MeshRenderer under "QuadTreeUnit"-tagged objects once, skipping duplicates;
    /// objects tagged after Initialization are not included.
    /// </summary>
    void getRenderObj()
    {
        //查找所有 带有 tag 为 "QuadTreeUnit" 的游戏对象。
        GameObject[] gs = GameObject.FindGameObjectsWithTag("QuadTreeUnit");
        List<MeshRenderer> renderlist = new List<MeshRenderer>();
        for (int i = 0; i < gs.Length; i++)
        {
            MeshRenderer[] render = gs[i].GetComponentsInChildren<MeshRenderer>();
            for (int j = 0; j < render.Length; ++j)
            {
                if (renderlist.Contains(render[j]) == false)
                {
                    renderlist.Add(render[j]);
                }
            }
        }
        MeshRenders = renderlist.ToArray();
    }
    public MainGameController mGameController;
    /// <summary>
    /// Ground anchor for a one-finger drag; zero means no anchor.
    /// </summary>
    Vector3 beginPoint;
    Vector3 oldPos;
	float lastClickTime;
    protected override void OnUpdate()
    {
        base.OnUpdate();
        Camera mainCamera = YKApplication.Instance.GetManager<GraphicsManager>().MainCamera;
        if (scene == null || mainCamera == null)
        {
            return;
        }

        // Culling runs only when the GraphicsManager's main camera has moved: renderers with
        // squared distance 180000 or more (about 424 units) are hidden, and the rest are shown.
        if (oldPos != mainCamera.transform.position)
        {
            oldPos = mainCamera.transform.position;
            for (int i = 0; i < MeshRenders.Length; i++)
            {
                float iSqre = (mainCamera.transform.position - MeshRenders[i].transform.position).sqrMagnitude;
                if (iSqre >= 180000.0f)
                {
                    MeshRenders[i].enabled = false;
                }
                else
                {
                    MeshRenders[i].enabled = true;
                }
            }
        }
    }

    //销毁时调用
    protected override void OnDestroy()
    {
        // Resets the static click flag so a later instance starts clickable, and unsubscribes the
        // DisableEventSystem handler.
        moveTween.enabled = false;
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.DisableEventSystem, ClearPointersEvent);
        IsMainSceneCanClick = true;
        base.OnDestroy();
    }

    /// <summary>
    /// Shared by SetMapCameraFCPAndFOV, which builds it, and MapCameraFCPAndFOVPlayBack, which
    /// rewinds it.
    /// </summary>
    private Sequence mySequence;   //定义一个动画序列
    private Vector3 mCameraEuler;
    private GameObject mClickMask;
}
