/*
 * Holds shared definitions for the game as members of Def. These are enums for platforms,
 * auto-supply modes, GM tools, shop kinds and UI windows, plus string keys for award and activity
 * types, UI colours, and resource paths for scenes, atlases and backgrounds. Nothing here runs
 * logic: each member is a constant, an enum, or a static field given its value by an initializer,
 * and other code reads it as Def.Name. For the string members the quoted text is the data, and
 * several field names differ from their text. Enums with explicit numbers keep those values
 * wherever a member is declared. Enums without them number by position, so inserting a member
 * moves every later value.
 */
using UnityEngine;
/// <summary>
/// 定义文件
/// </summary>

public partial class Def
{
    /// <summary>
    /// Every member has an explicit integer value, so the numbers do not depend on declaration
    /// order. Converting an int to this enum gives a named member only for values listed here. A
    /// new member needs a number not already in use, because two names on one value make that value
    /// ambiguous when turned back into a name.
    /// </summary>
    public enum PlatFormType
    {
        /// <summary>
        /// The values are sparse (2, 4, 19, 37, …), so a numeric range check between the smallest
        /// and largest member does not prove that a number names a platform.
        /// </summary>
        Qihu360_CB1_3 = 2,
        Baidu_Android = 4,
        Yingyongbao_Android = 19,
        Qihu360_CB4 = 37,
        UC_Android = 38,
        Xiaomi_Android = 48,
        Lenovo_Android = 77,
        JinLi_Android = 78,
        Huawei_Android = 94,
        Oppo_Android = 200,
        Sogou_Android = 204,
        Zhangyue_Android = 207,
        Meizu_Android = 209,
        Coolpad_Android = 212,
        /// <summary>
        /// Some members carry an EnumDescription attribute with a string, and others carry none.
        /// Only members marked this way have that extra string attached.
        /// </summary>
        [EnumDescription("WeiXin")]
        AlneLin360_IOS = 222,
        Yiwan_Android = 229,
        Vivo_Android = 230,
        Dangle_Android = 262,
        PPTV_Android = 265,
        Aiqiyi_Android = 268,
        Yingyongbao_Android_2 = 317,
        Kaopu_Android = 337,
        Pengyouwan_Android = 341,
        Leshi_Android = 343,
        DouYu_Android = 350,
        Samsung_Android = 359,
        Zhidian_Android = 362,
        Nubia_Android = 363,
        TTYuyin_Android = 367,
        Qihu360_Android = 371,
        PapaGame_Android = 387,
        Guopan_Android = 397,
        [EnumDescription("WeiXin")]
        AlneLin_Android = 420,
        [EnumDescription("WeiXin")]
        AlneLin_IOS = 421,
        KaiSa_Android = 425,
        LenovoTest_Android = 436,
        Quick_Android = 438,
        Youlong_Android = 443,
        Yuewen_Android = 444,
        /// <summary>
        /// Declaration order is not numeric order here: the member declared first is 488 and the
        /// one after it is 475. Code must go by value, not position.
        /// </summary>
        [EnumDescription("Facebook")]
        Taiwan_IOS = 488,
        [EnumDescription("Facebook")]
        Taiwan_Android = 475,
        [EnumDescription("WeiXin")]
        AlneLin2_Android = 479,
        [EnumDescription("WeiXin")]
        AlneLin3_Android = 481,
        [EnumDescription("WeiXin")]
        AlneLin4_Android = 482,
        [EnumDescription("WeiXin")]
        AlneLin5_Android = 483,
        [EnumDescription("WeiXin")]
        AlneLin6_Android = 484,
        [EnumDescription("Facebook")]
        GangAo_IOS = 490,
        [EnumDescription("Facebook")]
        GangAo_Android = 497,
        /// <summary>
        /// These two values, 493 and 494, are declared after 497. As with the pair above, sorting
        /// by value gives a different order from the source.
        /// </summary>
        [EnumDescription("Facebook")]
        AlneLin_HW_Android = 493,
        [EnumDescription("Facebook")]
        AlneLin_HW_IOS = 494,
        FengHuang_Android = 503,
        LeZuo_Android = 522,
        Jiudu_Android = 523,
        Anfeng_Android = 524,
        DW_Android = 526,
        /// <summary>
        /// These members carry a third description string, different from the two used above, so
        /// members may share a string with others or have their own.
        /// </summary>
        [EnumDescription("Facebook_DNY")]
        DNY_Android = 604,
        [EnumDescription("Facebook_DNY")]
        DNY_IOS = 605,
    }
    /// <summary>
    /// Each member repeats the name and number of a PlatFormType member (420, 479, 481–484).
    /// Casting between the two enums by integer therefore lands on the same-named member. The
    /// attached description string differs from the one that member has in PlatFormType.
    /// </summary>
    public enum PlatFormForAlneLin
    {
        [EnumDescription("TieBa")]
        AlneLin_Android = 420,
        [EnumDescription("TieBa")]
        AlneLin2_Android = 479,
        [EnumDescription("TieBa")]
        AlneLin3_Android = 481,
        [EnumDescription("TieBa")]
        AlneLin4_Android = 482,
        [EnumDescription("TieBa")]
        AlneLin5_Android = 483,
        [EnumDescription("TieBa")]
        AlneLin6_Android = 484,
    }

