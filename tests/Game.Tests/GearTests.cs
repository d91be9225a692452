using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Equipment, mounts and formations: a new role's heroes 关羽 and 黄忠, a 青龙刀, a 玉玺 and a 赤兔马 are
    /// the server's settings (cards, equipment, treasures, mounts); a strengthening level costs 2000, 3000, 4000 ... money
    /// </summary>
    public class GearTests
    {
        const string FormationButton = "TS_MainButtomView/DownMoveNode/Mask/node/formatBtn";
        const string Slot = "FormationView/Panel/ShowFormationPanel/root/0/item(Clone)/";
        const string Entangle = "FormationFetterWindow/Window#/Entangle/FormationFetterWindow_Entangle/";
        const string Smelt = "SmeltTreasureChildWindow/";
        const string MountGear = "HeroWindow_Mount/Equip/EquipList/";
        const string Forge = "MountForgeWindow/MountEquipNode/";
        const string BackSlot = "FormationView/Panel/ShowFormationPanel/root/3/item(Clone)/";
        const string EquipList = "HeroWindow_Info/HeroWindow_Info/Equip/EquipList/";
        const string Level = "EquipmentStrengthWindow/Window/CurEquip/EquipmentStrength_EquipInfoPanel/Item/Sv/Panel/Grid/Attr(Clone)/Lv";

        static void Click(string path)
        {
            // Waits for the node before clicking, so a click never lands before its window has
            // opened.
            Play.Until(path);
            Play.Do("click " + path, "wait 10");
        }

        /// <summary>
        /// From the main page: the first hero of the roster takes the 青龙刀 in its weapon slot and opens its strengthening
        /// </summary>
        static void StrengthenTheFirstHerosWeapon()
        {
            Click("TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click("HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            // The first click opens the empty weapon slot's choice, and the replace below puts the
            // 青龙刀 in it.
            Click(EquipList + "0");
            Click("HeroEquipWindow/Panel/ReplaceEquip/Btn_replace");
            // The slot is clicked again once it is filled, which brings up its own buttons,
            // strengthening among them.
            Click(EquipList + "0");
            Click(EquipList + "btnRoot/btnStrength");
        }

        [Fact]
        public void AHeroPutInAFormationIsThereWhenItsWindowOpensAgain()
        {
            Play.NewRole("gear-formation", "排阵者");
            Click(FormationButton);
            Click(Slot + "0");
            Click("FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet");
            Assert.Contains("关羽", Play.Text(Slot + "info/down/name"));

            // The window is closed and opened again, so the second check reads what was kept
            // rather than what was just chosen.
            Click("FormationView/closeBtn");
            Click(FormationButton);
            Assert.Contains("关羽", Play.Text(Slot + "info/down/name"));
        }

        /// <summary>
        /// 黄忠, an archer, stands in the back row (slot 3) beside 关羽; his fetter (五虎上将) is there, so the choice closes,
        /// and the formation's fetter window shows it active
        /// </summary>
        [Fact]
        public void ASecondHeroJoinsTheFormation()
        {
            Play.NewRole("gear-second", "双将者");
            PutBothHeroesInTheFirstFormation();
            Assert.Contains("关羽", Play.Text(Slot + "info/down/name"));
            Assert.Contains("黄忠", Play.Text(BackSlot + "info/down/name"));
            // The choice closing on its own is part of what the test checks.
            Assert.Null(UnityEngine.GameObject.Find("FormationSelectRoleView"));

            Click("FormationView/BtnFetter");
            Click("FormationFetterWindow/Window#/ListPanel/Grid/1");
            Assert.Equal("黄忠", Play.Text(Entangle + "Self/nameBG/Text"));
            Assert.Equal("五虎上将", Play.Text(Entangle + "EntangleItem/VisibleView/Grid/Item(Clone)/Text"));
            // This node only appears when the fetter is active; waiting for it is the check.
            Play.Until(Entangle + "ActivedLine/2/1");
        }

        /// <summary>
        /// The armoury (FormationView's BtnEquip) lists the formation's hero; a new role has no weapons, so equipping all is
        /// refused with the window's message
        /// </summary>
        [Fact]
        public void TheArmouryRefusesWeaponsThatTheRoleHasNot()
        {
            Play.NewRole("gear-armoury", "武装者");
            Click(FormationButton);
            Click(Slot + "0");
            Click("FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet");
            Click("FormationView/BtnEquip");
            Assert.Contains("关羽", Play.Text("ArmoryEquipWindow/Window#/Panel/grid/ArmoryEquipItem/nameBG/Text"));
            Click("ArmoryEquipWindow/Window#/BtnOneKeyEquipment");
            Play.UntilFloat(Lang.get("Tips_NotAvailabeWeapon"));
            Click("ArmoryEquipWindow/Window#/closeBtn");
            Click("FormationView/closeBtn");
        }

        /// <summary>
        /// 冲车 built and 伏兵 researched at once with gold (the armoury's and the strategy house's idle bubbles), then worn by
        /// formation 1 from its armament slot and its first strategy slot; formation 1 fights level 2, where the battle page's
        /// stratagem is cast once ready, and the fight ends in the result of the battle
        /// </summary>
        [Fact]
        public void AnArmamentAndAStrategyGoIntoAFormation()
        {
            CampaignTests.Recruit("armament", 10);
            Click("FloatUIBackLayer#/10005/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint");
            Click("ArmamentView/Window#/Free/Btn_UpgradeImmediate");
            Click("PopWindow/Confirm/Op/Btn_Sure");
            Click("ArmamentView/Window#/closeBtn");
            Click("FloatUIBackLayer#/10006/ActiveNode/BuildingFunctionHint/Tip/BuildingFunctionHint");
            Click("StrategyView/Window#/ItemInfoPanel/Free/Btn_UpgradeImmediate");
            Click("PopWindow/Confirm/Op/Btn_Sure");
            Click("StrategyView/Window#/closeBtn");
            Click(FormationButton);
            Click(Slot + "0");
            Click("FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet");

            // Slot 6 of the formation is its armament slot.
            Click("FormationView/Panel/ShowFormationPanel/root/6/item(Clone)/btn");
            Click("FormationSelectArmamentWindow/ScrollRect/Content/FormationSelectArmamentWindow_Item(Clone)/Btn_Wear");
            Play.Until(() => Play.Text("FormationView/Panel/ShowFormationPanel/root/6/item(Clone)/info/down/name") == "冲车+1", "the armament is not worn");

            Click("FormationView/PanelSkill36/0/icon");
            Click("FormationSkill36Window/listPanel/Btn2");
            // The strategy window must be gone before its icon is clicked again, or the click
            // would meet the closing window.
            Play.Until(() => UnityEngine.GameObject.Find("FormationSkill36Window") == null, "the strategy window stays");
            Click("FormationView/PanelSkill36/0/icon");
            Assert.Equal("伤害提升<color=#7fb05e>5%</color>", Play.Text("FormationSkill36Window/ShowNowInfoBg/info/goodsInfo"));
            Assert.Equal("编队一", Play.Text("FormationSkill36Window/ShowNowInfoBg/itemPos/StrategyItem/Tip/Text"));

            Click("FormationSkill36Window/Background/closeBtn");
            Click("FormationView/closeBtn");
            Click("TS_MainButtomView/RightView/FbButton");
            Click("LevelView/fbdi/lastRoot/levelRoot/2/icon");
            Click(CampaignTests.Detail + "FightBtn");
            Click(CampaignTests.Choice + "Btn_Go");
            // the battle page's stratagem waits out its cooldown in the started battle, then glows; on Automatic the side casts it itself, in
            // the battle's frames, and the cast's show pauses the battle
            string strategy = "TS_BattlePage/Content/MoveDownNode/LeftDown/StrategyGrid/0/";
            BattleSystem.ThreeKingdomsBattle battle = null;
            // Before waiting for the glow, the battle must have started with the stratagem still
            // cooling down. That way the glow seen next is the one after the cooldown. It also
            // keeps the battle for the checks below.
            Play.Until(() => (battle = YoukiaUnity.App.YKApplication.Instance.GetManager<BattleManager>().Battle) != null && battle.IsStart
                && Launcher.Program.Node(strategy + "full_effect") == null, "the stratagem is not cooling down", 20);
            Play.Until(strategy + "full_effect", 30);
            // Automatic is switched on only after the glow, so the side's own cast is what gets
            // counted.
            Click("TS_BattlePage/Content/MoveUpNode/RightUpBtnS/Automatic");
            // Exactly one cast is expected, not just any.
            Play.Until(() => battle.ThirtySixStratagems.Infos[0].CastCount == 1, "the stratagem is not cast", 10);
            Play.Until("GameOverView/Window#/BtnRoot/closeBtn", 60);
            // The result page depends on VictorCamp: 0 shows WinRoot, anything else LoseRoot, so
            // either outcome passes as long as the page matches it.
            Play.Until("GameOverView/Window#/" + (battle.VictorCamp == 0 ? "WinRoot" : "LoseRoot"));
        }

        /// <summary>
        /// From the main page: 关羽 in formation 1's first slot, 黄忠 in its first back slot
        /// </summary>
        static void PutBothHeroesInTheFirstFormation()
        {
            Click(FormationButton);
            Click(Slot + "0");
            Click("FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet");
            // The choice must close before the next slot is clicked, or the click would hit the
            // list that is still open.
            Play.Until(() => UnityEngine.GameObject.Find("FormationSelectRoleView") == null, "the choice stays open");
            Click(BackSlot + "3");
            Click("FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet");
            Play.Until(() => UnityEngine.GameObject.Find("FormationSelectRoleView") == null, "the choice stays open");
        }

        [Fact]
        public void AStrengthenedEquipmentShowsItsNewLevel()
        {
            Play.NewRole("gear-strength", "强化者");
            StrengthenTheFirstHerosWeapon();
            // The number is matched between the rich-text tags, so ">1<" cannot match a level of
            // 10 or 11.
            Assert.Contains(">0<", Play.Text(Level));

            Click("EquipmentStrengthWindow/Window/Strengthen/Btn_StrengthOnce");
            Assert.Contains(">1<", Play.Text(Level));
        }

        [Fact]
        public void AMountPutOnAHeroShowsOnTheHero()
        {
            Play.NewRole("gear-mount", "骑马者");
            OpenTheFirstHerosMountPage();
            // With no mount worn, the centre shows the HeroWindowMount_1 text.
            Assert.Equal(Lang.get("HeroWindowMount_1"), Play.Text("HeroWindow_Mount/Equip/center/Text"));

            Click("HeroWindow_Mount/Equip/center/btnAdd");
            Click("MountWindow/Panel/ReplaceEquip/Btn_replace");
            Assert.Contains("赤兔马", Play.Text("HeroWindow_Mount/Equip/center/Text"));
            // The role's only mount is now on the hero, so the mount bag is empty.
            Assert.Empty(BagManager.Inst.GetItemListWithBagType(ItemBagType.mount));
        }

        /// <summary>
        /// Three 武将经验书 (100 exp each) fed to the 赤兔马 reach level 2 (MountExpConfig: 100, 400 ...) and its skill's second
        /// step when the page shows again
        /// </summary>
        [Fact]
        public void AMountFedExpBooksRisesALevel()
        {
            Play.NewRole("gear-mountexp", "喂马者");
            OpenTheFirstHerosMountPage();
            Click("HeroWindow_Mount/Equip/center/btnAdd");
            Click("MountWindow/Panel/ReplaceEquip/Btn_replace");
            Play.Until(() => UnityEngine.GameObject.Find("MountWindow") == null, "MountWindow stays open");
            Assert.Equal("Lv.1", Play.Text("HeroWindow_Mount/Attr/Level/Lbl_Level"));

            Click("HeroWindow_Mount/Attr/Level/Btn_LevelUp");
            // Three books give 3 × 100 = 300 exp. That passes the 100 for level 2 and stays below
            // 400.
            for (int i = 0; i < 3; i++)
            {
                Click("HeroWindow_Mount/AddEXPPanel/Panel/root/ListPanel/Grid/BagItem");
            }
            // Switching to tab 3 and back to tab 4 shows the mount page again, which is when the
            // new level and skill step appear.
            Click("HeroWindow/HeroWindow_Info/RightPageTagPref/3/UnSelect");
            Click("HeroWindow/HeroWindow_Info/RightPageTagPref/4/UnSelect");
            Assert.Equal("Lv.2", Play.Text("HeroWindow_Mount/Attr/Level/Lbl_Level"));
            Assert.Equal("奔袭：坐骑行军速度提高10%", Play.Text("HeroWindow_Mount/Attr/Skill/desc"));
        }

        /// <summary>
        /// A new role's ten 马鞍 (settings mountEquipment): after logging in again (the client learns a mount's rider from the
        /// login data), one goes on the 赤兔马's first gear slot and comes off again; the bag's others keep the quality that the server
        /// sent (0, the third field after sid and uid)
        /// </summary>
        [Fact]
        public void MountGearGoesOnAndOffTheMount()
        {
            Play.NewRole("gear-saddle", "鞍马者");
            OpenTheFirstHerosMountPage();
            Click("HeroWindow_Mount/Equip/center/btnAdd");
            Click("MountWindow/Panel/ReplaceEquip/Btn_replace");
            // The client learns a mount's rider from the login data, so logging in again is needed
            // before the gear can go on.
            Play.Start();
            Play.Do("input TS_LoginPage/InputID gear-saddle", "click TS_LoginPage/LoginnButton");
            OpenTheFirstHerosMountPage();

            Click(MountGear + "1");
            Click("MountEquipWindow/Panel/ReplaceEquip/Btn_replace");
            // TypeBack marks an empty gear slot, so it vanishing means the gear is on.
            Play.Until(() => Launcher.Program.Node(MountGear + "1/TypeBack") == null, "the gear is not on");
            // Ten 马鞍 minus the one worn leaves 9 in the bag.
            Assert.Equal(9, BagManager.Inst.GetItemListWithBagType(ItemBagType.mount_equipment).Count);
            // 0 is the quality the server sent, and the bag's items must still hold it after the
            // gear moved.
            Assert.Equal(0, ((MountEquipData)BagManager.Inst.GetItemListWithBagType(ItemBagType.mount_equipment)[0]).CurrentQuality);

            Click(MountGear + "1");
            Click("MountEquipWindow/Panel/CurEquip/Btn_Putoff");
            Play.Until(() => Launcher.Program.Node(MountGear + "1/TypeBack") != null, "the gear is not off");
            // Taking the gear off brings it back, 9 + 1 = 10.
            Assert.Equal(10, BagManager.Inst.GetItemListWithBagType(ItemBagType.mount_equipment).Count);
        }

        /// <summary>
        /// The mount building (devel/10018) opens the mount shop; a copper draw (MountShopConfig 101) gives the first mount gear
        /// of the table, an eleventh 马鞍
        /// </summary>
        [Fact]
        public void TheMountShopDrawsMountGear()
        {
            Play.NewRole("gear-mountshop", "马市者");
            TapBuilding(10018);
            Click("MountShopView/Bottom/Mount_1/Info/1/Once/Button");
            Assert.Equal("马鞍", Play.Text("WineShopAwardWindow/Info/CardRoot/TreasureCard(Clone)/Info/Txt_Name"));
            // The role's ten 马鞍 plus the one drawn make 11.
            Assert.Equal(11, BagManager.Inst.GetItemListWithBagType(ItemBagType.mount_equipment).Count);
        }

        /// <summary>
        /// The main page's Btn_MountShop opens the mount forge: a 马鞍 forged from five of a new role's ten 马铁 (CompoundConfig
        /// 31001, ten seconds) is ended at once (the speed-up, free within the VIP's free time) and comes as an eleventh 马鞍
        /// </summary>
        [Fact]
        public void AMountGearIsForgedFromMaterials()
        {
            Play.NewRole("gear-forge", "锻造者");
            Click("UpMoveNode/RightTopView/Mask/activeBtns/Btn_MountShop");
            Click(Forge + "LeftPanel/LeftPageTagPref/2/UnSelect");
            Click(Forge + "LeftPanel/ScrollRect/Grid/0");
            Assert.Equal("<color=#dbdbdb>马铁:5/10</color>", Play.Text(Forge + "RightPanel/DescRoot/DisplayPanel/Grid/1/ResName"));
            Click(Forge + "RightPanel/ForgeBtn");
            // The speed-up costs nothing within the VIP's free time, so the forge ends at once.
            Click(Forge + "RightPanel/Forge/MoneyAccelerateBtn");
            Assert.Equal("马鞍", Play.Text("GetAwardWindow/Window#/Sv/grid/31001/nameBG/Text"));
            Assert.Equal(11, BagManager.Inst.GetItemListWithBagType(ItemBagType.mount_equipment).Count);
        }

        /// <summary>
        /// The forge's material page (LeftBtn): 马铁 (purple tab) is forged from 熟铁, three each (CompoundConfig 31101); two
        /// take a new role's six 熟铁, and cancelling gives the six back; forged again and sped up, the two 马铁 come
        /// </summary>
        [Fact]
        public void MountMaterialsAreForgedFromLowerOnesAndACancelGivesThemBack()
        {
            const string Data = "MountForgeWindow/MountDataNode/";
            Play.NewRole("gear-mount-material", "炼铁者");
            Click("UpMoveNode/RightTopView/Mask/activeBtns/Btn_MountShop");
            Click(Forge + "LeftBtn");
            Click(Data + "RightPanel/RightPageTagPref/2/UnSelect");
            // Two 马铁 at three 熟铁 each take 2 × 3 = 6, all six the role has, as the next line
            // checks.
            Play.Do("input " + Data + "LeftPanel/Slider 2");
            Assert.Equal("<color=#dbdbdb>熟铁:6/6</color>", Play.Text(Data + "LeftPanel/DescRoot/DisplayPanel/Grid/1/ResName"));
            Click(Data + "LeftPanel/ForgeBtn");
            Click(Data + "LeftPanel/Forge/AccelerateBtn");
            // The six given back show up in the awards as 31103.
            Assert.Equal("6", Play.Text("GetAwardWindow/Window#/Sv/grid/31103/bottonRightTextBG/Text"));

            Click("GetAwardWindow/Window#/sureBtn");
            Click(Data + "LeftPanel/ForgeBtn");
            Click(Data + "LeftPanel/Forge/MoneyAccelerateBtn");
            Assert.Equal("2", Play.Text("GetAwardWindow/Window#/Sv/grid/31101/bottonRightTextBG/Text"));
            // The role's ten 马铁 plus the two forged make 12.
            Assert.Equal(12, BagManager.Inst.GetItemDataCountBySid(31101));
        }

        /// <summary>
        /// The main page's Btn_MountExchange opens the mount gear exchange: a new role's ten 马鞍 (MountExchangeModel.SELECT_NUM)
        /// go for one 雕鞍, the 马鞍's part a quality higher, which the window then lists alone
        /// </summary>
        [Fact]
        public void TenMountGearAreExchangedForOneOfTheNextQuality()
        {
            Play.NewRole("gear-exchange", "换鞍者");
            Click("UpMoveNode/RightTopView/Mask/activeBtns/Btn_MountExchange");
            Assert.Equal("雕鞍", Play.Text("MountExchangeWindow/NextItem/nameBG/Text"));
            Click("MountExchangeWindow/ExchangeBtn");
            Assert.Equal("雕鞍", Play.Text("GetAwardWindow/Window#/Sv/grid/31002/nameBG/Text"));
            // After the exchange, the count shows the one 雕鞍 against the SELECT_NUM of ten.
            Assert.Equal("1/10", Play.Text("MountExchangeWindow/Num"));
            Assert.Equal("雕鞍", Play.Text("MountExchangeWindow/ScrollRect/Grid/0/nameBG/Text"));
        }

        /// <summary>
        /// The black market's ring (devel/10014, Btn5) opens the treasure materials: ten 玄铁 (CompoundConfig 32001: 100 wood and
        /// 100 stone each, 30 seconds each) take a five-minute queue, which the speed-up ends; the ten 玄铁 come
        /// </summary>
        [Fact]
        public void TreasureMaterialsAreMadeInTheBlackMarket()
        {
            Play.NewRole("gear-material", "黑市者");
            TapBuilding(10014);
            Click("BuildingFunctionCircle/BtnS/Btn5");
            Click("TreasureMaterialWindow/CostPanel/Btn1");
            // Ten 玄铁 at 30 seconds each make 300 seconds, so the timer reads 00:05:00 and starts
            // with "00:0".
            Assert.StartsWith("00:0", Play.Text("TreasureMaterialWindow/CostPanel/Slider2/Timer"));

            Click("TreasureMaterialWindow/CostPanel/Btn2");
            // Ending the queue at once costs gold, which the pop-up asks to confirm.
            Click("PopWindow/Confirm/Op/Btn_Sure");
            Assert.Equal("10", Play.Text("GetAwardWindow/Window#/Sv/grid/32001/bottonRightTextBG/Text"));
            Assert.Equal(10, BagManager.Inst.GetItemDataCountBySid(32001));
        }

        /// <summary>
        /// The smithy (devel/10013) opens the artifice; its equipment page (tab 2) picks the bag's 青龙刀 by itself (blue, a
        /// quality the page takes), and resolving it gives its five 青龙刀碎片 (EquipConfig's resolveItem); on the treasure page
        /// (tab 3) the 玉玺, chosen in the recycle choice, gives its five 玄铁; on the blueprint page (tab 4) one of a new role's
        /// two 玉玺图纸 (settings goods) is sold for its 500 copper
        /// </summary>
        [Fact]
        public void EquipmentTreasuresAndBlueprintsAreResolvedInTheSmithy()
        {
            Play.NewRole("gear-resolve", "分解者");
            TapBuilding(10013);
            Click("ArtificeView/BtnRoot/Sv/Panel/2");
            // Btn_Auto picks the 青龙刀 itself, because its quality is one the page takes.
            Click("ArtificeView/ResolveEquipmentPanel/right/Btn_Auto");
            Assert.Equal("青龙刀", Play.Text("ArtificeView/ResolveEquipmentPanel/left/Root/0/root/RoleItemNew/nameBG/Text"));
            Click("ArtificeView/ResolveEquipmentPanel/right/Btn_Sure");
            AnswerTheResolvesQuestion();
            // The resolve's effect plays first, so the awards can take up to 15 to show.
            Play.Until("GetAwardWindow/Window#/Sv/grid/21001", 15);
            Assert.Equal("青龙刀碎片", Play.Text("GetAwardWindow/Window#/Sv/grid/21001/nameBG/Text"));
            Assert.Empty(BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList);
            CloseTheAwards();

            ResolveTheFirstChosenOnPage(3, "ResolveTreasurePanel", "EquipRecycleSelectView");
            Play.Until("GetAwardWindow/Window#/Sv/grid/32001", 15);
            Assert.Equal("5", Play.Text("GetAwardWindow/Window#/Sv/grid/32001/bottonRightTextBG/Text"));
            Assert.Empty(BagManager.Inst.GetItemListWithBagType(ItemBagType.treasure));
            CloseTheAwards();

            ResolveTheFirstChosenOnPage(4, "ResolveTreasureBluePrintPanel", "TreasureBluePrintSelectView");
            Play.Until("GetAwardWindow/Window#/Sv/grid/90005", 15);
            Assert.Equal("500", Play.Text("GetAwardWindow/Window#/Sv/grid/90005/bottonRightTextBG/Text"));
        }

        /// <summary>
        /// The artifice opens on rebirth: 关羽, chosen in the hero choice, is reborn for 50 gold (RebirthConfig 1; a purple hero: the
        /// page asks first) and gives back his first star's 1000 copper (RiseStarConfig 301); then on the hero page (tab 1) he is
        /// resolved into the same copper and leaves the roster
        /// </summary>
        [Fact]
        public void AHeroIsRebornAndResolvedInTheSmithy()
        {
            Play.NewRole("gear-resolvehero", "化将者");
            TapBuilding(10013);
            Click("ArtificeView/RebirthPanel/left/Root/defaultBack/btn");
            ChooseTheFirstHeroAndConfirm("ArtificeView/RebirthPanel/right/Btn_Sure");
            // Rebirth keeps the hero, so the roster still holds two cards.
            Assert.Equal(2, BagManager.Inst.GetItemListWithBagType(ItemBagType.card).Count);

            Click("ArtificeView/BtnRoot/Sv/Panel/1");
            Click("ArtificeView/ResolveRolePanel/left/Root/0/defaultBack/btn");
            ChooseTheFirstHeroAndConfirm("ArtificeView/ResolveRolePanel/right/Btn_Sure");
            // Gives the resolve time to take the hero off the roster before it is counted.
            Play.Do("wait 600");
            // Resolving removes 关羽, so of the two heroes one is left.
            Assert.Single(BagManager.Inst.GetItemListWithBagType(ItemBagType.card));
        }

        /// <summary>
        /// In the hero choice: ticks 关羽, the first, and goes back; the page's button, its question answered, gives 1000 copper
        /// once its effect has played
        /// </summary>
        static void ChooseTheFirstHeroAndConfirm(string button)
        {
            Assert.Contains("关羽", Play.Text("HeroRebirthView/ListPanelForHero/ScrollList/Content/0/nameBack/Text"));
            Click("HeroRebirthView/ListPanelForHero/ScrollList/Content/0/BtnHook");
            Click("HeroRebirthView/BtnOK");
            Click(button);
            Click("PopWindow/Confirm/Op/Btn_Sure");
            AnswerTheResolvesQuestion();
            Play.Until("GetAwardWindow/Window#/Sv/grid/90005", 15);
            Assert.Equal("1000", Play.Text("GetAwardWindow/Window#/Sv/grid/90005/bottonRightTextBG/Text"));
            CloseTheAwards();
        }

        /// <summary>
        /// On the artifice's page (tab) the first slot's + opens the choice, whose first item is ticked; the page resolves it
        /// </summary>
        static void ResolveTheFirstChosenOnPage(int tab, string page, string choice)
        {
            Click("ArtificeView/BtnRoot/Sv/Panel/" + tab);
            Click("ArtificeView/" + page + "/left/Root/0/defaultBack/btn");
            Click(choice + "/ListPanelForEquip/ScrollList/Content/0/BtnHook");
            Click(choice + "/BtnOK");
            Click("ArtificeView/" + page + "/right/Btn_Sure");
            AnswerTheResolvesQuestion();
        }

        /// <summary>
        /// A resolve's question (a high quality) answered; its effect plays under the artifice's mask until its timer shows the awards
        /// </summary>
        static void AnswerTheResolvesQuestion()
        {
            // The awards, the artifice's mask or a pop-up question may come first, and any of them
            // ends the wait.
            Play.Until(() => UnityEngine.GameObject.Find("GetAwardWindow") != null || UnityEngine.GameObject.Find("ArtificeView/Mask") != null
                || UnityEngine.GameObject.Find("PopWindow/Confirm/Op/Btn_Sure") != null, "no answer", 15);
            if (UnityEngine.GameObject.Find("PopWindow/Confirm/Op/Btn_Sure") != null)
            {
                Play.Do("click PopWindow/Confirm/Op/Btn_Sure");
                // Each answer can bring another question, so the method calls itself until no
                // question is left.
                AnswerTheResolvesQuestion();
            }
        }

        static void CloseTheAwards()
        {
            Click("GetAwardWindow/Window#/sureBtn");
            Play.Until(() => UnityEngine.GameObject.Find("GetAwardWindow") == null, "the awards stay");
            // the awards show once
            Play.Do("wait 90");
            Assert.Null(UnityEngine.GameObject.Find("GetAwardWindow"));
        }

        /// <summary>
        /// A tap on a building of the city once the camera has stopped (the city takes no touch while it moves)
        /// </summary>
        static void TapBuilding(long area)
        {
            // The city takes no touch while its camera moves, so a tap before it stops would be
            // lost.
            Play.Until(() => !MainSceneView.IsInCameraMove, "the city's camera still moves");
            Play.Do("tap devel/" + area);
        }

        static void OpenTheFirstHerosMountPage()
        {
            Click("TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click("HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            Click("HeroWindow/HeroWindow_Info/RightPageTagPref/4/UnSelect");
        }

        [Fact]
        public void ATreasureWornShowsOnTheHero()
        {
            Play.NewRole("gear-treasure", "佩宝者");
            Click("TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click("HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            Click("HeroWindow/HeroWindow_Info/RightPageTagPref/3/UnSelect");
            Click("HeroWindow_Treasure/TreasureIconRoot/EquipItem");
            Click("TreasureWindow/Window#/Btn_Wear");
            // The attribute shown must be Force, the treasure's own, read from the language table.
            Assert.Equal(Lang.get("Force", ""), Play.Text("HeroWindow_Treasure/DescRoot/Grid_Attr/propPrefab(Clone)/name"));
            Assert.Empty(BagManager.Inst.GetItemListWithBagType(ItemBagType.treasure));
        }

        /// <summary>
        /// Bag → treasure tab → 玉玺 → 精炼: a level costs 100, 200 ... of a new role's 1000 treasure coins (settings
        /// treasureCoin, EquipStrengthConfig's TreasureCoin)
        /// </summary>
        [Fact]
        public void ATreasureSmeltedFromTheBagRisesALevel()
        {
            Play.NewRole("gear-smelt", "精炼者");
            Click(ShopTests.BagButton);
            Click("BagWindow/RightPageTagPref/1/UnSelect");
            Click("BagWindow/BagItemInfoPanel/BtnGrid/Btn2");
            // Shown as held over cost: 1000 treasure coins against a first level of 100.
            Assert.Equal("<color=#7fb05e>1000</color>/100", Play.Text(Smelt + "SmeltTreasureBtn/UpDescription/Name/Writing"));

            Click(Smelt + "SmeltTreasureBtn");
            Play.Until(() => Play.Text(Smelt + "LeftPanel/CurItem/bottonRightTextBG/Text") == "<color=#90D564>+1</color>", "the treasure is not smelted");
            // After one level, 1000 − 100 = 900 are left, and the next level costs 200.
            Assert.Equal("<color=#7fb05e>900</color>/200", Play.Text(Smelt + "SmeltTreasureBtn/UpDescription/Name/Writing"));
        }

        /// <summary>
        /// A new role's ten 青龙刀碎片 (settings goods), on the bag's equipment parts page, compound into a second 青龙刀 (CompoundConfig 20001)
        /// </summary>
        [Fact]
        public void TenPartsCompoundIntoAnEquipment()
        {
            Play.NewRole("gear-compound", "合成者");
            Click(ShopTests.BagButton);
            Click("BagWindow/RightPageTagPref/4/UnSelect");
            Click("BagWindow/TopPageTagPref/1/UnSelect");
            Click("BagWindow/ListPanel/ScrollList/Grid/0");
            Assert.Equal("青龙刀碎片", Play.Text("BagWindow/BagItemInfoPanel/itemPos/nameBG/Text"));
            Click("BagWindow/BagItemInfoPanel/BtnGrid/Btn2");
            Assert.Equal("青龙刀", Play.Text("GetAwardWindow/Window#/Sv/grid/20001/nameBG/Text"));
            // Two 青龙刀: the role's own and the compounded one.
            Assert.Equal(2, BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList.Count);
        }

        /// <summary>
        /// What a player changed is the server's: logging in again brings the formation and the strengthened weapon back
        /// </summary>
        [Fact]
        public void AFormationAndAStrengthenedWeaponAreThereAfterLoggingInAgain()
        {
            Play.NewRole("gear-again", "再来者");
            Click(FormationButton);
            Click(Slot + "0");
            Click("FormationSelectRoleView/ListPanelForHero/ScrollList/Content/0/BtnGet");
            Click("FormationView/closeBtn");
            StrengthenTheFirstHerosWeapon();
            Click("EquipmentStrengthWindow/Window/Strengthen/Btn_StrengthOnce");
            Assert.Contains(">1<", Play.Text(Level));

            // Starting again leads back to the login page, so everything checked after it came
            // from the server.
            Play.Start();
            Play.Do("input TS_LoginPage/InputID gear-again", "click TS_LoginPage/LoginnButton");
            Click(FormationButton);
            Assert.Contains("关羽", Play.Text(Slot + "info/down/name"));
            Click("FormationView/closeBtn");
            Click("TS_MainButtomView/DownMoveNode/Mask/node/heroBtn");
            Click("HeroView/ListPanelForHero/ScrollList/Grid/0/Btn");
            Click(EquipList + "0");
            Click(EquipList + "btnRoot/btnStrength");
            Assert.Contains(">1<", Play.Text(Level));
        }

        /// <summary>
        /// Strengthening all at once goes as far as the money pays: three levels (9000 of 10000), in one request
        /// </summary>
        [Fact]
        public void StrengtheningAllAtOnceGoesAsFarAsTheMoneyPays()
        {
            Play.NewRole("gear-onekey", "一键者");
            StrengthenTheFirstHerosWeapon();
            Click("EquipmentStrengthWindow/Window/Strengthen/Btn_StrengthAll");
            // 2000 + 3000 + 4000 = 9000 of the 10000, and the 1000 left cannot pay the fourth
            // level's 5000.
            Assert.Contains(">3<", Play.Text(Level));
        }

        /// <summary>
        /// A new role's 10000 money pays the first three levels (2000, 3000, 4000); the fourth (5000) is refused with the
        /// window's own message and no request goes out
        /// </summary>
        [Fact]
        public void StrengtheningWithoutTheMoneyIsRefusedWithTheWindowsMessage()
        {
            Play.NewRole("gear-poor", "穷困者");
            StrengthenTheFirstHerosWeapon();
            // The three levels the money pays are each checked one by one.
            for (int level = 1; level <= 3; level++)
            {
                Click("EquipmentStrengthWindow/Window/Strengthen/Btn_StrengthOnce");
                Assert.Contains(">" + level + "<", Play.Text(Level));
            }

            Click("EquipmentStrengthWindow/Window/Strengthen/Btn_StrengthOnce");
            // The refused fourth click leaves the level at 3.
            Assert.Contains(">3<", Play.Text(Level));
            string refused = "未满足强化条件";
            // The refusal is the window's own text, so it is searched for among the active texts
            // rather than in a reply.
            Play.Until(() => System.Array.Exists(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.gameObject.activeInHierarchy && t.text == refused), "not shown: " + refused);
        }
    }
}
