/*
 * xUnit tests for the four base shops and for a purchase refused for lack of coins. Each test
 * builds a save in its own temp folder through Play.InBase, adding coins and any progress in that
 * first run. It then buys through typed clicks and checks the coins, the effects and the screen.
 * After CloseButton, Play.Saved reads the save file directly. Some tests open a second Play on the
 * same folder to check that the purchase is still there.
 */
using System;
using System.IO;
using Xunit;

// J11 item shop, J12 main shop, J13 Maido's shop, J14 slime shop, and a purchase refused for want of coins.
public class ShopTests : IDisposable
{
    /// <summary>
    /// The folder is per test instance and is passed to Play, so this class, not Play, deletes it.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("game-test").FullName;

    public void Dispose() => Directory.Delete(dir, true);

    private static int Coins => CoinManager.Instance.GetCoinCount;

    /// <summary>A save that has seen the opening, with the coins (and progress) given, then a run that starts into the base.</summary>
    private Play AtBase(int coins, Action progress = null)
    {
        // The coins are added before the progress callback, and both happen before the save.
        var p = Play.InBase(() => { CoinManager.Instance.AddCoinOther(coins); progress?.Invoke(); }, dir);
        Assert.Equal(GM.StateGame.Base, GM.Instance.NowState);
        return p;
    }

    [Fact]
    public void ItemShopSellsTheShownItemAndKeepsItBought()
    {
        using (var p = AtBase(1000))
        {
            p.Run("click ItemShopButton", "wait 0.5");
            string screen = p.Screen();
            // The shown item's price is checked as one block of name, info and price lines.
            Assert.Contains("Name: Angel Ring\nInfo: About Angel Ring\nPrice: 200", screen);
            foreach (var hidden in new[] { "Hero Cape", "Champion Glove", "Champion Belt", "Bomb Paw", "Castanets" })
            {
                Assert.DoesNotContain(hidden, screen); // until their achievement (or count) is met
            }
            p.Run("click BuyButton", "wait 0.5");
            Assert.Contains("Price: Purchased", p.Screen());
            // 1000 less the ring's 200 leaves 800.
            Assert.Equal(800, Coins);
            // Once bought, the item's BuyButton can no longer be clicked.
            Assert.Contains("no button", p.Run("click BuyButton"));
            p.Run("click CloseButton", "wait 0.5");
        }
        // A new run on the same folder, with no new setup, shows the purchase kept.
        using (var p = new Play(dir))
        {
            p.Run("wait 4", "click StartButton", "wait 2", "click ItemShopButton", "wait 0.5");
            Assert.Contains("Name: Angel Ring\nInfo: About Angel Ring\nPrice: Purchased", p.Screen());
        }
    }

    [Fact]
    public void MainShopAppliesTheItemAndHidesItOnceBought()
    {
        float speed;
        // Clearing Story stage 5 makes Speed Up appear in the shop.
        using (var p = AtBase(1000, () => GameDataManager.Instance.OnStageClear(StageEdition.Story, 5)))
        {
            speed = CharaManager.Instance.baseData.moveSpeed;
            p.Run("click ShopButton", "wait 0.5");
            Assert.Contains("Name: Exp Pack 300", p.Screen());
            Assert.Contains("Name: Speed Up", p.Screen());
            Assert.DoesNotContain("Attack Up", p.Screen()); // Story 7 not cleared

            // The second BuyButton is Speed Up. It leaves the list once bought.
            p.Run("click BuyButton 2", "wait 0.5"); // Speed Up, one-time
            Assert.Contains("購入しました！", p.Screen());
            Assert.DoesNotContain("Speed Up", p.Screen());
            Assert.Equal(speed + 1, CharaManager.Instance.baseData.moveSpeed);

            p.Run("click BuyButton", "wait 0.5"); // Exp Pack 300, held until the next stage
            Assert.Contains("Name: Exp Pack 300\nInfo: About Exp Pack 300\nPrice: Owned", p.Screen());
            // The two buys together cost 800 of the 1000 coins.
            Assert.Equal(200, Coins);
            p.Run("click CloseButton", "wait 0.5"); // saves
            // These checks read the save file written by CloseButton, not the live managers.
            Assert.Equal(speed + 1, Play.Saved("CharaManager").baseData.moveSpeed);
            Assert.Contains("exp_pack_300", Play.Saved("StartData").startExpKeys);
            Assert.Equal(200, Play.Saved("Coin").coinCount);
        }
        using (var p = new Play(dir))
        {
            p.Run("wait 4");
            Assert.True(ShopManager.Instance.IsAlreadyBought("player_speed_10"));
        }
    }

