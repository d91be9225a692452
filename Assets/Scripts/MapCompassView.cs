/*
 * Points an on-screen compass from the map camera toward the player's own city, and hides it while
 * the city is in view. Initialization must pass the MapTileView first; until then UpdateCompass
 * returns at once. UpdateCompass sets the rotation, which side the label sits on and the distance
 * text, then places the compass on the screen edge via CalcCompassPosition. Clicking the button
 * jumps the map to the city.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;

public class MapCompassView : MonoSwitch {
    Text compassValue;
    AorButton compassBtn;
    //客户端地图地块
    MapTileView mapView;

    YoukiaUnity.GUI.AorUI.AorUIManager uiManager;
    public override void OnAwake()
    {
        base.OnAwake();
        compassBtn = transform.Find("btn").GetComponent<AorButton>();
        compassValue = compassBtn.transform.Find("value").GetComponent<Text>();
        compassBtn.onClick.AddListener(OnClickCompassBtn);


    }
    public void Initialization(MapTileView mapView)
    {
        this.mapView = mapView;
    }
    void OnClickCompassBtn()
    {
        MapViewController.JumpMapPoint(MapModel.Inst.MyCityPosX,MapModel.Inst.MyCityPosY);
    }
    //计算指南针指向
    public void UpdateCompass()
    {
        // Returns without touching visibility while the map is not ready or either index is above
        // 999.
        if (null == mapView ||null == mapView.dmCore || mapView.logicIndexU > 999 || mapView.logicIndexV > 999)
            return;
        //记录目标点 客户端地图坐标
        Vector2 targetClientUVPosition = mapView.getWorldPosByUVIndex(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
        targetClientUVPosition.y += 0.63f;//矫正向上偏移

        //获取当前点
        TileDataInfo tileInfo = mapView.GetLiveTile(mapView.logicIndexU, mapView.logicIndexV);
        if (null == tileInfo)
            return;
        Vector2 tileClientUVPosition = tileInfo.transform.position;
        // These additions cancel the tile's own x and y, leaving the camera's x and y; for
        // example, tile (5,3) with camera (7,4) gives (7,4).
        tileClientUVPosition.x += mapView.viewCameraPos.transform.position.x - tileClientUVPosition.x;
        tileClientUVPosition.y += mapView.viewCameraPos.transform.position.y - tileClientUVPosition.y;

        //取一下屏幕的宽高
        float width = Screen.width;
        float height = Screen.height;

        Vector3 maxScreenPoint = mapView.viewCamera.ScreenToWorldPoint (new Vector2(width, height));
        Vector3 minScreenPoint = mapView.viewCamera.ScreenToWorldPoint (Vector2.zero);

        Rect screenRect = new Rect(minScreenPoint.x, minScreenPoint.y, maxScreenPoint.x - minScreenPoint.x, maxScreenPoint.y - minScreenPoint.y);
        
        //当目标在当前屏范围内几隐藏
        if (screenRect.Contains(targetClientUVPosition))
        {
            gameObject.SetActive(false);
            return;
        }

        // An equal x would divide by zero in the Atan below, so the update stops and the compass
        // keeps its last state.
        if (targetClientUVPosition.x == tileClientUVPosition.x)
            return;
        gameObject.SetActive(true);
        //计算旋转角度
        float angle = 180 / Mathf.PI * Mathf.Atan((targetClientUVPosition.y - tileClientUVPosition.y) / (targetClientUVPosition.x - tileClientUVPosition.x));

        // Atan gives -90..90. Adding 270 on the left or 90 on the right yields the direction angle
        // plus 90, in 0..360: straight right gives 90, straight left gives 270 and up-right gives
        // 135.
        if (targetClientUVPosition.x < tileClientUVPosition.x)
            angle += 270;
        else
            angle += 90;
        transform.localEulerAngles = new Vector3(0, 0, angle);
        if (compassValue == null)
            return;
        // Within 10 degrees of 0 or 180, the last alignment and scale stay. The mirrored label
        // sits under a mirrored parent, so it reads normally again.
        if (angle > 190 && angle < 350)
        {
            compassValue.alignment = TextAnchor.MiddleRight;
            transform.localScale = compassValue.transform.localScale = new Vector3(1, 1, 1);
        }
        else if (angle > 10 && angle < 170)
        {
            compassValue.alignment = TextAnchor.MiddleLeft;
            transform.localScale = compassValue.transform.localScale = new Vector3(-1, 1, 1);
        }

        if (null == uiManager)
            uiManager = Main.Inst.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>();
        width /= uiManager.StageScale.x;
        height /= uiManager.StageScale.y;
        transform.localPosition = CalcCompassPosition(width, height,angle);
        compassValue.text = Mathf.CeilToInt(Vector2.Distance(targetClientUVPosition,tileClientUVPosition)) + Lang.get("MapCompassView_1");
    }

    /// <summary>
    /// Undoes the +90, wrapping angles below 90, then clips that ray from the centre to a width by
    /// height box. buttonAngle, the angle to the corner, picks which edge is hit. Example:
    /// 1920x1080 gives buttonAngle near 29.4 degrees; angle 135 becomes 45 degrees, which hits the
    /// top edge at y=540, x=540/tan45=540.
    /// </summary>
    public Vector3 CalcCompassPosition(float width, float height, float angle)
    {
        Vector2 result = new Vector2();

        float buttonAngle = Mathf.Atan2(height / 2, width / 2);
        float switchAngle = 0;
        if (0 <= angle && angle < 90)
        {
            switchAngle = angle + 270;
        }
        else if (angle >= 90)
        {
            switchAngle = angle - 90;
        }
        switchAngle = switchAngle / 180 * Mathf.PI;

        if ((0 <= switchAngle && switchAngle < buttonAngle) || (Mathf.PI * 2 - buttonAngle < switchAngle && switchAngle < Mathf.PI * 2))
        {
            result.x = width / 2;
            result.y = result.x * Mathf.Tan(switchAngle);
        }
        else if (buttonAngle <= switchAngle && switchAngle < Mathf.PI - buttonAngle)
        {
            result.y = height / 2;
            result.x = result.y / Mathf.Tan(switchAngle);
        }
        else if (Mathf.PI - buttonAngle < switchAngle && switchAngle < Mathf.PI + buttonAngle)
        {
            result.x = -width / 2;
            result.y = result.x * Mathf.Tan(switchAngle);
        }
        else
        {
            result.y = -height / 2;
            result.x = result.y / Mathf.Tan(switchAngle);
        }

        return result;
    }

}
