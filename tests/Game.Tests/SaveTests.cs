using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ZalvaNor.Game;
using ZBS;
using static Game.Tests.ShopSteps;

namespace Game.Tests
{
    /// <summary>
    /// Autosave and persistence: Game saves every 180 s and on pause; a new Game started on the same
    /// PlayerPrefs file (ShopFixture.Restart, then OpenShop) reads the shop back.
    /// </summary>
    public class SaveTests
    {
        public SaveTests()
        {
            EngineHost.Reset();
        }

        static List<int> CustomerOrders()
        {
            return UnityEngine.Object.FindObjectsOfType<PurchaseNPC>().Select(npc => npc.orderId).OrderBy(id => id).ToList();
        }

        static void Reopen()
        {
            ShopFixture.Restart();
            ShopFixture.OpenShop(ShopFixture.SystemContent);
            ShopFixture.Run(5);
        }

        [Fact]
        public void APauseKeepsMoneyGoodsDecorationsAndCustomersForTheNextStart()
        {
            ShopFixture.NewEngine();
            ShopFixture.SaveGame(200, 101);
            ShopFixture.OpenShop(ShopFixture.SystemContent);
            Assert.True(ShopFixture.RunUntil(() => CustomerOrders().Count > 0));
            ShopFixture.Run(5);
            List<int> customers = CustomerOrders();
            Assert.True(Module<MerchandiseModule>().BuyItem(102));
            Assert.True(Module<DecorationsModule>().BuyDecoration(202));
            ShopFixture.Run(5);
            int gold = Gold;

            EngineHost.SendApplicationPause(true);
            Reopen();

            Assert.Equal(130, gold);
            Assert.Equal(gold, Gold);
            Assert.True(Module<MerchandiseModule>().IsItemBuy(102));
            Assert.NotNull(Module<MerchandiseModule>().GetMerchandiseInst(102));
            Assert.True(Module<DecorationsModule>().CheckIdBuy(202));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(HangUpDecoration)));
            Assert.Equal(customers, CustomerOrders());
            Assert.Empty(ShopFixture.Errors);
        }

        // In a shop where nothing else saves, the play time (written every 10 s, unsaved) reaches the
        // file with the autosave at 180 s of play or with a pause, not with a resume; a new Game goes on
        // counting from it.
        [Fact]
        public void TheAutosaveAndAPauseSaveThePlayTimeAndAResumeDoesNot()
        {
            ShopFixture.NewEngine();
            ShopFixture.SaveGame(0);
            ShopFixture.OpenShop(ShopFixture.SystemContent);
            ShopFixture.RunSeconds(12f, 0.25f);
            EngineHost.SendApplicationPause(false);

            Reopen();
            Assert.InRange(ShopFixture.Game.TotalGameTime, 0f, 1f);

            Assert.True(ShopFixture.RunUntil(() => ShopFixture.Game.TotalGameTime > ZalvaNor.Game.Game.AUTO_SAVE_DATA_TIME + 0.5f, 800, 0.25f));
            Reopen();
            Assert.InRange(ShopFixture.Game.TotalGameTime, 170f, 181f);

            float saved = ShopFixture.Game.TotalGameTime;
            ShopFixture.RunSeconds(12f, 0.25f);
            EngineHost.SendApplicationPause(true);
            Reopen();
            Assert.InRange(ShopFixture.Game.TotalGameTime, saved + 10f, saved + 13f);
        }
    }
}
