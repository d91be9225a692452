/*
 * Starts the game through Play.Start, then checks that the login page is active on UI layer 0 with
 * its localized text and open window, and that layer 1 holds three overlays.
 */
using UnityEngine;
using Xunit;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainReachesTheLoginPageWithItsOverlays()
        {
            Play.Start();

            AorUIManager ui = YKApplication.Instance.GetManager<AorUIManager>();
            Transform page = ui.GetLayerById(0).Find("TS_LoginPage");
            Assert.True(page != null && page.gameObject.activeInHierarchy);
            Assert.Equal(Lang.get("TecmoDesc"), page.Find("TecmoTxt").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.TS_LoginPage));
            Transform top = ui.GetLayerById(1);
            // The overlays only need to exist under layer 1, since Transform.Find also returns
            // inactive children.
            foreach (string overlay in new[] { "GuideView", "GameNetTips", "UIMaskView" })
            {
                Assert.NotNull(top.Find(overlay));
            }
        }
    }
}
