/*
 * Fills one row of the nearby-map list for a map tile. OnAwake caches the icon, the four info
 * panels and the go-to button by child name, so it must run before SetData. SetData hides the row
 * for null data; otherwise it loads the icon, shows the one panel matching the tile type, fills
 * that panel's texts and flag, and rebinds the go-to, position, check and share buttons. The click
 * handlers read the data field when clicked, so they act on whatever tile SetData set last.
 */
using UnityEngine;
using YoukiaUnity.App;
using System;
using UnityEngine.UI;

public class NearMapItem : MonoSwitch
{

    AorRawImage icon;

    Transform resTrans;
    Transform resTrans2;
    Transform monTrans;
    Transform plyTrans;

    AorButton gotobtn;

    MapTileData data;

    public override void OnAwake()
    {
        base.OnAwake();

        // Child lookups are by exact name; a renamed child makes Find return null and the
        // GetComponent call throw.
        icon = transform.Find("Icon").GetComponent<AorRawImage>();

        resTrans = transform.Find("ResInfo");
        resTrans2 = transform.Find("ResInfo2");
        monTrans = transform.Find("MonsterInfo");
        plyTrans = transform.Find("CityInfo");

        gotobtn = transform.Find("Button1").GetComponent<AorButton>();

    }

    public void SetData(MapTileData _data)
    {
        data = _data;

        // A null tile just hides the row, leaving the earlier panel contents as they were.
        gameObject.SetActive(data != null);
        if (data == null)
        {
            return;
        }

        icon.LoadImage(data.Icon);

        AorButton checkBtn = null;
        AorButton posBtn = null;
        AorButton collectBtn = null;

        // Exactly one panel is active for each of the four handled types; any other type leaves
        // all four hidden.
        plyTrans.gameObject.SetActive(data.Type == MapInfoType.role_show);
        resTrans.gameObject.SetActive(data.Type == MapInfoType.resource);
        resTrans2.gameObject.SetActive(data.Type == MapInfoType.resource2);
        monTrans.gameObject.SetActive(data.Type == MapInfoType.monster);

        // data.Type must be one of the four handled types, since the check, position and share
        // buttons are looked up only inside those cases and used after the switch.
        switch (data.Type)
        {
            case MapInfoType.role_show:
                // The cast assumes a role_show tile is a MapTileRoleData; any other class gives
                // null here and OtherplayerInfo then throws.
                MapTileRoleData tmpData = data as MapTileRoleData;

                var playernameT = plyTrans.Find("Name").GetComponent<Text>();
                var plygroupnameT = plyTrans.Find("GroupName").GetComponent<Text>();
                var plyFlagI = plyTrans.Find("Flag").GetComponent<AorImage>();

                checkBtn = plyTrans.Find("CheckBtn").GetComponent<AorButton>();
                posBtn = plyTrans.Find("PosBtn").GetComponent<AorButton>();
                collectBtn = plyTrans.Find("CollectBtn").GetComponent<AorButton>();

                playernameT.text = data.Name;
                string plyflagName = GameUtils.GetCountryFlagSpriteName(tmpData.OtherplayerInfo.Country);
                plyFlagI.LoadImage("Ui/Common_New/Common_New_RGB", plyflagName);
                plygroupnameT.text = tmpData.OtherplayerInfo.armyGroupName;
                break;
            case MapInfoType.resource:
                MapTileResourceData rdata = data as MapTileResourceData;


                var resnameT = resTrans.Find("Name").GetComponent<Text>();
                var resnickT = resTrans.Find("NickName").GetComponent<Text>();
                var resGroupT = resTrans.Find("GroupName").GetComponent<Text>();
                var resNotext = resTrans2.Find("NotOccupied").GetComponent<Text>();
                var resflagI = resTrans.Find("Flag").GetComponent<AorImage>();

                checkBtn = resTrans.Find("CheckBtn").GetComponent<AorButton>();
                posBtn = resTrans.Find("PosBtn").GetComponent<AorButton>();
                collectBtn = resTrans.Find("CollectBtn").GetComponent<AorButton>();

                string resflagName = null;
                if (rdata.OwnerInfo != null)
                {
                    resflagName = GameUtils.GetCountryFlagSpriteName(rdata.OwnerInfo.Country);
                }

                // With no owner, a null atlas and a null sprite name are both passed to the flag
                // image.
                resflagI.LoadImage(resflagName == null ? null : "Ui/Common_New/Common_New_RGB", resflagName);
                resnameT.text = ColorTools.HandlerTextAddColor(new Color32(127, 176, 94, 1), Lang.get("Common_Level_2", data.Lv)) + "  " + data.Name;

                if (rdata.OwnerInfo != null)
                {
                    // The occupant's nickname appears only on the local map; cross-server it is
                    // blanked.
                    if (MapModel.Inst.currMapType == MapType.Local)
                    {
                        resnickT.text = Lang.get("Map_Info_occupant", rdata.OwnerInfo.Nickname);
                    }
                    else
                    {
                        resnickT.text = "";
                    }

                    resNotext.text = "";
                    resGroupT.text = rdata.OwnerInfo.armyGroupName;
                }
                else
                {
                    resnickT.text = "";
                    resGroupT.text = "";
                    resNotext.text = Lang.get("Map_Info_Not_Oppupied");
                }
                break;
            case MapInfoType.resource2:

                MapTileResourceData rdata2 = data as MapTileResourceData;

                var resnameT2 = resTrans2.Find("Name").GetComponent<Text>();
                var resnickT2 = resTrans2.Find("NickName").GetComponent<Text>();
                var resGroupT2 = resTrans2.Find("GroupName").GetComponent<Text>();
                var resflagI2 = resTrans2.Find("Flag").GetComponent<AorImage>();
                var resNotext2 = resTrans2.Find("NotOccupied").GetComponent<Text>();

                checkBtn = resTrans2.Find("CheckBtn").GetComponent<AorButton>();
                posBtn = resTrans2.Find("PosBtn").GetComponent<AorButton>();
                collectBtn = resTrans2.Find("CollectBtn").GetComponent<AorButton>();

                if (rdata2.OwnerInfo != null)
                {
                    string resflagName2 = GameUtils.GetCountryFlagSpriteName(rdata2.OwnerInfo.Country);
                    // This panel hides the flag when unoccupied and shows it again when an owner
                    // exists, because rows are reused for different tiles.
                    resflagI2.gameObject.SetActive(true);
                    resflagI2.LoadImage("Ui/Common_New/Common_New_RGB", resflagName2);
                    resnickT2.text = Lang.get("Map_Info_occupant", rdata2.OwnerInfo.Nickname);
                    resGroupT2.text = rdata2.OwnerInfo.armyGroupName;
                    resNotext2.text = "";
                }
                else
                {
                    resflagI2.gameObject.SetActive(false);
                    resnickT2.text = "";
                    resGroupT2.text = "";
                    resNotext2.text = Lang.get("Map_Info_Not_Oppupied");
                }
                resnameT2.text = ColorTools.HandlerTextAddColor(new Color32(127, 176, 94, 1), Lang.get("Common_Level_2", data.Lv)) + "  " + data.Name;

                break;
            case MapInfoType.monster:
                var monnameT = monTrans.Find("Name").GetComponent<Text>();
                checkBtn = monTrans.Find("CheckBtn").GetComponent<AorButton>();
                posBtn = monTrans.Find("PosBtn").GetComponent<AorButton>();
                collectBtn = monTrans.Find("CollectBtn").GetComponent<AorButton>();
                monnameT.text = ColorTools.HandlerTextAddColor(new Color32(127, 176, 94, 1), Lang.get("Common_Level_2", data.Lv)) + "  " + data.Name;
                break;
        }

        // Clearing before adding keeps a reused row from stacking handlers, so one click runs one
        // jump.
        gotobtn.onClick.RemoveAllListeners();
        gotobtn.onClick.AddListener(() =>
            {
                // Jumps to the tile with the function menu opened, then closes the nearby-map
                // window.
                FunctionGuide.Instance.GuideMapView_Pos(data.u, data.v, null, MapJumpType.OpenMenu);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.NearMapWindow);
            }
        );

