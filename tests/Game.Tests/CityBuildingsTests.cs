using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.CityTests;

namespace Game.Tests
{
    /// <summary>
    /// The city's other buildings and their own windows: a resource building's harvest, the weapon factory, the city
    /// wall's defences, the altar's worship and the mintage, each reached from the main page as in CityTests (its helpers)
    /// </summary>
    public class CityBuildingsTests
    {
        /// <summary>
        /// A resource building (the farm, area 20002) gives from its ring what it made since the role began, at its level's rate
        /// (3600 forage an hour), and the main page's forage shows it
        /// </summary>
        [Fact]
        public void ResourceBuildingHarvestedFromItsRingAddsWhatItMade()
        {
            NewRole();
            string forage = "UpMoveNode/RightTopView/ResTitle/Res4";
            string before = "<color=#ffb56c>" + Play.Settings["forage"] + "</color>";
            Assert.Equal(before, Play.Text(forage));
            Tap(20002);
            Play.Until(() => Play.Until("BuildingFunctionCircle/BtnS/Btn5").GetComponent<Button>().interactable, "no harvest in the ring", 15);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn5");
            Play.Until(() => Play.Text(forage) != before, "nothing harvested");
            int gained = int.Parse(Play.Text(forage).Split('>', '<')[2]) - int.Parse(Play.Settings["forage"]);
            Assert.InRange(gained, 1, 30);
            // the harvest's icons fly to the forage on the page
            Play.Until(() => Array.TrueForAll(UnityEngine.Object.FindObjectsOfType<HarvestAninationUnit>(), u => !u.gameObject.activeInHierarchy), "the harvest still flies");
        }

        /// <summary>
        /// The weapon factory's queue runs to its end; the factory's window is then opened again from its idle bubble
        /// </summary>
        static void FactoryQueueEnds(string what)
        {
            const string Window = "WeaponFactoryWindow/";
            Play.Until(Window + "InQueuePanel");
            Wait(() => GameObject.Find(Window + "MakeDownPanel") != null, what);
            Play.Do("click " + Window + "CloseBtn");
            ClickIdleBubble(10010);
        }

        /// <summary>
        /// The weapon factory (its idle bubble): weapons made in its queue are counted once it ends, and some of them promoted in
        /// WeaponPromoteWindow leave the rest and become the next level's (木盾 → 铁盾), as the window shows when opened again
        /// </summary>
        [Fact]
        public void WeaponsMadeInTheFactoryArePromoted()
        {
            const string Window = "WeaponFactoryWindow/";
            const string Count = Window + "UpPanel/RightContent/Item/Count/Text";
            NewRole();
            ClickIdleBubble(10010);
            Play.Until(Window + "MakeDownPanel/RightBtn");
            Assert.Equal(Lang.get("WeaponFactory_Title1", 0), Play.Text(Count));
            Play.Do("input " + Window + "MakeDownPanel/ChooseCount 3", "click " + Window + "MakeDownPanel/RightBtn");
            FactoryQueueEnds("the weapons were not made");
            Assert.Equal(Lang.get("WeaponFactory_Title1", 3), Play.Text(Count));

            Play.Do("click " + Window + "UpPanel/RightContent/PromoteBtn");
            Play.Until("WeaponPromoteWindow/DownPanel/RightBtn");
            Play.Do("input WeaponPromoteWindow/DownPanel/ChooseCount 2", "click WeaponPromoteWindow/DownPanel/RightBtn");
            FactoryQueueEnds("the weapons were not promoted");
            Assert.Equal(Lang.get("WeaponFactory_Title1", 1), Play.Text(Count));
            Play.Do("click " + Window + "UpPanel/LeftContent/RightCheckBtn");
            Play.Until(() => Play.Text(Window + "UpPanel/RightContent/Item/nameBG/Text") == "铁盾", "no next level");
            Assert.Equal(Lang.get("WeaponFactory_Title1", 2), Play.Text(Count));
        }

        const string Instrument = "CityDefenceView/Window#/Info/CityDefenceView_Info/Instrument/";

        /// <summary>
        /// A new role opens the city wall's defences and starts building the first one
        /// </summary>
        static void BuildFirstDefence()
        {
            NewRole();
            Tap(10008);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn5");
            Play.Until(Instrument + "Free/Btn_Upgrade");
            Assert.Equal("箭塔", Play.Text(Instrument + "ItemInfoPanel/Txt_Name"));
            Play.Do("click " + Instrument + "Free/Btn_Upgrade");
        }

