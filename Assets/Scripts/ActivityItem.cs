/*
 * Builds one entry in an activity list. Awake caches the background image, the "switch" container
 * and the entry's own button. InitView loads the background icon, empties the container and uses
 * the activity's scriptName to choose a prefab that is loaded asynchronously into that container.
 * Every loader goes through LoadViewPrefab, whose callback either passes the loaded instance to a
 * per-type setup lambda or destroys it if this entry is already gone. Some setups wire a button
 * that opens a window directly, others add or reuse a component and call its InitView and
 * SetParent, and TipBtn finally wires the entry's own button.
 */
using UnityEngine;
using YoukiaCore;
public class ActivityItem : MonoBehaviour
{
    AorRawImage m_back;
    /// <summary>
    /// Container that receives the per-activity prefab; InitView empties it before requesting a new
    /// one.
    /// </summary>
    Transform m_switch;
    Transform m_Transform;
    AorButton m_tipBtn;
    /// <summary>
    /// Data from the last InitView call; the tip button handler reads it at click time.
    /// </summary>
    ActivityShortInfo m_Info;
    /// <summary>
    /// Expects children named "switch" and "back" (the latter carrying an AorRawImage) and an
    /// AorButton on this object; InitView relies on all three.
    /// </summary>
    void Awake()
    {
        m_Transform = transform;
        m_switch = m_Transform.Find("switch");
        m_back = m_Transform.Find("back").GetComponent<AorRawImage>();
        m_tipBtn = this.transform.GetComponent<AorButton>();
    }

