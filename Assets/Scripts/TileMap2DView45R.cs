/*
 * Renders a diamond (45-degree) tile map with Unity sprites and an orthographic camera rig,
 * keeping only the tiles near the camera alive. Layout arrives as an eleven-field comma string
 * through ImportInfoData, and per-cell bytes arrive through ImportTileBinaryData. The binary
 * import waits for Start and Awake, then init loads the background sprite, tile atlases and
 * materials asynchronously and re-enters itself from a coroutine until enough sprites are cached.
 * After that, updateBaseData clamps the rig to the map and recomputes the centre cell, and
 * updateFunc recycles tiles outside the buffer window and draws missing ones from a reuse pool.
 * Tile keys pack u into the high 16 bits and v into the low 16 bits, and most helpers accept
 * either logical coordinates or raw ones offset by MapEnlargeSize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;
using FrameWork;

//包含camera Camera（渲染用摄像机 ）与effectCamera Camera（特效用摄像机 渲染层级在Camera前面）
public class TileMap2DView45R : MonoBehaviour
{
    private const long DefaultConfigId = 10001L;

    [SerializeField]
    private bool _keepNativePixels = false;

    /// <summary>
    /// Changing the flag re-runs init, so the orthographic size is recomputed from Screen.height
    /// instead of DesignScreenHeightPixels. Assigning the value it already holds does nothing.
    /// </summary>
    public bool keepNativePixels
    {
        get { return _keepNativePixels; }
        set
        {
            if (value != _keepNativePixels)
            {
                _keepNativePixels = value;
                //标记是否初始化了数据，需要重新初始化
                init();
            }
        }
    }

    public float FusionDistance = 0.02f;	//平铺间距（每个图片间的距离）
    public float DefaultSpritePixelsPerUnit = 100;	//每个GameUnit占的像素数量
    public int DesignScreenHeightPixels = 720;	//屏幕高度上的像素数量（逻辑宽度可自适应，但此参数有要求 1080P:720  1440P:960）
    [SerializeField]
    private float _MapZoom = 1.15f;	//地图缩放值 对应orthographicSize
    /// <summary>
    /// The zoom divides the base orthographic size, so larger values show less of the map. With 720
    /// design pixels, 100 pixels per unit and zoom 1.15, the size is 720 / 100 / 2 / 1.15 ≈ 3.13.
    /// Without a view camera the new value is dropped, not stored. The first effect camera copies
    /// the size and the second gets 45 percent of it.
    /// </summary>
    public float MapZoom
    {
        get { return _MapZoom; }
        set
        {
            if (viewCamera != null)
            {
                _MapZoom = value;
                if (_keepNativePixels)
                {
                    viewCamera.orthographicSize = _standOrthographicSize / _MapZoom;
                }
                else
                {
                    viewCamera.orthographicSize = DesignScreenHeightPixels / DefaultSpritePixelsPerUnit / 2 / _MapZoom;
                }
                effectCamera.orthographicSize = viewCamera.orthographicSize;
                effectCamera2.orthographicSize = (viewCamera.orthographicSize * 0.45f) ;
            }

        }
    }

    //平铺背景UV距离(在X轴上 应跟背景精灵的宽度保持一致 否则会有精灵空精灵不够问题)
    private int _bgUBuffer = 1;
    /// <summary>
    /// Together with _bgUBuffer this sets the background grid: (1 + 2 * _bgUBuffer) columns by (1 +
    /// 2 * _bgVBuffer) rows, so the defaults give 3 by 3 sprites.
    /// </summary>
    private int _bgVBuffer = 1;
    //背景的精灵尺寸
    private Vector2 _designBGSize = new Vector2(1024, 1024);

    //平铺瓦片UV距离(在X轴和Y轴上适合即可)
    private int _uBuffer = 8;
    /// <summary>
    /// _uBuffer and _vBuffer are half-widths of the live tile window around the centre cell. Tiles
    /// farther than these in u or v are despawned.
    /// </summary>
    private int _vBuffer = 8;
    //瓦片的精灵尺寸
    private Vector2 _designTileSize = new Vector2(256, 128);
    //瓦片场景数据
    private TileMapData _tileData;
    /// <summary>
    /// Null until ImportTileBinaryData runs, and set back to null when a binary read fails.
    /// </summary>
    public TileMapData tileData
    {
        get
        {
            return _tileData;
        }
    }
    //资源数据位置
    [SerializeField]
    private string _tileInfoPath;
    public string tileInfoPath
    {
        get
        {
            return _tileInfoPath;
        }
    }

    /// <summary>
    /// Raw tile coordinates are logical ones plus this margin on every side. Logical (0,0) is raw
    /// (10,10), and raw indexes below 10 or beyond the data size plus 10 lie outside the stored
    /// data.
    /// </summary>
    public const int MapEnlargeSize = 10;//地图数据四周扩展的格子数
    
    /// <summary>
    /// Set only at the end of AwakeInit. Both init and the deferred import wait for it.
    /// </summary>
    public bool isAwaked = false;
    private bool _isInit = false;
    public bool isInit { get { return _isInit; } }
    private Dictionary<string, Sprite> _spritesCache;
    public Dictionary<string, Sprite> spritesCache
    {
        get
        {
            return _spritesCache;
        }
    }
    //材质球
    private Material defaultSpriteMat;
    /// <summary>
    /// Maps a sprite name to the material of the atlas it came from. Sprites from the cloud sheet
    /// get no entry and fall back to defaultSpriteMat in getSpriteMatInCache.
    /// </summary>
    public Dictionary<string, Material> spritesMatCache
    {
        get;
        private set;
    }

    /// <summary>
    /// Forced on in the editor by AwakeInit. Otherwise updateBaseData and updateFunc must be called
    /// from outside.
    /// </summary>
    public bool AutoUpdate = false;

    /// <summary>
    /// init counts loading as finished only once at least this many sprites are cached and the
    /// background sprite is set. The target depends on the current map type.
    /// </summary>
    private int SpritesCacheCount
    {
        get
        {
            if (MapModel.Inst.currMapType == MapType.CrossServer)
            {
                return 85; //85-5 跨服有5个图集
            }
            return 72;
        }
    }
    //背景贴图
    private string _backgroundTextureUrl = "";
    private Sprite _backgroundSprite;
    private Vector2 _backgroundSize;
    /// <summary>
    /// Rig position divided by the background sprite size and rounded, which gives the background
    /// cell under the camera centre.
    /// </summary>
    private int _IndexBGU = 0;
    private int _IndexBGV = 0;
    /// <summary>
    /// Holds _bgItemMax background sprite objects. DrawBackground creates them lazily and lays them
    /// out row by row, _bgItemUmax per row.
    /// </summary>
    private GameObject[] _bgItemCahe;
    private int _bgItemMax = 0;
    private int _bgItemUmax = 0;

    /// <summary>
    /// Keeps the resource references returned by the asset loader, keyed by asset path, for as long
    /// as this component lives. OnDestroy clears it.
    /// </summary>
    private Dictionary<string, FResourceRef> refsHoldon = null;
    //瓦片大小
    private Vector2 _tileSize;
    /// <summary>
    /// World-space size of one diamond, derived in calculateTileSize from the design pixel size.
    /// </summary>
    public Vector2 tileSize
    {
        get
        {
            return _tileSize;
        }
    }
    //计算得到的相机显示的区域宽高
    private Vector2 _cameraSize;
    public Vector2 cameraSize
    {
        get
        {
            return _cameraSize;
        }
    }

    //存储激活的Tile
    protected Dictionary<int, TileDataInfo> _tileLivePool;
    /// <summary>
    /// Returns a copy, so callers may iterate while tiles are added or removed. Each key is (u
    /// &lt;&lt; 16) | v in raw coordinates.
    /// </summary>
    public int[] GetLiveTileKeys()
    {
        int[] keys = new int[_tileLivePool.Keys.Count];
        _tileLivePool.Keys.CopyTo(keys, 0);
        return keys;
    }
    /// <summary>
    /// With isLogicUV the margin is added before packing: logical (2,3) becomes raw (12,13), giving
    /// key 12 * 65536 + 13 = 786445. Returns null when that cell has no live tile. Keys stay
    /// distinct only while v is within 0..65535.
    /// </summary>
    public TileDataInfo GetLiveTile(int u, int v, bool isLogicUV = true)
    {
        if (isLogicUV)
        {
            u += MapEnlargeSize;
            v += MapEnlargeSize;
        }
        int key = u << 16 | v;
        if (_tileLivePool.ContainsKey(key))
        {
            return _tileLivePool[key];
        }
        return null;
    }
    /// <summary>
    /// Expects a key already packed as (u &lt;&lt; 16) | v in raw coordinates.
    /// </summary>
    public TileDataInfo GetLiveTile (int key)
    {
        if (_tileLivePool.ContainsKey(key))
        {
            return _tileLivePool[key];
        }
        return null;
    }
    //存储失效的Tile
    List<TileDataInfo> _tileDespawnPool;
    Rect _viewBorders = new Rect(0, 0, 0, 0);
    //存储特效相机
    public Camera effectCamera//特效摄像机
    {
        get
        {
            return _effectCamera;
        }
    }
    private Camera _effectCamera;

    /// <summary>
    /// Second effect camera. AwakeInit places it 5000 units above the view camera, and MapZoom and
    /// init give it 45 percent of the view camera's orthographic size.
    /// </summary>
    public Camera effectCamera2
    {
        get
        {
            return _effectCamera2;
        }
    }
    private Camera _effectCamera2;
    //存储特效植物
    private Transform _effectGroup;
    /// <summary>
    /// Created by DrawTiles on the effect layer, so only the effect cameras render objects placed
    /// under it. It stays null until DrawTiles builds the tile root.
    /// </summary>
    public Transform effectGroup
    {
        get
        {
            return _effectGroup;
        }
    }
    private Transform _effectGroup2;
    public Transform effectGroup2
    {
        get
        {
            return _effectGroup2;
        }
    }
    private Transform _tilesGroup;//存储地表的Root节点
    private Transform _Background;//存储背景的Root节点
    /// <summary>
    /// Set at the end of Start. Until then, ImportTileBinaryData in play mode only records a
    /// deferred call.
    /// </summary>
    private bool _isStarted = false;
    
    /// <summary>
    /// Holds one deferred import. A second import before Start replaces the first.
    /// </summary>
    private YoukiaCore.CallBack onInitCallBack;

    /// <summary>
    /// 调整摄像机的属性变化的监听
    /// </summary>
    public YoukiaCore.CallBack onCameraPropertiesChanged;

    /// <summary>
    /// AddComponent runs Awake immediately on the new active object, so the camera rig exists
    /// before the imports. The info data must come first, because the binary import sizes its
    /// default TileMapData from tileDataUMaxNum and _tileDataVMaxNum. In play mode the binary
    /// import is then held until Start.
    /// </summary>
    public static T CreateTileMap2DView45R<T>(byte[] tileData, string infoData) where T : TileMap2DView45R
    {
        GameObject goTileMap = new GameObject("TileMap2DView45R");
        T retObj = (T)goTileMap.AddComponent(typeof(T));
        retObj.ImportInfoData(infoData);
        retObj.ImportTileBinaryData(tileData);
        return retObj;
    }

    /// <summary>
    /// The transform that is moved and clamped. The view camera is its child at local z -50.
    /// </summary>
    private Transform _viewCameraPos;
    private Camera _viewCamera;
    public UnityEngine.Camera viewCamera
    {
        get
        {
            return _viewCamera;
        }
    }//渲染用摄像机 
    public Transform viewCameraPos
    {
        get
        {
            return _viewCameraPos;
        }
    }
    //缓存上一次的视角中心（校正值）
    private Vector3 _lastViewCameraPos;
    //基础数据是否有变化
    private bool _isBaseDataDirty;

    //缓存上一次的视野范围
    private float _standOrthographicSize;
    /// <summary>
    /// Snapshot taken in init. getCameraSize uses this snapshot rather than the live camera, so
    /// cameraSize follows zoom changes only after init runs again.
    /// </summary>
    private float _cache_orthographicSize;
    private float _cache_aspect;

    /// <summary>
    /// 地表数据的u方向长度
    /// </summary>
    public int tileDataUMaxNum
    {
        get;
        private set;
    }
    /// <summary>
    /// 地表数据的v方向长度
    /// </summary>
    public int _tileDataVMaxNum
    {
        get;
        private set;
    }

    //视角中心所在的格子
    private int _indexU;
    private int _indexV;
    /// <summary>
    /// Centre cell in logical coordinates. Once updateBaseData has clamped _indexU to at least
    /// MapEnlargeSize, this is zero or more.
    /// </summary>
    public int logicIndexU
    {
        get
        {
            return _indexU - MapEnlargeSize;
        }
    }
    public int logicIndexV
    {
        get
        {
            return _indexV - MapEnlargeSize;
        }
    }
    public int indexU
    {
        get
        {
            return _indexU;
        }
    }
    public int indexV
    {
        get
        {
            return _indexV;
        }
    }
    #region 地图工具方法
    //左右移动视角
    public void CameraMoveByPixel(int x, int y)
    {
        // Finds the world point x,y pixels back from the screen centre and moves the rig by its
        // distance from the camera, so the map follows a drag. A positive x moves the camera left,
        // which shifts the map right on screen. The point is taken at distance 0, so only x and y
        // change.
        if (viewCamera != null)
        {
            Vector3 p1 = viewCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2f - x, Screen.height / 2f - y, 0));
            Vector3 d = p1 - viewCamera.transform.position;
            _viewCameraPos.localPosition += d;
        }
    }

    /// <summary>
    /// Keeps the world point under screenPoint fixed. It samples that point, applies MapZoom,
    /// samples again and moves the rig back by the difference. Going from zoom 1 to zoom 2 halves
    /// the view, so a point 2 units right of centre would drift to 1 unit; the rig moves 1 unit
    /// right to put it back under the cursor.
    /// </summary>
    public void CameraZoomByScreenPoint(Vector2 screenPoint, float zoom)
    {
        if (viewCamera != null && MapZoom != zoom)
        {
            //先做一次射线 得到世界坐标系 屏幕点的射线对应的世界点
            Vector3 hit1 = viewCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));

            //第二次射线，重算屏幕点的射线对应的世界点 设置为当前距离减去位移量
            MapZoom = zoom;
            Vector3 hit2 = viewCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));

            //得到的点先做差 得到这次偏移值
            Vector3 mubiao = hit2 - hit1;
            _viewCameraPos.localPosition -= mubiao;
        }
    }


    private DiamondMapping _dmCore;
    public DiamondMapping dmCore
    {
        get
        {
            return _dmCore;
        }
    }

    //更新某个点的地表数据 
    //(这个点超过视野之外怎么办？保存着即可)
    public void UpdateTileBGData(byte type, int u, int v, bool isLogicUV = false)
    {
        // Defaults to raw coordinates, unlike UpdateTileData. The value is stored in
        // tilebackSprite under the logical key even when the cell is off-screen. Only a live tile
        // is redrawn now; other tiles pick up the change when next drawn. Out-of-range cells are
        // ignored.
        if (!isLogicUV)
        {
            u -= MapEnlargeSize;
            v -= MapEnlargeSize;
        }
        if (IsOutArea(u, v))
        {
            //越界的数据返回
            return;
        }
        int key = (u << 16 | v);
        if (_tileData.tilebackSprite.ContainsKey(key))
        {
            _tileData.tilebackSprite[key] = type;
        }
        else
        {
            _tileData.tilebackSprite.Add(key, type);
        }
        TileDataInfo liveTile = GetLiveTile(u, v);
        if (liveTile != null)
        {
            // data is row-major with tileDataUMaxNum per row. With 100 columns, cell (5,3) is at
            // index 3 * 100 + 5 = 305.
            DrawTile(liveTile.gameObject, u + MapEnlargeSize, v + MapEnlargeSize, _tileData.data[(v * tileDataUMaxNum) + u]);
        }
    }

    //更新某个点的地表数据 
    //(这个点超过视野之外怎么办？保存着即可)
    public void UpdateTileData(byte type, int u, int v, bool isLogicUV = true)
    {
        // Writes only cells inside the data. Outside it, a live tile is still redrawn from
        // GetDataForUV, which returns the generated border value there.
        if (!isLogicUV)
        {
            u -= MapEnlargeSize;
            v -= MapEnlargeSize;
        }
        if (!IsOutArea(u, v))
        {
            _tileData.data[(v * tileDataUMaxNum) + u] = type;
        }
        TileDataInfo liveTile = GetLiveTile(u, v);
        if (liveTile != null)
        {
            DrawTile(liveTile.gameObject, u + MapEnlargeSize, v + MapEnlargeSize, GetDataForUV(u, v));
        }
    }

    //根据(u,v)得到世界坐标系坐标
    public Vector3 getWorldPosByUVIndex(int u, int v, bool isLogicUV = true)
    {
        if (isLogicUV)
        {
            u += MapEnlargeSize;
            v += MapEnlargeSize;
        }
        // Each step in u moves half a tile right and half a tile up, and each step in v moves half
        // right and half down. With a 2.54 by 1.26 tile, raw (12,10) gives x = 22 * 1.27 = 27.94
        // and y = 2 * 0.63 = 1.26, then this object's position is added.
        return new Vector3(u * (_tileSize.x / 2) + v * (_tileSize.x / 2), -(v * (_tileSize.y / 2)) + u * (_tileSize.y / 2), 0) + transform.position;
    }

    /// <summary>
    /// For raw input the margin is checked first, then the coordinates are shifted to logical.
    /// Cells outside the data are generated, not stored: 249 for even u with odd v, and 0
    /// otherwise. Because MapEnlargeSize is even, raw and logical parity agree, so both branches
    /// give the same pattern.
    /// </summary>
    public byte GetDataForUV(int u, int v, bool islogicUV = true)
    {
        if (!islogicUV)
        {
            if (u < MapEnlargeSize || v < MapEnlargeSize ||
                u > tileDataUMaxNum + MapEnlargeSize - 1 || v > _tileDataVMaxNum + MapEnlargeSize - 1)
            {
                if (u % 2 == 0 && (v - 1) % 2 == 0)
                {
                    return 249;
                }
                return 0;
                
            }
            u -= MapEnlargeSize;
            v -= MapEnlargeSize;
        }
        if (IsOutArea(u, v))
        {
            if (u % 2 == 0 && (v - 1) % 2 == 0)
            {
                return 249;
            }
            return 0;
        }
        return _tileData.data[(v * tileDataUMaxNum) + u];
    }

    /// <summary>
    /// Takes logical coordinates. The valid range is 0..tileDataUMaxNum - 1 by 0..rows - 1.
    /// </summary>
    public bool IsOutArea(int u, int v)
    {
        if (u < 0 || v < 0 || u >= tileDataUMaxNum || v >= _tileDataVMaxNum)
        {
            return true;
        }
        return false;
    }

    //取得场景上某个活跃UV所在的格子
    public int[] getLiveTileInScreenPos(Vector2 insPos, bool isNeedMapLogicUV = true)
    {
        // Converts the screen point to world space, subtracts this object's position and maps the
        // result through DiamondToQuad. The x result rounds to u and the negated y rounds to v,
        // giving raw indexes that are shifted to logical when requested. Returns null without a
        // view camera, and returns a cell index whether or not a tile is live there.
        Vector2 logicPos;
        int[] resUV;
        if (viewCamera != null)
        {
            logicPos = _dmCore.DiamondToQuad(viewCamera.ScreenToWorldPoint(insPos) - transform.position);

            resUV = new int[] { Mathf.RoundToInt(logicPos.x), -Mathf.RoundToInt(logicPos.y) };
            if (isNeedMapLogicUV)
            {
                resUV[0] -= MapEnlargeSize;
                resUV[1] -= MapEnlargeSize;
            }
            return resUV;
        }
        return null;
    }

    //取得场景上某个活跃UV所在的格子
    public int[] getLiveTileInWorldPos(Vector3 insPos, bool isNeedMapLogicUV = true)
    {
        // Same mapping as getLiveTileInScreenPos, starting from a world position, so it needs no
        // camera.
        Vector2 logicPos;
        int[] resUV;
        logicPos = _dmCore.DiamondToQuad(insPos - transform.position);

        resUV = new int[] { Mathf.RoundToInt(logicPos.x), -Mathf.RoundToInt(logicPos.y) };
        if (isNeedMapLogicUV)
        {
            resUV[0] -= MapEnlargeSize;
            resUV[1] -= MapEnlargeSize;
        }
        return resUV;
    }
    #endregion



    /// <summary>
    /// 导入地图基础数据
    /// </summary>
    /// <param name="inf"></param>
    public void ImportInfoData(string inf)
    {
        // Expects exactly eleven comma-separated fields in the order ExportsInfoData writes them:
        // background path, tile u and v buffers, tile sprite width and height, background u and v
        // buffers, background sprite width and height, data columns, data rows. Any other count
        // logs an error and keeps the previous values. A non-numeric field throws from Parse.
        string[] infos = inf.Split(',');
        if (infos.Length != 11)
        {
            YoukiaCore.Log.Error("TileMap2DView45R.ImportInfoData Error : 输入数据长度不正确.");
            return;
        }
        //加载带打包的地表背景资源
        _backgroundTextureUrl = infos[0];
        //瓦片视口纵横向的缓冲
        _uBuffer = int.Parse(infos[1]);
        _vBuffer = int.Parse(infos[2]);
        //瓦片的精灵尺寸
        _designTileSize = new Vector2(float.Parse(infos[3]), float.Parse(infos[4]));
        //背景视口纵横向的缓冲
        _bgUBuffer = int.Parse(infos[5]);
        _bgVBuffer = int.Parse(infos[6]);
        //背景的精灵尺寸
        _designBGSize = new Vector2(float.Parse(infos[7]), float.Parse(infos[8]));
        //地表数据的uv方向大小
        tileDataUMaxNum = int.Parse(infos[9]);
        // Index 10 is the eleventh field, the row count; it is written as MapEnlargeSize, whose
        // value is 10.
        _tileDataVMaxNum = int.Parse(infos[MapEnlargeSize]);
    }

    /// <summary>
    /// 获取当前地图基础数据 地图信息
    /// </summary>
    /// <returns></returns>
    public string ExportsInfoData()
    {
        // Uses the same field order that ImportInfoData reads, so the string can be fed back in.
        string tmp = _backgroundTextureUrl + "," +
                    _uBuffer + "," + _vBuffer + "," +
                    _designTileSize.x + "," + _designTileSize.y + "," +
                    _bgUBuffer + "," + _bgVBuffer + "," +
                    _designBGSize.x + "," + _designBGSize.y + "," +
                    tileDataUMaxNum + "," + _tileDataVMaxNum;
        return tmp;
    }

    /// <summary>
    /// 导入瓦片数据
    /// </summary>
    /// <param name="data"></param>
    public void ImportTileBinaryData(byte[] data)
    {
        // In play mode before Start, the call is captured in onInitCallBack and replayed by Start.
        // Outside play mode it runs at once.
        if (!_isStarted && Application.isPlaying)
        {
            onInitCallBack = () => { ImportTileBinaryData(data); };
            return;
        }
        // A new TileMapData is sized from the info data, so ImportInfoData must already have run.
        // An existing TileMapData is read into again.
        if (_tileData == null)
        {
            _tileData = new TileMapData();
            _tileData.LoadDefault(tileDataUMaxNum, _tileDataVMaxNum);
        }
        // A failed read drops all tile data and init is not reached.
        if (!_tileData.ReadFromBinary(data))
        {
            _tileData = null;
            return;
        }
        if (_tileData != null)
        {
            // If Awake has not run yet, one coroutine waits for it. The lock keeps several imports
            // from starting several waiters.
            if (isAwaked)//沒有 AWAKE操作 會卡死
            {
                init();
            }
            else
            {
                if (!_waitForAwakeAfterInitLock)
                {
                    _waitForAwakeAfterInitLock = true;
                    StartCoroutine(waitForAwakeAfterInit());
                }
            }
        }
    }

    /// <summary>
    /// 导出瓦片数据
    /// </summary>
    /// <returns></returns>
    public byte[] ExportsTileBinaryData()
    {
        if (_tileData != null)
        {
            return _tileData.WriteToBinary();
        }
        return null;
    }
    private bool _waitForAwakeAfterInitLock = false;
    /// <summary>
    /// Polls at each frame end until isAwaked, then releases the lock and runs init.
    /// </summary>
    private IEnumerator waitForAwakeAfterInit()
    {
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (!isAwaked);
        _waitForAwakeAfterInitLock = false;
        init();
    }

    private bool _waitForCreateSpritesCacheLock = false;
    /// <summary>
    /// Polls at each frame end until the cached sprite count reaches spriteCount and the background
    /// sprite is set, then re-enters init to finish setup. If fewer sprites arrive, it keeps
    /// polling.
    /// </summary>
    private IEnumerator waitForCreateSpritesCache(int spriteCount)
    {
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (_spritesCache.Count < spriteCount || _backgroundSprite == null);
        _waitForCreateSpritesCacheLock = false;
        init();
    }

   


    /// <summary>
    /// 解析完毕可以初始化
    /// 加载资源
    /// 进行初始化操作
    /// </summary>
    private void init()
    {
        // Can be called repeatedly. Sprite loading starts only while _spritesCache is null, and
        // tiles are drawn only once, guarded by _isInit. Until the assets are in, each call
        // returns early after starting at most one waiting coroutine.
        if (!isAwaked)
        {
            return;
        }
        if (_designTileSize == Vector2.zero)
        {
            return;
        }
        //计算相关变量
        calculateTileSize();
        //初始化Diamond核心计算方法
        _dmCore = new DiamondMapping(_tileSize);
        // With _bgUBuffer = _bgVBuffer = 1 this gives 3 columns and 3 * 3 = 9 background items.
        _bgItemUmax = 1 + (_bgUBuffer << 1);
        _bgItemMax = (1 + (_bgVBuffer << 1)) * _bgItemUmax;
        _bgItemCahe = new GameObject[_bgItemMax];
        if (refsHoldon == null)
        {
            refsHoldon = new Dictionary<string, FResourceRef>();
        }

        //当前季节的地貌资源路径
        string path = "Textures/mapTiles/Summer/Sum_";
        // Dummy maps, and runs without Main.Inst, keep the fixed summer path. Otherwise the
        // current season's configured path is the prefix for every tile asset.
        if (!MapModel.Inst.DummyMap && Main.Inst != null)
        {
            path = SeasonModel.Instance.GetCurSeasonConfig().mapResPath;
        }

        //加载背景图片
        if (_backgroundSprite == null)
        {
            string _caodi = path + "caodi";
            // The callback may run later. _backgroundSprite stays null until it does, and init
            // waits on that.
            AorUIAssetLoader.LoadSprite(_caodi, (sp, rf) =>
            {
                if (rf != null && !refsHoldon.ContainsKey(_caodi))
                {
                    refsHoldon.Add(_caodi, rf[0] as FResourceRef);
                }
                _backgroundSprite = sp;
            });
        }

        //加载图片数据
        if (_spritesCache == null)
        {
            // Both caches are created before any load so the callbacks can fill them. Once they
            // are non-null, this block does not run again.
            _spritesCache = new Dictionary<string, Sprite>();
            spritesMatCache = new Dictionary<string, Material>();

            string _defaultMatPath = "Textures/mapTiles/SpritesDefaultMat";
           
                // Until this callback runs, defaultSpriteMat is null, and so is the fallback
                // returned by getSpriteMatInCache.
                AorUIAssetLoader.LoadUIAssetAsync(_defaultMatPath, (Asset, refs2) =>
                {

                if (refs2 != null)
                {
                    refsHoldon.Add(_defaultMatPath, refs2[0] as FResourceRef);
                }
                
                defaultSpriteMat = Asset as Material;
            });
           
            //瓦片图集
            List<string> templates = new List<string> { "tilesAtlas1", "tilesAtlas2", "tilesAtlas3", "tilesAtlas4" };
            //跨服 图集
            if (CrossBattleModel.Inst.IsInServer)
            {
                templates.Add("tilesAtlas5");
            }
            // Each atlas first loads its sprites from the _RGB asset, then its _Mat material. Only
            // inside that inner callback are the sprites added, each paired with that atlas's
            // material. Sprite names must be unique across atlases, because Dictionary.Add throws
            // on a repeated key.
            foreach (string template in templates)
            {
                string atlasName = path + template;
                AorUIAssetLoader.LoadAllSprites(atlasName + "_RGB", (sp, refs) =>
                {
                    if (refs != null)
                    {
                        refsHoldon.Add(atlasName, refs[0] as FResourceRef);
                    }
                    AorUIAssetLoader.LoadUIAssetAsync(atlasName + "_Mat", (Asset, refs2) =>
                    {
                        if (refs2 != null)
                        {
                            refsHoldon.Add(atlasName + "_Mat", refs2[0] as FResourceRef);
                        }
                        Material atlasMat = Asset as Material;
                        foreach (var item in sp)
                        {
                            _spritesCache.Add(item.name, item);
                            spritesMatCache.Add(item.name, atlasMat);
                        }
                    });
                });
            }

            //瓦片底下的带壳的云贴图
            string map_dituyun = "Textures/mapTiles/map_bianjieyun";
            // Cloud sprites are cached without a material entry, so they draw with
            // defaultSpriteMat.
            AorUIAssetLoader.LoadAllSprites(map_dituyun, (sp, refs) =>
            {
                if (refs != null)
                {
                    refsHoldon.Add(map_dituyun, refs[0] as FResourceRef);
                }
                foreach (var item in sp)
                {
                    _spritesCache.Add(item.name, item);
                }
            });
        }
        // Counts only the sprites cached so far. The wait coroutine calls init again once the
        // target is met.
        if (_spritesCache.Count < SpritesCacheCount || _backgroundSprite == null)
        {
            if (!_waitForCreateSpritesCacheLock)
            {
                _waitForCreateSpritesCacheLock = true;
                StartCoroutine(waitForCreateSpritesCache(SpritesCacheCount));
            }
            return;
        }

        // Native-pixel size is half the screen height in world units at 100 pixels per unit: 1080
        // / 100 / 2 = 5.4, which becomes about 4.70 after dividing by zoom 1.15.
        _standOrthographicSize = Screen.height / DefaultSpritePixelsPerUnit / 2;
        //设置渲染摄像机的视野大小
        if (_keepNativePixels)
        {
            viewCamera.orthographicSize = _standOrthographicSize / _MapZoom;
        }
        else
        {
            viewCamera.orthographicSize = DesignScreenHeightPixels / DefaultSpritePixelsPerUnit / 2 / _MapZoom;
        }
        //同步特效摄像机
        effectCamera.orthographicSize = viewCamera.orthographicSize;
        effectCamera2.orthographicSize = (viewCamera.orthographicSize * 0.45f) ;
        // getCameraSize reads this cached size; the aspect snapshot is stored alongside it.
        _cache_orthographicSize = viewCamera.orthographicSize;
        _cache_aspect = viewCamera.aspect;

        //更新基本变量
        updateBaseData();
        //更新地图可活动范围
        float wid = (tileDataUMaxNum + MapEnlargeSize + MapEnlargeSize) * _tileSize.x;
        float hei = (_tileDataVMaxNum + MapEnlargeSize + MapEnlargeSize) * _tileSize.y;
        _viewBorders = new Rect(0, hei / 2, wid, hei);
        //绘制地表
        if (!_isInit && tileData != null && tileData.data != null)
        {
            // The updateBaseData call above returned at once because _isInit is still false. This
            // first draw therefore uses the centre cell already stored in _indexU and _indexV.
            DrawBackground();
            DrawTiles();
            _isInit = true;
            OnInitComplete();
        }
    }
    /// <summary>
    /// Runs once, right after the first background and tile draw.
    /// </summary>
    protected virtual void OnInitComplete()
    {
    }
    //添加一个Sprite到自定义的图集缓存
    public void addSpriteInCache(Sprite sp)
    {
        // Duplicates are detected by sprite instance, not by name. A different sprite under a name
        // already cached makes Add throw.
        if (_spritesCache == null)
        {
            _spritesCache = new Dictionary<string, Sprite>();
        }
        if (!_spritesCache.ContainsValue(sp))
        {
            _spritesCache.Add(sp.name, sp);
        }
    }

    //删除一个Sprite的缓存
    public void removeSpriteInCache(string name)
    {
        if (_spritesCache != null && _spritesCache.ContainsKey(name))
        {
            _spritesCache.Remove(name);
        }
    }
    /// <summary>
    /// Once sp is found among the values, the entry under sp.name is removed.
    /// </summary>
    public void removeSpriteInCache(Sprite sp)
    {
        if (_spritesCache != null && _spritesCache.ContainsValue(sp))
        {
            _spritesCache.Remove(sp.name);
        }
    }

    //获得Sprite缓存
    public Sprite getSpriteInCache(string name)
    {
        if (_spritesCache != null && _spritesCache.ContainsKey(name))
        {
            return _spritesCache[name];
        }
        return null;
    }


    /// <summary>
    /// Falls back to defaultSpriteMat, which is null until its asynchronous load finishes.
    /// </summary>
    public Material getSpriteMatInCache(string name)
    {
        if (spritesMatCache != null && spritesMatCache.ContainsKey(name))
        {
            return spritesMatCache[name];
        }
        return defaultSpriteMat;
    }


  
    /// <summary>
    /// 加载数据文件
    /// </summary>
    private void Awake()
    {
        // Resets the flags and builds the camera rig through AwakeInit. In the editor only, when a
        // path is set, it also loads the info file and the map resource config.
        _isInit = false;
        isAwaked = false;

        AwakeInit();

        if (Application.isEditor && !string.IsNullOrEmpty(_tileInfoPath))//测试用 发布走别的通道
        {
            string path = Application.dataPath + "/Resources/" + _tileInfoPath + "-t2i.txt";
            string str = AorIO.ReadStringFormFile(path);
            if (!string.IsNullOrEmpty(str))
            {
                ImportInfoData(str);
            }
            string path1 = "Assets/Resources/Config/Game/Map/MapResourseConfig.txt";
            string str1 = AorIO.ReadStringFormFile(path1);

            ConfigManager.Instance.ImportStrInfo<MapResourseConfig>(str1);
        }
    }

    private void AwakeInit()
    {
        // In the editor the map redraws itself every frame. Elsewhere a caller must drive
        // updateBaseData and updateFunc.
        if (Application.isEditor)
        {
            AutoUpdate = true;
        }
        // The rig is this object, then CameraPos#, then Camera, with both effect cameras as
        // children of Camera. Children already named this way are reused.
        if (_viewCamera == null)
        {
            _viewCameraPos = transform.Find("CameraPos#");
            if (_viewCameraPos == null)
            {
                _viewCameraPos = new GameObject("CameraPos#").transform;
                _viewCameraPos.SetParent(transform, false);
            }

            Transform tmpCamera = _viewCameraPos.Find("Camera");
            if (tmpCamera != null)
            {
                _viewCamera = tmpCamera.GetComponent<Camera>();
            }

            
            // Bit mask for the effect layer. The view camera renders everything except this layer,
            // and the effect cameras render only this layer.
            int ignoreEffectLayer = 1 << LayerMask.NameToLayer("effect");

            //设置渲染摄像机属性
            if (_viewCamera == null)
            {
                _viewCamera = new GameObject("Camera").AddComponent<Camera>();
                _viewCamera.transform.SetParent(_viewCameraPos, false);
                _viewCamera.nearClipPlane = 0.01f;
                _viewCamera.farClipPlane = 220;
                
                _viewCamera.cullingMask = ~ignoreEffectLayer;
                _viewCamera.depth = 40;
            }

            //生成特效渲染摄像机
            GameObject effCam = GameObject.Instantiate(viewCamera.gameObject) as GameObject;
            effCam.name = "effectCamera";
            effCam.transform.SetParent(viewCamera.transform);
            _effectCamera = effCam.GetComponent<Camera>();
            _effectCamera.cullingMask = ignoreEffectLayer;
            _effectCamera.orthographic = true;
            _effectCamera.clearFlags = CameraClearFlags.Depth;
            _effectCamera.depth = viewCamera.depth + 1f;
            //生成特效渲染摄像机2
            GameObject effCam2 = GameObject.Instantiate(this.effectCamera.gameObject) as GameObject;
            effCam2.name = "effectCamera2";
            effCam2.transform.SetParent(viewCamera.transform);
            // effectCamera2 sits 5000 units up and draws after effectCamera. It renders the effect
            // layer with the smaller orthographic size set by MapZoom and init.
            effCam2.transform.position = viewCamera.transform.position + Vector3.up * 5000;
            _effectCamera2 = effCam2.GetComponent<Camera>();
            _effectCamera2.cullingMask = ignoreEffectLayer;
            _effectCamera2.orthographic = true;
            _effectCamera2.clearFlags = CameraClearFlags.Depth;
            _effectCamera2.depth = this.effectCamera.depth + 1f;
        }

        _viewCamera.orthographic = true;
        //设置渲染摄像机位置
        _viewCamera.transform.localPosition = new Vector3(_viewCamera.transform.localPosition.x, _viewCamera.transform.localPosition.y, -50f);

        //初始化数据
        _tileLivePool = new Dictionary<int, TileDataInfo>(256);
        _tileDespawnPool = new List<TileDataInfo>();

        isAwaked = true;
    }
    //计算瓦片尺寸
    private void calculateTileSize()
    {
        // Converts design pixels to world units and subtracts FusionDistance, so tiles are spaced
        // slightly closer than their sprites are wide and neighbours overlap. 256 by 128 pixels at
        // 100 per unit gives 2.56 - 0.02 = 2.54 by 1.28 - 0.02 = 1.26.
        _tileSize = new Vector2(_designTileSize.x / DefaultSpritePixelsPerUnit - FusionDistance, _designTileSize.y / DefaultSpritePixelsPerUnit - FusionDistance);

        _backgroundSize = new Vector2(_designBGSize.x / DefaultSpritePixelsPerUnit - FusionDistance, _designBGSize.y / DefaultSpritePixelsPerUnit - FusionDistance);
    }
    /// <summary>
    /// 读取配置的地图数据文件
    /// </summary>
    /// 
    private void Start()
    {
        // When a path is set, it reads <path>-t2i.txt and <path>-t2d.txt under
        // Application.dataPath/Resources in every build. It then marks the component started and
        // replays any import deferred before Start.
        if (!string.IsNullOrEmpty(_tileInfoPath))
        {
            string path = Application.dataPath + "/Resources/" + _tileInfoPath;
            string infos = AorIO.ReadStringFormFile(path + "-t2i.txt");
            ImportInfoData(infos);

            byte[] tiles = AorIO.ReadBytesFormFile(path + "-t2d.txt");
            if (tiles != null && tiles.Length != 0)
            {
                ImportTileBinaryData(tiles);
            }
        }
        _isStarted = true;
        if (onInitCallBack != null)
        {
            onInitCallBack();
            onInitCallBack = null;
        }
    }

    /// <summary>
    /// 销毁处理
    /// </summary>
    public virtual void OnDestroy()
    {
        // Releases the held resource references and empties the sprite cache.
        if (refsHoldon != null)
        {
            refsHoldon.Clear();
            refsHoldon = null;
        }
        if (_spritesCache != null)
        {
            _spritesCache.Clear();
            _spritesCache = null;
        }
    }

    /// <summary>
    ///一定帧更新地表和相关数据
    ///(值得数据 不一定每帧更新的数据)
    /// </summary>
    public void updateBaseData()
    {
        // Does nothing before the first tile draw. After that it always re-measures the view and
        // clamps the rig, but recomputes the centre cells and sets the dirty flag only when the
        // clamped rig position has changed.
        if (!_isInit)
        {
            return;
        }
        //使用相机转换计算实际边界框尺寸
        _cameraSize = getCameraSize();
        //边界范围判断
        boundsCheck();
        // 更新校正后的视角中心
        if (_lastViewCameraPos == _viewCameraPos.localPosition)
        {
            return;
        }
        _lastViewCameraPos = _viewCameraPos.localPosition;
        // DiamondToQuad's x maps to u and its negated y to v. Both are clamped to the raw range
        // MapEnlargeSize..size - 1 + 2 * MapEnlargeSize.
        Vector2 logicPos = _dmCore.DiamondToQuad(new Vector2(_viewCameraPos.localPosition.x, _viewCameraPos.localPosition.y));
        _indexU = Mathf.Clamp(Mathf.RoundToInt(logicPos.x), MapEnlargeSize, tileDataUMaxNum - 1 + (MapEnlargeSize * 2));
        _indexV = Mathf.Clamp(-Mathf.RoundToInt(logicPos.y), MapEnlargeSize, _tileDataVMaxNum - 1 + (MapEnlargeSize * 2));
        // With a 1024-pixel background the step is 10.22, so a rig x of 25 gives round(2.45) = 2.
        _IndexBGU = Mathf.RoundToInt(_viewCameraPos.localPosition.x / _backgroundSize.x);
        _IndexBGV = Mathf.RoundToInt(_viewCameraPos.localPosition.y / _backgroundSize.y);

        _isBaseDataDirty = true;
    }

    /// <summary>
    /// 判断自身是否在地图数据边界内
    /// </summary>
    /// <param name="_IndexU"></param>
    /// <param name="_IndexV"></param>
    /// <returns></returns>
    public bool IsInMap(int _IndexU,int _IndexV)
    {
        // Covers the same logical range as IsOutArea, with the result inverted.
        if (_IndexU < 0 || _IndexU > tileDataUMaxNum - 1)
            return false;
        if (_IndexV < 0 || _IndexV > _tileDataVMaxNum - 1)
            return false;
        return true;
    }
    /// <summary>
    /// 相机，地图 重绘
    /// </summary>
    public void updateFunc()
    {
        // Forces identity rotation on every call, even before init. Redraws only after
        // updateBaseData has marked the view dirty. The order is background, despawn, draw, so
        // freed tiles are in the reuse pool before new cells need objects.
        transform.rotation = Quaternion.identity;
        if (!_isInit)
        {
            return;
        }
        if (!_isBaseDataDirty)
        {
            return;
        }
        //控制大背景
        DrawBackground();
        // 控制普通活跃的绘制 释放
        if (_isBaseDataDirty)
        {
            DespawnTiles();
        }
        //绘制普通的可见Tiles台面
        DrawTiles();

        _isBaseDataDirty = false;
    }
    void Update()
    {
        // Base data must be refreshed before updateFunc, because updateFunc acts on the dirty flag
        // that updateBaseData sets.
        if (AutoUpdate)
        {
            updateBaseData();
            updateFunc();
        }
    }

    private float _PosForBC_x;
    private float _PosForBC_y;
    private Vector2 logicPos;
    private Vector2 posLimt;
    /// <summary>
    /// 边界约束
    /// </summary>
    private void boundsCheck()
    {
        //转换坐标系到菱形瓦片坐标系
        logicPos = _dmCore.DiamondToQuad(new Vector2(_viewCameraPos.localPosition.x, _viewCameraPos.localPosition.y));

        //位置约束
        _PosForBC_x = Mathf.Clamp(logicPos.x, MapEnlargeSize, tileDataUMaxNum - 1 + MapEnlargeSize);
        // Logical y grows more negative as v grows, so v is clamped between -(rows - 1 + margin)
        // and -margin. The clamped point goes back through QuadToDiamond and the rig keeps its z.
        // A rig already inside the range is written back with the same position.
        _PosForBC_y = Mathf.Clamp(logicPos.y, -(_tileDataVMaxNum - 1 + MapEnlargeSize), -MapEnlargeSize);
        posLimt = _dmCore.QuadToDiamond(new Vector2(_PosForBC_x, _PosForBC_y));
        _viewCameraPos.localPosition = new Vector3(posLimt.x, posLimt.y, _viewCameraPos.localPosition.z);
    }

    //回收视野外的瓦片
    private void DespawnTiles()
    {
        int[] keys = new int[_tileLivePool.Keys.Count];
        //单纯复制引用 会异常
        _tileLivePool.Keys.CopyTo(keys, 0);
        for (int i = 0, iMax = keys.Length; i < iMax; i++)
        {
            TileDataInfo tileinfo = _tileLivePool[keys[i]].GetComponent<TileDataInfo>();
            if (tileinfo != null)
            {
                // A tile stays live while both of its indexes are within the buffer of the centre,
                // inclusive at both ends: with _indexU 20 and _uBuffer 8, u from 12 to 28 stays.
                // Removed tiles are hidden with their children and queued for reuse, then the
                // subclass hook runs.
                if (tileinfo.u < _indexU - _uBuffer ||
                    tileinfo.u > _indexU + _uBuffer ||
                    tileinfo.v < _indexV - _vBuffer ||
                    tileinfo.v > _indexV + _vBuffer
                    )
                {
                    _tileLivePool.Remove(keys[i]);
                    _tileDespawnPool.Add(tileinfo);

                    tileinfo.gameObject.SetActive(false);

                    for (int j = 0; j < tileinfo.transform.childCount; j++)
                    {
                        tileinfo.transform.GetChild(j).gameObject.SetActive(false);
                    }
                    OnDespawnTile(tileinfo.u, tileinfo.v);
                }
            }
        }
    }
    //绘制背景贴图
    protected virtual void DrawBackground()
    {
        // The first call finds or creates Background# and destroys any children already under it.
        // The root sits at local z 1, behind the tiles.
        if (_Background == null)
        {
            _Background = transform.Find("Background#");
            if (_Background == null)
            {
                _Background = new GameObject("Background#").transform;
                _Background.SetParent(transform, false);
            }
            while (_Background.childCount > 0)
            {
                DestroyImmediate(_Background.GetChild(0).gameObject);
            }
            _Background.localPosition = new Vector3(0, 0, 1);
        }
        for (int i = 0; i < _bgItemMax; i++)
        {
            Vector3 posOffset;
            // Items are created once, and the background sprite is assigned only at creation.
            if (_bgItemCahe[i] == null)
            {
                GameObject go = new GameObject();
                go.name = "bgItem#";
                go.transform.SetParent(_Background, false);
                _bgItemCahe[i] = go;

                SpriteRenderer sr = _bgItemCahe[i].GetComponent<SpriteRenderer>();
                if (sr == null)
                {
                    sr = _bgItemCahe[i].AddComponent<SpriteRenderer>();
                }
                sr.sprite = _backgroundSprite;
            }
            posOffset = new Vector3(_IndexBGU * _backgroundSize.x, _IndexBGV * _backgroundSize.y, 1);
            // Items are placed row by row around the background cell under the camera; i /
            // _bgItemUmax is the row and i % _bgItemUmax the column, and rows also step by the
            // background width. With 3 columns, item 4 is at column 1, row 1 and lands on the
            // centre cell, while item 0 lands one step left and below.
            _bgItemCahe[i].transform.localPosition = posOffset + new Vector3((i % _bgItemUmax) * _backgroundSize.x - _backgroundSize.x, Mathf.CeilToInt(i / _bgItemUmax) * _backgroundSize.x - _backgroundSize.x, 0);
        }
    }

    //绘制瓦片块
    private void DrawTiles()
    {
        // Creates tilesGroup# and the two effect groups only when no tilesGroup# child exists. Any
        // tiles already under the group are destroyed once.
        if (_tilesGroup == null)
        {
            _tilesGroup = transform.Find("tilesGroup#");
            if (_tilesGroup == null)
            {
                _tilesGroup = new GameObject("tilesGroup#").transform;
                _tilesGroup.SetParent(transform, false);
                _effectGroup = new GameObject("effectGroup#").transform;
                _effectGroup.SetParent(transform, false);
                _effectGroup.SetLayer(LayerMask.NameToLayer("effect"));
                _effectGroup2 = new GameObject("effectGroup2#").transform;
                _effectGroup2.SetParent(transform, false);
                _effectGroup2.SetLayer(LayerMask.NameToLayer("effect"));
            }
            //Destroy children
            while (_tilesGroup.childCount > 0)
            {
                DestroyImmediate(_tilesGroup.GetChild(0).gameObject);
            }
        }
        //Create drawTiles
        int startX, endX, startY, endY;
        // The window is clamped at 0 from below, and the upper bounds are exclusive: with _indexU
        // 20 and _uBuffer 8, u runs from 12 to 27. Only cells without a live tile are drawn, in
        // raw coordinates.
        endX = _indexU + _uBuffer;
        startY = _indexV - _vBuffer < 0 ? 0 : _indexV - _vBuffer;
        endY = _indexV + _vBuffer;
        for (int y = startY; y < endY; y++)
        {
            for (startX = _indexU - _uBuffer < 0 ? 0 : _indexU - _uBuffer; startX < endX; startX++)
            {
                if (!_tileLivePool.ContainsKey((startX << 16) | y))
                {
                    drawTile(startX, y, GetDataForUV(startX, y, false));
                }
            }
        }
    }

    /// <summary>
    /// Called with raw coordinates after a tile has been hidden and queued.
    /// </summary>
    protected virtual void OnDespawnTile(int u, int v)
    {
    }

    //创建Sprite 渲染器
    private SpriteRenderer createSpriteRendererWithCollider2D(GameObject root)
    {
        //调试用 现实每个tile的尺寸
        //制作碰撞器贴合tile的外型
        if(Application.isEditor)
        {
            // In the editor, each tile layer gets a diamond collider whose corners lie at half the
            // tile size, so the collider matches the tile outline.
            PolygonCollider2D polygonCollider = root.AddComponent<PolygonCollider2D>();
            Vector2 butt = new Vector2(0, -_tileSize.y / 2);
            Vector2 left = new Vector2(-_tileSize.x / 2, 0);
            Vector2 up = new Vector2(0, _tileSize.y / 2);
            Vector2 right = new Vector2(_tileSize.x / 2, 0);
            polygonCollider.points = new Vector2[] { butt, left, up, right, };
        }
        return root.AddComponent<SpriteRenderer>();
    }

    //创建一个新的Tile
    private void drawTile(int u, int v, byte type)
    {
        // Reuses the oldest despawned tile when there is one. If the first pooled entry compares
        // equal to null, its object was destroyed, so the whole pool is dropped and a new tile is
        // built. Every tile has children named tile# and tilebg#, which DrawTileSp and DrawTileBG
        // look up by name.
        GameObject go;
        TileDataInfo tileinfo;
        if (_tileDespawnPool.Count > 0)
        {
            if (_tileDespawnPool[0] == null)
            {
                _tileDespawnPool.Clear();
                go = new GameObject("spriteTileItem#");
                go.transform.SetParent(_tilesGroup, false);
                GameObject sub = new GameObject("tile#");
                sub.transform.SetParent(go.transform, false);
                GameObject bgSub = new GameObject("tilebg#");
                bgSub.transform.SetParent(go.transform, false);
            }
            else
            {
                go = _tileDespawnPool[0].gameObject;
                _tileDespawnPool.RemoveAt(0);
                go.SetActive(true);
            }
        }
        else
        {
            go = new GameObject();
            go.name = "spriteTileItem#";
            go.transform.SetParent(_tilesGroup, false);
            GameObject sub = new GameObject("tile#");
            sub.transform.SetParent(go.transform, false);
            GameObject bgSub = new GameObject("tilebg#");
            bgSub.transform.SetParent(go.transform, false);
        }
        //complete tileSprite info
        tileinfo = go.transform.GetComponent<TileDataInfo>();
        if (tileinfo == null)
        {
            tileinfo = go.AddComponent<TileDataInfo>();
        }
        tileinfo.u = u;
        tileinfo.v = v;
        // Add throws on an existing key, so callers must check _tileLivePool first, as DrawTiles
        // does.
        _tileLivePool.Add((tileinfo.u << 16) | tileinfo.v, tileinfo);
        DrawTile(go, u, v, type);
    }

    /// <summary>
    /// Uses the same half-tile formula as getWorldPosByUVIndex, but in local space. The back layer
    /// is tried only when the main sprite is not shown, because &amp;&amp; short-circuits. When
    /// neither shows, the tile object is hidden but stays in the live pool.
    /// </summary>
    protected virtual void DrawTile(GameObject tileGo, int u, int v, int type)
    {
        tileGo.transform.localPosition = new Vector3(u * (_tileSize.x / 2) + v * (_tileSize.x / 2), -(v * (_tileSize.y / 2)) + u * (_tileSize.y / 2), 0);
        if (!DrawTileSp(tileGo, u, v, type) && !DrawTileBG(tileGo, u, v, tileData.GetTileBackSprite(u, v)))
        {
            tileGo.gameObject.SetActive(false);
            return;
        }
        tileGo.gameObject.SetActive(true);
    }

    private bool DrawTileSp(GameObject tileGo, int u, int v, int type)
    {

        GameObject spGo = tileGo.transform.Find("tile#").gameObject;
        SpriteRenderer _tileSprite = spGo.GetComponent<SpriteRenderer>();
        if (_tileSprite == null)
        {
            _tileSprite = createSpriteRendererWithCollider2D(spGo);            
        }

        // Types that are none, monster, map building or spy station, and type 244, get no main
        // sprite; type 238 is always drawn.
        bool IsHasEffect = (!TileMapData.IsNonePoint(type) && type != 244 && !TileMapData.IsMonstor(type) && !TileMapData.IsMapBuilding(type) && !TileMapData.IsSpyStation(type))
                            || type == 238;

        if (IsHasEffect)
        {
            int areaSize = TileMapData.GetDataSpriteAreaSize(type);

            Vector3 offsetPos = Vector3.zero;
            // Multi-cell sprites are lifted to sit over their footprint. Area 4 gives sqrt(4) - 1
            // = 1 half tile, which is 0.63 with a 1.26 tile; area 9 gives 1.26.
            if (areaSize >= 4)
            {
                offsetPos.y += _tileSize.y / 2 * (Mathf.Sqrt(areaSize) - 1);
            }
            spGo.transform.localPosition = offsetPos;

            // Larger v sorts in front of smaller v, with area size and a per-type offset added on
            // top.
            _tileSprite.sortingOrder = v + areaSize;
            _tileSprite.sortingOrder += TileMapData.GetTileSortingOrder(type);

            // Applies only to type 249 in the margin rows above the data (v below MapEnlargeSize)
            // with u between 8 and 1010, exclusive at both ends.
            if (type == 249 && v < MapEnlargeSize && u > 8 && u < 1010)//公会格子 特殊处理
            {
                spGo.transform.localPosition += new Vector3(-0.5f, 0.45f);
            }
              
            string name = TileMapData.GetDataSpriteName(type);
            _tileSprite.sprite = getSpriteInCache(name);
            _tileSprite.material = getSpriteMatInCache(name);
            _tileSprite.color = new Color(1, 1, 1, 1);


            // A missing sprite only logs a warning; the tile still counts as drawn.
            if (_tileSprite.sprite == null)
            {
                Log.Warning("err:" + type + " " + name);
            }
        }
        else
        {
            // Type 244 still gets the lifted position even though nothing is drawn for it.
            if (type == 244)
            {
                int areaSize = TileMapData.GetDataSpriteAreaSize(type);
                Vector3 offsetPos = Vector3.zero;
                if (areaSize >= 4)
                {
                    offsetPos.y += _tileSize.y / 2 * (Mathf.Sqrt(areaSize) - 1);
                }
                spGo.transform.localPosition = offsetPos;
            }
            _tileSprite.sprite = null;
            _tileSprite.material = null;
            _tileSprite.color = new Color(0, 0, 0, 0);
        }
        spGo.SetActive(IsHasEffect);
        return IsHasEffect;

    }

    /// <summary>
    /// Takes logical coordinates and needs a live tile at that cell. GetLiveTile returns null
    /// otherwise, and the first member access then throws. Draws spName on the main layer with
    /// sorting that starts from order (default 3000) plus v and area size, skipping the per-type
    /// offset. The tilebg# layer is left as it is.
    /// </summary>
    public void DrawTileSp2(int u, int v,int type, string spName,int order = 3000)
    {
        var liveTile = GetLiveTile(u,v);
        GameObject tileGo = liveTile.gameObject;
        tileGo.SetActive(true);
        GameObject spGo = tileGo.transform.Find("tile#").gameObject;
        SpriteRenderer _tileSprite = spGo.GetComponent<SpriteRenderer>();
        if (_tileSprite == null)
        {
            _tileSprite = createSpriteRendererWithCollider2D(spGo);
        }
        spGo.SetActive(true);
        int areaSize = TileMapData.GetDataSpriteAreaSize(type);
        Vector3 offsetPos = Vector3.zero;
        if (areaSize >= 4)
        {
            offsetPos.y += _tileSize.y / 2 * (Mathf.Sqrt(areaSize) - 1);
        }
        spGo.transform.localPosition = offsetPos;

        _tileSprite.sortingOrder = order + v + areaSize;
        _tileSprite.sprite = getSpriteInCache(spName);
        _tileSprite.material = getSpriteMatInCache(spName);
        _tileSprite.color = new Color(1, 1, 1, 1);
        if (_tileSprite.sprite == null)
        {
            Log.Warning("err:" + type + " " + spName);
        }
    }
    /// <summary>
    /// Type 0 means no back sprite: the layer is hidden and false is returned, so DrawTile may hide
    /// the whole tile.
    /// </summary>
    private bool DrawTileBG(GameObject tileGo, int u, int v, int type)
    {
        GameObject spGo = tileGo.transform.Find("tilebg#").gameObject;
        if (type == 0)
        {
            spGo.SetActive(false);
            return false;
        }
        SpriteRenderer _tileSprite = spGo.GetComponent<SpriteRenderer>();
        if (_tileSprite == null)
        {
            _tileSprite = createSpriteRendererWithCollider2D(spGo);
        }
        string name = TileMapData.GetDataSpriteName(type);
        _tileSprite.sprite = getSpriteInCache(name);
        _tileSprite.material = getSpriteMatInCache(name);
        _tileSprite.color = new Color(1, 1, 1, 1);
        spGo.SetActive(true);
        if (_tileSprite.sprite == null)
        {
            Log.Warning("err:" + type + " " + name);
        }
        return true;
    }

    //使用相机转换计算实际边界框尺寸
    private Vector2 getCameraSize()
    {
        // Builds the top-left and bottom-right corners from the rig's axes, the cached
        // orthographic size and the live aspect. Unrotated, the result is 2 * size * aspect by 2 *
        // size: size 3.13 with aspect 16/9 gives about 11.13 by 6.26.
        Vector3[] corners = new Vector3[2];
        corners[0] = _viewCameraPos.position - _viewCameraPos.right * _cache_orthographicSize * _viewCamera.aspect;
        corners[0] += _viewCameraPos.up * _cache_orthographicSize;
        corners[1] = _viewCameraPos.position + _viewCameraPos.right * _cache_orthographicSize * _viewCamera.aspect;
        corners[1] -= _viewCameraPos.up * _cache_orthographicSize;
        return new Vector2(corners[1].x - corners[0].x, corners[0].y - corners[1].y);
    }


    /// <summary>
    /// 改成地图色
    /// </summary>
    /// <param name="_color"></param>
    public void UpdateBackgroundColor(Color _color)
    {

        // Tints every background item that already exists and skips empty slots, so items created
        // later keep the SpriteRenderer default of white.
        for (int i = 0; i < _bgItemMax; i++)
        {

            if (_bgItemCahe[i] == null)
            {

                continue;

            }
            _bgItemCahe[i].GetComponent<SpriteRenderer>().color = _color;



        }
    }

    public void UpdateBackgroundColorWithDayDandNight()
    {
        // White is used by day. On night maps the colour comes from the day-night model's
        // background level.
        var _color = Color.white;
        if (MapModel.Inst.IsNightMap)
        {
            _color = DayAndNightModel.Inst.GetNightCurrColorForMap(MapNightGrayLevel.BackGround);
        }
        UpdateBackgroundColor(_color);
    }
}
