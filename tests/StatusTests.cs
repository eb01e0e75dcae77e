/*
 * Tests the options screen, saving and loading across runs, the base's status screen with its item
 * presets, and the damage-number option, reusing Until and StartStage0 from StageTests. A Play
 * built with another Play's Dir starts from the saves that the first run wrote. The options are
 * written to disk only when the screen is closed, so each test closes it before it reads
 * Play.Saved.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static StageTests;

// J06 options, J07 save and load, J08 the status screen and item presets.
public class StatusTests
{
    /// <summary>
    /// Returns the name of the sprite on the named object's Image, which is how the tests tell
    /// "none" and "lock" slots apart.
    /// </summary>
    static string Sprite(string name) => Play.Object(name).GetComponent<Image>().sprite.name;


    [Fact]
    public void OptionsChangeVolumesLanguageAndDamageTextAndSaveOnClose()
    {
        // A plain Play starts at the title rather than in the base, so the first wait 4 lets the
        // title load before the option button is clicked.
        using var p = new Play();
        p.Run("wait 4", "click OptionButton", "wait 1");
        Assert.True(Play.Object("OptionUI").activeSelf);
        // Language entry 0 is Japanese: the start label turns to スタート and GetMessage gives back
        // the Japanese key unchanged, while entry 1 below gives the English text.
        string printed = p.Run("slide BGMSlider 0.6", "slide SESlider 0.9", "choose LangDropdown 0", "click DamageTextToggle");
        Assert.Contains("sound: BGM キネマティック_01 0.6 (volume)", printed);
        Assert.Contains("sound: SE 決定ボタンを押す2 0.9", printed);
        Assert.Contains("Label: スタート", p.Screen());
        Assert.Equal("購入済", GM.Instance.GetMessage("購入済"));
        Assert.False(GM.Instance.systemData.damageText);

        p.Run("choose LangDropdown 1");
        Assert.Contains("Label: Start", p.Screen());
        Assert.Equal("Purchased", GM.Instance.GetMessage("購入済"));

        // Closing the options with Esc is what writes systemData, so the saved volume, language
        // and damage flag are read only after it.
        p.Run("press Esc", "wait 1");
        Assert.False(Play.Object("OptionUI").activeSelf);
        var saved = Play.Saved("systemData").systemData;
        Assert.Equal(0.6f, saved.bgmVolume, 3);
        Assert.False(saved.langJP);
        Assert.False(saved.damageText);
    }

    [Fact]
    public void ASecondRunShowsTheCoinsLanguageOptionsAndProgressOfTheFirst()
    {
        using var first = new Play();
        Assert.Contains("セーブデータが見つかりません", first.Run("wait 4"));
        CoinManager.Instance.CoinPlus(120);
        GameDataManager.Instance.SetOP();
        first.Run("click OptionButton", "wait 1", "choose LangDropdown 0", "slide BGMSlider 0.5", "press Esc", "wait 1");

        // The second run reads the first run's folder, so the "no save data" message must not
        // appear and the coins, language and volume carry over.
        using var second = new Play(first.Dir);
        string printed = second.Run("wait 4");
        Assert.DoesNotContain("セーブデータが見つかりません", printed);
        Assert.Equal(0, Engine.ExceptionCount);
        Assert.Contains("sound: BGM キネマティック_01 0.5", printed);
        Assert.Contains("Label: スタート", second.Screen());
        second.Run("click StartButton", "wait 2");
        Assert.Equal(GM.StateGame.Base, GM.Instance.NowState);
        Assert.Contains("Coin: 120", second.Screen());
    }

    [Fact]
    public void ASaveMadeBeforeAnAchievementAndACharacterRecordExistedStillUnlocksAndRecordsThem()
    {
        using var first = new Play();
        first.Run("wait 4");
        GameDataManager.Instance.SetOP();
        SaveLoadManager.Instance.SaveAll();
        // Drops achievement "11" and Cuel's record from the saved maps and writes them back, so
        // the second run loads a save that lacks both entries.
        var achievements = Play.Saved("AchievementMap");
        int a = achievements.achievementMapKeys.IndexOf("11");
        achievements.achievementMapKeys.RemoveAt(a);
        achievements.achievementMapValues.RemoveAt(a);
        Play.Resave("AchievementMap", achievements);
        var records = Play.Saved("charaName");
        int c = records.charaNameKeys.IndexOf(CharaName.Cuel);
        records.charaNameKeys.RemoveAt(c);
        records.charaNameValues.RemoveAt(c);
        Play.Resave("charaName", records);

        using var second = new Play(first.Dir);
        second.Run("wait 4", "click StartButton", "wait 2");
        // Clearing story stage 1 should unlock achievement 11 even though the loaded map had no
        // key for it, and the unlock message is checked after the achievement screen is opened and
        // closed.
        GameDataManager.Instance.OnStageClear(StageEdition.Story, 1);
        second.Run("click AchievementButton", "wait 1", "click AchievementClose", "wait 1");
        Assert.Contains("実績解除！: Achievement 11", second.Printed);
        StartStage0(second);
        // Leaving the stage through the pause menu records the run, so Cuel's use count, absent
        // from the save, becomes 1.
        second.Run("press Esc", "click ExitButton", "click EndButton", "wait 1.5");
        Assert.Equal(1, GameDataManager.Instance.GetCharacterData(CharaName.Cuel).useCount);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void EscInTheBaseShowsTheStatusStopsTimeAndPresetsLoadTheirSlots()
    {
        using var p = Play.InBase();
        // preset1 backs the second preset button: clicking Preset2 loads the glove into slot 1,
        // and the saved presetNum is 1, counted from 0.
        LevelUPItemManager.Instance.preset1[0] = "glove";
        p.Run("press Esc", "wait 1");
        Assert.Equal(0f, Time.timeScale);
        // While the status screen is open, the base's stage select button can't be clicked.
        Assert.Contains("no button: StageSelectButton", p.Run("click StageSelectButton")); // the base under the screen
        string screen = p.Screen();
        Assert.Contains("CharaName: Cuel", screen);
        Assert.Contains("CharaData: Normal\n    5\n    1", screen);
        Assert.Contains("UpData: Normal", screen);
        Assert.False(Play.Object("ExitButton").activeSelf);
        Assert.Equal("GoldCrystal", Sprite("CrystalIcon"));
        Assert.Equal("none", Sprite("SupportIcon"));
        Assert.Equal("none", Sprite("Slot2"));
        Assert.Equal("lock", Sprite("Slot3"));

        p.Run("click Preset2");
        Assert.Equal("Power Glove0", Sprite("Slot1"));
        Assert.Equal("Power Glove0", Sprite("InventorySlot1")); // the HUD's slots under the screen too
        Assert.False(Play.Object("Preset2").GetComponent<Button>().interactable);

        p.Run("press Esc", "wait 1");
        Assert.False(Play.Object("CharaStatusUI").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, Play.Saved("Inventory").presetNum);
    }

    [Fact]
    public void DamageNumbersShowInAStageOnlyWhileTheirOptionIsOn()
    {
        // Each pass uses a fresh Play, so turning the option off in one pass can't leak into the
        // other.
        foreach (bool on in new[] { true, false })
        {
            using var p = Play.InBase();
            if (!on) p.Run("click OptionButton", "wait 1", "click DamageTextToggle", "click OptionCloseButton", "wait 1");
            StartStage0(p);
            bool seen = false;
            Until(p, () =>
            {
                string screen = p.Screen();
                seen |= screen.Contains("Damage(Clone): ");
                // Stops at the first damage number or at the first kill, so with the option off a
                // kill must come with no number ever seen.
                return seen || !screen.Contains("Kill: 0"); // an enemy hit until it fell
            });
            Assert.Equal(on, seen);
        }
    }

    [Fact]
    public void EscClosesTheOptionsOverTheBaseWithoutOpeningTheStatusScreen()
    {
        using var p = Play.InBase();
        p.Run("click OptionButton", "wait 1");
        Assert.Equal(0f, Time.timeScale);
        p.Run("press Esc", "wait 1");
        Assert.False(Play.Object("OptionUI").activeSelf);
        Assert.False(Play.Object("CharaStatusUI").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // With the options already closed, a second Esc opens the status screen.
        p.Run("press Esc", "wait 1");
        Assert.True(Play.Object("CharaStatusUI").activeSelf);
    }
}