    /// <summary>
    /// These two are const, unlike the PreAwardType fields below. A const value is fixed when
    /// callers compile, while the static fields are read at run time.
    /// </summary>
    public const string PreAwardType_SociatyNum = "sociaty_num";
    public const string PreAwardType_PersonalNum = "personal_num";

    /// <summary>
    /// These PreAwardType fields are public static and not readonly, so any assignment changes the
    /// value for every reader from then on. Most share their text with the AwardType const of the
    /// same suffix, for example both "exp" entries.
    /// </summary>
    public static string PreAwardType_exp = "exp";     //属性
    public static string PreAwardType_money = "money";    //属性
    public static string PreAwardType_wood = "wood";     //属性
    public static string PreAwardType_mineral = "mineral";    //属性
    public static string PreAwardType_iron = "iron";     //属性
    public static string PreAwardType_forage = "forage";   //属性
    public static string PreAwardType_vipExp = "vip_exp";  //属性
    public static string PreAwardType_rmb = "rmb";      //属性

    /// <summary>
    /// The item key here is "prop", whereas the AwardType list uses "goods" for items. The two sets
    /// of keys are not interchangeable for items.
    /// </summary>
    public static string PreAwardType_prop = "prop";     //物品
    /// <summary>
    /// "feats" matches AwardType_feats. Keys that match can be compared across the two lists.
    /// </summary>
    public static string PreAwardType_feats = "feats";    //属性

    public static string PreAwardType_cardSoul = "card_soul";   //属性
    public static string PreAwardType_horseSoul = "horse_soul";   //属性
    public static string PreAwardType_flareSoul = "flare_soul";   //属性
    public static string PreAwardType_cardExp = "card_exp";   //属性

    /// <summary>
    /// Same text, "ground_silver", as AwardType_imperialCapitalCoin below, although the field names
    /// differ.
    /// </summary>
    public static string PreAwardType_imperialCapitalCoin = "ground_silver";   //属性

    // 颜色
    public static Color32 WhiteColor = new Color32(219, 219, 219, 255);
    /// <summary>
    /// Color32 takes byte channels from 0 to 255. Every colour here uses alpha 255, which makes it
    /// fully opaque. These are public mutable static fields, so reassigning one changes it for all
    /// later readers.
    /// </summary>
    public static Color32 GreenColor = new Color32(127, 176, 94, 255);
    public static Color32 GreenColor2 = new Color32(144, 213, 100, 255);
    public static Color32 RedColor = new Color32(250, 78, 78, 255);
    public static Color32 YellowColor = new Color32(255, 227, 99, 255);
    public static Color32 YellowColor2 = new Color32(255, 181, 108, 255);
    public static Color32 GrayColor = new Color32(178, 149, 98, 255);
    public static Color32 WeiHintColor = new Color32(129, 203, 255, 255);
    /// <summary>
    /// Holds exactly the same channels as GreenColor (127, 176, 94, 255). The two are separate
    /// fields, so changing one does not change the other.
    /// </summary>
    public static Color32 ShuHintColor = new Color32(127, 176, 94, 255);
    public static Color32 WuHintColor = new Color32(183, 55, 76, 255);
    public static Color32 NeutralColor = new Color32(228, 154, 89, 255);
    /// <summary>
    /// Color takes float channels from 0 to 1, and this three-argument form sets alpha to 1. Scaled
    /// by 255 the channels give 0.5647059→144, 0.8352941→213 and 0.39215687→100, which matches
    /// GreenColor2 (144, 213, 100).
    /// </summary>
    public static Color PropertyUpColor = new Color(0.5647059f, 0.8352941f, 0.39215687f);
    /// <summary>
    /// Scaled by 255, the channels are 1→255, 0.36078432→92 and 0.23529412→60, so this is the
    /// colour (255, 92, 60) with full alpha.
    /// </summary>
    public static Color PropertyDownColor = new Color(1f, 0.36078432f, 0.23529412f);

    // 主城场景路径
    public static string BuildingModelLoadBasePath_Day = "Scenes/zhucheng02$prefab$";
    /// <summary>
    /// Each Day/Night pair differs only in the scene folder: the day value uses zhucheng02 and the
    /// night value uses zhucheng01. "$" separates the segments of each path.
    /// </summary>
    public static string BuildingModelLoadBasePath_Night = "Scenes/zhucheng01$prefab$";
    /// <summary>
    /// The base paths above end in "$prefab$". Appending "cityInner_unlock" to
    /// BuildingModelLoadBasePath_Day therefore gives exactly this string, and every effect path
    /// below follows the same base-plus-name pattern.
    /// </summary>
    public static string BuildingInnerCityUnlockEffectPath_Day = "Scenes/zhucheng02$prefab$cityInner_unlock";
    public static string BuildingInnerCityUnlockEffectPath_Night = "Scenes/zhucheng01$prefab$cityInner_unlock";
    public static string BuildingOutterCityUnlockEffectPath_Day = "Scenes/zhucheng02$prefab$cityOutter_unlock";
    public static string BuildingOutterCityUnlockEffectPath_Night = "Scenes/zhucheng01$prefab$cityOutter_unlock";
    public static string BuildingInnerCityLockEffectPath_Day = "Scenes/zhucheng02$prefab$cityInner_lock";
    public static string BuildingInnerCityLockEffectPath_Night = "Scenes/zhucheng01$prefab$cityInner_lock";
    public static string BuildingOutterCityLockEffectPath_Day = "Scenes/zhucheng02$prefab$cityOutter_lock";
    public static string BuildingOutterCityLockEffectPath_Night = "Scenes/zhucheng01$prefab$cityOutter_lock";
    /// <summary>
    /// Unlike the building paths, these have no "$prefab$" segment. The combined scene name follows
    /// the folder directly.
    /// </summary>
    public static string MainGameScenePath_Day = "Scenes/zhucheng02$zhucheng_scene_Combined";
    public static string MainGameScenePath_Night = "Scenes/zhucheng01$zhucheng_scene_Combined";

