/*
 * Switches the game connection between the home server and the cross-battle server, then brings
 * the player back to the map. Initialization reads a bool start argument: true targets the cross
 * server, false targets the home server. ConnectServer arms a 5-second timeout, closes every
 * connection and opens a new one. On success it runs goods setup, login, map area import and
 * player data init in turn, reporting loading percentages as it goes. Other code sets the static
 * JumpMapUV and callBack before the view opens; they are consumed after loading and on destroy.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI;

/// <summary>
/// Cross battle login view.
/// </summary>
public class CrossBattleLoginView : GuiTreeController
{

    /// <summary>
    /// (-1, -1) means no pending jump. An x above zero makes the map guide to that position after
    /// loading, and it is reset to (-1, -1) once the guide completes.
    /// </summary>
    public static Vector2 JumpMapUV = new Vector2(-1, -1);

    /// <summary>
    /// One-shot hook that OnDestroy invokes and then clears; CrossBattleEndWindow sets it before
    /// exiting the cross server.
    /// </summary>
    public static CallBack callBack = null;

    public override void OnAwake()
    {
        base.OnAwake();
        PlayerModel.Inst.guideStep = 0;
        PlayerModel.Inst.guideWaitFix = true;
    }


    protected override void Initialization()
    {
        base.Initialization();

        object[] winPraram = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.CrossBattleLoginView);
        // The first start argument must be a boxed bool, or the cast throws.
        ConnectServer((bool)winPraram[0]);
    }

    /// <summary>
    /// Connects the server.
    /// </summary>
    /// <param name="_bConnectCB">If set to <c>true</c> _b connect CB.</param>
    private void ConnectServer(bool _bConnectCB)
    {
        // The timeout handler depends on the target. A cross-server timeout asks the player what
        // to do, while a home-server timeout simply retries.
        if (_bConnectCB)
        {
			TimerManager.AddTimer(5, OnConnectCBTimeOutHandler, true, true);
        }
        else
        {
			TimerManager.AddTimer(5, OnConnectOriginalTimeOutHandler, true, true);
        }

        // Set before connecting, so it names the target server even while the connection is still
        // pending or has failed.
        CrossBattleModel.Inst.IsInServer = _bConnectCB;
        GameNetBase.isCounectEd = true;
        GameNetBase.isReCounecting = true;
        // Old connections are closed before the new one is opened to the chosen address.
        ConnectManager.manager().factory.closeAllConnects();

        string mIp;
        int mPort;

        if (_bConnectCB)
        {
            mIp = CrossBattleModel.Inst.Ip;
            mPort = CrossBattleModel.Inst.Port;
        }
        else
        {
            mIp = PlayerModel.Ip;
            mPort = PlayerModel.Port;
        }

        ConnectManager.manager().factory.newConnect(mIp, mPort, () =>
        {
            // Removes whichever timeout was armed, so it cannot fire after a successful connect.
            TimerManager.RemoveTimer(OnConnectCBTimeOutHandler);
            TimerManager.RemoveTimer(OnConnectOriginalTimeOutHandler);
            UpdateLoadingProcress(10);
            GameNetBase.isCounectEd = true;
            GameNetBase.isReCounecting = false;
            YKApplication.Instance.GlobalEvent.DispatchEvent(eYKNetEvent.Connect);

            // SDK builds request their goods lists from the server; other builds create goods from
            // local data.
            if (Main.Inst.IsSDK)
            {
                RechargeModel.Instance.SendGetSdkGoodList();
                LimitTimeGiftModel.Instance.SendGetSdkGoodList();
                LimitTimeGiftHelpModel.Instance.SendGetSdkGoodList();
            }
            else
            {
                RechargeModel.Instance.CreateGoodsByLocalData();
                LimitTimeGiftModel.Instance.CreateGoodsByLocalData();
                LimitTimeGiftHelpModel.Instance.CreateGoodsByLocalData();
            }
            GameNetBase.getNet<LoginNet>().DoLogin(false, (isNewPlayer, isMergeChangeCountry, args2, ver) =>
            {
                // Progress rises 10, 20, 30, 50 through connect, login, map data and player data;
                // 100 is sent once the map has loaded.
                UpdateLoadingProcress(20);
                Main.Inst.importMapAreaData(() =>
                {
                    UpdateLoadingProcress(30);
                    (new PlayerNetController()).InitData(() => 
                    {
                        UpdateLoadingProcress(50);
                        if (_bConnectCB)
                        {
                            GotoCrossMapView();
                        }
                        else
                        {
                            GotoOriginalMainView();
                        }
                    });
                });
            });
        });
    }

    private void GotoCrossMapView()
    {
        FavoriteWindowModel.Inst.GetNetInfo(null);
        // Registered before MapViewPage opens so that the page's SetLoadingMapClose event is
        // caught and finishes the loading screen.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingMapClose, (args) =>
        {
            UpdateLoadingProcress(100);
            // For example, JumpMapUV (12, 30) guides the map to 12,30, then resets the field and
            // closes the loading screen.
            if (JumpMapUV.x > 0)
            {
                FunctionGuide.Instance.GuideMapView_Pos((int)JumpMapUV.x, (int)JumpMapUV.y, () =>
                {
                    JumpMapUV = new Vector2(-1, -1);
                    SpecialWindowModel.Inst.IsLoginInGame = true;
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);
                }, MapJumpType.JustShowSelect);
            }
            else
            {
                SpecialWindowModel.Inst.IsLoginInGame = true;
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);
            }
        });
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage);
    }

    private void GotoOriginalMainView()
    {
        // A pending jump goes straight to the map guide; MapViewPage is opened here only when no
        // jump is pending.
        if (JumpMapUV.x > 0)
        {
            FunctionGuide.Instance.GuideMapView_Pos((int)JumpMapUV.x, (int)JumpMapUV.y, () =>
            {
                SpecialWindowModel.Inst.IsLoginInGame = true;
                JumpMapUV = new Vector2(-1, -1);
            }, MapJumpType.JustShowSelect);
        }
        else
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage);
            SpecialWindowModel.Inst.IsLoginInGame = true;
        }
    }

    /// <summary>
    /// Raises the connect CB time out handler event.
    /// </summary>
    private void OnConnectCBTimeOutHandler()
    {
        //加载超时 重新加载
        GameNetBase.isCounectEd = false;
        GameNetBase.isReCounecting = false;
        ConnectManager.manager().factory.closeAllConnects();

        //直接回服
        string tips = Lang.get("CrossBattleView_1");
        string confirmTextStr = Lang.get("CrossBattleView_2");
        string cancelTextStr = Lang.get("CrossBattleView_3");

        // The first callback reconnects to the home server and the second retries the cross
        // server.
        PopViewManager.Instance.ShowConfirmView(tips, "", "", confirmTextStr, cancelTextStr, (args1) =>
        {
            ConnectServer(false);
        }, null, (args2) =>
        {
            ConnectServer(true);
        }, null, 0);

        
    }

    private void OnConnectOriginalTimeOutHandler()
    {
        // Retries the home server without a prompt; each attempt arms a new 5-second timeout.
        ConnectServer(false);
    }

    private void UpdateLoadingProcress(int percent)
    {
        // The percentage travels as the single element of the event's argument array.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, new object[] { percent });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Cleared after running so a stale callback cannot fire when a later login view is
        // destroyed.
        if(callBack != null)
        {
            callBack();
            callBack = null;
        }
    }
}