        var posbtnT = posBtn.transform.Find("Text").GetComponent<Text>();
        posbtnT.text = Lang.get("Common_PositionShow", data.u, data.v);
        posbtnT.color = new Color32(0, 128, 0, 255);
        // Replacing the event object drops every earlier listener, including any set up in the
        // editor.
        posBtn.onClick = new Button.ButtonClickedEvent();
        posBtn.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.NearMapWindow);
            // The window is closed before the map jumps to the tile.
            MapViewController.JumpMapPoint(data.u, data.v);
        }
        );

        checkBtn.onClick = new Button.ButtonClickedEvent();
        checkBtn.onClick.AddListener(() =>
        {
            MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.ChaKan, data);
        }
        );

        collectBtn.onClick = new Button.ButtonClickedEvent();
        collectBtn.onClick.AddListener(() =>
        {
            // Shares the tile's coordinates to chat as a location message.
            CommonModel.Inst.ShareMsgToChat(ShareType.Localization, data.u, data.v);
        }
        );

    }

    void SetButton(AorButton btn)
    {
        var btnbg = btn.GetComponent<AorImage>();
        btnbg.LoadImage("Ui/Common_New/Common_New_RGB", "Button_Green_1");
        var btnT = btn.transform.Find("Text").GetComponent<Text>();
        btnT.text = Lang.get("MSGQueue_GoTo");
        btn.onClick = new Button.ButtonClickedEvent();
        btn.onClick.AddListener(() =>
        {
        }
        );
    }
}