        /// <summary>
        /// The city wall (its ring's function): CityDefenceView lists the defences of CityDefenceConfig; the first one built (a research
        /// of the wall) shows its first level once its queue ends
        /// </summary>
        [Fact]
        public void DefenceBuiltAtTheCityWallGainsItsFirstLevel()
        {
            BuildFirstDefence();
            Play.Until(Instrument + "Upgrading");
            Wait(() => Play.Text(Instrument + "ItemInfoPanel/Txt_Name") == "箭塔+1", "the defence was not built");
        }

        /// <summary>
        /// A defence's building cancelled at the city wall gives back the wall's share (GlobalConfig 5: half) of the forage it took
        /// </summary>
        [Fact]
        public void DefenceCancelledAtTheCityWallGivesHalfItsCostBack()
        {
            BuildFirstDefence();
            Play.Until(Instrument + "Upgrading/Btn_Cancel");
            Play.Do("click " + Instrument + "Upgrading/Btn_Cancel");
            Play.Until("PopWindow/Confirm/Op/Btn_Sure");
            Play.Do("click PopWindow/Confirm/Op/Btn_Sure");
            string forage = "<color=#ffb56c>" + (int.Parse(Play.Settings["forage"]) - 50) + "</color>";
            Play.Until(() => Play.Text("UpMoveNode/RightTopView/ResTitle/Res4") == forage, "half the forage was not given back");
        }

        /// <summary>
        /// Worship at the altar (a tap on it opens WorshipWindow): the first worship of the day is free and gives the lord level's base
        /// forage (WorshipConfig), shown on the main page; the next costs gold (ResourceCost)
        /// </summary>
        [Fact]
        public void WorshipAtTheAltarGivesForageThenCostsGold()
        {
            NewRole();
            Play.Until(() => !MainSceneView.IsInCameraMove, "the city's camera still moves");
            Play.Do("tap devel/10011");
            Play.Until("WorshipWindow/Info/Btn_Worship/Free");
            // the window's nodes show before the server's answer fills them
            Play.Until(() => Play.Text("WorshipWindow/Info/Times") != "", "the worship's times were not shown");
            Assert.Equal(Lang.get("Common_TodayRemainTime") + "5/5", Play.Text("WorshipWindow/Info/Times"));
            Play.Do("click WorshipWindow/Info/Btn_Worship");
            Play.Until("WorshipWindow/Info/Btn_Worship/Cost");
            Assert.Equal("10", Play.Text("WorshipWindow/Info/Btn_Worship/Cost"));
            Play.Until(() => Play.Text("UpMoveNode/RightTopView/ResTitle/Res4") == "<color=#ffb56c>" + (int.Parse(Play.Settings["forage"]) + 1000) + "</color>", "no forage from the worship");
            // the paid one gives its forage too (its award comes once the first worship's delayed calls are over)
            Play.Do("click GetAwardWindow/Window#/sureBtn", "click WorshipWindow/Info/Btn_Worship");
            Play.Until(() => Play.Text("UpMoveNode/RightTopView/ResTitle/Res4") == "<color=#ffb56c>" + (int.Parse(Play.Settings["forage"]) + 2000) + "</color>", "no forage from the second worship");
        }

        /// <summary>
        /// The mintage (its ring's function): coins minted from forage take forage at the level's ratio (1:1) and, once the queue ends,
        /// are handed over as 铜钱
        /// </summary>
        [Fact]
        public void CoinsMintedFromForageAreHandedOver()
        {
            NewRole();
            Tap(10017);
            Play.Do("click BuildingFunctionCircle/BtnS/Btn5");
            Play.Until("MintageView/Info/Use/Btn_Mintage");
            Play.Do("input MintageView/Info/Use/Slider 300");
            Assert.Equal("300", Play.Text("MintageView/Info/Use/Res/Text"));
            Play.Do("click MintageView/Info/Use/Btn_Mintage");
            Play.Until("MintageView/Info/State/Btn_Cancel");
            string forage = "<color=#ffb56c>" + (int.Parse(Play.Settings["forage"]) - 300) + "</color>";
            Play.Until(() => Play.Text("UpMoveNode/RightTopView/ResTitle/Res4") == forage, "the forage was not taken");
            Wait(() => GameObject.Find("MintageView/Info/Get/Btn_Get") != null, "the coins were not minted");
            Play.Do("click MintageView/Info/Get/Btn_Get");
            Assert.Equal("300", Play.Text("GetAwardWindow/Window#/Sv/grid/90005/bottonRightTextBG/Text"));
        }
    }
}
