/*
 * Drives one red-point badge: the child object named Tip is shown or hidden, sometimes with a
 * count, for a single RedPointType at a time. Init and its typed wrappers store the type plus up
 * to two payload values in m_Data and m_Data_2, then UpdateData picks a Check method that queries
 * RedPointModel or another model and hands the result to UpdateView. OnAwake subscribes to the
 * global RedPoint_Update event, and only events naming this instance's type trigger a re-check.
 * Building bubble types also set an icon, caption and click action on a hint button, and resource
 * bubbles can play a coroutine-driven harvest fly animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.App;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
///  红点
/// </summary>
public partial class RedPointPref : MonoSwitch
{
    #region Parameter

    /// <summary>
    /// The type this instance tracks. The serialized value is what Initialization checks first;
    /// every Init call overwrites it. While it is RedPointType.None, UpdateData returns without
    /// touching the view, so a None instance keeps whatever tip state it had unless Init hid it.
    /// </summary>
    [SerializeField]
    private RedPointType m_Type;
    /// <summary>
    /// When true, InitWidget reloads the Tip image with the common red point sprite and material;
    /// when false the image set on the prefab stays until UpdateRedPointImage replaces it.
    /// </summary>
    [SerializeField]
    private bool m_bNeedReloadMat;

    /// <summary>
    /// First payload passed to Init. Its runtime type has to match what the Check method for m_Type
    /// tests with is, for example RoleData, FormationData, WisdomConfig, a string, a boxed long
    /// chapter id or a boxed int; a mismatch or null makes that check return without changing the
    /// tip. Building bubble checks cast it straight to BuildingItemData instead of testing it.
    /// </summary>
    private object m_Data;
    /// <summary>
    /// Second payload, read only by checks that take two values: the equip part, the stage cell
    /// sid, the chapter box index, the first week day and the formation strategy index. Init with
    /// fewer than two values does not clear it, so an older value can remain here.
    /// </summary>
    private object m_Data_2;
    /// <summary>
    /// Set to this GameObject by InitWidget; it is the root for the Tip lookups and the parent of
    /// the copy made by AddGuideShowTip.
    /// </summary>
    private GameObject m_objItem;
    /// <summary>
    /// Filled by InitWidget only when m_bNeedReloadMat is set, and refreshed by every
    /// UpdateRedPointImage call.
    /// </summary>
    private AorImage m_imgTip;
    /// <summary>
    /// The child named Tip. Its active state is the visible outcome of every check, and it is also
    /// the parent of the building hint button and, after InitBuildingBubble, of the effect layer.
    /// </summary>
    private GameObject m_objTip;
    /// <summary>
    ///  显示数字 
    /// </summary>
    private Text m_txtTipNum;
    /// <summary>
    /// Set once InitWidget has finished, so the child lookups and the initial text reset run once;
    /// UpdateView reads it to initialise lazily when it runs first.
    /// </summary>
    private bool m_bInit = false;


    /// <summary>
    /// Hint icon, caption and button used by the building bubble checks. They stay null until
    /// InitBuildingBubble looks them up, and every BuildingBubble_* check writes to them without a
    /// null test, so those types are expected to be set through InitBuildingBubble or its two
    /// wrappers.
    /// </summary>
    private AorImage m_imgBuildingFunctionHintIcon    = null;
    private Text     m_txtBuildingFunctionHintWriting = null;
    private AorButton m_btnBuildingFucntionHintBtn    = null;

    /// <summary>
    /// Besides holding the effect layer, this reference acts as the once-only flag for
    /// InitBuildingBubble: the lookup block runs only while it is null.
    /// </summary>
    private GameObject mEffectLayer     = null;

    /// <summary>
    /// -1 means no SID filter. Otherwise it holds the SID carried by the last
    /// BuildingBubble_Resource event, and CheckBuildingBubble_Resource returns early when this
    /// instance's building has another SID. The value persists after the event until the next such
    /// event or InitBuildingBubbleResource resets it.
    /// </summary>
    private long mUpdatePassArgsResBuildingSID = -1;
    #region harvest
    /// <summary>
    /// Written by OnJustShowHarvestFly and divided by 50 in OnHarvestBtnCallBack to size the fly
    /// animation.
    /// </summary>
    int ResBuildingHasOutputTime = 0; //建筑已产量时顿
    /// <summary>
    /// Template found under Tip/HarvestAnimationUnit by InitBuildingBubble; FlyHarvestUnit
    /// instantiates one copy of it per flying unit.
    /// </summary>
    GameObject ResBuildingFlyUnit;
    /// <summary>
    /// Fetched in OnAwake; FlyHarvestUnit uses its floating layer, UI camera and stage scale to
    /// place the fly units.
    /// </summary>
    private AorUIManager mUIManager = null;

    /// <summary>
    /// Extra tip created by AddGuideShowTip; UpdateView destroys it as soon as a check hides the
    /// tip.
    /// </summary>
    private GameObject m_objTipTemp;

    #endregion

    #endregion

    #region Mono

    /// <summary>
    /// Registers for RedPoint_Update before the widgets are built, so broadcasts are received from
    /// the first frame; they are still filtered by m_Type, which at this point is the serialized
    /// value.
    /// </summary>
    public override void OnAwake()
    {
        // Base awake logic runs before the subscription and widget setup.
        base.OnAwake();
        Main.Inst.GlobalEvent.AddEvent((System.Enum)eNameUI.RedPoint_Update, OnReceiveRedPointUpdate);
        mUIManager = Main.Inst.GetManager<AorUIManager>();
        InitWidget();
    }

    /// <summary>
    /// Runs the first check for the serialized m_Type. Instances that are configured at runtime go
    /// through Init afterwards, which checks again with the new type and payload.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        UpdateData(m_Type);
    }

    #endregion

    #region Private

    /// <summary>
    /// 初始化
    /// </summary>
    private void InitWidget()
    {
        // Later calls return immediately, so the Tip lookups, the font size and the hidden start
        // state are applied only once per instance.
        if (m_bInit)
            return;
        m_objItem = this.gameObject;

        // The prefab needs a child named Tip with a Text at Tip/Text; both results are used below
        // without a null test.
        m_objTip = GameUtils.GetChild(m_objItem, "Tip");
        if (m_bNeedReloadMat)
        {
            m_imgTip = m_objTip.GetComponent<AorImage>();

            // The reload only happens when the Tip object actually carries an AorImage; otherwise
            // the prefab image is left alone.
            if (m_imgTip != null)
                m_imgTip.LoadImage("Ui/Common_New/Common_New_RGB", "Common_RedPoint", null, "Ui/Common_New/CommonMat_New");
        }

        // The count text is forced to font size 20 whatever the prefab sets, so numbers written
        // later by UpdateView share one size.
        m_txtTipNum = GameUtils.GetChild<Text>(m_objItem, "Tip/Text");
        m_txtTipNum.fontSize = 20;

        // The tip starts hidden with empty text until a check finds something to show.
        m_objTip.SetActive(false);
        m_txtTipNum.text = "";

        m_bInit = true;
    }

    /// <summary>
    /// 更新RedPoint图片
    /// </summary>
    public void UpdateRedPointImage( string spriteName = "Common_RedPoint" , string atlasPath = "Ui/Common_New/Common_New_RGB" , string materialName = "Ui/Common_New/CommonMat_New" , bool bNeedSnap = false)
    {
        // The component is fetched again on every call instead of reusing m_imgTip, so this works
        // whether or not InitWidget took the material reload path.
        m_imgTip = m_objTip.GetComponent<AorImage>();
        if (m_imgTip != null)
        {
            m_imgTip.LoadImage(atlasPath, spriteName , null , materialName);
        }
        else
        {
            // A missing AorImage is only logged; the tip's visibility is not changed by this
            // method.
            Log.Error("RedPointPref has not AorImage Component, sp:" + spriteName +",atlas:" + atlasPath + ",matName:"+materialName);
        }
    }
    /// <summary>
    /// 添加新手引导RedPoint
    /// </summary>
    public void AddGuideShowTip()
    {
        // Obtains a second tip object from GameUtils.addChild using m_objTip and this object's
        // transform, then moves it to the tip's local position so the two overlap.
        m_objTipTemp = GameUtils.addChild(m_objTip, this.m_objItem.transform);
        m_objTipTemp.transform.localPosition = this.m_objTip.transform.localPosition;
        // activeSelf reads this object's own flag only, regardless of whether its parents are
        // active; if it is false the copy is not activated here.
        if (m_objItem.activeSelf)
        {
            m_objTipTemp.SetActive(true);
        }
    }

    /// <summary>
    /// Show and Hide toggle the whole GameObject, unlike UpdateView, which toggles only the Tip
    /// child; while the GameObject is hidden OnHarvestBtnCallBack will not start the fly coroutine.
    /// </summary>
    public void Show()
    {
        this.gameObject.SetActive(true);
    }
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }



    #endregion

    #region Public

    /// <summary>
    /// 初始化智囊数据
    /// </summary>
    public void InitWisdomTip(WisdomConfig config)
    {
        // The config becomes m_Data; CheckWisdomTip tests for WisdomConfig and does nothing for
        // any other value, null included.
        Init(RedPointType.Wisdom, config);
    }
    /// <summary>
    /// 初始化智囊数据
    /// </summary>
    public void InitWisdomTag(WisdomType type)
    {
        // The enum is boxed into m_Data and unboxed again in CheckWisdomByType.
        Init(RedPointType.Wisdom_Type, type);
    }

    /// <summary>
    /// 消息队列
    /// </summary>
    public void InitMsgqueueTip(MSGQueueShowType type)
    {
        // Only the three listed queue types map to a RedPointType; any other value makes no Init
        // call, so the current type and payload stay as they were.
        switch (type)
        {
            case MSGQueueShowType.InternalAffairs:
                Init(RedPointType.MsgQueue_InternalAffairs);
                break;
            case MSGQueueShowType.Others:
                Init(RedPointType.MsgQueue_Others);
                break;
            case MSGQueueShowType.Formation:
                Init(RedPointType.MsgQueue_Formation);
                break;
        }
    }



    /// <summary>
    /// 物品
    /// </summary>
    public void InitItemTip(ItemData data)
    {
        // bagType values 5 and 18 select the two compound checks; for any other bag type Init is
        // not called and the tip keeps its previous type, payload and state.
        if (data.baseData.bagType == 5)
        {
            Init(RedPointType.Item_EquipPart, data);
        }
        else if (data.baseData.bagType == 18)
        {
            Init(RedPointType.Item_Treasure_Blueprint_Part, data);
        }
    }

    /// <summary>
    /// 初始化任务Tip
    /// </summary>
    public void InitTaskTip(TaskType type)
    {
        // Only these three task types are mapped; other values leave the instance unchanged.
        switch (type)
        {
            case TaskType.ActiveTask:
                Init(RedPointType.Task_Active);
                break;
            case TaskType.MainTask:
                Init(RedPointType.Task_Main);
                break;
            case TaskType.SociatyTask:
                Init(RedPointType.Task_Sociaty);
                break;
        }
    }

    /// <summary>
    /// 初始化角色数据
    /// </summary>
    public void InitHeroTip(RoleData data)
    {
        // Hero_SpecHero later calls CheckHeroEnableOp with its default argument of true.
        Init(RedPointType.Hero_SpecHero, data);
    }
    public void InitHeroWindowTip(RoleData data)
    {
        // HeroWindowLeft_SpecHero runs the same RoleData check with false as the second argument.
        Init(RedPointType.HeroWindowLeft_SpecHero, data);
    }

    /// <summary>
    /// 升阶单个tag
    /// </summary>
    public void InitHeroRiseStage_Tag(RoleData data)
    {
        // Each of the tag wrappers below stores only the RoleData; its Check method tests m_Data
        // is RoleData before asking RedPointModel.
        Init(RedPointType.Hero_RiseStager_Tag, data);
    }
    /// <summary>
    /// 升星单个tag
    /// </summary>
    public void InitHeroRiseStar_Tag(RoleData data)
    {
        Init(RedPointType.Hero_RiseStar_Tag, data);
    }
    /// <summary>
    /// 装备tag
    /// </summary>
    public void InitHeroEquip_Tag(RoleData data)
    {
        Init(RedPointType.Hero_Equip_Tag , data);
    }
    public void InitHeroTreasure_Tag(RoleData data)
    {
        Init(RedPointType.Hero_Treasure_Tag, data);
    }
    public void InitHeroMount_Tag(RoleData data)
    {
        Init(RedPointType.Hero_Mount_Tag, data);
    }
    /// <summary>
    /// 装备位置
    /// </summary>
    public void InitHeroEquip_Pos(RoleData data , EquipPart pos)
    {
        // The part becomes m_Data_2; CheckHeroEquip_Change needs both a RoleData and an EquipPart
        // before it calls the model.
        Init(RedPointType.Hero_Equip_Pos, data , pos);
    }
    /// <summary>
    /// 特定升阶阶数tag
    /// </summary>
    public void InitHeroRiseStage_StageCell(RoleData data, long cellSid)
    {
        // cellSid is boxed as long, which matches the is long test in
        // CheckHeroRiseStage_StageCell.
        Init(RedPointType.Hero_RiseStage_StageCell, data , cellSid);
    }
    /// <summary>
    /// 操作
    /// </summary>
    public void InitHeroRiseStage_Op(RoleData data)
    {
        Init(RedPointType.Hero_RiseStage_Op, data);
    }

    /// <summary>
    /// 聊天
    /// </summary>
    public void InitChatTip(ChatChannel channel)
    {
        // The five listed channels each have their own type; other channel values make no Init
        // call.
        switch (channel)
        {
            case ChatChannel.World:
                Init(RedPointType.Chat_World);
                break;
            case ChatChannel.Country:
                Init(RedPointType.Chat_Country);
                break;
            case ChatChannel.Union:
                Init(RedPointType.Chat_Union);
                break;
            case ChatChannel.Private:
                Init(RedPointType.Chat_Private);
                break;
            case ChatChannel.Cross:
                Init(RedPointType.Chat_Cross);
                break;
        }
    }
    /// <summary>
    /// 聊天,更改为使用指定id
    /// </summary>
    public void InitPrivateChatTip(string uid)
    {
        // The uid string goes to m_Data; CheckChatPrivate_ByUid swaps to the green sprite and then
        // reads that player's unread count.
        Init(RedPointType.Chat_Private_Player , uid);
    }

    /// <summary>
    /// 初始化番位赛的章节难度信息
    /// </summary>
    public void InitLevelAward_Difficulty(LevelDifficultyType type)
    {
        // The difficulty enum is boxed into m_Data and tested with is LevelDifficultyType when
        // checked.
        Init(RedPointType.Level_Difficulty , type);
    }
    /// <summary>
    /// 初始化番位赛章节信息
    /// </summary>
    public void InitLevelAward_Before(long chapterId)
    {
        // chapterId is boxed as long, as CheckLevelAward_Before requires.
        Init(RedPointType.LevelAward_Before , chapterId);
    }
    /// <summary>
    /// 初始化番位赛章节特定宝箱信息
    /// </summary>
    public void InitLevelAward_SpecBox(long chapterId ,int index)
    {
        // chapterId lands in m_Data as a long and index in m_Data_2 as an int;
        // CheckLevelAward_SpecBox needs both types to match.
        Init(RedPointType.LevelAward_CellBox, chapterId, index);
    }
    /// <summary>
    /// 初始化番位赛章节之后宝箱领取信息
    /// </summary>
    public void InitLevelAward_After(long chapterId)
    {
        // Same long chapter id payload as the Before variant, checked by CheckLevelAward_After.
        Init(RedPointType.LevelAward_After, chapterId);
    }

    /// <summary>
    /// 初始化布阵信息
    /// </summary>
    public void InitFormationData(FormationData data)
    {
        // The formation becomes m_Data for CheckFormation_SpecFormation.
        Init(RedPointType.Formation_SpecFormate , data);
    }
    /// <summary>
    /// 初始化布阵Entangle信息
    /// </summary>
    public void InitFormationData_Enatngle(FormationData data)
    {
        // CheckFormation_Entangle reads a remaining count from the model for this formation and
        // shows it as a number.
        Init(RedPointType.CheckFormationEntangle , data);
    }

    /// <summary>
    /// 初始化第一周运营活动
    /// </summary>
    public void InitFirstWeekActivity_Type(ShowPanelType type, int day)
    {
        // type and day fill m_Data and m_Data_2; CheckFirstWeekActivity_Type needs a ShowPanelType
        // and an int.
        Init(RedPointType.FirstWeekActivity_Type , type, day);
    }
    /// <summary>
    /// 初始化第一周运营活动某一天
    /// </summary>
    public void InitFirstWeekActivity_Day(int day)
    {
        // The day is boxed as int into m_Data; m_Data_2 keeps any older value but is not read for
        // this type.
        Init(RedPointType.FirstWeekActivity_Day, day);
    }

    /// <summary>
    /// 建筑铸币
    /// </summary>
    /// <param name="_BuildingItemData"></param>
    public void InitBuildingBubbleMintage(BuildingItemData _BuildingItemData)
    {
        // m_Data is set here directly because InitBuildingBubble calls Init without a payload, and
        // Init then keeps the existing m_Data.
        m_Data = _BuildingItemData;
        InitBuildingBubble(RedPointType.BuildingBubble_Mintage);
    }

    public void InitBuildingBubbleResource(BuildingItemData _BuildingItemData)
    {
        m_Data = _BuildingItemData;
        // Clears any SID filter left by an earlier BuildingBubble_Resource event, so the first
        // check for this building is not skipped.
        mUpdatePassArgsResBuildingSID = -1;
        InitBuildingBubble(RedPointType.BuildingBubble_Resource);
    }

    public void InitBuildingBubble(RedPointType _Type)
    {
        // mEffectLayer is null only before the first call, so the child lookups, the
        // ParticleHideController and the reparenting happen once per instance even if the bubble
        // type changes later.
        if (mEffectLayer == null)
        {
            // These paths sit under the Tip child, so the hint button and the fly unit template
            // are hidden whenever the tip is hidden.
            m_btnBuildingFucntionHintBtn = GameUtils.GetChild<AorButton>(this.gameObject, "Tip/BuildingFunctionHint");
            m_imgBuildingFunctionHintIcon = GameUtils.GetChild<AorImage>(m_btnBuildingFucntionHintBtn.gameObject, "InnerIcon");
            m_txtBuildingFunctionHintWriting = GameUtils.GetChild<Text>(m_btnBuildingFucntionHintBtn.gameObject, "Writing");
            ResBuildingFlyUnit = GameUtils.GetChild(this.gameObject, "Tip/HarvestAnimationUnit");
            mEffectLayer = GameUtils.GetChild(this.gameObject, "EffectLayer");
            // The ParticleHideController is attached only inside this once-only block, so repeated
            // calls do not stack components.
            mEffectLayer.AddComponent<ParticleHideController>().UseActiveHandle();
            // worldPositionStays is false, so the layer keeps its local position and scale and
            // ends up placed relative to the tip, showing and hiding with it from here on.
            mEffectLayer.transform.SetParent(m_objTip.transform, false);
        }
        // Init is called with no payload, so the m_Data set by the wrapper or an earlier call is
        // the one the building check reads.
        Init(_Type);
    }
    /// <summary>
    ///  膜拜免费信息
    /// </summary>
    public void InitWorshipFreeTimeByType(WorshipResType type)
    {
        // The resource type enum is boxed into m_Data; CheckWorshipFreeTime_ByType shows the free
        // count as a number.
        Init(RedPointType.WorshipFree_ByType, type);
    }
    /// <summary>
    /// 布阵是否可以穿戴神兵
    /// </summary>
    /// <param name="data"></param>
    public void InitFormationWearArmament(FormationData data)
    {
        // The formation becomes m_Data for CheckFormation_Armament.
        Init(RedPointType.Formation_Armament, data);
    }
    /// <summary>
    /// 布阵是否可以穿戴策略
    /// </summary>
    /// <param name="data"></param>
    public void InitFormationWearStrategy(FormationData data, int index)
    {
        // index goes to m_Data_2 as an int; CheckFormation_Strategy needs both payloads to match.
        Init(RedPointType.Formation_Strategy, data ,index);
    }
	
	/// <summary>
    /// 活动
    /// </summary>
    /// <param name="activityName">活动名</param>
    public void InitActivityTip(string activityName)
    {
        // The activity name becomes m_Data; OnReceiveRedPointUpdate compares it with the name
        // carried by an Activity event, so only the matching tip refreshes.
        Init(RedPointType.Activity, activityName);
    }
	
    public void InitActivityTip_Sid(int sid)
    {
        // The sid is stored as a boxed int, matching the is int test in
        // CheckActivityShowRedPoint_Sid.
        Init(RedPointType.Activity_Sid, sid);
    }

    public void InitActivtyTroopAward(int index)
    {
        // The index is stored as a boxed int for CheckActivityTroopAward.
        Init(RedPointType.RewardTroopAward, index);
    }

    public void InitMainSociatySupport()
    {
        // The button under Tip/SociatySupportHintBtn is wired to OnOneKeySpeed before the type is
        // set and checked.
        transform.Find("Tip/SociatySupportHintBtn").GetComponent<AorButton>().onClick.AddListener(() =>
        {
            SociatySupportModel.Inst.OnOneKeySpeed();
        });
        Init(RedPointType.MainSociatySupport);
    }

    /// <summary>
    /// ally manage
    /// </summary>
    public void InitSociatyAllyManage()
    {
        // These ally wrappers store no payload; their checks only ask RedPointModel and do not
        // read m_Data.
        Init(RedPointType.SociatyAlly_Manage);
    }
    /// <summary>
    /// ally invite
    /// </summary>
    public void InitSociatyAllyInvite()
    {
        Init(RedPointType.SociatyAlly_Invite);
    }
    /// <summary>
    /// ally seed
    /// </summary>
    public void InitSociatyAllySeed()
    {
        Init(RedPointType.SociatyAlly_Seed);
    }
    /// <summary>
    /// Central setter for type and payload. params always gives an array, empty when no extra
    /// values are passed, so calls without a payload keep the previous m_Data and m_Data_2, and a
    /// single value replaces only m_Data. Example: InitHeroEquip_Pos(roleA, part) followed by
    /// InitHeroTip(roleB) leaves part in m_Data_2 while m_Data becomes roleB. An explicit null
    /// array skips the payload step too.
    /// </summary>
    public void Init(RedPointType type = RedPointType.None, params object[] data)
    {
        if (data != null)
        {
            if (data.Length > 0)
                m_Data = data[0];

            if (data.Length > 1)
            {
                m_Data_2 = data[1];
            }
        }
        m_Type = type;
        // None is handled here because UpdateData returns early for None, which would otherwise
        // leave a previously shown tip visible; the null test covers calls that arrive before
        // InitWidget.
        if (RedPointType.None == type && (m_objTip != null))
        {
            m_objTip.SetActive(false);
        }
        // The check runs immediately with the new type, subject to the PlayerModel readiness test
        // in UpdateData.
        UpdateData(m_Type);
    }

    #endregion

    #region Update Func

    /// <summary>
    /// 接红点更新事件
    /// </summary>
    private void OnReceiveRedPointUpdate(params object[] args)
    {
        // An event with no arguments is ignored. args[0] has to be a boxed RedPointType, because
        // the cast below throws for anything else.
        if (args.Length == 0)
            return;
        RedPointType type = (RedPointType)args[0];
        // Broadcasts for other types return here, so each event reaches only the instances whose
        // m_Type equals its type.
        if (m_Type != type)
            return;
        // An Activity event with a name refreshes only an instance whose m_Data is that exact
        // string; an Activity event sent without a name falls into the else branch and refreshes
        // every Activity instance. Example: an event of Activity with "X" updates only the tip
        // initialised with "X", while an event of Activity alone updates all of them.
        if (RedPointType.Activity == type && args.Length > 1)
        {
            string activityName = (string)args[1];
            if (m_Data is string && ((string)m_Data == activityName))
            {
                UpdateData(type);
            }
        }
        else
        {
            // For resource bubbles the second argument must be a boxed long SID, since unboxing an
            // int as long throws. Without it the filter resets to -1 and every resource bubble
            // re-checks.
            if (type == RedPointType.BuildingBubble_Resource)
            {
                if (args.Length > 1)
                {
                    mUpdatePassArgsResBuildingSID = (long)args[1];
                }
                else
                {
                    mUpdatePassArgsResBuildingSID = -1;
                }
            }
            UpdateData(type);
        }
    }

    /// <summary>
    /// 更新数据
    /// </summary>
    /// <param name="type"></param>
    private void UpdateData(RedPointType type)
    {
        // Nothing is evaluated until the player model has finished loading; earlier calls leave
        // the tip as it is, and nothing here retries, so a later event or Init has to trigger the
        // check.
        if (!PlayerModel.Inst.InitFinish)
            return;
        // This tests the field while the switch below uses the argument; the callers in this class
        // pass m_Type or a value already found equal to it.
        if (RedPointType.None == m_Type)
            return;
        // Each case maps one type to one Check method; several types share a method with a
        // different argument, as with the mail boxes, task kinds and chat channels. A type with no
        // case changes nothing.
        switch (type)
        {
            case RedPointType.Mail_All:
                CheckMail_All();
                break;
            case RedPointType.Mail_BattleReport:
                CheckMail_ByType(MailBtnType.BattleReport);
                break;
            case RedPointType.Mail_Normal:
                CheckMail_ByType(MailBtnType.Normal);
                break;
            case RedPointType.Mail_System:
                CheckMail_ByType(MailBtnType.System);
                break;
            case RedPointType.Wisdom:
                CheckWisdomTip();
                break;
            case RedPointType.Wisdom_All:
                CheckAllWisdomTip();
                break;
            case RedPointType.Wisdom_Type:
                CheckWisdomByType();
                break;
            case RedPointType.Official_Salary:
                CheckOfficialSalary();
                break;
            case RedPointType.PlayerInfo:
                CheckPlayerInfoTip();
                break;
            case RedPointType.MsgQueue_InternalAffairs:
                CheckMsgQueueByType(MSGQueueShowType.InternalAffairs);
                break;
            case RedPointType.MsgQueue_Others:
                CheckMsgQueueByType(MSGQueueShowType.Others);
                break;
            case RedPointType.MsgQueue_Formation:
                CheckMsgQueueByType(MSGQueueShowType.Formation);
                break;
            case RedPointType.Task_All:
                CheckTaskAwardAll();
                break;
            case RedPointType.Task_Active:
                CheckTaskAwardByType(TaskType.ActiveTask);
                break;
            case RedPointType.Task_Main:
                CheckTaskAwardByType(TaskType.MainTask);
                break;
            case RedPointType.Task_Sociaty:
                CheckTaskAwardByType(TaskType.SociatyTask);
                break;
            case RedPointType.Item_EquipPart:
                CheckItemEnableCompound();
                break;
            case RedPointType.Item_EquipPart_All:
                CheckHasItemEnableCompoundByItemBagType(ItemBagType.equipment_part);
                break;
            case RedPointType.Item_Treasure_Blueprint_Part_All:
                CheckHasItemEnableCompoundByItemBagType(ItemBagType.treasure_blueprint_part);
                break;
            case RedPointType.Item_HeroPart:
                CheckItemEnableCompound();
                break;
            case RedPointType.Item_Treasure_Blueprint_Part:
                CheckItemEnableCompound();
                break;
            case RedPointType.Item_HeroPart_All:
                CheckHasItemEnableCompoundByItemBagType(ItemBagType.card_part);
                break;
            case RedPointType.Hero_All:
                CheckIsExistHeroEnableStrengthen();
                break;
            case RedPointType.Hero_SpecHero:
                CheckHeroEnableOp();
                break;
            case RedPointType.HeroWindowLeft_SpecHero:
                CheckHeroEnableOp(false);
                break;
            case RedPointType.Hero_Equip_Tag:
                CheckHeroEquipTag();
                break;
            case RedPointType.Hero_Treasure_Tag:
                CheckHeroTreasureTag();
                break;
            case RedPointType.Hero_Mount_Tag:
                CheckHeroMountTag();
                break;
            case RedPointType.Hero_Equip_Pos:
                CheckHeroEquip_Change();
                break;
            case RedPointType.Hero_RiseStager_Tag:
                CheckHeroRiseStageTag();
                break;
            case RedPointType.Hero_RiseStar_Tag:
                CheckHeroRiseStarTag();
                break;
            case RedPointType.Hero_RiseStage_StageCell:
                CheckHeroRiseStage_StageCell();
                break;
            case RedPointType.Hero_RiseStage_Op:
                CheckHeroRiseStage_Op();
                break;
            case RedPointType.Hero_MainView:
                CheckHeroOp_MainView();
                break;
            case RedPointType.Chat_MainView:
                CheckChat_All();
                break;
            case RedPointType.Chat_World:
                CheckChat_ByChannel(ChatChannel.World);
                break;
            case RedPointType.Chat_Cross:
                CheckChat_ByChannel(ChatChannel.Cross);
                break;
            case RedPointType.Chat_Country:
                CheckChat_ByChannel(ChatChannel.Country);
                break;
            case RedPointType.Chat_Union:
                CheckChat_ByChannel(ChatChannel.Union);
                break;
            case RedPointType.Chat_Private:
                CheckChat_ByChannel(ChatChannel.Private);
                break;
            case RedPointType.Chat_Private_Player:
                CheckChatPrivate_ByUid();
                break;
            case RedPointType.Level_MainView:
                CheckLevelAward_MainView();
                break;
            case RedPointType.Level_Purgatory:
                CheckLevel_Purgatory();
                break;
            case RedPointType.Level_Difficulty:
                CheckLevelAward_Difficulty();
                break;
            case RedPointType.LevelAward_Before:
                CheckLevelAward_Before();
                break;
            case RedPointType.LevelAward_After:
                CheckLevelAward_After();
                break;
            case RedPointType.LevelAward_CellBox:
                CheckLevelAward_SpecBox();
                break;
            case RedPointType.Formation_All:
                CheckFormation_All();
                break;
            case RedPointType.Formation_SpecFormate:
                CheckFormation_SpecFormation();
                break;
            case RedPointType.Union_MainView:
                CheckUnion_MainView();
                break;
            case RedPointType.Union_Invitation:
                CheckUnion_Invitation();
                break;
            case RedPointType.Union_UntreatedApply:
                CheckUnion_UntreatedApply();
                break;
            case RedPointType.Union_HeaderOffline:
                CheckUnion_HeaderOffline();
                break;
            case RedPointType.Union_Basic:
                CheckUnion_BasicInfo();
                break;
            case RedPointType.Union_City:
                CheckUnion_City();
                break;
            case RedPointType.Union_AttackCity:
                CheckUnion_AttackCity();
                break;
            case RedPointType.Union_DefenceCity:
                CheckUnion_DefenceCity();
                break;
            case RedPointType.Union_MapBuilding:
                CheckUnion_MapBuilding();
                break;
            case RedPointType.Union_Notice_Public:
                CheckUnion_Notice_Public();
                break;
            case RedPointType.Union_Notice_Private:
                CheckUnion_Notice_Private();
                break;
            case RedPointType.Union_Help:
                CheckUnion_Help();
                break;
            case RedPointType.BuildingBubble_Altar:
                CheckBuildingBubble_Altar();
                break;
            case RedPointType.BuildingBubble_Barrack:
                CheckBuildingBubble_Barrack();
                break;
            case RedPointType.BuildingBubble_DefensiveWall:
                CheckBuildingBubble_DefensiveWall();
                break;
            case RedPointType.BuildingBubble_Invalides:
                CheckBuildingBubble_Invalides();
                break;
            case RedPointType.BuildingBubble_LordMansion:
                CheckBuildingBubble_LordMansion();
                break;
            case RedPointType.BuildingBubble_Market:
                CheckBuildingBubble_Market();
                break;
            case RedPointType.BuildingBubble_Strategy:
                CheckBuildingBubble_Strategy();
                break;
            case RedPointType.BuildingBubble_Technology:
                CheckBuildingBubble_Technology();
                break;
            case RedPointType.BuildingBubble_Mintage:
                CheckBuildingBubble_Mintage();
                break;
            case RedPointType.BuildingBubble_WineShop:
                CheckBuildingBubble_WineShop();
                break;
            case RedPointType.BuildingBubble_Armament:
                CheckBuildingBubble_Armament();
                break;
            case RedPointType.BuildingBubble_WareHouse:
                CheckBuildingBubble_WareHouse();
                break;
            case RedPointType.BuildingBubble_TreasureMaterial:
                CheckBuildingBubble_TresureMaterial();
                break;
            case RedPointType.BuildingBubble_Treasury:
                CheckBuildingBubble_Treasury();
                break;
            case RedPointType.BuildingBubble_WeaponFactory:
                CheckBuildingBubble_WeaponFactory();
                break;
            case RedPointType.BuildingBubble_Resource:
                CheckBuildingBubble_Resource();
                break;
            case RedPointType.FirstWeekActivity_All:
                CheckFirstWeekActivity_All();
                break;
            case RedPointType.FirstWeekActivity_Type:
                CheckFirstWeekActivity_Type();
                break;
            case RedPointType.FirstWeekActivity_Day:
                CheckFirstWeekActivity_Day();
                break;
            case RedPointType.SignIn_MainView:
                CheckSignIn();
                break;
            case RedPointType.MainView_Bottom:
                CheckMainBottom();
                break;
            case RedPointType.CheckFormationEntangle:
                CheckFormation_Entangle();
                break;
            case RedPointType.WorshipFree_ByType:
                CheckWorshipFreeTime_ByType();
                break;
            case RedPointType.GrowUpFund_Award:
                CheckGrowUpFundHasAwardEnableGet();
                break;
            case RedPointType.Activity:
                CheckActivityShowRedPoint();
                break;
            case RedPointType.Activity_Sid:
                CheckActivityShowRedPoint_Sid();
                break;
            case RedPointType.RewardTroopAward:
                CheckActivityTroopAward();
                break;
            case RedPointType.Activity_Main:
                CheckActivityShowRedPoint_MainView();
                break;
            case RedPointType.Capical_Event_Main:
                CheckCapitalEvent_Main();
                break;
            case RedPointType.Capical_Event_AllCapical:
                CheckCapitalEvent_AllCapical();
                break;
            case RedPointType.WineShop_HeroIllustrateView:
                CheckHeroIllustrate_GetNewHero();
                break;
            case RedPointType.MapTownTask:
                CheckTownTaskData_FinishNotAward();
                break;
            case RedPointType.FirstJoinSociaty:
                CheckFirstJoinSociatyAward();
                break;
            case RedPointType.WineShop_HeroIllustrateView_Attr:
                CheckHeroIllustrate_Attr();
                break;
            case RedPointType.WineShop_TreasureIllstrateView:
                CheckTreasureIllustrate_GetNewTreasure();
                break;
            case RedPointType.LimitTimeRecruit:
                CheckActivity_TimeLimitRecruit();
                break;
            case RedPointType.Formation_Armament:
                CheckFormation_Armament();
                break;
            case RedPointType.Formation_Strategy:
                CheckFormation_Strategy();
                break;
            case RedPointType.TempQueue_MainView:
                CheckTempQueue_MainView();
                break;
            case RedPointType.TempQueue_Builing:
                CheckTempQueue_Building();
                break;
            case RedPointType.Monarch:
                CheckMonarch();
                break;
            case RedPointType.MainView_Up_Bottom:
                CheckMainUpBottom();
                break;
            case RedPointType.MainSociatySupport:
                CheckMainSociatySupport();
                break;
            case RedPointType.QuickQueueMilitary:
                CheckQuickQueueMilitary();
                break;
            case RedPointType.CheckMapCrossServerSpy:
                CheckMapCrossServerSpy();
                break;
            case RedPointType.LimitTimeGift:
                CheckLimitTimeGift();
                break;
            case RedPointType.Union_Salary:
                CheckUnion_Salary();
                break;
            case RedPointType.LimitTimeHelpGift:
                CheckLimitTimeHelpGift();
                break;
            case RedPointType.TreasureIllustrate:
                CheckTreasureIllustrateWatch();
                break;
            case RedPointType.ImperialCapital_Shop:
                CheckImperialCapitalShopNeedShowRedPoint();
                break;
            case RedPointType.ImperialCapital_Fight:
                CheckImperialCapitalFightNeedShowRedPoint();
                break;
            case RedPointType.SociatyAlly_Manage:
                CheckSociatyAllyManage();
                break;
            case RedPointType.SociatyAlly_Invite:
                CheckSociatyAllyInvite();
                break;
            case RedPointType.SociatyAlly_Seed:
                CheckSociatyAllySeed();
                break;
            case RedPointType.ChangeCountry:
                CheckChangeCountry();
                break;
            case RedPointType.MysteriousShop:
                CheckMysteriousShopShopNeedShowRedPoint();
                break;
            case RedPointType.CrossBattleRank:
                CheckCrossBattleRankNeedShowRedPoint();
                break;
            case RedPointType.CrossBattleView:
                CheckCrossBattleViewNeedShowRedPoint();
                break;
            case RedPointType.MoneyTitle4BuyBtn:
                CheckMoneyTitle4BuyBtn();
                break;
            case RedPointType.Task_Daily:
                break;
        }
    }



    #region wisdom

    /// <summary>
    /// 检查智囊的新tip
    /// </summary>
    private void CheckWisdomTip()
    {
        // is runs before as, so a null or foreign m_Data skips the model call and leaves the tip
        // showing whatever it showed before.
        if (m_Data is WisdomConfig)
        {
            WisdomConfig config = m_Data as WisdomConfig;

            bool bShow = RedPointModel.Instance.CheckWisdomTip(config);
            UpdateView(bShow);
        }
    }
    /// <summary>
    /// 检查智囊的总tip
    /// </summary>
    private void CheckAllWisdomTip()
    {
        // This aggregate check takes no payload, so it works for instances that never received
        // one.
        bool isShow = RedPointModel.Instance.CheckAllWisdomTip();
        UpdateView(isShow);
    }
    /// <summary>
    /// 检查特定智囊类型tip
    /// </summary>
    private void CheckWisdomByType()
    {
        // WisdomType is an enum, so after the is test it is unboxed with a plain cast.
        if (m_Data is WisdomType)
        {
            WisdomType type = (WisdomType)m_Data;
            bool isShow = RedPointModel.Instance.CheckWisdomTipByType(type);
            UpdateView(isShow);
        }
    }
    #endregion

    #region Official


    /// <summary>
    /// 检查官职俸禄是否可领取
    /// </summary>
    private void CheckOfficialSalary()
    {
        // A boolean result gives a plain dot: UpdateView gets no count and clears the number text.
        bool isShow = RedPointModel.Instance.CheckOfficialSalaryTip();
        UpdateView(isShow);
    }

    #endregion

    #region PlayerInfo

    /// <summary>
    /// Plain boolean check without a payload; the tip shows a dot with no number.
    /// </summary>
    private void CheckPlayerInfoTip()
    {
        bool bShow = RedPointModel.Instance.CheckPlayerInfoTip();
        UpdateView(bShow);
    }

    #endregion

    #region Mail

    /// <summary>
    /// 检查邮件
    /// </summary>
    private void CheckMail_All()
    {
        // The count drives both visibility and the number. Example: 0 hides the tip with empty
        // text, 5 shows 5, 150 shows N through the cap in UpdateView.
        int num = RedPointModel.Instance.CheckMailAll();

        bool bShow = num > 0;
        UpdateView(bShow, num);
    }

    /// <summary>
    /// Same count rule as CheckMail_All, restricted to one mail button type chosen by the switch in
    /// UpdateData.
    /// </summary>
    private void CheckMail_ByType(MailBtnType type)
    {
        int num = RedPointModel.Instance.CheckMailByType(type);

        bool bShow = num > 0;
        UpdateView(bShow, num);
    }
    #endregion

    #region Msg Queue
    /// <summary>
    /// The value the model returns for this queue type is shown as a number whenever it is above
    /// zero.
    /// </summary>
    private void CheckMsgQueueByType(MSGQueueShowType type)
    {
        int num = RedPointModel.Instance.CheckMsgQueueFreeNum(type);
        bool bShow = num > 0;
        UpdateView(bShow, num);
    }
    #endregion

    #region   Task

    /// <summary>
    /// 检查任务奖励总数量
    /// </summary>
    private void CheckTaskAwardAll()
    {
        // Counts above 99 are shown as N by UpdateView; a count of 0 hides the tip.
        int num = RedPointModel.Instance.CheckTaskAwardNumAll();

        bool bShow = num > 0;
        UpdateView(bShow, num);
    }

    /// <summary>
    /// 检查各类型任务奖励的数量
    /// </summary>
    /// <param name="type"></param>
    private void CheckTaskAwardByType(TaskType type)
    {
        // The TaskType comes from the switch in UpdateData, not from m_Data, so this works without
        // a payload.
        int num = RedPointModel.Instance.CheckTaskAwardNum(type);

        bool bShow = num > 0;
        UpdateView(bShow, num);
    }
    #endregion

    #region Item
    /// <summary>
    /// 检查物品
    /// </summary>
    private void CheckItemEnableCompound()
    {
        // Shared by the equip part, hero part and blueprint part types; each needs an ItemData in
        // m_Data.
        if (m_Data is ItemData)
        {
            ItemData data = m_Data as ItemData;

            bool bShow = RedPointModel.Instance.CheckItemEnableCompound(data);
            UpdateView(bShow);
        }
    }
    /// <summary>
    /// Bag-wide check: the model scans the given bag type, so no payload is needed.
    /// </summary>
    private void CheckHasItemEnableCompoundByItemBagType(ItemBagType type)
    {
        bool bShow = RedPointModel.Instance.CheckBagHasEnableCompoundItem(type);

        UpdateView(bShow);
    }

    #endregion

    #region  Hero

    /// <summary>
    /// 检查是否存在可操作的武将
    /// </summary>
    private void CheckIsExistHeroEnableStrengthen()
    {
        // Aggregate hero check with no payload.
        bool bShow = RedPointModel.Instance.CheckIsExistHeroEnableOp();
        UpdateView(bShow);
    }

    /// <summary>
    /// The flag is forwarded unchanged to RedPointModel.CheckHeroEnableOp; Hero_SpecHero uses the
    /// default true and HeroWindowLeft_SpecHero passes false.
    /// </summary>
    private void CheckHeroEnableOp(bool _JustCheckInFormation = true)
    {
        if (m_Data is RoleData)
        {
            RoleData roleData = m_Data as RoleData;

            bool bShow = RedPointModel.Instance.CheckHeroEnableOp(roleData, _JustCheckInFormation);
            UpdateView(bShow);
        }
    }

    /// <summary>
    /// Needs a RoleData in m_Data; with anything else the tip is left unchanged.
    /// </summary>
    private void CheckHeroRiseStageTag()
    {
        if (m_Data is RoleData)
        {
            RoleData roleData = m_Data as RoleData;

            bool bShow = RedPointModel.Instance.CheckHeroRiseStageTag(roleData);
            UpdateView(bShow);
        }
    }

    /// <summary>
    /// Same guard as the stage tag, asking the model about the star tag instead.
    /// </summary>
    private void CheckHeroRiseStarTag()
    {
        if (m_Data is RoleData)
        {
            RoleData roleData = m_Data as RoleData;

            bool bShow = RedPointModel.Instance.CheckHeroRiseStarTag(roleData);
            UpdateView(bShow);
        }
    }

    /// <summary>
    /// Needs a RoleData; the result is a dot with no number.
    /// </summary>
    private void CheckHeroEquipTag()
    {
        if (m_Data is RoleData)
        {
            RoleData data = m_Data as RoleData;

            bool bShow = RedPointModel.Instance.CheckHeroEquipTag(data);

            UpdateView(bShow);
        }
    }
    /// <summary>
    /// Same RoleData guard, for the treasure tag.
    /// </summary>
    private void CheckHeroTreasureTag()
    {
        if (m_Data is RoleData)
        {
            RoleData data = m_Data as RoleData;

            bool bShow = RedPointModel.Instance.CheckHeroTreasureTag(data);

            UpdateView(bShow);
        }
    }

    /// <summary>
    /// Same RoleData guard, for the mount tag.
    /// </summary>
    private void CheckHeroMountTag()
    {
        if (m_Data is RoleData)
        {
            RoleData data = m_Data as RoleData;

            bool bShow = RedPointModel.Instance.CheckHeroMountTag(data);

            UpdateView(bShow);
        }
    }

    /// <summary>
    /// 检查特定自己英雄的特定位置装备是否可更改
    /// </summary>
    private void CheckHeroEquip_Change()
    {
        // Both payloads must match. Init with only a RoleData leaves any older m_Data_2 in place,
        // and an older EquipPart there would still pass this test.
        if (m_Data is RoleData && m_Data_2 is EquipPart)
        {
            RoleData data = m_Data as RoleData;
            EquipPart part = (EquipPart)m_Data_2;

            bool bShow = RedPointModel.Instance.CheckHeroEquip_Pos(data, part);
            UpdateView(bShow);
        }
    }

    /// <summary>
    /// Needs a RoleData and a boxed long; an int in m_Data_2 fails the is long test and the tip
    /// stays as it was.
    /// </summary>
    private void CheckHeroRiseStage_StageCell()
    {
        if (m_Data is RoleData && m_Data_2 is long)
        {
            RoleData data = m_Data as RoleData;
            long cellSid = (long)m_Data_2;

            bool bShow = RedPointModel.Instance.CheckHeroRiseStage_StageCell(data,cellSid);
            UpdateView(bShow);
        }
    }

    /// <summary>
    /// 检查特定英雄下是否可操作
    /// </summary>
    private void CheckHeroRiseStage_Op()
    {
        // Needs a RoleData; m_Data_2 is not read here.
        if (m_Data is RoleData)
        {
            RoleData data = m_Data as RoleData;

            bool bShow = RedPointModel.Instance.CheckHeroRiseStage_Op(data);
            UpdateView(bShow);
        }
    }
    /// <summary>
    /// 检查主界面武将的红点
    /// </summary>
    private void CheckHeroOp_MainView()
    {
        // Aggregate main view check with no payload.
        bool bShow = RedPointModel.Instance.CheckHeroOp_MainView();
        UpdateView(bShow);
    }
    #endregion

    #region Chat

    /// <summary>
    /// 检查聊天
    /// </summary>
    private void CheckChat_All()
    {
        // Private unread messages take priority: when there are any, the tip switches to the green
        // sprite and shows only the private count. Example: 2 private and 10 in total show a green
        // 2.
        int privateNum = RedPointModel.Instance.GetChatUnreadNumByChannel(ChatChannel.Private);
        if (privateNum > 0)
        {
            UpdateRedPointImage("Common_GreenPoint", "Ui/Common_New/Common_New_RGB", "Ui/Common_New/CommonMat_New" ,false);
            UpdateView(true, privateNum);
        }
        else
        {
            // This branch runs only when privateNum is not above zero, so with zero private
            // messages the total is shown unchanged. Example: 0 private and 7 in total show a red
            // 7.
            int chatNum = RedPointModel.Instance.GetChatAllUnreadNum() - privateNum;

            bool bShow = chatNum > 0;
            UpdateRedPointImage("Common_RedPoint", "Ui/Common_New/Common_New_RGB", "Ui/Common_New/CommonMat_New", false);
            UpdateView(bShow, chatNum);
        }
    }

    /// <summary>
    /// 检查某一频道是否有聊天
    /// </summary>
    /// <param name="channel"></param>
    private void CheckChat_ByChannel(ChatChannel channel)
    {
        // The count is applied before the sprite swap; the private channel uses the green sprite
        // and every other channel the red one, so the color is reset on each refresh.
        int num = RedPointModel.Instance.GetChatUnreadNumByChannel(channel);

        bool bShow = num > 0;
        UpdateView(bShow, num);
        if(ChatChannel.Private == channel)
            UpdateRedPointImage("Common_GreenPoint", "Ui/Common_New/Common_New_RGB", "Ui/Common_New/CommonMat_New", false);
        else
            UpdateRedPointImage("Common_RedPoint", "Ui/Common_New/Common_New_RGB", "Ui/Common_New/CommonMat_New", false);
    }

    private void CheckChatPrivate_ByUid()
    {
        // The green sprite is set before the payload test, so it is applied even when m_Data is
        // not a string, in which case visibility is not changed.
        UpdateRedPointImage("Common_GreenPoint", "Ui/Common_New/Common_New_RGB", "Ui/Common_New/CommonMat_New", false);
        if (m_Data is string)
        {
            string uid = m_Data as string;
            int num = RedPointModel.Instance.GetChatPrivateUnreadNumByPlayerUid(uid);

            bool bShow = num > 0;
            UpdateView(bShow, num);
        }
    }
    #endregion

    #region Level

    /// <summary>
    /// 检查主界面章节相关的信息
    /// </summary>
    public void CheckLevelAward_MainView()
    {
        // Main view aggregate; the initial false is replaced by the model result before use.
        bool bHasUnread = false;

        bHasUnread = RedPointModel.Instance.CheckLevelAward_MainView();

        UpdateView(bHasUnread);
    }

    /// <summary>
    /// 检查番位赛相关
    /// </summary>
    public void CheckLevel_Purgatory()
    {
        // Boolean check with no payload, shown as a plain dot.
        bool bHasUnread = false;

        bHasUnread = RedPointModel.Instance.CheckLevelPurgatory();

        UpdateView(bHasUnread);
    }

    /// <summary>
    /// 检查番位赛难度有关提示
    /// </summary>
    public void CheckLevelAward_Difficulty()
    {
        // Needs a boxed LevelDifficultyType in m_Data.
        if (m_Data is LevelDifficultyType)
        {
            LevelDifficultyType type = (LevelDifficultyType)m_Data;
            bool bHasUnread = false;

            bHasUnread = RedPointModel.Instance.CheckLevelAward_Difficulty(type);

            UpdateView(bHasUnread);
        }
    }

    /// <summary>
    /// 检查番位赛章节信息
    /// </summary>
    public void CheckLevelAward_Before()
    {
        // Needs a boxed long chapter id; InitLevelAward_Before stores exactly that.
        if (m_Data is long)
        {
            long chapterId = (long)m_Data;
            bool bHasUnread = false;

            bHasUnread = RedPointModel.Instance.CheckLevelAward_Before(chapterId);

            UpdateView(bHasUnread);
        }
    }
    /// <summary>
    /// 检查番位赛章节之后宝箱信息
    /// </summary>
    public void CheckLevelAward_After()
    {
        // Same long chapter id rule as CheckLevelAward_Before.
        if (m_Data is long)
        {
            long chapterId = (long)m_Data;
            bool bHasUnread = false;

            bHasUnread = RedPointModel.Instance.CheckLevelAward_After(chapterId);

            UpdateView(bHasUnread);
        }
    }

    /// <summary>
    /// 检查某章节下特定宝箱信息
    /// </summary>
    public void CheckLevelAward_SpecBox()
    {
        // Needs a long chapter id in m_Data and an int box index in m_Data_2, as stored by
        // InitLevelAward_SpecBox.
        if (m_Data is long
            && m_Data_2 is int)
        {
            long chapterId = (long)m_Data;
            int index = (int)m_Data_2;
            bool bHasUnread = false;

            bHasUnread = RedPointModel.Instance.CheckLevelAward_SpecBox(chapterId , index);

            UpdateView(bHasUnread);
        }
    }
    #endregion

    #region Formation

    /// <summary>
    /// 检查所有布阵信息
    /// </summary>
    private void CheckFormation_All()
    {
        // Aggregate over all formations, no payload.
        bool bShow = false;


        bShow = RedPointModel.Instance.CheckHasFormationToOperate();
        
        UpdateView(bShow);
    }
    /// <summary>
    /// 检查特定布阵是否可操作
    /// </summary>
    private void CheckFormation_SpecFormation()
    {
        // Needs a FormationData in m_Data.
        if (m_Data is FormationData)
        {
            FormationData data = m_Data as FormationData;

            bool bShow = RedPointModel.Instance.CheckFormationEnableOpearte(data);

            UpdateView(bShow);
        }
    }

    /// <summary>
    /// 检查特定布阵的Entangle次数
    /// </summary>
    private void CheckFormation_Entangle()
    {
        if (m_Data is FormationData)
        {
            FormationData data = m_Data as FormationData;

            // The model returns a remaining count rather than a flag.
            int entangleLeftTime = RedPointModel.Instance.CheckFormationEntangle(data);

            // A count of 1 shows a dot without a number, higher counts show the number. Example: 1
            // gives a dot, 3 gives 3, 0 hides the tip.
            int num = entangleLeftTime > 1 ? entangleLeftTime : 0;

            UpdateView(entangleLeftTime > 0, num);
        }
    }

    /// <summary>
    /// 检查布阵穿戴神器红点
    /// </summary>
    private void CheckFormation_Armament()
    {
        // Needs a FormationData; the result is a plain dot.
        if (m_Data is FormationData)
        {
            FormationData data = m_Data as FormationData;

            bool bShow = RedPointModel.Instance.CheckFormationEnableWearArmament(data);

            UpdateView(bShow);
        }
    }

    /// <summary>
    /// 检查布阵穿戴策略红点
    /// </summary>
    private void CheckFormation_Strategy()
    {
        // Needs a FormationData and an int index, as stored by InitFormationWearStrategy.
        if (m_Data is FormationData
            && m_Data_2 is int)
        {
            FormationData data = m_Data as FormationData;
            int index = (int)m_Data_2;
            bool bShow = RedPointModel.Instance.CheckFormationEnableWearStrategy(data, index);

            UpdateView(bShow);
        }
    }


    #endregion

    #region Union

    /// <summary>
    /// 检查工会主界面
    /// </summary>
    private void CheckUnion_MainView()
    {
        // Visibility is decided first; the sprite chosen below applies whether or not the tip is
        // shown.
        bool bShow = RedPointModel.Instance.CheckUnionMainView();
        UpdateView(bShow);
        // Sprite priority is defend first, then attack, then the common red point, so a sociaty
        // with both kinds shows the defend icon.
        if (RedPointModel.Instance.CheckUnionInfo_HasDefenceCityOrMapBuilding())
        {
            UpdateRedPointImage("icon_defend" , "Ui/SociatyAtlas/SociatyAtlas_RGB" , "Ui/SociatyAtlas/SociatyAtlasMat" , true);
        }
        else if (RedPointModel.Instance.CheckUnionInfo_HasAttackCityOrMapBuilding())
        {
            UpdateRedPointImage("icon_attack", "Ui/SociatyAtlas/SociatyAtlas_RGB", "Ui/SociatyAtlas/SociatyAtlasMat" , true);
        }
        else
        {
            UpdateRedPointImage("Common_RedPoint", "Ui/Common_New/Common_New_RGB", "Ui/Common_New/CommonMat_New" , true);
        }
    }
    /// <summary>
    /// 检查主界面军团支援
    /// </summary>
    private void CheckMainSociatySupport()
    {
        // Boolean check without payload; the button wired in InitMainSociatySupport shows and
        // hides with the tip.
        var bShow = RedPointModel.Instance.CheckMainSociatySupport();
        UpdateView(bShow);
    }
    /// <summary>
    /// 检查秒CD
    /// </summary>
    private void CheckQuickQueueMilitary()
    {
        // Boolean check without payload.
        var bShow = RedPointModel.Instance.CheckQuickQueueMilitary();
        UpdateView(bShow);
    }
    /// <summary>
    /// Boolean check without payload, asking the model's cross server spy state.
    /// </summary>
    private void CheckMapCrossServerSpy()
    {
        var bShow = RedPointModel.Instance.CheckMapCrossServerSpyModel();
        UpdateView(bShow);
    }

    /// <summary>
    /// 检查邀请列表
    /// </summary>
    private void CheckUnion_Invitation() 
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionHasInvitation();
        UpdateView(bShow);
    }
	/// <summary>
    /// 检查申请列表
    /// </summary>
    private void CheckUnion_UntreatedApply() 
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionHasuntreatedApply();
        UpdateView(bShow);
    }
	/// <summary>
    /// 检查会长离线
    /// </summary>
    private void CheckUnion_HeaderOffline() 
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionHeaderOfflineTime();
        UpdateView(bShow);
    }
	/// <summary>
    /// 检查基本信息
    /// </summary>
    private void CheckUnion_BasicInfo()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionInfo_Basic();
        UpdateView(bShow);
    }
	/// <summary>
    /// 检查城池
    /// </summary>
    private void CheckUnion_City()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionInfo_City();
        UpdateView(bShow);
    }
	/// <summary>
    /// 检查守城
    /// </summary>
    private void CheckUnion_DefenceCity()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionInfo_DefenceCity();
        UpdateView(bShow);
    }
	/// <summary>
    /// 检查地图建筑
    /// </summary>
    private void CheckUnion_MapBuilding()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionInfo_MapBulding();
        UpdateView(bShow);
    }
	/// <summary>
    /// 检查攻城报名
    /// </summary>
    private void CheckUnion_AttackCity()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionInfo_AttackCity();
        UpdateView(bShow);
    }
	/// <summary>
    /// 检查内部公告
    /// </summary>
    private void CheckUnion_Notice_Private()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionSociatyNotice_Private();
        UpdateView(bShow);
    }
	/// <summary>
    /// 检查公共公告
    /// </summary>
    private void CheckUnion_Notice_Public()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionSociatyNotice_Public();
        UpdateView(bShow);
    }
	/// <summary>
    /// 检查帮助信息
    /// </summary>
    private void CheckUnion_Help()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionHasUntreatedHelp();
        UpdateView(bShow);
    }

    /// <summary>
    /// 检查领取军团俸禄信息
    /// </summary>
    private void CheckUnion_Salary()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckUnionHasNotGetSalary();
        UpdateView(bShow);
    }

    #endregion
    #region BuildingBubble

    /// <summary>
    /// Only state 3 is styled here. Any other non-zero state still shows the tip, with whatever
    /// icon, caption and click action the hint button already had; state 0 hides it.
    /// </summary>
    private void CheckBuildingBubble_Altar()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleAltar();

        switch (ReturnState)
        {
            case 3:
                // The icon name comes from GameUtils.GetBuildingBubbleIconNameBy for the bubble
                // state; the callback resizes the icon once LoadImage reports the image.
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.CanFreeFete), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                // This immediate SetNativeSize sizes the icon to the sprite it holds at this
                // moment; the callback above repeats it after loading.
                m_imgBuildingFunctionHintIcon.SetNativeSize();
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.CanFreeFete.ToString());

                // The click sets the static AorButton.IsDisableAllBtn flag and hands control to
                // FunctionGuide for the altar.
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn , () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Altar);
                });
                break;
        }

        // Visibility depends only on the state being non-zero, not on which case ran.
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// State 1 offers a free speed-up, 3 and 4 guide into the weapon factory, 6 shows the idle
    /// caption with the animation stopped, and 7 asks the sociaty for help; other non-zero states
    /// show the tip with the previous styling.
    /// </summary>
    private void CheckBuildingBubble_WeaponFactory()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleWeaponFactory();

        switch (ReturnState)
        {
            case 1:
                // Animated states enable the tip's Animation component; only state 6 turns it off.
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    // The click runs OnFreeSpeedQueue for this building, which may set the
                    // NeedTime of its queue items to 0.
                    OnFreeSpeedQueue(BuildingSID.WeaponFactory);
                });
                break;
            case 3:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InWeaponMake),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_imgBuildingFunctionHintIcon.SetNativeSize();
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.InWeaponMake.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn , () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.WeaponFactory);
                });
                break;
            // State 4 loads the InWeaponMake icon and sets the InWeaponPromote caption.
            case 4:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InWeaponMake), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_imgBuildingFunctionHintIcon.SetNativeSize();
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.InWeaponPromote.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.WeaponFactory);
                });
                break;
            case 6:
                // The animation is switched off and the rotation reset to zero, so the idle bubble
                // is drawn upright instead of in the last animated pose.
                m_objTip.GetComponent<Animation>().enabled = false;
                m_objTip.transform.rotation = Quaternion.Euler(0.0f , 0.0f , 0.0f);
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                // The idle caption uses the fixed key MSGQueue_Idle rather than a
                // BuildingBubbleState name.
                m_txtBuildingFunctionHintWriting.text = Lang.get("MSGQueue_Idle");
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn , () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.WeaponFactory);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    // The click sends the help request; AddMySelfHasAskedSociatyHelp runs only in
                    // the success callback.
                    OnAskSociatyHelp(BuildingSID.WeaponFactory);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// Same state layout as the weapon factory without state 4; state 3 uses
    /// GuideBuildingAndOpenCircleFunction instead of GuideBuildingFunction.
    /// </summary>
    private void CheckBuildingBubble_Barrack()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleBarrack();

        switch (ReturnState)
        {
            case 1:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue(BuildingSID.Barrack);
                });
                break;
            case 3:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InRecruit),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_imgBuildingFunctionHintIcon.SetNativeSize();
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.InRecruit.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingAndOpenCircleFunction(BuildingSID.Barrack);
                });
                break;
            case 6:
                m_objTip.GetComponent<Animation>().enabled = false;
                m_objTip.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get("MSGQueue_Idle");
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Barrack);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp(BuildingSID.Barrack);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// State 3 guides into the city defence upgrade view with
    /// CityDefenceModel.Instance.CurUpgradeId; states 1, 6 and 7 follow the common pattern.
    /// </summary>
    private void CheckBuildingBubble_DefensiveWall()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleDefensiveWall();

        switch (ReturnState)
        {
            case 1:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue(BuildingSID.DefensiveWall);
                });
                break;
            case 3:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InDefensiveWall),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.InDefensiveWall.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideDefenciveWallWithPreShowId(CityDefenceTag.CityDefenceUpgrade, CityDefenceModel.Instance.CurUpgradeId);
                });
                break;
            case 6:
                m_objTip.GetComponent<Animation>().enabled = false;
                m_objTip.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get("MSGQueue_Idle");
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.DefensiveWall);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp(BuildingSID.DefensiveWall);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// States 3 and 4 use different icons and captions, InTreat and CanTreat, but the same guide
    /// action.
    /// </summary>
    private void CheckBuildingBubble_Invalides()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleInvalides();

        switch (ReturnState)
        {
            case 1:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue(BuildingSID.Invalides);
                });
                break;
            case 3:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InTreat),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.InTreat.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Invalides);
                });
                break;
            case 4:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.CanTreat),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.CanTreat.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Invalides);
                });
                break;
            case 6:
                m_objTip.GetComponent<Animation>().enabled = false;
                m_objTip.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get("MSGQueue_Idle");
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Invalides);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp(BuildingSID.Invalides);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// States 1 and 3 leave the Animation component as it was; only state 7 enables it, and there
    /// is no state 6 branch here.
    /// </summary>
    private void CheckBuildingBubble_LordMansion()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleLordMansion();
        switch (ReturnState)
        {
            case 1:
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue(BuildingSID.LordMansion);
                });
                break;
            case 3:
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.LordMansionFree) ,(_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.LordMansionFree.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.LordMansion);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp(BuildingSID.LordMansion);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// Only state 3 is styled; no speed-up, idle or help branch exists for this building.
    /// </summary>
    private void CheckBuildingBubble_Market()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleMarket();

        switch (ReturnState)
        {
            case 3:
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.MarketHasRefreshed),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.MarketHasRefreshed.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.MarketPlace);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// State 3 guides with StrategyModel.Instance.CurUpgradeId; the remaining branches follow the
    /// common pattern for BuildingSID.StrategyAcademy.
    /// </summary>
    private void CheckBuildingBubble_Strategy()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleStrategy();

        switch (ReturnState)
        {
            case 1:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue(BuildingSID.StrategyAcademy);
                });
                break;
            case 3:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InStrategy),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.InStrategy.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideStrategyWithPreShowId(StrategyModel.Instance.CurUpgradeId);
                });
                break;
            case 6:
                m_objTip.GetComponent<Animation>().enabled = false;
                m_objTip.transform.rotation = Quaternion.Euler(0.0f , 0.0f , 0.0f);
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get("MSGQueue_Idle");
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.StrategyAcademy);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp(BuildingSID.StrategyAcademy);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// State 3 guides with TechnologyModel.Instance.CurUpgradeTechId; the others follow the common
    /// pattern for BuildingSID.TechnologyAcademy.
    /// </summary>
    private void CheckBuildingBubble_Technology()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleTechnology();

        switch (ReturnState)
        {
            case 1:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue(BuildingSID.TechnologyAcademy);
                });
                break;
            case 3:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InTechnology),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.InTechnology.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideTechnologyWithPreShowId(TechnologyModel.Instance.CurUpgradeTechId);
                });
                break;
            case 6:
                m_objTip.GetComponent<Animation>().enabled = false;
                m_objTip.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get("MSGQueue_Idle");
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.TechnologyAcademy);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp(BuildingSID.TechnologyAcademy);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// Uses BuildingSID.Armoury for the queue actions; state 3 guides with
    /// ArmamentModel.Instance.CurUpgradeId.
    /// </summary>
    private void CheckBuildingBubble_Armament()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleArmament();

        switch (ReturnState)
        {
            case 1:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue(BuildingSID.Armoury);
                });
                break;
            case 3:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InArmament),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.InArmament.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideArmamentWithPreShowId(ArmamentModel.Instance.CurUpgradeId);
                });
                break;
            case 6:
                m_objTip.GetComponent<Animation>().enabled = false;
                m_objTip.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get("MSGQueue_Idle");
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Armoury);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp(BuildingSID.Armoury);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// Only states 1 and 7 are styled; state 1 does not touch the Animation component.
    /// </summary>
    private void CheckBuildingBubble_WareHouse()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleWareHouse();
        
        switch (ReturnState)
        {
            case 1:
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue(BuildingSID.WareHouse);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp(BuildingSID.WareHouse);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// Uses BuildingSID.BlackMarket for all actions; the state 3 click calls FunctionGuide without
    /// setting AorButton.IsDisableAllBtn, unlike the idle branch.
    /// </summary>
    private void CheckBuildingBubble_TresureMaterial()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleTreasureMaterial();

        switch (ReturnState)
        {
            case 1:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue(BuildingSID.BlackMarket);
                });
                break;
            case 3:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InTreasureMateral),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.InTreasureMateral.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.BlackMarket);
                });
                break;
            case 6:
                m_objTip.GetComponent<Animation>().enabled = false;
                m_objTip.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get("MSGQueue_Idle");
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.BlackMarket);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp(BuildingSID.BlackMarket);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// Same pattern for BuildingSID.Treasury; as with the treasure material bubble, the state 3
    /// click does not set AorButton.IsDisableAllBtn.
    /// </summary>
    private void CheckBuildingBubble_Treasury()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleTreasury();

        switch (ReturnState)
        {
            case 1:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue(BuildingSID.Treasury);
                });
                break;
            case 3:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.InTreasure),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.InTreasure.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Treasury);
                });
                break;
            case 6:
                m_objTip.GetComponent<Animation>().enabled = false;
                m_objTip.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get("MSGQueue_Idle");
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Treasury);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp(BuildingSID.Treasury);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    private void CheckBuildingBubble_Resource()
    {
        // m_Data is cast directly, so this type needs a BuildingItemData payload, as stored by
        // InitBuildingBubbleResource.
        BuildingItemData itemData = (BuildingItemData)m_Data;
        // Skips instances for other buildings when an event carried a SID. Example: a filter of
        // 1005 on a bubble whose SID is 1003 returns without changes, while -1 lets every resource
        // bubble check.
        if (mUpdatePassArgsResBuildingSID != -1 && mUpdatePassArgsResBuildingSID != itemData.SID)
        {
            return;
        }
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleResource((BuildingSID)itemData.SID);

        switch (ReturnState)
        {
            case 1:
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue((BuildingSID)itemData.SID);
                });
                break;
            case 2:

                // The harvest icon name is derived from the building's output type through
                // GameUtils.GetHarvestShowResIconPath; the caption is cleared because the icon
                // alone is shown.
                string ResHarvestIconPathStr = GameUtils.GetHarvestShowResIconPath((ResType)(itemData.GetOutputType()));

                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", ResHarvestIconPathStr,(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = "";

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    // Passing true forwards _IsHarvestSameType to
                    // BuildingManager.Inst.HarvestResource for this building's SID.
                    OnResBuildingHarvest(true);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnAskSociatyHelp((BuildingSID)itemData.SID);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    private void CheckBuildingBubble_Mintage()
    {
        // Same direct cast as the resource bubble; the SID is taken from the payload rather than a
        // fixed constant.
        BuildingItemData itemData = (BuildingItemData)m_Data;
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleMintage((BuildingSID)itemData.SID);

        switch (ReturnState)
        {
            case 1:
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.SpeedQueue), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.SpeedQueue.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    OnFreeSpeedQueue((BuildingSID)itemData.SID);
                });
                break;
            // States 3 and 4 use the fixed sprite Harvest_Res_Money and differ in caption and
            // animation: state 3 enables the Animation, state 4 leaves it as it was.
            case 3:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB" , "Harvest_Res_Money" , (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.IsMintaging.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    FunctionGuide.Instance.GuideMintage((BuildingSID)itemData.SID);
                });
                break;
            case 4:
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", "Harvest_Res_Money", (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.MintageOver.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    FunctionGuide.Instance.GuideMintage((BuildingSID)itemData.SID);
                });
                break;
            case 6:
                m_objTip.GetComponent<Animation>().enabled = false;
                m_objTip.transform.rotation = Quaternion.Euler(0.0f , 0.0f , 0.0f);
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.Idle), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get("MSGQueue_Idle");
                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction((BuildingSID)itemData.SID);
                });
                break;
            case 7:
                m_objTip.GetComponent<Animation>().enabled = true;
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.AskSociatyHelp),(_ReturnImage)=>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.AskSociatyHelp.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    // The help request uses the constant BuildingSID.Mintage, while the other
                    // branches use the payload's SID.
                    OnAskSociatyHelp(BuildingSID.Mintage);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }

    /// <summary>
    /// Only states 3 and 4 are styled; both guide into the wine shop, with different icons and
    /// captions.
    /// </summary>
    private void CheckBuildingBubble_WineShop()
    {
        int ReturnState = RedPointModel.Instance.CheckBuildingBubbleWineShop();

        switch (ReturnState)
        {
            case 3:
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.WineShopHasFree), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.WineShopHasFree.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.WineShop);
                });
                break;
            case 4:
                m_imgBuildingFunctionHintIcon.LoadImage("Ui/MainTagIcon/MainTagIcon_RGB", GameUtils.GetBuildingBubbleIconNameBy(BuildingBubbleState.WineShopHasActivity), (_ReturnImage) =>
                {
                    m_imgBuildingFunctionHintIcon.SetNativeSize();
                }, "Ui/MainTagIcon/MainTagIcon_Mat");
                m_txtBuildingFunctionHintWriting.text = Lang.get(BuildingBubbleState.WineShopHasActivity.ToString());

                GameUtils.JustAddOneButtonEvent(m_btnBuildingFucntionHintBtn, () =>
                {
                    AorButton.IsDisableAllBtn = true;
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.WineShop);
                });
                break;
        }
        UpdateView(ReturnState != 0);
    }
    #region Harvest相关

    /// <summary>
    /// Casts m_Data to BuildingItemData, so this is meaningful only on a building bubble instance.
    /// </summary>
    public void OnResBuildingHarvest(bool _IsHarvestSameType)
    {
        BuildingItemData itemData = (BuildingItemData)m_Data;

        BuildingManager.Inst.HarvestResource(itemData.SID,_IsHarvestSameType);
    }

    /// <summary>
    /// Entry point for playing only the fly animation: it stores the output time and reuses the
    /// button callback that sizes and starts the coroutine.
    /// </summary>
    public void OnJustShowHarvestFly(int _ResHasOutPutTime)
    {
        ResBuildingHasOutputTime = _ResHasOutPutTime;
        OnHarvestBtnCallBack();
    }

    /// <summary>
    /// ResBuildingFlyUnit 飞动画的核心
    /// </summary>
    private void OnHarvestBtnCallBack()
    {
        BuildingItemData itemData = (BuildingItemData)m_Data;

        // One unit per 50 of output time, capped at 15, and 3 when the quotient is below 1.
        // Example: 400 gives 8, 1000 gives 20 then 15, 30 gives 0 then 3.
        int HarvestFlyNum = ResBuildingHasOutputTime / 50;
        if (HarvestFlyNum > 15)
        {
            HarvestFlyNum = 15;
        }
        if (HarvestFlyNum < 1)
        {
            HarvestFlyNum = 3;
        }
        // Unity cannot start a coroutine on an inactive GameObject, so nothing flies while the
        // bubble is hidden in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            // The string form of StartCoroutine is used, which passes one argument and lets the
            // coroutine be addressed by name.
            StartCoroutine("FlyHarvestUnit", HarvestFlyNum);
        }
    }

    /// <summary>
    /// Spawns one fly unit per loop pass, 0.15 seconds apart. Example: 15 units start over 2.1
    /// seconds, the last one after 14 waits.
    /// </summary>
    private IEnumerator FlyHarvestUnit(int _HarvestFlyNum)
    {
        while (_HarvestFlyNum > 0)
        {
            GameObject go = AorUIAssetLoader.Instantiate(ResBuildingFlyUnit) as GameObject;
     
            RectTransform goRectTransform = go.transform.GetComponent<RectTransform>();
            // Each copy goes to the UI manager's floating layer under
            // MainGameBuildingShowItem.SubFloatLayer, detached from this bubble, so it is not
            // hidden along with the tip.
            mUIManager.AddToFloatingLayer(goRectTransform, MainGameBuildingShowItem.SubFloatLayer, false);
            
            // The hint button's world position is converted to a screen point with the UI camera
            // and then used as the anchored position inside the floating layer.
            Vector2 NewPosData = mUIManager.UICamera.WorldToScreenPoint(m_btnBuildingFucntionHintBtn.transform.position);
            goRectTransform.localScale = mUIManager.StageScale;
            goRectTransform.anchoredPosition = new Vector2(NewPosData.x , NewPosData.y);

            HarvestAninationUnit harvestAniUnit = go.GetComponent<HarvestAninationUnit>();
            // m_Data is read on every pass, so the resource type follows the current payload if it
            // changes while units are still spawning.
            BuildingItemData itemData = (BuildingItemData)m_Data;
            harvestAniUnit.Init((ResType)(itemData.GetOutputType()));

            --_HarvestFlyNum;

            yield return new WaitForSeconds(0.15f);
        }
    }

    #endregion

    /// <summary>
    /// 快速加速免费
    /// </summary>
    /// <param name="_BuildingSID"></param>
    private void OnFreeSpeedQueue(BuildingSID _BuildingSID)
    {
        // The building's upgrade queue is keyed by its SID as a long.
        MSGQueueItemData QueueData = MSGQuequeManager.Inst.GetMSGQueue((long)_BuildingSID, MSGQueueType.BuildingUpgrade);
        // The upgrade queue item is zeroed only when its remaining time is within the free
        // speed-up limit. Example: with a limit of 300, LeftTime 240 gets NeedTime 0, and LeftTime
        // 400 is left alone.
        if (QueueData != null && QueueData.LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            QueueData.NeedTime = 0;
        }

        // The function queue is handled separately and only when the building allows free function
        // speed-ups and has function queue data.
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(_BuildingSID) && BuildingManager.Inst.IsHasFunctionQueueData(_BuildingSID))
        {
            // The building SID is cast to MSGQueueType, so the function queue type shares its
            // numeric value with the building SID; only the first item in that list is considered.
            List<MSGQueueItemData> FunctionDataList = MSGQuequeManager.Inst.GetMSGQueueListByType((MSGQueueType)_BuildingSID);
            if (FunctionDataList.Count > 0 && FunctionDataList[0].LeftTime <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
            {
                FunctionDataList[0].NeedTime = 0;
            }
        }
    }

    /// <summary>
    /// 询问军团帮助
    /// </summary>
    /// <param name="_BuildingSID"></param>
    private void OnAskSociatyHelp(BuildingSID _BuildingSID)
    {
        // The building SID is sent as an int; the float text and the local record happen only in
        // the success callback, so a failed request changes nothing here.
        GameNetBase.getNet<SociatySystemNet>().AskSociatyHelp((int)_BuildingSID, () =>
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip1"), 0.5f);
            AddMySelfHasAskedSociatyHelp(_BuildingSID);
        });
    }

    /// <summary>
    /// 在请求用户询问过帮助了
    /// </summary>
    private void AddMySelfHasAskedSociatyHelp(BuildingSID _BuildingSID)
    {
        // Records an ask for the upgrade queue if one exists for this building.
        MSGQueueItemData QueueData = MSGQuequeManager.Inst.GetMSGQueue((long)_BuildingSID, MSGQueueType.BuildingUpgrade);
        if (QueueData != null)
        {
            SociatySupportModel.Inst.AddMySelfHasAskedSupportData(1, 1, (int)_BuildingSID, true);
        }

        // Separately records an ask for the function queue when the building allows help on its
        // functions and the function queue list is non-empty; both records can be added for one
        // building.
        if (BuildingManager.Inst.IsCanAskSociatyHelpBuildingFunction(_BuildingSID) && BuildingManager.Inst.IsHasFunctionQueueData(_BuildingSID))
        {
            List<MSGQueueItemData> FunctionDataList = MSGQuequeManager.Inst.GetMSGQueueListByType((MSGQueueType)_BuildingSID);
            if (FunctionDataList.Count > 0)
            {
                SociatySupportModel.Inst.AddMySelfHasAskedSupportData(1, (int)_BuildingSID,-1 , true);
            }
        }
    }
    #endregion

    #region FirstWeekActivity

    /// <summary>
    /// 检查第一周运营活动总
    /// </summary>
    private void CheckFirstWeekActivity_All()
    {
        // Aggregate first week check with no payload.
        bool bShow = RedPointModel.Instance.CheckFirstWeekActivity_All();
        UpdateView(bShow);
    }
    /// <summary>
    /// 检查特定活动
    /// </summary>
    private void CheckFirstWeekActivity_Type()
    {
        // Needs a boxed ShowPanelType in m_Data and a boxed int day in m_Data_2.
        if (m_Data is ShowPanelType
            && m_Data_2 is int)
        {
            ShowPanelType type = (ShowPanelType)m_Data;
            int day = (int)m_Data_2;
            bool bShow = RedPointModel.Instance.CheckFirstWeekActivity_Type(type,day);
            UpdateView(bShow);
        }
    }
    /// <summary>
    /// 检查第一周运营活动的时间
    /// </summary>
    private void CheckFirstWeekActivity_Day()
    {
        // Needs a boxed int day in m_Data.
        if (m_Data is int)
        {
            int day = (int)m_Data;
            bool bShow = RedPointModel.Instance.CheckFirstWeekActivity_Day(day);
            UpdateView(bShow);
        }
    }
    #endregion

    #region SignIn



    /// <summary>
    /// 检查登录
    /// </summary>
    private void CheckSignIn()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckSignIn();
        UpdateView(bShow);
    }

    /// <summary>
    /// 主界面下排
    /// </summary>
    private void CheckMainBottom()
    {
        // Aggregate for the main view's bottom row, no payload.
        bool bShow = RedPointModel.Instance.CheckMainViewAll();
        UpdateView(bShow);
    }
    /// <summary>
    /// 主界面上排
    /// </summary>
    private void CheckMainUpBottom()
    {
        // Aggregate for the main view's upper row, no payload.
        var bShow = RedPointModel.Instance.CheckMainViewUp();
        UpdateView(bShow);
    }

    #endregion

    #region WorshipFree

    /// <summary>
    /// 检查膜拜免费次数
    /// </summary>
    private void CheckWorshipFreeTime_ByType()
    {
        // Needs a boxed WorshipResType.
        if (m_Data is WorshipResType)
        {
            WorshipResType type = (WorshipResType)m_Data;

            // The free count is shown as the number when it is above zero; 0 hides the tip.
            int num = RedPointModel.Instance.GetWorshipFreeTime(type);

            UpdateView(num > 0, num);
        }
    }

    #endregion

    #region Activity

    /// <summary>
    /// 检查特定活动
    /// </summary>
    private void CheckActivityShowRedPoint()
    {
        // The same string is compared by OnReceiveRedPointUpdate to filter Activity events.
        if (m_Data is string)
        {
            string name = (string)m_Data;
            bool bShow = RedPointModel.Instance.CheckActivityRedPoint(name);
            UpdateView(bShow);
        }
    }

    /// <summary>
    /// 检查活动（by sid）
    /// </summary>
    private void CheckActivityShowRedPoint_Sid()
    {
        // Needs a boxed int sid; a long stored by mistake would fail the is int test.
        if (m_Data is int)
        {
            int sid = (int)m_Data;
            bool bShow = RedPointModel.Instance.CheckActivityRedPoint_Sid(sid);
            UpdateView(bShow);
        }
    }

    /// <summary>
    /// Needs a boxed int index in m_Data.
    /// </summary>
    private void CheckActivityTroopAward()
    {
        if (m_Data is int)
        {
            int index = (int)m_Data;
            var bShow = RedPointModel.Instance.CheckTroopAwardRedPoint(index);
            UpdateView(bShow);
        }
    }

    /// <summary>
    /// Aggregate activity check for the main view button.
    /// </summary>
    private void CheckActivityShowRedPoint_MainView()
    {
        bool bShowBtnRedPoint = RedPointModel.Instance.CheckActivityRedPoint_MainView();
        UpdateView(bShowBtnRedPoint);
    }

    /// <summary>
    /// Boolean check without payload.
    /// </summary>
    private void CheckActivity_TimeLimitRecruit()
    {
        bool bShow = RedPointModel.Instance.CheckTimeLimitRecruit();

        UpdateView(bShow);
    }
    #endregion

    #region Growupfunds

    /// <summary>
    /// Reads GrowUpFundsModel directly rather than RedPointModel.
    /// </summary>
    private void CheckGrowUpFundHasAwardEnableGet()
    {
        bool bShow = GrowUpFundsModel.Instance.CheckHasFundEnableGet();

        UpdateView(bShow);
    }

    #endregion

    #region CapitalEvent

    /// <summary>
    /// 首都事件检查红点总
    /// </summary>
    private void CheckCapitalEvent_Main()
    {
        // Aggregate capital event check, no payload.
        bool bShowBtnRedPoint = RedPointModel.Instance.CheckCapicalEvent_Main();

        UpdateView(bShowBtnRedPoint);
    }
    /// <summary>
    /// 首都事件检查红点总
    /// </summary>
    private void CheckCapitalEvent_AllCapical()
    {
        // Aggregate over all capitals, no payload.
        bool bShowBtnRedPoint = RedPointModel.Instance.CheckCapicalEvent_AllCapital();

        UpdateView(bShowBtnRedPoint);
    }

    #endregion

    #region WineShop_HeroIllustrateView

    /// <summary>
    /// Boolean check without payload.
    /// </summary>
    private void CheckHeroIllustrate_GetNewHero()
    {
        bool bShow = RedPointModel.Instance.CheckWineShop_HeroIllustrateView();

        UpdateView(bShow);
    }
    /// <summary>
    /// Boolean check without payload, for the illustrate attribute view.
    /// </summary>
    private void CheckHeroIllustrate_Attr()
    {
        bool bShow = RedPointModel.Instance.CheckWineShop_HeroIllustrateView_Attr();

        UpdateView(bShow);
    }

    /// <summary>
    /// Boolean check without payload.
    /// </summary>
    private void CheckTreasureIllustrate_GetNewTreasure()
    {
        var bShow = RedPointModel.Instance.CheckWineShop_TreasureIllustrateView();
        UpdateView(bShow);
    }

    #endregion

    #region TownTask

    /// <summary>
    /// 检查主界面城镇任务
    /// </summary>
    private void CheckTownTaskData_FinishNotAward()
    {
        // Boolean check without payload.
        bool bShow = RedPointModel.Instance.CheckTownTask_HasFinishNotAward();

        UpdateView(bShow);
    }

    #endregion

    #region FirstJoinSociaty

    /// <summary>
    /// Reads JoinSociatyAwardModel directly rather than RedPointModel.
    /// </summary>
    private void CheckFirstJoinSociatyAward()
    {
        bool bShow = JoinSociatyAwardModel.Inst.IsShowRedPoint();

        UpdateView(bShow);
    }

    #endregion

    #region 建筑内处理队列相关

    /// <summary>
    /// Public so callers can re-run the check directly; it still goes through UpdateView and its
    /// lazy initialisation.
    /// </summary>
    public void CheckTempQueue_MainView()
    {
        bool bShow = RedPointModel.Instance.CheckTempQueue_MainView();
        UpdateView(bShow);
    }

    /// <summary>
    /// Public check, same pattern as the main view version.
    /// </summary>
    public void CheckTempQueue_Building()
    {
        bool bShow = RedPointModel.Instance.CheckTempQueue_Building();
        UpdateView(bShow);
    }

    /// <summary>
    /// Public boolean check without payload.
    /// </summary>
    public void CheckMonarch()
    {
        var bShow = RedPointModel.Instance.CheckMonarchRedPoint();
        UpdateView(bShow);
    }

    /// <summary>
    /// Public boolean check without payload.
    /// </summary>
    public void CheckLimitTimeGift()
    {
        var bShow = RedPointModel.Instance.CheckLimitTimeGiftShowRedPoint();
        UpdateView(bShow);
    }

    /// <summary>
    /// Public boolean check without payload.
    /// </summary>
    public void CheckLimitTimeHelpGift()
    {
        var bShow = RedPointModel.Instance.CheckLimitTimeHelpGiftShowRedPoint();
        UpdateView(bShow);
    }

    /// <summary>
    /// The model method reports the looked-at state of the treasure illustrate view.
    /// </summary>
    public void CheckTreasureIllustrateWatch()
    {
        var bShow = RedPointModel.Instance.CheckTreasureIllustrate_HasLooked();
        UpdateView(bShow);
    }

    #endregion

    #region 皇城争霸

    /// <summary>
    /// Public boolean check without payload.
    /// </summary>
    public void CheckImperialCapitalShopNeedShowRedPoint()
    {
        var bShow = RedPointModel.Instance.CheckImperialCapital_Shop();
        UpdateView(bShow);
    }

    /// <summary>
    /// Public boolean check without payload.
    /// </summary>
    public void CheckImperialCapitalFightNeedShowRedPoint()
    {
        var bShow = RedPointModel.Instance.CheckImperialCapital_Fight();
        UpdateView(bShow);
    }

    #endregion

    #region 军团外交

    /// <summary>
    /// 军团外交管理
    /// </summary>
    public void CheckSociatyAllyManage()
    {
        // Reached through SociatyAlly_Manage, set by InitSociatyAllyManage.
        var bShow = RedPointModel.Instance.CheckSociatyManage();
        UpdateView(bShow);
    }
    /// <summary>
    /// 军团外邀请
    /// </summary>
    public void CheckSociatyAllyInvite()
    {
        // Reached through SociatyAlly_Invite, set by InitSociatyAllyInvite.
        var bShow = RedPointModel.Instance.CheckSociatyInvite();
        UpdateView(bShow);
    }
    /// <summary>
    /// 军团外种子
    /// </summary>
    public void CheckSociatyAllySeed()
    {
        // Reached through SociatyAlly_Seed, set by InitSociatyAllySeed.
        var bShow = RedPointModel.Instance.CheckSociatySeed();
        UpdateView(bShow);
    }

    public void CheckChangeCountry()
    {
        // Boolean check without payload.
        var bShow = RedPointModel.Instance.CheckChangeCountry();
        UpdateView(bShow);
    }
    /// <summary>
    /// Check If Has New member came out in mysterious shop
    /// </summary>
    public void CheckMysteriousShopHasNewItem()
    {
        // Asks RedPointModel.CheckMysteriousShop and shows a plain dot when it returns true.
        var bShow = RedPointModel.Instance.CheckMysteriousShop();
        UpdateView(bShow);
    }
    /// <summary>
    /// Check If Mysterious shop need show red point
    /// </summary>
    public void CheckMysteriousShopShopNeedShowRedPoint()
    {
        // The MysteriousShop type routes here, asking the model for the looked-at state.
        var bShow = RedPointModel.Instance.CheckMysteriousShop_HasLooked();
        UpdateView(bShow);
    }

    public void CheckMoneyTitle4BuyBtn()
    {
        // Reads the model's looked-at state for the MoneyTitle4BuyBtn type.
        var bShow = RedPointModel.Instance.CheckMoneyTitle4BuyBtn_HasLooked();
        UpdateView(bShow);
    }

    /// <summary>
    /// 跨服战排行版显示红点吗
    /// </summary>
    public void CheckCrossBattleRankNeedShowRedPoint()
    {
        // Reads the model's looked-at state for the cross battle rank.
        var bShow = RedPointModel.Instance.CheckCrossBattleRank_HasLooked();
        UpdateView(bShow);
    }

    /// <summary>
    /// 跨服战报名界面显示红点吗
    /// </summary>
    public void CheckCrossBattleViewNeedShowRedPoint()
    {
        // Reads the model's looked-at state for the cross battle view.
        var bShow = RedPointModel.Instance.CheckCrossBattleView_HasLooked();
        UpdateView(bShow);
    }
    #endregion


    /// <summary>
    /// 更新view
    /// </summary>
    /// <param name="bShowTip"></param>
    /// <param name="tipNum"></param>
    private void UpdateView(bool bShowTip, int tipNum = 0)
    {
        // Covers calls that arrive before InitWidget has run, so m_objTip and m_txtTipNum are
        // assigned before use.
        if (!m_bInit)
        {
            InitWidget();
        }

        // Only the Tip child is toggled; the GameObject holding this component stays active, so it
        // keeps receiving events.
        m_objTip.SetActive(bShowTip);
        // The guide copy lives only while the tip is shown; hiding destroys it, and
        // AddGuideShowTip has to be called again to bring it back.
        if ( (!bShowTip) && (null != m_objTipTemp) )
            Object.Destroy( m_objTipTemp );
        // Counts from 1 to 99 are written as digits, larger counts as N, and zero or negative
        // counts clear the text. Example: 42 shows 42, 100 shows N, 0 shows nothing.
        if (tipNum > 0)
        {
            if (tipNum > 99)
                m_txtTipNum.text = "N";
            else
                m_txtTipNum.text = tipNum.ToString();
        }
        else
        {
            m_txtTipNum.text = "";
        }
    }

    #endregion

    /// <summary>
    /// The RedPoint_Update handler is removed from YKApplication.Instance.GlobalEvent before
    /// base.OnDestroy runs.
    /// </summary>
    protected override void OnDestroy()
    {
        YKApplication.Instance.GlobalEvent.RemoveEvent((System.Enum)eNameUI.RedPoint_Update, OnReceiveRedPointUpdate);
        base.OnDestroy();
    }

}