    /// <summary>
    /// AwardType
    /// </summary>
    //军工
    public const string AwardType_exp = "exp";      //经验
    /// <summary>
    /// Each AwardType is a const string, and its quoted text is the key. Consts are copied into
    /// calling code at compile time, so changing a value only takes effect in code rebuilt against
    /// it.
    /// </summary>
    public const string AwardType_money = "money";    //铜钱
    //玩家资源信息_普通
    public const string AwardType_wood = "wood";
    /// <summary>
    /// Only some entries have a trailing comment naming the resource. The four base resources are
    /// wood, mineral, iron and forage, and the _safe and cb_ groups below reuse them.
    /// </summary>
    public const string AwardType_mineral = "mineral"; //矿物
    public const string AwardType_iron = "iron";  //精铁
    public const string AwardType_forage = "forage";

    // 保护中的资源
    public const string AwardType_wood_safe = "wood_safe";
    /// <summary>
    /// Each key in this group is the matching base resource key with "_safe" appended, for example
    /// "mineral" becomes "mineral_safe".
    /// </summary>
    public const string AwardType_mineral_safe = "mineral_safe"; //矿物
    public const string AwardType_iron_safe = "iron_safe";  //精铁
    public const string AwardType_forage_safe = "forage_safe";

    public const string AwardType_vipExp = "vip_exp";
    public const string AwardType_feats = "feats";    //功绩
    public const string AwardType_rmb = "rmb";     //充值币

    /// <summary>
    /// Items use "goods" here but "prop" in PreAwardType_prop. Item parts have their own keys,
    /// "equipment_part" and "card_part".
    /// </summary>
    public const string AwardType_goods = "goods";   //物品
    public const string AwardType_equipment_part = "equipment_part";   //装备碎片
    public const string AwardType_card_part = "card_part";   //卡牌碎片

    public const string AwardType_equipment = "equipment"; // 装备
    public const string AwardType_treasure = "treasure"; // 秘宝
    public const string AwardType_card = "card"; // 卡
    public const string AwardType_cardSoul = "card_soul";   //卡牌之魂   
    public const string AwardType_horseSoul = "horse_soul";   //战骑之魂   
    public const string AwardType_flareSoul = "flare_soul";   //突击之魂   
    public const string AwardType_wisdom = "wisdom";   //智略   

    public const string AwardType_corps_exp = "corps_exp";   //贡献   
    public const string AwardType_contribute = "contribute";   //贡献   
    public const string AwardType_cardExp = "card_exp";   //卡牌升级经验   
    public const string AwardType_corps_money = "corps_money";   //军团币   



    public const string AwardType_material = "material";   //材料   
    public const string AwardType_month_card = "month_card";   //月卡
    public const string AwardType_super_card = "super_card";   //季卡

    public const string AwardType_town_exp = "town_exp";   //城镇经验   

    /// <summary>
    /// In this group the field names and values differ: treasure_coin holds "treasure_money",
    /// treasure_materia holds "treasure_material" and treasure_blueprint holds "treasure_draw".
    /// Searching by value must use the quoted text.
    /// </summary>
    public const string AwardType_treasure_coin = "treasure_money";   //秘宝铜币
    public const string AwardType_treasure_materia = "treasure_material";   //秘宝刻章
    public const string AwardType_treasure_blueprint = "treasure_draw";   //秘宝图纸
    public const string AwardType_mount_equipment = "mount_equipment"; // 战骑装备
    public const string AwardType_mount_materia = "mount_material";   //战骑材料
    /// <summary>
    /// The field name says imperialCapitalCoin, but the text is "ground_silver".
    /// PreAwardType_imperialCapitalCoin holds the same text.
    /// </summary>
    public const string AwardType_imperialCapitalCoin = "ground_silver";   //皇都货币
    /// <summary>
    /// The field name says mysteriousShopCoin, but the text is "officer_silver".
    /// </summary>
    public const string AwardType_mysteriousShopCoin = "officer_silver";   //神秘商人货币
    public const string AwardType_treasure_draw_part = "treasure_draw_part";   //秘宝图纸碎片

    /// <summary>
    /// Each key is the base resource key with the prefix "cb_" added, for example "forage" becomes
    /// "cb_forage".
    /// </summary>
    public const string AwardType_cb_forage = "cb_forage";  //跨服粮草
    public const string AwardType_cb_wood = "cb_wood";      //跨服木材
    public const string AwardType_cb_mineral = "cb_mineral";   //跨服矿物
    public const string AwardType_cb_iron = "cb_iron";      //跨服精铁
    //对象模型路径
    public const string OBJECT_MODEL = "TSUprefabs/Common/Model/ObjectModel";