    [Fact]
    public void MaidoShopRegistersTheBuffAtTheGoldMaidoPrice()
    {
        using var p = AtBase(1000);
        // With the gold Maido flag on, 125 less 20 % gives 100.
        MaidoShopManager.Instance.goldMaido = true; // 20% off, rounded down
        p.Run("click MaidoShopButton", "wait 0.5");
        Assert.Contains("SaleLabel: Sale 20% off", p.Screen());
        Assert.Contains("Name: Cat Food\nInfo: Cat Food for the next stage\nPrice: 100\n", p.Screen()); // 125

        p.Run("click BuyButton 2", "wait 0.5");
        Assert.Contains("購入しました！", p.Screen());
        Assert.Contains("Name: Cat Food\nInfo: Cat Food for the next stage\nPrice: Owned", p.Screen());
        Assert.Equal(900, Coins);
        // The buff is stored as the only owned buff for the next stage's start.
        Assert.Equal(new[] { EffectID.Nekokan }, StartManager.Instance.StartDataSaveData().ownedBuffs);

        p.Run("click CloseButton", "wait 0.5"); // a Cat Food run: the result pays the walked-up coins and no score bonus
        // A stage is then played through to its result with the Cat Food buff.
        StageTests.StartStage0(p);
        StageTests.Until(p, () => GM.Instance.NowState == GM.StateGame.Result);
        p.Run("wait 1.5");
        int got = GameDataManager.Instance.currentStage.getCoin;
        // The second line of the score text is the earned coins with thousand separators.
        Assert.Equal(got.ToString("N0"), Play.Object("ScoreText").GetComponent<TMPro.TMP_Text>().text.Split('\n')[1]);
        Assert.Equal(900 + got, Coins);
        Assert.False(BuffManager.Instance.HasEffect(EffectID.Nekokan)); // cleared once the result has seen it
    }

    [Fact]
    public void SlimeShopBonusesReachTheCharacterAndAreSaved()
    {
        using (var p = AtBase(1000))
        {
            // Two BuyButton clicks in a row buy Green and then Blue, 600 coins in all.
            p.Run("click SlimeShopButton", "wait 0.5", "click BuyButton", "click BuyButton", "wait 0.5"); // Green, then Blue
            Assert.Contains("Name: Blue Slime's Blessing\nInfo: Move speed +5\nPrice: Purchased", p.Screen());
            Assert.Equal(400, Coins);
            Assert.Equal(10, CharaManager.Instance.slimePlusData.hpPlus);
            Assert.Equal(5f, CharaManager.Instance.slimePlusData.moveSpeed);
            p.Run("click CloseButton", "wait 0.5"); // saves
            Assert.Equal(10, Play.Saved("CharaManager").slimePlusData.hpPlus);
            Assert.Equal(5f, Play.Saved("CharaManager").slimePlusData.moveSpeed);
        }
        using (var p = new Play(dir))
        {
            p.Run("wait 4");
            Assert.True(SlimeShopManager.Instance.IsAlreadyBought("slime_green"));
        }
    }

    [Fact]
    public void ShortOfCoinsTheBuyButtonIsOffAndNothingIsBought()
    {
        using (var p = AtBase(1000, () => GameDataManager.Instance.OnStageClear(StageEdition.Story, 11)))
        {
            // The hit count before the attempt is kept, to show it does not change.
            int hits = CharaManager.Instance.baseData.hitCount;
            p.Run("click ShopButton", "wait 0.5");
            Assert.Contains("Name: Hit Count +1\nInfo: About Hit Count +1\nPrice: 1500", p.Screen());
            // At 1500 the item is above the 1000 coins, so the button cannot be clicked.
            Assert.Contains("no button: BuyButton", p.Run("click BuyButton"));
            Assert.Equal(1000, Coins);
            Assert.Equal(hits, CharaManager.Instance.baseData.hitCount);
            p.Run("click CloseButton", "wait 0.5"); // saves
            Assert.Equal(1000, Play.Saved("Coin").coinCount);
            var shop = Play.Saved("Shop");
            // The purchase flag is found by the key's index in the saved key list.
            Assert.False(shop.shopPurchaseValues[shop.shopPurchaseKeys.IndexOf("player_hit_1")].purchased);
        }
    }
}
