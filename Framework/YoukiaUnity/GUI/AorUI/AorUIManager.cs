using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.Resource;

namespace YoukiaUnity.GUI.AorUI
{
    /// <summary>
    /// The UI system: a camera and canvases it builds under itself.
    /// __AorUISystem
    ///   AorUICamera#
    ///   AorFloatBackUICanvas# / FloatUIBackLayer#      items that float over scene objects, behind the UI
    ///   AorUICanvas# / Background, UIBackLayer#, AorUIStage# (MainLayer, Layer1 ..., FloatingLayer#, FloatingLayerB#)
    /// The stage has the design size StageSize, scaled to the screen by ScaleMode. UIs are loaded by path (GetUI);
    /// the page that was opened last is the current page, in which windows open.
    /// </summary>
    public class AorUIManager : MonoBehaviour
    {
        public Vector2 StageSize = new Vector2(1280, 720);

        public Camera UICamera { get; private set; }
        public RectTransform Stage { get; private set; }
        public CanvasGroup StageCanvasCroup { get; private set; }
        public RectTransform UIBackLayer { get; private set; }
        public RectTransform FloatUIBackLayer { get; private set; }
        public RectTransform FloatingLayerB { get; private set; }
        public AorPage CurrentPage { get; private set; }

        private ScaleModeType _scaleMode = ScaleModeType.Normal;
        private RectTransform _canvas;
        private RectTransform _floatingLayer;
        private RawImage _background;
        private float _bgFadeSpeed;
        private float _bgTargetAlpha;
        private bool _hideBG;
        private readonly SortedDictionary<int, RectTransform> _layers = new SortedDictionary<int, RectTransform>();
        private readonly Dictionary<string, AorSwitchableUI> _uis = new Dictionary<string, AorSwitchableUI>();

        public ScaleModeType ScaleMode
        {
            get { return _scaleMode; }
            set
            {
                _scaleMode = value;
                ApplyScaleMode();
            }
        }

        /// <summary>Screen pixels per stage unit.</summary>
        public Vector2 StageScale
        {
            get { return Stage.localScale; }
        }

        public bool CanRaycast
        {
            set { StageCanvasCroup.blocksRaycasts = value; }
        }

        /// <summary>Keeps the background hidden (a scene of its own covers the screen), however it is faded.</summary>
        public bool isHideBG
        {
            set
            {
                _hideBG = value;
                ShowBackground(_background.color.a > 0);
            }
        }

        private void Awake()
        {
            gameObject.name = "__AorUISystem";
            UICamera = new GameObject("AorUICamera#").AddComponent<Camera>();
            UICamera.transform.SetParent(transform, false);
            UICamera.orthographic = true;
            // the stand-in lays the UI out in screen pixels: the camera shows them where they stand on the screen
            UICamera.orthographicSize = Screen.height / 2f;
            UICamera.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, -100f);
            UICamera.clearFlags = CameraClearFlags.Depth;

            FloatUIBackLayer = NewRect("FloatUIBackLayer#", NewCanvas("AorFloatBackUICanvas#"));
            _canvas = NewCanvas("AorUICanvas#");
            _background = NewRect("Background", _canvas).gameObject.AddComponent<RawImage>();
            ShowBackground(false);
            UIBackLayer = NewRect("UIBackLayer#", _canvas);
            Stage = NewRect("AorUIStage#", _canvas);
            StageCanvasCroup = Stage.gameObject.AddComponent<CanvasGroup>();
            GetLayerById(0);
            GetLayerById(1);
            _floatingLayer = NewRect("FloatingLayer#", Stage);
            FloatingLayerB = NewRect("FloatingLayerB#", Stage);
            FloatingLayerB.gameObject.AddComponent<CanvasGroup>();
            ApplyScaleMode();
        }