    //人物模型路径
    public const string ROLE_MODEL = "TSUprefabs/Common/Model/RoleModel";
    //处理文件路径
    public const string Atlas_Path_Common_New = "Ui/Common_New/Common_New_RGB";
    /// <summary>
    /// Atlas_Path_ entries name an atlas texture and AtlasMat_Path_ entries name a material. The
    /// paths carry no file extension. Not every atlas has a matching AtlasMat_Path_ entry:
    /// SociatyFlag, BuildingUpgrade, BattleView, CrossBattle, Activity, Mail and Monarch have only
    /// the texture path.
    /// </summary>
    public const string AtlasMat_Path_Common_New = "Ui/Common_New/CommonMat_New";

    //处理文件路径
    public const string Atlas_Path_TagIcon = "Ui/TagIcon/TagIcon2_RGB";
    /// <summary>
    /// Inside a pair the file names need not match: the texture ends in "TagIcon2_RGB" while the
    /// material is "TagIcon4".
    /// </summary>
    public const string AtlasMat_Path_TagIcon = "Ui/TagIcon/TagIcon4";

    //处理文件路径
    public const string Atlas_Path_MainTagIcon = "Ui/MainTagIcon/MainTagIcon_RGB";
    public const string AtlasMat_Path_MainTagIcon = "Ui/MainTagIcon/MainTagIcon_Mat";

    // 阵型关卡选择
    public const string Atlas_Path_Formation = "Ui/FormationAtlas/FormationAtlas_RGB";
    public const string AtlasMat_Path_Formation = "Ui/FormationAtlas/FormationAtlasMat";

    // 聊天
    public const string Atlas_Path_Chat = "Ui/ChatView/Atlas_ChatView_RGB";
    public const string AtlasMat_Path_Chat = "Ui/ChatView/Atlas_ChatView_mat";

    public const string Atlas_Path_MapView = "Ui/MapView/MapView_RGB";
    public const string AtlasMat_Path_MapView = "Ui/MapView/MapViewMat";

    //处理文件路径
    public const string Atlas_Path_SociatyFlag = "Ui/SociatyFlagAtlas/SociatyFlagAtlas_RGB";

    //处理文件路径
    public const string Atlas_Path_Sociaty = "Ui/SociatyAtlas/SociatyAtlas_RGB";
    public const string AtlasMat_Path_Sociaty = "Ui/SociatyAtlas/SociatyAtlasMat";

    //处理文件路径
    public const string Atlas_Path_MainView = "Ui/MainViewNew/MainViewNew_RGB";
    public const string AtlasMat_Path_MainView = "Ui/MainViewNew/MainViewNewMat";

    /// <summary>
    /// The folder segment here is spelled "BulidingUpgradeNew" and the file segment
    /// "BuildingUpgradeNew_RGB". Each string must match the resource name exactly as spelled.
    /// </summary>
    public const string Atlas_Path_BuildingUpgrade = "Ui/BulidingUpgradeNew/BuildingUpgradeNew_RGB";
    //处理文件路径
    public const string Atlas_Path_BattleView = "Ui/BattleView/BattleView_RGB";

    //	角色升级界面
    public const string Atlas_Path_UserLvUp = "Ui/UserLvUp/UserLvUp_RGB";
    public const string AtlasMat_Path_UserLvUp = "Ui/UserLvUp/UserLvUpMat";

    //	关卡测试界面
    public const string Atlas_Path_LevelView = "Ui/LevelView/LevelView_RGB";
    public const string AtlasMat_Path_LevelView = "Ui/LevelView/LevelViewMat";

    //处理文件路径
    public const string Atlas_Path_CrossBattle = "Ui/CrossBattle/CrossBattle_png_RGB";

    // 季节
    public const string Atlas_Path_CrossBattleSeason = "Ui/CrossBattle/CrossBattleSeason/Atlas_CrossBattleSeason_RGB";
    /// <summary>
    /// The season atlas and material live in a subfolder of the CrossBattle folder used by
    /// Atlas_Path_CrossBattle.
    /// </summary>
    public const string AtlasMat_Path_CrossBattleSeason = "Ui/CrossBattle/CrossBattleSeason/Atlas_CrossBattleSeason_Mat";
    //处理文件路径 (运营)
    public const string Atlas_Path_Activity = "Ui/Activity/Activity2_RGB";

    //处理文件路径
    public const string Atlas_Path_Mail = "Ui/MailView/MailView_RGB";
    //处理文件路径
    public const string Atlas_Path_HeroWindow = "Ui/HeroWindowAtlas/HeroWindowAtlas_RGB";
    public const string AtlasMat_Path_HeroWindow = "Ui/HeroWindowAtlas/HeroWindowAtlas_mat";
    //处理文件路径
    public const string Atlas_Path_Monarch = "Ui/MonarchView/Atlas_Monarch_RGB";
 

    //处理文件路径
    public const string Atlas_Path_MapLight = "Textures/mapTiles/MapNightLight_RGB";
    /// <summary>
    /// This pair sits under "Textures/mapTiles" rather than "Ui/", unlike the other atlas paths.
    /// </summary>
    public const string AtlasMat_Path_MapLight = "Textures/mapTiles/MapNightLight_Mat";
    //处理文件路径
    public const string Common_BG = "Textures/bg_Common_1";
    /// <summary>
    /// Background textures are referenced by path alone, with no material entry beside them.
    /// </summary>
    public const string Common_MapBG = "Textures/bg_Common_2";