    public void InitView(ActivityShortInfo data)
    {
        m_Info = data;
        // Only the first entry of IconArray is used; an empty array throws here, before any prefab
        // is requested.
        m_back.LoadImage(data.IconArray[0]);
        // Removes whatever is already in the container before the new prefab is requested.
        GameUtils.ClearChildren(m_switch);

        // Names with an empty case get only the background and tip button; names not listed take
        // the default branch, which logs the unmatched scriptName and adds no view either.
        switch (data.scriptName)
        {
            case Def.ActivityScriptName_SignIn:
                this.SignIn(data);
                break;
            case Def.ActivityScriptName_GiftCodeExchange:
                this.GiftCodeExchange(data);
                break;
            case Def.ActivityScriptName_RewardTheTroops:
                this.RewardTheTroops(data);
                break;
            case "active_addition":
                this.BuffActivity(data);
                break;
            case Def.ActivityScriptName_VipGift:
                this.VipGift(data);
                break;
            // All of these share the CommonRankActivityItem prefab; that component has a matching
            // case for each name and opens the right window when its button is pressed.
            case "active_consume_target":
            case "active_monster_score":
            case "active_plunder_score":
            case "active_feats":
            case "active_corps_town_rank":
            case "active_duplicate_star_rank":
            case "active_castle_rank":
            case "active_corps_level":
            case "active_sign_in":
            case "active_corps_town_score":
            case "active_collect_resource_rank":
            case "active_collect_target_rank":
            case "active_collect_target":
                this.CommonRankActivity(data);
                break;
            case "active_exchange":
                this.ExchangeActivity(data);
                break;
            case "active_corps_boss":
                this.MapBossActivity(data);
                break;
            case "active_seek_precious":
                this.PalaceActivity(data);
                break;
            case "active_ld":
                break;
            case "active_monster_drop":
                break;
            case "active_duplicate_drop":
                break;
            case "active_total_cash":
                break;
            case "active_one_cash":
                break;
            case "active_cash_award":
                break;
            case "active_old_role":
                break;
            default:
                Log.Error("没有定义的活动类型：" + data.scriptName);
                break;
        }



        // Runs for every scriptName, including unmatched ones, because the tip behaviour depends
        // only on m_Info.State.
        this.TipBtn();
    }
    /// <summary>
    /// Parents the loaded item with worldPositionStays false so it takes the container's layout;
    /// its "Btn" child opens the sign-in window with the data captured from this InitView call.
    /// </summary>
    void SignIn(ActivityShortInfo data)
    {
        LoadViewPrefab("TSUprefabs/ActivetySystem/Item/ActivityItems/SignInItem",
        (obj) =>
        { 
            GameObject item= (obj as FrameWork.FResourceRefKeeper).gameObject;
            item.transform.SetParent(m_switch, false);
            item.transform.localScale = Vector3.one;
            AorButton go_btn = item.transform.Find("Btn").GetComponent<AorButton>();
            GameUtils.JustAddOneButtonEvent(go_btn,delegate {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SignInView, data);
            });
        });
    }
    /// <summary>
    /// Reuses a GiftCodeActivityWindow already on the instance, otherwise adds one, then lets that
    /// component parent itself under the container and receive the data.
    /// </summary>
    void GiftCodeExchange(ActivityShortInfo data)
    {
        LoadViewPrefab("TSUprefabs/ActivetySystem/Item/ActivityItems/GiftCodeActivityItem", (obj) =>
        {
            GameObject item = (obj as FrameWork.FResourceRefKeeper).gameObject;
            GiftCodeActivityWindow component = null;
            component = item.GetComponent<GiftCodeActivityWindow>();
            if (null == component)
            {
                component = item.AddComponent<GiftCodeActivityWindow>();
            }
            component.SetParent(m_switch);
            component.SetActivityShortInfo(data);
        });
    }
    /// <summary>
    /// Same add-or-reuse pattern as GiftCodeExchange, using RewardTheTroopsActivityWindow.
    /// </summary>
    void RewardTheTroops(ActivityShortInfo data)
    {
        LoadViewPrefab("TSUprefabs/ActivetySystem/Item/ActivityItems/RewardTheTroopsActivityItem", (obj) =>
        {
            GameObject item = (obj as FrameWork.FResourceRefKeeper).gameObject;
            RewardTheTroopsActivityWindow component = null;
            component = item.GetComponent<RewardTheTroopsActivityWindow>();
            if (null == component)
            {
                component = item.AddComponent<RewardTheTroopsActivityWindow>();
            }
            component.SetParent(m_switch);
            component.SetActivityShortInfo(data);
        });
    }

    /// <summary>
    /// Add-or-reuse pattern again, but InitView runs before SetParent, so the item is filled while
    /// still unparented.
    /// </summary>
    void BuffActivity(ActivityShortInfo data)
    {
        LoadViewPrefab("TSUprefabs/ActivetySystem/Item/ActivityItems/BuffAditionActivityItem", (obj) =>
        {
            GameObject item = (obj as FrameWork.FResourceRefKeeper).gameObject;
            BuffAditionActivityItem component = null;
            component = item.GetComponent<BuffAditionActivityItem>();
            if (null == component)
            {
                component = item.AddComponent<BuffAditionActivityItem>();
            }
            component.InitView(data);
            component.SetParent(m_switch);
        });
    }

    /// <summary>
    /// Like SignIn, but it also points the red point under the button at this activity's scriptName
    /// before wiring the click.
    /// </summary>
    void VipGift(ActivityShortInfo data)
    {
        LoadViewPrefab("TSUprefabs/ActivetySystem/Item/ActivityItems/VipGiftActivityItem", (obj) =>
        {
            GameObject item = (obj as FrameWork.FResourceRefKeeper).gameObject;
            item.transform.SetParent(m_switch, false);
            item.transform.localScale = Vector3.one;
            AorButton go_btn = item.transform.Find("Btn").GetComponent<AorButton>();
            RedPointPref redPointPref = item.transform.Find("Btn/RedPointPref").GetComponent<RedPointPref>();
            redPointPref.InitActivityTip(data.scriptName);
            GameUtils.JustAddOneButtonEvent(go_btn, delegate {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.VipGiftView, data);
            });
        });
    }


    /// <summary>
    /// Shared by every rank and target scriptName listed in InitView; the component decides later
    /// which window to open.
    /// </summary>
    void CommonRankActivity(ActivityShortInfo data)
    {
        LoadViewPrefab("TSUprefabs/ActivetySystem/Item/ActivityItems/CommonRankActivityItem", (obj) =>
        {
            GameObject item = (obj as FrameWork.FResourceRefKeeper).gameObject;
            CommonRankActivityItem component = item.GetComponent<CommonRankActivityItem>();
            if (null == component)
            {
                component = item.AddComponent<CommonRankActivityItem>();
            }
            component.InitView(data);
            component.SetParent(m_switch);

        });
    }
    /// <summary>
    /// The component wires its own button only after detail data is available, so nothing here
    /// opens a window.
    /// </summary>
    void ExchangeActivity(ActivityShortInfo data)
    {
        LoadViewPrefab("TSUprefabs/ActivetySystem/Item/ActivityItems/ExchangeActivityItem", (obj) =>
        {
            
            GameObject item = (obj as FrameWork.FResourceRefKeeper).gameObject;
            ExchangeActivityViewItem component = item.GetComponent<ExchangeActivityViewItem>();
            if (null == component)
            {
                component = item.AddComponent<ExchangeActivityViewItem>();
            }
            component.InitView(data);
            component.SetParent(m_switch);

        });
    }
    /// <summary>
    /// The component's state handling can delete the activity from ActivityModel once State reaches
    /// 2.
    /// </summary>
    void MapBossActivity(ActivityShortInfo data)
    {
        LoadViewPrefab("TSUprefabs/ActivetySystem/Item/ActivityItems/MapBossRankActivityItem", (obj) =>
        {
            GameObject item = (obj as FrameWork.FResourceRefKeeper).gameObject;
            MapBossActivityItem component = item.GetComponent<MapBossActivityItem>();
            if (null == component)
            {
                component = item.AddComponent<MapBossActivityItem>();
            }
            component.InitView(data);
            component.SetParent(m_switch);

        });
    }
    /// <summary>
    /// Same setup as MapBossActivity, using the palace treasure prefab and component.
    /// </summary>
    void PalaceActivity(ActivityShortInfo data)
    {
        LoadViewPrefab("TSUprefabs/ActivetySystem/Item/ActivityItems/PalaceTreasureActivityItem", (obj) =>
        {
            GameObject item = (obj as FrameWork.FResourceRefKeeper).gameObject;
            PalaceTreasureActivityItem component = item.GetComponent<PalaceTreasureActivityItem>();
            if (null == component)
            {
                component = item.AddComponent<PalaceTreasureActivityItem>();
            }
            component.InitView(data);
            component.SetParent(m_switch);
        });
    }
    
    /// <summary>
    /// The resource manager calls back later with an FResourceRefKeeper whose gameObject is the
    /// loaded instance. `null == this` uses Unity's overloaded equality and becomes true once this
    /// component is destroyed, so a load that finishes after the entry is gone destroys the
    /// orphaned instance instead of parenting it under a dead container. A null result is dropped
    /// silently, and callBack is skipped when null.
    /// </summary>
    void LoadViewPrefab(string path, CallBack<object> callBack)
    {
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(path
        , delegate(object obj)
        {
            if (null == this)
            {
                if (null == obj)
                {
                    return;
                }
                Object.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }
            if (null == obj)
            {
                return;
            }
            if (null != callBack)
            {
                callBack(obj);
            }
        });

    }

    /// <summary>
    /// A click opens the tip window only while m_Info.State is 0; any other state leaves the click
    /// without effect.
    /// </summary>
    void TipBtn()
    {
        GameUtils.JustAddOneButtonEvent(m_tipBtn, () =>
        {
            if (m_Info.State == 0)
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityTipWindow, m_Info);
            }
        });
    }
}