        private void Update()
        {
            if (_bgFadeSpeed > 0)
            {
                Color c = _background.color;
                float step = _bgFadeSpeed * Time.deltaTime;
                c.a = c.a < _bgTargetAlpha ? Mathf.Min(c.a + step, _bgTargetAlpha) : Mathf.Max(c.a - step, _bgTargetAlpha);
                _background.color = c;
                if (c.a == _bgTargetAlpha)
                {
                    _bgFadeSpeed = 0;
                    ShowBackground(c.a > 0);
                }
            }
        }

        private RectTransform NewCanvas(string name)
        {
            RectTransform rt = NewRect(name, transform);
            Canvas canvas = rt.gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = UICamera;
            return rt;
        }

        private static RectTransform NewRect(string name, Transform parent)
        {
            RectTransform rt = new GameObject(name).AddComponent<RectTransform>();
            rt.SetParent(parent, false);
            return rt;
        }

        /// <summary>The scale of the design size on this screen for a mode.</summary>
        private Vector2 ScaleFor(ScaleModeType mode, Vector2 size)
        {
            float sx = Screen.width / size.x;
            float sy = Screen.height / size.y;
            float s;
            switch (mode)
            {
                case ScaleModeType.ScaleAndCrop:
                case ScaleModeType.CAMERA_ADAPT_TO_BACKGROUND:
                    s = Mathf.Max(sx, sy);
                    break;
                case ScaleModeType.Shrink:
                    s = Mathf.Min(1f, Mathf.Min(sx, sy));
                    break;
                case ScaleModeType.ByResolutionWidth:
                    s = sx;
                    break;
                case ScaleModeType.Match_FullScreen:
                    s = sy;
                    break;
                default:
                    s = Mathf.Min(sx, sy);
                    break;
            }
            return new Vector2(s, s);
        }

        private void ApplyScaleMode()
        {
            Vector2 scale = ScaleFor(_scaleMode, StageSize);
            Stage.localScale = new Vector3(scale.x, scale.y, 1);
            Stage.sizeDelta = _scaleMode == ScaleModeType.Match_FullScreen ? new Vector2(Screen.width / scale.x, StageSize.y) : StageSize;
        }

        /// <summary>The scale that fits the design height to the screen.</summary>
        public Vector2 GetHeightBaseMode()
        {
            return ScaleFor(ScaleModeType.Match_FullScreen, StageSize);
        }

        /// <summary>Layer id of the stage (0: the pages, "MainLayer"; 1: windows on top ...), made when first asked for, above the lower ids.</summary>
        public RectTransform GetLayerById(int id)
        {
            RectTransform layer;
            if (!_layers.TryGetValue(id, out layer))
            {
                layer = NewRect(id == 0 ? "MainLayer" : "Layer" + id, Stage);
                _layers.Add(id, layer);
                int index = 0;
                foreach (KeyValuePair<int, RectTransform> pair in _layers)
                {
                    pair.Value.SetSiblingIndex(index++);
                }
            }
            return layer;
        }

        /// <summary>Loads the UI prefab at path and hands back its AorSwitchableUI.</summary>
        public void GetUI(string path, CallBack<object> callback)
        {
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(path, delegate (object obj)
            {
                FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                if (keeper == null)
                {
                    callback(null);
                    return;
                }
                AorSwitchableUI ui = keeper.GetComponent<AorSwitchableUI>();
                AorPage page = ui as AorPage;
                if (page != null)
                {
                    page.Path = path;
                }
                if (ui != null)
                {
                    _uis[path] = ui;
                }
                callback(ui);
            });
        }

        /// <summary>The UI loaded from path, while it is still there.</summary>
        public AorSwitchableUI isUiExist(string path)
        {
            AorSwitchableUI ui;
            return _uis.TryGetValue(path, out ui) && ui != null ? ui : null;
        }

        public void SetCurrentPage(string path)
        {
            CurrentPage = isUiExist(path) as AorPage;
        }

        public void SetBackgroundImage(FResourceRef resRef, ScaleModeType mode, BGAlignType align)
        {
            Texture texture = resRef.Asset as Texture;
            _background.texture = texture;
            Vector2 size = new Vector2(texture.width, texture.height);
            Vector2 scale = ScaleFor(mode, size);
            RectTransform rt = _background.rectTransform;
            rt.sizeDelta = size;
            rt.localScale = new Vector3(scale.x, scale.y, 1);
            rt.anchoredPosition = Vector2.zero;
        }

