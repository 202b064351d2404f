using Ohayoo.Merge.Tutorial;
using Ohayoo.RDCenter.uGUI;
using RDCenter;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalvaNor.Game;

namespace Game.Tests
{
    /// <summary>
    /// The boot: EntryPoint from its Start through the loading screen to the shop.
    /// </summary>
    public class BootTests
    {
        [Fact]
        public void EntryPointLoadsTheShopAndStartsItsModules()
        {
            ShopFixture.NewEngine();
            StartContent.RegisterStart();
            StartContent.BuildBootScene();

            ShopFixture.Run(1);
            LoadingView view = (LoadingView)Object.FindObjectOfType(typeof(LoadingView));
            Assert.NotNull(view);
            // The slider is taken now because the loading view is destroyed before the end.
            // Assert.False(view) then holds through Object's bool conversion, which is false for a
            // destroyed object.
            Slider bar = view.progressBar;

            Assert.True(ShopFixture.RunUntil(ShopFixture.ModulesStarted));

            Assert.Equal(1f, bar.value);
            Assert.Equal("100%", view.progressText.text);
            Assert.False(view);
            Assert.Empty(Object.FindObjectsOfType<EntryPoint>());
            ZalvaNor.Game.Game game = ShopFixture.Game;
            Assert.NotNull(game.GetModule<TimerModule>());
            Assert.NotNull(game.GetModule<NPCModule>());
            Assert.NotNull(game.GetModule<DecorationsModule>());
            Assert.True(OhayooSdkUtils.IsSdkInitFinished());
            Assert.NotEmpty(Singleton<MetaDataManager>.instance.Item_Map);

            // A new game: the HUD with its views, and tutorial_StartGame's first line.
            ShopFixture.RunSeconds(1f);
            Assert.IsType<MainPanel>(UIRoot.Instance.GetUIWindowInLayer("MainPanel", -1, "Normal").viewBehaviour);
            Assert.IsType<BalancePanel>(UIRoot.Instance.GetUIWindowInLayer("BalancePanel", -1, "Top").viewBehaviour);
            TutorialDialog dialog = game.GetModule<TutorialModule>()._tutorialView.DialogBox;
            Assert.True(dialog.gameObject.activeInHierarchy);
            Assert.Equal("欢迎来到你的小店！从今天起，这家店就交给你来经营啦。", dialog.contentText.text);
            Assert.Empty(ShopFixture.Errors);
        }
    }
}