    public const string Common_Activity_BG = "Textures/bg_Common";
    public const string Activity_FirstWeek_BG = "Textures/FirstWeekAvtive/BG";


    public const string Formation_BG = "Textures/bg/bg_formation";

    public const string CityWarning_BG = "Textures/Common/WarningBG";


    //运营活动 ID
    public const long Activity_Sid_SignIn = 1;
    /// <summary>
    /// Activity ids are long constants numbered 1 to 4. The numeric-string script names declared
    /// after them line up as 1000 plus the id, so SignIn has id 1 and script name "1001".
    /// </summary>
    public const long Activity_Sid_GiftCodeExchange = 2;
    public const long Activity_Sid_RewardTheTroops = 3;
    /// <summary>
    /// VipGift has id 4, matching script name "1004". A new id-based activity following this
    /// numbering would take id 5 and script name "1005".
    /// </summary>
    public const long Activity_Sid_VipGift = 4;

    //运营活动 ID 类型名称

    //限时签到
    public const string ActivityScriptName_SignIn = "1001";
    //兑换
    public const string ActivityScriptName_GiftCodeExchange = "1002";
    //赏将
    public const string ActivityScriptName_RewardTheTroops = "1003";
    //VIP特惠礼包
    public const string ActivityScriptName_VipGift = "1004";

    /// <summary>
    /// 消费活动
    /// </summary>
    public const string ActivityScriptName_active_addition = "active_addition";
    /// <summary>
    /// 流水元宝
    /// </summary>
    public const string ActivityScriptName_active_ld = "active_ld";
    /// <summary>
    /// 达标送铜钱
    /// </summary>
    public const string ActivityScriptName_active_consume_target = "active_consume_target";
    /// <summary>
    /// 围剿积分排行
    /// </summary>
    public const string ActivityScriptName_active_monster_score = "active_monster_score";
    /// <summary>
    /// 劫营积分排行
    /// </summary>
    public const string ActivityScriptName_active_plunder_score = "active_plunder_score";
    /// <summary>
    /// 军团战城镇排行
    /// </summary>
    public const string ActivityScriptName_active_corps_town_rank = "active_corps_town_rank";
    /// <summary>
    /// 功绩
    /// </summary>
    public const string ActivityScriptName_active_feats = "active_feats";
    /// <summary>
    /// 征途功绩星数总排行
    /// </summary>
    public const string ActivityScriptName_active_duplicate_star_rank = "active_duplicate_star_rank";
    /// <summary>
    /// 君主之位排行
    /// </summary>
    public const string ActivityScriptName_active_castle_rank = "active_castle_rank";
    /// <summary>
    /// 安居乐业
    /// </summary>
    public const string ActivityScriptName_active_corps_AnJuLeYe = "active_collect_resource_rank";
    /// <summary>
    /// 势力等级排行
    /// </summary>
    public const string ActivityScriptName_active_corps_level = "active_corps_level";
    /// <summary>
    /// 军团战城镇积分排行
    /// </summary>
    public const string ActivityScriptName_active_corps_town_score = "active_corps_town_score";
    /// <summary>
    /// 贼寇必杀
    /// </summary>
    public const string ActivityScriptName_active_monster_drop = "active_monster_drop";
    /// <summary>
    /// 征途必杀
    /// </summary>
    public const string ActivityScriptName_active_duplicate_drop = "active_duplicate_drop";
    /// <summary>
    /// 天下泰平
    /// </summary>
    public const string ActivityScriptName_active_exchange = "active_exchange";
    /// <summary>
    /// 充值活动-累计充值
    /// </summary>
    public const string ActivityScriptName_active_total_cash = "active_total_cash";
    /// <summary>
    /// 充值活动-单笔充值
    /// </summary>
    public const string ActivityScriptName_active_one_cash = "active_one_cash";
    /// <summary>
    /// 降龙伏虎
    /// </summary>
    public const string ActivityScriptName_active_corps_boss = "active_corps_boss";
    /// <summary>
    /// 赏将拜印
    /// </summary>
    public const string ActivityScriptName_active_cash_award = "active_cash_award";
    /// <summary>
    /// 充值活动-每日充值
    /// </summary>
    public const string ActivityScriptName_active_everday_cash = "active_everday_cash";
    /// <summary>
    /// 充值活动-每日充值2
    /// </summary>
    public const string ActivityScriptName_active_everday_cash_two = "active_everday_cash_two";
    /// <summary>
    /// 限时签到
    /// </summary>
    public const string ActivityScriptName_active_sign_in = "active_sign_in";
    /// <summary>
    /// 宝库探宝
    /// </summary>
    public const string ActivityScriptName_active_palace_treasure = "active_seek_precious";
    /// <summary>
    /// 地图目标数量排行
    /// </summary>
    public const string ActivityScriptName_active_collect_target_rank = "active_collect_target_rank";
    /// <summary>
    /// 巡防活动（地图目标数量达标）
    /// </summary>
    public const string ActivityScriptName_active_collect_target = "active_collect_target";
    /// <summary>
    /// vip限额抽好将
    /// </summary>
    public const string ActivityScriptName_active_viplimit_lottery = "active_sworn_brothers";
    /// <summary>
    /// VIP直邮  老兵回归
    /// </summary>
    public const string ActivityScriptName_active_old_role = "active_old_role";
    /// <summary>
    ///   红包活动
    /// </summary>
    public const string ActivityScriptName_active_redpack = "active_spring_red_packet";

