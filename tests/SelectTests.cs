/*
 * xUnit tests for the base screen's menus: the loadout slots, character select and unlock, colour,
 * crystal, support and title. Each test instance has its own temp folder, which is passed to
 * Play.InBase so the save lives there and the same folder is used again. Most tests change a
 * choice through typed clicks, check the effect in the managers and the sprites, then call Reload
 * and check that the choice survived a new run from that save. Dispose deletes the folder.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J10 loadout, J15 character select and unlock, J16 colour, J17 crystal, J18 support, J19 title.
public class SelectTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own save folder.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("select-test").FullName;

    /// <summary>
    /// Play does not own this folder when it is given as dir, so the test class deletes it here.
    /// </summary>
    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// A first run sees the opening and earns what the test needs through the game's own methods, then saves;
    /// the second run starts from the title and goes to the base.
    /// </summary>
    private Play AtBase(Action earned = null)
    {
        // The earned setup runs in the first run, before the save, so the second run loads it from
        // the folder.
        var p = Play.InBase(earned, dir);
        // These checks make a broken start fail here, before the test's own steps.
        Assert.Equal(GM.StateGame.Base, GM.Instance.NowState);
        Assert.Equal(0, Engine.ExceptionCount);
        return p;
    }

    /// <summary>Back to the title (which saves), then a new run from that save.</summary>
    private Play Reload(Play p)
    {
        // Going back to the title saves, and the 2 s wait lets the save finish.
        p.Run("click BackTitleButton", "wait 2");
        Assert.Equal(0, Engine.ExceptionCount);
        // The old run is disposed first, which resets the engine and restores the console, before
        // a new Play is built on the same folder.
        p.Dispose();
        var next = new Play(dir);
        // The new run is left at the title after 4 s. Tests that need the base click StartButton
        // themselves.
        next.Run("wait 4");
        return next;
    }

    /// <summary>
    /// Sprite names are used to tell which item, crystal, support or title a button shows.
    /// </summary>
    private static string Sprite(string name) => Play.Object(name).GetComponent<Image>().sprite.name;

    [Fact]
    public void SlotButtonsSetSwapAndClearTheLoadout()
    {
        using var p = AtBase(() =>
        {
            CoinManager.Instance.AddCoinOther(100);
            // The glove is bought with the game's own shop method for 50 of the 100 coins.
            ActionShopManager.Instance.TryBuy(SceneBuilder.Items["glove"], 50);
        });
        // Opening slot 2's picker lists the owned items with their states.
        p.Run("click InventorySlot2", "wait 1");
        string screen = p.Screen();
        Assert.Contains("ItemName: Power Glove\nItemInfo: About Power Glove\nItemState: Equip", screen);
        // The shoes show Swap because they already sit in a slot.
        Assert.Contains("ItemName: Speed Shoes\nItemInfo: About Speed Shoes\nItemState: Swap", screen);
        Assert.DoesNotContain("Bomb Paw", screen);

        p.Run("click ItemSelect", "wait 1");
        Assert.Equal("Power Glove0", Sprite("InventorySlot2"));
        // The glove sets the attack power in the base-and-game stats to 2.
        Assert.Equal(2, CharaManager.Instance.GetBaseAndGame().attackPower);
        // Equipping closes the picker.
        Assert.False(Play.Object("ActionSelectUI").activeSelf);

        // slot 1 takes the glove from slot 2, which gets the shoes back
        p.Run("click InventorySlot1", "wait 1");
        // In slot 1's picker the glove now shows Active.
        Assert.Contains("ItemState: Active", p.Screen());
        p.Run("click ItemSelect", "wait 1");
        Assert.Equal("Power Glove0", Sprite("InventorySlot1"));
        Assert.Equal("Speed Shoes0", Sprite("InventorySlot2"));

        p.Run("click InventorySlot2", "wait 1", "click ClearSlot", "wait 1");
        Assert.Equal("emptySlot", Sprite("InventorySlot2"));
        // Clearing slot 2 drops the move speed to 0.
        Assert.Equal(0, CharaManager.Instance.GetBaseAndGame().moveSpeed);

        using var next = Reload(p);
        // Slot 1 is index 0 of inventorySlots and slot 2 is index 1.
        Assert.Equal("glove", LevelUPItemManager.Instance.inventorySlots[0].itemID);
        Assert.Null(LevelUPItemManager.Instance.inventorySlots[1]);
        Assert.Equal("Power Glove0", Sprite("InventorySlot1"));
    }

    [Fact]
    public void ALockedSlotDoesNotOpenThePicker()
    {
        using var p = AtBase();
        p.Run("click InventorySlot3", "wait 1");
        Assert.False(Play.Object("ActionSelectUI").activeSelf);
        Assert.Equal("lockedSlot", Sprite("InventorySlot3"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ViewingACharacterSelectsItAndUnlockingSpendsTheCost()
    {
        using var p = AtBase(() => CoinManager.Instance.AddCoinOther(150));
        p.Run("click CharaSelectButton", "wait 1", "click CharaSelect 5", "wait 1");
        Assert.Contains("SelectCharaName: Pocha", p.Screen());
        Assert.Contains("UnlockCost: 100", p.Screen());
        // Viewing a locked character does not change the selection.
        Assert.Equal(CharaName.Cuel, GM.Instance.charaName);

        p.Run("click UnlockButton", "wait 1");
        Assert.Contains("アンロックしました！", p.Screen());
        Assert.Contains("UnlockCost: ---", p.Screen());
        Assert.Equal(CharaName.Pocha, GM.Instance.charaName);
        // 150 coins less the cost of 100 leaves 50.
        Assert.Equal(50, CoinManager.Instance.GetCoinCount);

        // Pocha stays the reloaded choice even though a locked character was the last one viewed.
        p.Run("click CharaSelect 6", "wait 1", "click CharaSelectClose", "wait 1"); // a locked one viewed last
        using var next = Reload(p);
        Assert.True(CharaUnlockManager.Instance.IsCharaUnlocked(CharaName.Pocha));
        Assert.Equal(CharaName.Pocha, GM.Instance.charaName);
    }

    [Fact]
    public void FireCannotBeUnlockedBeforeItsAchievement()
    {
        using var p = AtBase(() => CoinManager.Instance.AddCoinOther(500));
        p.Run("click CharaSelectButton", "wait 1", "click CharaSelect 2", "wait 1");
        Assert.Contains("UnlockCost: Requirements not met", p.Screen());
        // The runner reports that there is no UnlockButton to click.
        Assert.Contains("no button: UnlockButton", p.Run("click UnlockButton"));
        Assert.Equal(CharaName.Cuel, GM.Instance.charaName);
        // No coins are spent.
        Assert.Equal(500, CoinManager.Instance.GetCoinCount);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheColourButtonCyclesTheVariationsAndTheSlimeSpeaks()
    {
        using var p = AtBase();
        string printed = p.Run("click ColorButton", "wait 1");
        Assert.Contains("sound: SE パパッ", printed);
        Assert.Contains("StickSlimeText: Nice colour!", p.Screen());
        // One click moves the colour index to 1.
        Assert.Equal(1, CharaManager.Instance.GetCurrentColorIndex);
        Assert.Contains("PlayerSprite: [CuelPink", p.Screen());

        p.Run("click ColorButton", "wait 1");
        Assert.Contains("StickSlimeText: Does it suit you?", p.Screen());
        // A second click goes back to 0, so the colours cycle between two variations.
        Assert.Equal(0, CharaManager.Instance.GetCurrentColorIndex);
        // A third click leaves index 1, the value the reload checks.
        p.Run("click ColorButton", "wait 1");

        using var next = Reload(p);
        Assert.Equal(1, CharaManager.Instance.GetCurrentColorIndex);
        next.Run("click StartButton", "wait 2");
        Assert.Contains("PlayerSprite: [CuelPink", next.Screen()); // the saved colour shows after a restart
    }

    [Fact]
    public void ChoosingAnOwnedCrystalAppliesItsBonusAndIsSaved()
    {
        using var p = AtBase(() => CrystalManager.Instance.UnlockCrystal(CrystalType.Blue));
        p.Run("click CrystalButton", "wait 1");
        string screen = p.Screen();
        Assert.Contains("CrystalName: Gold Crystal\nCrystalInfo: About Gold Crystal\nCrystalState: Active", screen);
        Assert.Contains("CrystalName: Blue Crystal\nCrystalInfo: About Blue Crystal\nCrystalState: Equip", screen);
        Assert.DoesNotContain("Red Crystal", screen);

        float before = CharaManager.Instance.GetBaseAndGame().moveSpeed;
        // SceneBuilder.Get reads the player's moveSpeed field by name.
        float speed = (float)SceneBuilder.Get(GM.Instance.player, "moveSpeed");
        p.Run("click CrystalSelect", "wait 1");
        Assert.True((float)SceneBuilder.Get(GM.Instance.player, "moveSpeed") > speed); // the player moves faster at once
        Assert.Equal(CrystalType.Blue, CrystalManager.Instance.GetCurrentCrystal);
        Assert.Equal("BlueCrystal", Sprite("CrystalButton"));
        // The Blue crystal adds 20 to the move speed in the base-and-game stats.
        Assert.Equal(before + 20, CharaManager.Instance.GetBaseAndGame().moveSpeed);

        using var next = Reload(p);
        Assert.Equal(CrystalType.Blue, CrystalManager.Instance.GetCurrentCrystal);
    }

    [Fact]
    public void ChoosingAnUnlockedSupportShowsItsHudAndIsSaved()
    {
        using var p = AtBase(() => SupportManager.Instance.UnlockCharacter(SupportCharacter.Kou));
        p.Run("click SupportButton", "wait 1");
        Assert.Contains("SupportName: Kou\nSupportInfo: Kou's support skill\nSupportState: Equip", p.Screen());
        Assert.DoesNotContain("Sae", p.Screen());
        // The skill button stays hidden until a support is chosen.
        Assert.False(Play.Object("SupportSkill").activeSelf);

        p.Run("click SupportSelect", "wait 1");
        Assert.Equal(SupportCharacter.Kou, SupportManager.Instance.GetSupportCharacter);
        Assert.Equal("Kou", Sprite("SupportButton"));
        Assert.True(Play.Object("SupportSkill").activeSelf);

        using var next = Reload(p);
        Assert.Equal(SupportCharacter.Kou, SupportManager.Instance.GetSupportCharacter);
    }

    [Fact]
    public void WearingAClaimedTitleGivesItsBonusAndHudIcon()
    {
        using var p = AtBase(() =>
        {
            // Setting 10 kills and refreshing the achievements lets reward 5 be claimed in the
            // same run.
            GameDataManager.Instance.allData.totalKillEnemy = 10;
            AchievementManager.Instance.OnQueryAchievementUpdate();
            AchievementManager.Instance.ClaimReward("5");
        });
        p.Run("click TitleButton", "wait 1");
        Assert.Contains("TitleName: Slime Hunter", p.Screen());
        Assert.DoesNotContain("Critical Master", p.Screen());

        p.Run("click TitleSelect", "wait 1");
        Assert.Equal("Title001", GameDataManager.Instance.nowTitle);
        // The title's bonus is 5 attack power.
        Assert.Equal(5, CharaManager.Instance.titlePlusData.AttackPower);
        Assert.True(Play.Object("TitleImage").activeSelf);
        Assert.Equal("Slime Hunter0", Sprite("TitleButton"));
        // The chosen row shows its TitleSelected mark.
        Assert.True(Play.Object("TitleRow(Clone)").transform.Find("TitleSelected").gameObject.activeSelf);

        p.Run("click TitleSelectClose", "wait 1");
        using var next = Reload(p);
        Assert.Equal("Title001", GameDataManager.Instance.nowTitle);
        Assert.Equal(5, CharaManager.Instance.titlePlusData.AttackPower);
        Assert.True(Play.Object("TitleImage").activeSelf);

        // After the reload the run goes back to the base, and TitleClear then removes the title,
        // its bonus and its HUD icon.
        next.Run("click StartButton", "wait 2", "click TitleButton", "wait 1", "click TitleClear", "wait 1");
        Assert.Equal("", GameDataManager.Instance.nowTitle);
        Assert.Equal(0, CharaManager.Instance.titlePlusData.AttackPower);
        Assert.False(Play.Object("TitleImage").activeSelf);
    }
}