        public void BGFadeIn(float time)
        {
            FadeBackground(1f, time);
        }

        public void BGFadeOut(float time = 0f)
        {
            FadeBackground(0f, time);
        }

        private void ShowBackground(bool show)
        {
            _background.gameObject.SetActive(show && !_hideBG);
        }

        /// <summary>Fades the background to alpha over time seconds (at once for 0); a hidden background fades from nothing.</summary>
        private void FadeBackground(float alpha, float time)
        {
            Color c = _background.color;
            if (!_background.gameObject.activeSelf)
            {
                c.a = 0;
            }
            _bgTargetAlpha = alpha;
            _bgFadeSpeed = time > 0 ? 1f / time : 0;
            if (_bgFadeSpeed == 0)
            {
                c.a = alpha;
            }
            _background.color = c;
            ShowBackground(c.a > 0 || alpha > 0);
        }

        /// <summary>A layer of its own in the floating layer, on top of the others or below them.</summary>
        public RectTransform AddSubFloatingLayer(string name, bool onTop)
        {
            RectTransform layer = NewRect(name, _floatingLayer);
            if (!onTop)
            {
                layer.SetAsFirstSibling();
            }
            return layer;
        }

        public RectTransform AddSubFloatingLayerToUIBackLayer(string name)
        {
            return NewRect(name, UIBackLayer);
        }

        /// <summary>Puts item into a floating layer, keeping its place on screen (worldPositionStays) or not.</summary>
        public void AddToFloatingLayer(RectTransform item, RectTransform layer, bool worldPositionStays)
        {
            item.SetParent(layer, worldPositionStays);
        }

        /// <summary>A UI item over the stage that follows target as seen by camera.</summary>
        public FloatingItemHandler AddFloatingUiItem(Transform target, RectTransform item, Camera camera, Vector2 screenOffset, Vector3 worldOffset, bool isFloatingBig = false, float scale = 1f, bool isRestrict = false, ScaleModeType scaleMode = ScaleModeType.Normal)
        {
            return AddFloatingItem(_floatingLayer, target, item, camera, screenOffset, worldOffset, isFloatingBig, scale, isRestrict, scaleMode);
        }

        public FloatingItemHandler AddFloatingUiItem(Transform target, RectTransform item, Camera camera, bool isFloatingBig)
        {
            return AddFloatingItem(_floatingLayer, target, item, camera, Vector2.zero, Vector3.zero, isFloatingBig, 1f, false, ScaleModeType.Normal);
        }

        /// <summary>A menu item behind the UI that follows target (a building, a tile) as seen by camera.</summary>
        public FloatingItemHandler AddFuncMenuUiItem(Transform target, RectTransform item, Camera camera, Vector2 screenOffset, Vector3 worldOffset, bool isFloatingBig = false, float scale = 1f, bool isRestrict = false, ScaleModeType scaleMode = ScaleModeType.Normal)
        {
            return AddFloatingItem(FloatUIBackLayer, target, item, camera, screenOffset, worldOffset, isFloatingBig, scale, isRestrict, scaleMode);
        }

        private FloatingItemHandler AddFloatingItem(RectTransform layer, Transform target, RectTransform item, Camera camera, Vector2 screenOffset, Vector3 worldOffset, bool isFloatingBig, float scale, bool isRestrict, ScaleModeType scaleMode)
        {
            item.SetParent(layer, false);
            FloatingItemHandler handler = item.GetComponent<FloatingItemHandler>();
            if (handler == null)
            {
                handler = item.gameObject.AddComponent<FloatingItemHandler>();
            }
            handler.Init(this, camera, worldOffset, isFloatingBig, isRestrict, ScaleFor(scaleMode, StageSize).x / StageScale.x);
            handler.SrceenOffset = screenOffset;
            handler.ItemScaleDef = scale;
            handler.FloatingTarget = target;
            return handler;
        }
    }
}
