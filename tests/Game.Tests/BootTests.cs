using RDCenter;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalvaNor.Game;

namespace Game.Tests
{
    /// <summary>
    /// J1 boot: EntryPoint from its Start through the loading screen to the shop.
    /// </summary>
    public class BootTests
    {
        [Fact]
        public void EntryPointLoadsTheShopAndStartsItsModules()
        {
            ShopFixture.NewEngine();
            ShopFixture.RegisterContent();
            ShopFixture.BuildBootScene();

            ShopFixture.Run(1);
            LoadingView view = (LoadingView)Object.FindObjectOfType(typeof(LoadingView));
            Assert.NotNull(view);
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
            Assert.Empty(ShopFixture.Exceptions);
        }
    }
}