    //自动补兵类型
    public enum AutoSupplyType
    {
        /// <summary>
        /// There are two supply modes, numbered 0 and 1. FormationView is 0, so it is also the
        /// default value of an unset AutoSupplyType.
        /// </summary>
        FormationView = 0,
        SelectFormationView = 1,
    }

    //GM类型
    public enum GMType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value of a GMType field or variable, 0, has no
        /// name in this enum.
        /// </summary>
        Libao = 1,
        WineShop_HighQualityLotteryHero = 2,
        WineShop_Treasure = 3,
        Mount = 4,
        /// <summary>
        /// The values run from 1 to 6 with no gaps. DayAndNight is 5.
        /// </summary>
        DayAndNight = 5,
        WineShop_TreasureCard = 6,
    }



    //怎样获取
    public enum GeneralIllustrateTyp
    {
        /// <summary>
        /// There is only one member, ALL, with value 0, which is also the default value of this
        /// type.
        /// </summary>
        ALL = 0,
    }

    //商店类型
    public enum ShopType
    {
        /// <summary>
        /// Only Mall has an explicit value, 1. Each later member is one more than the previous, so
        /// CardSoul is 2 and FlareSoul is 10, as the trailing comments state. Inserting a member in
        /// the middle shifts every later number away from those comments.
        /// </summary>
        Mall = 1,          // 商城 = 1,
        CardSoul,          // 武将之魂 = 2,
        ArmyGroup,         // 势力商店 = 3,
        HalfPrice,         // 折扣 = 4,
        VIP,               // VIP = 5, 
        ImpierialCapital,  // 皇都商店 = 6,
        CrossBattleMall,   // 跨服战商店 = 7,
        Mysterious,        // 神秘商人 = 8
        HorseSoul,         // 战骑之魂 = 9
        FlareSoul,         // 突击之魂 = 10
        /// <summary>
        /// end follows FlareSoul, so it equals 11. Counting from Mall up to but not including end
        /// covers the ten shop kinds.
        /// </summary>
        end,
    }

    public enum eWindowType
    {
        /// <summary>
        /// The first member is 0, and every other member has no explicit value, so each window's
        /// number is its position in this list. Adding, removing or reordering a member renumbers
        /// every window after it.
        /// </summary>
        TS_LoginPage = 0,
        TS_MainPage,
        TS_SettlementWindow,
        LoadingWindow,
        HeroView,
        HeroWindow,
        HeroSummonWindow,
        HeroExplainWindow,
        HeroSkillSummaryWindow,
        ActiveStageCellWindow,
        RiseStageWindow,
        TreasureWindow,
        EquipmentStrengthWindow,
        FormationSelectRoleView,
        SelectFormationWindow,
        AllocateSoldierCountWindow,
        ArmoryEquipWindow,
        SelectRedIfCountWindow,
        MapFormationInfoWindow,
        FormationView,
        FormationFetterWindow,
        FormationSkill36Window,
        FormationSelectArmamentWindow,
        MailView,
        ReadMailWindow,
        WriteMailWindow,
        BattleReportView,
        BattleReportStatisticsWindow,
        PlayerIconView,
        SociatySystemView,
        JoinSociatyWindow,
        SociatyInfoWindow,
        SociatyInfoHelpWindow,
        SociatyRankWindow,
        SociatyTecWindow,
        SociatyLogWindow,
        SociatyEditFlagWindow,
        SociatyRecruitWindow,
        ChangeNickNameWindow,
        DuelLookPage,
        WeaponFactoryWindow,
        BlackListWindow,
        OtherUserInfoView,
        SearchUserWindow,
        ArmyGroupInfoWindow,
        FlourishWindow,
        MainBuffView,
        ChatView,
        HeroIllustrateInfoWindow,
        MarqueeView,
        BattleReportShareWindow,
        DropSourceWindow,
        ShowDescriptionWindow,
        WeaponPromoteWindow,
        SociatyLevelPage,
        SociatyLevelWindow,
        SociatyMemberInfoView,
        LevelView,
        Official2rdWindow,
        LevelDetailWindow,
        LevelSweepWindow,
        LevelDetailHeroView,
        GrowUpFundsView,
        PalaceTreasureActivityWindow,
        PalaceTreasureIntegralShopWindow,
        HeroRebirthView,
        BiographyWindow,
        SeasonWindow,
        VIPLVUPWindow,
        MakeTreasureChildWindow,
        SmeltTreasureChildWindow,
        CountrySpySearchWindow,
        WineShopAwardWindow,
        CheckFormationWindow,
        EquipRecycleSelectView,
        TreasureBluePrintSelectView,
        UserLvUpWindow,
        HeroCollectActiveWindow,
        SoldierInfoWindow,
        ActivityView,
        SignInView,
        TimeSignInActivityWindow,
        /// <summary>
        /// Several windows share a feature area but each has its own member, for example the
        /// separate daily recharge windows.
        /// </summary>
        TotalRechargeActivityWindow,	//累积充值
        OneRechargeActivityWindow,		//单笔充值
        EveryDayRechargeActivityWindow,	//每日充值
        EveryDayRechargeActivityChooseAwardWindow,	//每日充值
        BuffActivityWindow,
        GiftCodeActivityWindow,
        PersonRankActivityWindow,
        SociatyRankActivityWindow,
        VipGiftView,
        ExchangeActivityWindow,
        MapBossRankActivityWindow,
        CityLevelRankActivityWindow,
        LevelStarRankActivityWindow,
        EveryDayRechargeActivityTwoWindow,       // 每日充值2
        SociatyAlly,
        SociatyAllyHelpInfo,
        ActivityHelpWindow,
        ActivityTipWindow,
        ActivityPreviewAwardWindow,
        MountExchangeWindow,
        MountForgeWindow,
        LordMansionSelectView,              //军团城主府选择卡牌
        MapMiniWindow,                      //小地图
        MapMiniWindow2,                     //小地图2
        NationalWindow,
        National_2Window,
        MonthCardView,
        FirstRechargeView,          //首冲
        MapArmyFuncWindow,          //军队功能界面
        EquipTipView,

        MapExlieWindow,             //地图怪物信息
        MapMonsterInfoWindow,       //野怪考虑
        MapResouresInfoWindow,
        CityEarlyWarningWindow,     //城市预警面板
        LimitTimeRecruiteRankWindow,//限时碎片排行榜
        LimitTimeRecruiteAwardCheckWindow, //限时抽将奖励查看

        CityQuickQueue,             //君主城快速队列
        FormationQuickQueue,        //阵型快速队列
        MilitaryQuickQueue,         //军备界面的快速队列

        MapResCheckWindow,          //地图中自己资源的查看界面
        HelpWindow,
        RankListWindow,
        SettingView,
        BagWindow,
        QueueSpeedWindow,
        BarracksWindow,             //募兵所窗口
        TS_BattlePage,              //战场界面
        CityDefenceView,            //城防建筑UI
        ResBuyUseView,              //资源购买使用界面
        PlayerInfoView,             //玩家信息
        VIPView,
        BuildingUpgradeView,
        InvalidesWindow,
        MintageView,
        NearMapWindow,              //军兵资源信息路径
        WarehouseWindow,            //军需库路径
        WineShopWindow,
        MountShopView,
        LockBoxUseWindow,           //使用礼盒窗口    
        MapViewPage,
        TreasuryView,
        /// <summary>
        /// The space before the comma has no effect on the value. WorshipWindow still takes the
        /// next number in sequence.
        /// </summary>
        WorshipWindow ,              //膜拜界面
        MysteriousShopView,         // 神秘商人商店
        ShopView,                   //其它商店

        //--------------------建筑lv1~2----------------------
        ArtificeView,               //宝具制作         
        BuildingInfoSView,          //建筑信息界面

        //--------------------建筑lv3~4----------------------
        BuildingLinkRoleView,        //建筑升级联动界面(如：按健康度释放将领)
        BuildingLinkSelectRoleWindow,//建筑升级联动之选择将领界面      //军营

        //-----------------------------------------------
        LordMansionView,            //大臣建筑
        TechnologyView,             //研究所查看全局加成
        ArmamentView,               //军备
        StrategyView,               //锦囊
        TreasureMaterialWindow,     //材料合成界面
        ShopMallWindow,             //商城商店界面
        FirstOccupyRankWindow,      //首占城市排行榜
        RoleSelectPage,             //角色入口选择界面
        HeroCollectWindow,          //领取武将界面(名士)
        ServerListWindow,           //服务器列表窗口
        RoleCreatePage,             //角色创建界面                        
        ServerNoticeWindow,         //选服公告界面
        FirstWeekWindow,            //七天活动面板
        TownTaskCheckWindow,        //城镇任务查看面板
        JoinSociatyAwardWindow,     //加入势力奖励界面
        LimitTimeRecruitView,       //限时神圣召唤
        LimitTimeGiftView,          //限时礼包界面
        LimitTimeHelpGiftView,      //天降礼包界面
        TaskWindow,                 //任务界面
        MapCityInfoView,            //地图城镇信息界面    
        FirstOccupyAwardInfoWindow, //首占奖励界面
        MapTownView,                //君主之战领地主界面
        MapTownTaskWindow,          //功绩界面      
        SociatyTaskWindow,          //势力任务界面
        SociatyShopWindow,          //势力商店界面
        SociatyPositionAwardWindow, //势力官阶奖励界面
        FavoriteWindow,             //良好关系面板             
        MapTownTechItemInfoWindow,  //君主之战领地主界面之点击科技进行研发后的展示界面    
        LookOverAllRisedStageWindow,    //容器查看全部征途
        VisitRecallView,            //我要拜访
        XunFangInfoWindow,          //巡访信息界面
        
        GameOverView,               //战斗结束界面
        DuelLookHeroWindow,         //我要单挑之选择武将风格界面
        DuelLookSceneWindow,        //我要单挑之选择场景界面
        DuelLookAudioBGWindow,      //我要单挑之选择背景音乐界面
        ItemInfoWindow,             //物品信息界面
        BoxItemInfoWindow,          //宝箱的物品信息界面
        CollectWindow,                      //可采集窗口
        MapCityMoveWin,             //君主之战迁城界面
        OfficialWindow,             //玩家官职展示界面
        MaskWindow,                 //透明遮挡界面
        GetAwardWindow,             //获得物品的界面(道具，将领，装备，材料，兵)
        GetAwardWindow2,             //获得物品的界面(道具，将领，装备，材料，兵)
        ChiefAwardWindow,           //主要目标奖励展示界面

        FightingTipWindow,          //战斗信息界面
        FloatTipWindow, //浮动提示

        PopIntrodutionWindow,       //弹窗文字
        PopWindow,                  //弹窗界面
        PopIconWindow,              //带图片的弹窗界面

        MapLoadingView,             //地图Loading界面

        AdjuCountWindow,            //副官对话界面
        GameStoryChatWindow,        //剧情对话界面
        GameStoryPrefaceWindow,     //剧情序界面
        GameStoryDescWindow,        //剧情描述界面

        HeroEquipWindow,            //名将装备界面
        ShareEditorWindow,          //分享界面

        GuideView,                  //引导界面
        GuideTalkView,              //引导对话界面   

        GameNetTips,                //游戏网络提示

        GuideGetRoleView,           //引导获得卡牌界面

        SociatyContributeWindow,    //势力捐献物品界面
        SociatySupportWindow,       //势力支援界面

        UIMaskView,       //UI遮罩界面
        GuideMapView,     //点亮战场界面
        SociatyDonateWindow,        //捐赠礼物界面
        HornWindow,                //THORN界面
        NanManRuQinView,              //南猛入侵
        MapMonsterBossInfoWindow,//副本野怪BOSS信息窗口
        MapMonsterBossRankAwardWindow,//降龙伏虎排行

        MonarchView,               //君主之巅
        MonarchOfficeView,         //君主之巅府衙
        MonarchNationPolicyView,   //君主之巅国政
        MonarchAssignView,         //册封官吏
        ChamberlainView,           //册封详情
        MonarchMapView,            //君主之巅地图
        MonarchSelectRoleView,     //君主之巅府衙选择角色
        MonarchSelectSociatyView,  //君主之巅国政选择国家

        ChatSkinView,               //聊天泡皮肤
        MapCitySkinView,            //君主之战城池皮肤

        TownChangeEffectWindow, // 领地转换国家效果ui

        UISortView,      // UI大厅子界面

        MapBuildAndMoveView,        //君主之战建造&迁城界面
        MapBuildingUpgradeView,     //升级建筑界面
        MapBuildingRepairView,      //修复建筑界面
        MapBuildingSelectBuildWindow,//选择修建界面

        MapBuildingCrossServerView,//跨服战建筑信息界面

        MountEquipWindow,           //坐骑装备窗口
        MountWindow,                //坐骑窗口
        MapTownSelectWindow,        //君主之战领地选择界面
        MapBuildingInfoWindow,      //君主之战建筑信息界面
        MapTownEquipShowWindow,     //君主之战领地装备炫耀界面
        AgreementWindow,           //游戏协议界面

        MapTownOpenFightTimeWindow,

        ALiGameView,                // 阿里渠道视频启动界面
        MapDayAndNightWindow,

        ImperialCapitalShopWindow,  // 皇都商店

		IllustrationView,           //图鉴面板

        AREnterWindow,              //选择进入的服界面 
        ARSingleWindow,             //进入的服界面               
        CrossBattleLoginView,        //跨服战等待界面      
        CrossBattleInfoWindow, //跨服战信息界面
        ImperialCapitalView,        //皇都作战地图 
        ChangeCountry,
        CrossBattleRankWindow,      //跨服战个人积分排行 
        CrossBattleEndWindow,       //跨服战结束页面 
        CrossBattleResultWindow,    //跨服战战果页面
        CrossBattleSeasonWindow,    //跨服战赛季界面
        CrossBattleSeasonGroupRankWindow, //跨服战小组排名界面
        CrossBattleSeasonAwardWindow,   //跨服战赛季宝箱奖励进度界面
        CrossServeraWarBuildingView,//跨服战城建信息界面

        RmbRemovalWindow,           //rmb扫荡确认窗口
        PropRemovalWindow,          //道具扫荡确认窗口
        RoleBuildingLvUpWindow,     //角色升级界面

        CrossBattleResBuyUseView,   //跨服战资源购买使用界面
        MapCrossServerSpyWindow,   //跨服战城池侦查界面
        UseExperienceBookView,     //高级双倍经验书使用界面
        /// <summary>
        /// end is an ordinary member whose value is its position. It is not the last member.
        /// </summary>
        end,




        /// <summary>
        /// This member and the four below it come after end, so they number end + 1 through end +
        /// 5. A range bounded by end does not include them.
        /// </summary>
        MapEventWindow,       //地图道具点击窗口
        MapEventStationView,        //地图道具站点窗口
        RedPackView,    //春节红包界面
        RedPackUseWindow, //春节红包使用
        /// <summary>
        /// This is the last member, with value end + 5. A new member added below it would take end
        /// + 6 and leave every earlier value unchanged.
        /// </summary>
        RedPackRecordWindow, //春节红包记录界面
    }
}
