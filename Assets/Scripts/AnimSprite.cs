/*
 * Plays a multi-directional frame animation on a camera-facing quad. On awake it reads a binary
 * asset of frame rectangles into clips keyed by face and then by frame, and creates a child object
 * carrying a Billboard and a YKSprite. Each Update turns elapsed time into a frame index and the
 * camera-to-object and forward directions into a face index. It rewrites the sprite's quad and
 * texture coordinates only when either index changes. Play switches the clip, resets the cached
 * indices so the next Update redraws, and can register a one-shot callback for Once clips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.Graphics;
using YoukiaCore;

public class AnimSprite : MonoSwitch
{
    public class AtlasData
    {
        public Vector4 FramePos;
        public Vector4 SourceSize;
    }
    public class AnimSpriteClip
    {
        public string Name;
        /// <summary>
        /// Counts face 0's frames at 30 per second, so 15 frames give 0.5 seconds.
        /// </summary>
        public float Length { get { return AtlasDatas[0].Count * FrameDelta; } }
        public WrapMode Wrap = WrapMode.Loop;

        /// <summary>
        /// Outer key is the face index, inner key the frame index; Update indexes both directly, so
        /// each needs to run from zero without gaps.
        /// </summary>
        public readonly Dictionary<int, Dictionary<int, AtlasData>> AtlasDatas = new Dictionary<int, Dictionary<int, AtlasData>>();
    }

    public float InitialAngle;

    private bool _isInit;
    private Dictionary<string, AnimSpriteClip> _animClips;
    private Vector4 _srcTexSize;

    public Material Material;
    private float _animTimePassed;
    public float Speed = 1;
    private int _currentFrameIndex;
    private int _currentFaceIndex;

    private Camera _camera;
    public Camera ViewCam
    {
        get
        {
            // Unity's null check is also true for a destroyed camera, so the camera is looked up
            // again until a live one is found, preferring the GraphicsManager main camera over
            // Camera.main.
            if (_camera == null)
            {
                if (YKApplication.Instance != null
                    && YKApplication.Instance.GetManager<GraphicsManager>() != null
                    && YKApplication.Instance.GetManager<GraphicsManager>().MainCamera != null)
                {
                    _camera = YKApplication.Instance.GetManager<GraphicsManager>().MainCamera.GetComponent<Camera>();
                }
                else
                {
                    _camera = Camera.main;
                }
            }
            return _camera;
        }
    }

    public const float FrameDelta = 0.03333333f;

    public TextAsset JsonData;
    public string CurrentClip;
    public List<string> AnimClips = new List<string>();

    private Color _color = new Color(1, 1, 1, 1);

    public Color Color
    {
        get
        {
            return _color;
        }
        set
        {
            // Writes all four corners directly to the sprite created in OnAwake.
            _sprite.Colors[0] = value;
            _sprite.Colors[1] = value;
            _sprite.Colors[2] = value;
            _sprite.Colors[3] = value;
            _color = value;
        }
    }

    public AnimSpriteClip this[string clipName]
    {
        get
        {
            // Before OnAwake this returns null; afterwards an unknown name throws
            // KeyNotFoundException.
            if (_animClips != null)
            {
                return _animClips[clipName];
            }

            return null;
        }
    }

    public override void OnAwake()
    {
        base.OnAwake();

        _animClips = new Dictionary<string, AnimSpriteClip>();

        _parse();

        // A name set by Play before init is kept; otherwise the last enumerated key containing
        // "idle" wins.
        if (CurrentClip == null)
        {
            foreach (var key in _animClips.Keys)
            {
                if (key.IndexOf("idle") != -1)
                {
                    CurrentClip = key;
                }
            }
        }
        var billboardGo = new GameObject("Billboard");
        // Passing false keeps an identity local pose, and copying the layer keeps the child under
        // the same camera culling.
        billboardGo.transform.SetParent(transform, false);
        billboardGo.layer = gameObject.layer;
        var billboard = billboardGo.AddComponent<Billboard>();
        billboard.InitialRotation = Quaternion.identity;
        billboard.Camera = ViewCam;
        _sprite = billboardGo.AddComponent<YKSprite>();
        _sprite.Material = Material;
        // Stays hidden until OnEnable, so visibility follows this component's enabled state.
        _sprite.enabled = false;

        _isInit = true;
    }

    private void OnEnable()
    {
        _sprite.enabled = true;
    }

    private void OnDisable()
    {
        _sprite.enabled = false;
    }

    CallBack _finishCallback;

    private void Update()
    {
        if (ViewCam == null || !_isInit) return;
        _animTimePassed += Time.deltaTime;
        // A negative Speed gives negative indices, which the wrap step below maps back into range.
        // At 0.25 seconds and Speed 1, 0.25 / 0.0333 = 7.5, floored to frame 7.
        var frameIndex = (int)Mathf.Floor(_animTimePassed * Speed / FrameDelta);

        AnimSpriteClip clip;
        if (CurrentClip != null && _animClips.TryGetValue(CurrentClip, out clip))
        {
            // face angle index
            var faceCount = clip.AtlasDatas.Count;
            var faceDir = new Vector2(transform.forward.x, transform.forward.z).normalized;
            var dir = transform.position - ViewCam.transform.position;
            var viewDir = new Vector2(dir.x, dir.z).normalized;

            var angle = Mathf.Acos(viewDir.x);
            // Maps the heading to a fraction of a turn in [0, 1]: acos gives [0, π], the sign of y
            // picks the half-plane, and the result is shifted from [-1, 1] to [0, 1].
            angle = (angle * Mathf.Sign(viewDir.y) / Mathf.PI + 1) / 2;

            var faceAngle = Mathf.PI - (float)Math.Acos(faceDir.x);
            faceAngle = (faceAngle * Mathf.Sign(faceDir.y) / Mathf.PI + 1) / 2;

            angle += faceAngle;

            angle -= (InitialAngle / 360f);
            // Adding half a sector centres each face on its direction before the wrap into [0, 1).
            // With 8 faces, 0.97 + 0.0625 = 1.0325 becomes 0.0325, which gives face 0.
            angle += 0.5f / faceCount;
            angle -= (float)Math.Floor(angle);

            var faceIndex = (int)Mathf.Floor(angle * faceCount);

            // frame index
            var frameCount = clip.AtlasDatas[faceIndex].Count;
            var frameMax = frameCount - 1;

            // The trailing term adds frameMax only when frameIndex is negative. With 10 frames,
            // Loop maps 23 to 3 and -3 to 6, while other modes clamp 14 to 9.
            frameIndex = clip.Wrap == WrapMode.Loop ? frameIndex % frameCount + frameMax * (int)(-Math.Sign(frameIndex) / 2f + 0.5f) : Math.Max(Math.Min(frameIndex, frameMax), -frameMax) + frameMax * (int)(-Math.Sign(frameIndex) / 2f + 0.5f);

            // Cached indices skip rebuilding unchanged geometry; Play sets them to -1 to force a
            // redraw.
            if (frameIndex != _currentFrameIndex || faceIndex != _currentFaceIndex)
            {
                var data = clip.AtlasDatas[faceIndex][frameIndex];

                // SourceSize x and y locate the trimmed frame inside the untrimmed source of size
                // z by w. Left edge 20, width 60 and source 100 give 0.2 and 0.8, which become
                // -0.6 and 0.6 after the remap below.
                var myWidth = data.SourceSize.x / data.SourceSize.z;
                var maxWidth = (data.SourceSize.x + data.FramePos.z) / data.SourceSize.z;

                var myHeight = 1 - ((data.SourceSize.y + data.FramePos.w) / data.SourceSize.w);
                var myHeight1 = 1 - ((data.SourceSize.y) / data.SourceSize.w);

                // Remaps [0, 1] to [-1, 1] so the quad is centred on the billboard origin.
                myWidth = (myWidth - 0.5f) * 2;
                maxWidth = (maxWidth - 0.5f) * 2;

                myHeight = (myHeight - 0.5f) * 2;
                myHeight1 = (myHeight1 - 0.5f) * 2;

                _sprite.Vertices[0] = new Vector3(myWidth, myHeight, 0f);
                _sprite.Vertices[1] = new Vector3(myWidth, myHeight1, 0f);
                _sprite.Vertices[2] = new Vector3(maxWidth, myHeight1, 0f);
                _sprite.Vertices[3] = new Vector3(maxWidth, myHeight, 0f);

                var texWidth = data.FramePos.x / _srcTexSize.x;
                var texMaxWidth = (data.FramePos.x + data.FramePos.z) / _srcTexSize.x;
                // V is flipped with 1 minus the value because the atlas rows count from the top.
                var texHeight = 1 - ((data.FramePos.y + data.FramePos.w) / _srcTexSize.y);
                var texHeight1 = 1 - (data.FramePos.y / _srcTexSize.y);
                _sprite.TexCoords[0] = new Vector2(texWidth, texHeight);
                _sprite.TexCoords[1] = new Vector2(texWidth, texHeight1);
                _sprite.TexCoords[2] = new Vector2(texMaxWidth, texHeight1);
                _sprite.TexCoords[3] = new Vector2(texMaxWidth, texHeight);

                _currentFrameIndex = frameIndex;
                _currentFaceIndex = faceIndex;
            }

            // The callback is cleared after one call, so it fires once even while the clip holds
            // its last frame.
            if (_finishCallback != null && clip.Wrap == WrapMode.Once && Math.Abs(frameIndex) == Math.Abs(frameMax))
            {
                _finishCallback();
                _finishCallback = null;
            }
        }
    }

    public void Play(string animName, float startTime = 0, CallBack finishCallback = null)
    {
        // The callback is replaced even when animName turns out to be unknown.
        _finishCallback = finishCallback;
        if (!_isInit)
        {
            CurrentClip = animName;
            // The start time is divided by Speed so that Update's multiplication by Speed lands on
            // startTime.
            _animTimePassed = startTime / Speed;
            return;
        }
        if (_animClips.ContainsKey(animName))
        {
            CurrentClip = animName;
            _animTimePassed = startTime / Speed;
            _currentFrameIndex = -1;
            _currentFaceIndex = -1;
        }
    }

    private YKSprite _sprite;

    void _parse()
    {
        var br = new ByteBuffer(JsonData.bytes);

        // Stores the atlas size in pixels; only x and y of the Vector4 are used.
        _srcTexSize = new Vector2(br.readShort(), br.readShort());

        var atlasCount = br.readShort();
        for (var i = 0; i < atlasCount; ++i)
        {
            var atlasData = new AtlasData();

            // Each record is a clip name, frame index, face index, then four shorts of atlas
            // rectangle and four of source placement. A repeated face and frame pair throws on
            // Add.
            var clipName = br.readUTF();
            int frameIndex = br.readShort();
            int faceIndex = br.readShort();

            atlasData.FramePos = new Vector4(br.readShort(), br.readShort(), br.readShort(), br.readShort());
            atlasData.SourceSize = new Vector4(br.readShort(), br.readShort(), br.readShort(), br.readShort());

            AnimSpriteClip clip;
            if (!_animClips.TryGetValue(clipName, out clip))
            {
                clip = new AnimSpriteClip { Name = clipName };
                _animClips.Add(clipName, clip);
            }

            Dictionary<int, AtlasData> atlasArr;
            if (!clip.AtlasDatas.TryGetValue(faceIndex, out atlasArr))
            {
                atlasArr = new Dictionary<int, AtlasData>();
                clip.AtlasDatas.Add(faceIndex, atlasArr);
            }

            atlasArr.Add(frameIndex, atlasData);
        }

        AnimClips.Clear();
        // Refills the public list with every parsed clip name.
        AnimClips.AddRange(_animClips.Keys);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        _animClips = null;
        Material = null;
        _camera = null;
        JsonData = null;
        CurrentClip = null;
        AnimClips = null;
        _sprite = null;
    }
}
