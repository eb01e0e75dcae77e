/*
 * Covers the base's side features: achievements, the encyclopedia, NPCs, story talks and replays,
 * the ending and credits, the tutorial, a secret key code, the minimap and side messages. Most
 * tests start at the base through Base, which marks the opening as seen and runs setup at the
 * title, so that progress recorded through the game's own methods is in place when Start is
 * clicked. Tests click named buttons and press keys through Play, then read the printed sounds and
 * the screen text. Several tests open a second Play on the same directory to check what was saved.
 * Every test asserts that Engine counted no exception.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J40 achievements, J41 encyclopedia, J42 NPCs, J43 story, J44 credits, J45 tutorial, J46 secret code, J47 minimap, J48 messages.
public class ExtrasTests
{
    /// <summary>
    /// The presses are joined with | because Keys splits on it into one press command each.
    /// </summary>
    const string Coin = "press 1|press 2|press 1|press 2|press 3";  // slots 0 1 0 1 2

    /// <summary>The base, reached by Start once the opening was seen; setup records progress through the game's own methods.</summary>
    static Play Base(Action setup = null)
    {
        var p = new Play();
        p.Run("wait 4");
        // SetOP runs once the title is up and before Start, so Start leads to the base and not to
        // the opening talk.
        GameDataManager.Instance.SetOP();
        setup?.Invoke();
        p.Run("click StartButton", "wait 2");
        // The caller owns the returned Play and disposes of it with using.
        return p;
    }

    /// <summary>
    /// Records a clear directly with OnStageClear, without playing the stage.
    /// </summary>
    static void Clear(StageEdition edition, int stage) => GameDataManager.Instance.OnStageClear(edition, stage);

    /// <summary>
    /// Runs all the commands in one call and returns everything they printed.
    /// </summary>
    static string Keys(Play p, string keys) => p.Run(keys.Split('|'));

    [Fact]
    public void AMetAchievementIsClaimedOnceForItsCoinsAndSaved()
    {
        // Clearing Story 1 in setup meets achievement 11; ClaimButton pays 100 coins and then goes
        // away, so a second click finds no button.
        using var p = Base(() => Clear(StageEdition.Story, 1));
        p.Run("click AchievementButton", "wait 1", "click NewTab");
        Assert.Contains("実績解除！: Achievement 11", p.Printed);
        string screen = p.Screen();
        Assert.Contains("InfoText: About Achievement 12", screen);
        Assert.DoesNotContain("TypeText: Total", screen);
        Assert.Contains("sound: SE パパッ", p.Run("click ClaimButton"));
        Assert.Equal(100, CoinManager.Instance.GetCoinCount);
        Assert.Contains("no button: ClaimButton", p.Run("click ClaimButton"));
        // HideClaimed takes claimed entries out of the list.
        p.Run("click HideClaimed");
        Assert.DoesNotContain("About Achievement 11", p.Screen());
        p.Run("click AchievementClose", "wait 1");
        Assert.Equal(0, Engine.ExceptionCount);
        // The reload shows that both the Claimed state and the 100 coins were saved, not only held
        // in memory.
        using var again = new Play(p.Dir);
        again.Run("wait 4");
        Assert.Equal(AchievementState.Claimed, AchievementManager.Instance.GetState("11"));
        Assert.Equal(100, CoinManager.Instance.GetCoinCount);
    }

    [Fact]
    public void BackFromAStageTheReminderOfUnclaimedAchievementsFollowsTheStoryTalks()
    {
        const string Reminder = "Message: You have unclaimed achievements!";
        using var p = new Play();
        p.Run("wait 4", "click StartButton", "wait 6", "click SkipButton"); // the opening, then Grassland, then Forest (achievement 11)
        // A null row plays the stage the opening leads into; otherwise that row of the stage list
        // is picked and started.
        foreach (var row in new[] { null, "StageRow(Clone)/Button 2" })
        {
            if (row != null) p.Run("click StageSelectButton", "click " + row, "click GameStartButton");
            // The game plays each stage out by itself, with a limit of 90 for Until.
            StageTests.Until(p, () => GM.Instance.NowState == GM.StateGame.Result, 90);
            p.Run("wait 1.5", "click BackButton", "wait 3.5");
            Assert.DoesNotContain(Reminder, p.Screen()); // not before Story 1 is cleared, nor before the talks are over
        }
        // After 1.5 more the Story1 talk is up, and the reminder appears only once that talk is
        // skipped.
        p.Run("wait 1.5");
        Assert.Contains("TalkText: Story1 talk 1", p.Screen());
        p.Run("click SkipButton", "wait 2");
        Assert.Contains(Reminder, p.Screen());

        // Once the achievement is claimed, returning from a given-up stage brings no reminder,
        // because nothing is left unclaimed.
        p.Run("click AchievementButton", "wait 1", "click ClaimButton", "click AchievementClose", "wait 4");
        StageTests.StartStage0(p);
        p.Run("press Esc", "click ExitButton", "click EndButton"); // given up at once
        StageTests.Until(p, () => GM.Instance.NowState == GM.StateGame.ResultGameOver, 10);
        p.Run("wait 1.5", "click BackButton", "wait 3.5");
        Assert.DoesNotContain(Reminder, p.Screen());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheEncyclopediaShowsLockedEntriesAsSilhouettes()
    {
        using var p = Base();
        p.Run("click DataButton", "wait 1");
        // With no setup nothing is unlocked, so DataItems cannot be clicked.
        Assert.Contains("no button: DataItems", p.Run("click DataItems"));
        p.Run("click DataFriends", "wait 1");
        Assert.Contains("EntryName: Kou", p.Screen());
        Assert.Contains("EntryData: Uses : 0", p.Screen());
        // Takes the Button of each child of Entries in order: the first four can be used, and the
        // last three are disabled and tinted black.
        var entries = Play.Object("Entries").transform.Cast<Transform>().Select(t => t.GetComponent<Button>()).ToList();
        Assert.Equal(new[] { true, true, true, true, false, false, false }, entries.Select(b => b.interactable));
        Assert.Equal(UnityEngine.Color.black, entries[4].GetComponent<Image>().color);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ItemsOpenOnceAchievement11IsClaimedAndUnboughtOnesStayHidden()
    {
        // Here the items tab opens only after achievement 11 has been claimed.
        using var p = Base(() => Clear(StageEdition.Story, 1));
        p.Run("click AchievementButton", "wait 1", "click ClaimButton", "click AchievementClose", "wait 1");
        p.Run("click DataButton", "wait 1", "click DataFriends", "wait 1", "click EntryBack", "click DataItems", "wait 1");
        // An item that has not been bought shows a placeholder name and info text.
        Assert.Contains("EntryName: Name", p.Screen());
        Assert.Contains("EntryInfo: ・・・", p.Screen());
        // reopened during the fade-out, the panel stays; the locked first item's silhouette replaces the friend's sprite
        Assert.True(Play.Object("CharaInfoDataUI").activeSelf);
        Assert.Equal(ActionShopManager.Instance.itemList[0].dataInfoBase.icon[0], Play.Object("EntryImage").GetComponent<Image>().sprite);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AnNpcSpeaksWhenThePlayerComesNearAndTalksOnTheButton()
    {
        using var p = Base(() => Clear(StageEdition.Story, 1));
        // Walking toward the NPC makes it speak by itself, and TalkButton gives another line;
        // Story 1 cleared in setup adds the second one.
        p.Run("move 1 0 0.5", "wait 1");
        string first = p.Screen().Split('\n').Single(l => l.StartsWith("SpeechText"));
        p.Run("click TalkButton", "wait 1");
        string second = p.Screen().Split('\n').Single(l => l.StartsWith("SpeechText"));
        // Ordering the two lines by length lets the test accept them in either order.
        Assert.Equal(new[] { "SpeechText: Hi! I'm Kou.", "SpeechText: You cleared Story 1!" }, new[] { first, second }.OrderBy(s => s.Length));
        // Walking back away hides both the speech and the Talk label.
        p.Run("move -1 0 0.3", "wait 1");
        Assert.DoesNotContain("SpeechText", p.Screen());
        Assert.DoesNotContain("Label: Talk", p.Screen());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AStoryTalkPlaysInJapaneseWhenTheStatusScreenClosesAndCanBeReplayed()
    {
        using var p = Base(() =>
        {
            // langJP is set in setup, before Start, so the talk that plays after the status screen
            // closes is in Japanese.
            GM.Instance.systemData.langJP = true;
            Clear(StageEdition.Story, 1);
        });
        // Esc opens the status screen and Esc again closes it, and the Story1 talk starts after
        // that.
        p.Run("press Esc", "wait 1", "press Esc", "wait 3");
        Assert.Contains("TalkText: Story1の会話 1", p.Screen());
        Assert.Contains("no button: StageSelectButton", p.Run("click StageSelectButton")); // under the talk
        p.Run("press Esc", "wait 1", "press Esc", "wait 1"); // the status screen over the talk leaves it playing
        Assert.Contains("TalkText: Story1の会話 1", p.Screen());
        p.Run("click NextButton", "wait 0.5");
        Assert.Contains("TalkName: キャラ2", p.Screen());
        Assert.Contains("TalkText: Story1の会話 2", p.Screen());
        // After the last line, StoryButton opens the replay list, and CheckTalk is false because
        // no talk is running.
        p.Run("click NextButton", "wait 1.5", "click StoryButton", "wait 1");
        Assert.DoesNotContain("TalkText", p.Screen());
        Assert.False(TalkUI.Instance.CheckTalk);
        Assert.Contains("Name: Story1", p.Screen());
        Assert.Contains("Name: ???", p.Screen());
        Assert.Contains("no button: StoryRow(Clone)/Button 3", p.Run("click StoryRow(Clone)/Button 3")); // Story2, under its lock
        // Button 2 of the story list replays Story1.
        p.Run("click StoryRow(Clone)/Button 2", "wait 1");
        Assert.Contains("TalkText: Story1の会話 1", p.Screen());
        p.Run("click SkipButton", "wait 1", "click StoryClose", "wait 1", "click BackTitleButton", "wait 2");
        Assert.Equal(0, Engine.ExceptionCount);
        // The reload shows that only the talk that was played is marked as read.
        using var again = new Play(p.Dir);
        again.Run("wait 4");
        Assert.True(GameDataManager.Instance.IsRead("Story1"));
        Assert.False(GameDataManager.Instance.IsRead("Story2"));
    }

    [Fact]
    public void TheLastStoryStageClearPlaysTheEndingTalkThatRollsTheCreditsAndTheEndingCountIsSaved()
    {
        using var p = Base(() => Clear(StageEdition.Story, 10)); // Story 11 opens
        p.Run("click StageSelectButton", "click StageRow(Clone)/Button 2", "click GameStartButton");
        StageTests.Until(p, () => GM.Instance.NowState == GM.StateGame.Result);
        Assert.Equal(1, GameDataManager.Instance.GetStageClearCount(StageEdition.Story, 11));
        // Back at the base the ending talk plays; skipping it starts the credits with their own
        // music.
        p.Run("wait 1.5", "click BackButton", "wait 5");
        Assert.Contains("TalkText: Ending talk 1", p.Screen());
        Assert.Contains("sound: BGM wakuwaku", p.Run("click SkipButton", "wait 3"));
        Assert.Contains("Staff: Staff", p.Screen());
        Assert.False(Play.Object("TalkButton").activeSelf); // the talks wait while the credits show
        // CreditSkipButton closes the credits and brings back the title music.
        Assert.Contains("sound: BGM キネマティック_01", p.Run("click CreditSkipButton", "wait 2"));
        Assert.DoesNotContain("Staff", p.Screen());
        Assert.True(Play.Object("TalkButton").activeSelf); // and go on, back to the base, once they close
        // EndrollButton shows the credits again, and after waiting 21 none of them remain on
        // screen.
        p.Run("click EndrollButton", "wait 21");
        Assert.DoesNotContain("Staff", p.Screen());
        Assert.Equal(0, Engine.ExceptionCount);
        using var again = new Play(p.Dir);
        again.Run("wait 4");
        Assert.Equal(2, GameDataManager.Instance.GetEnding);
    }

    [Fact]
    public void TutorialPagesOpenOneAtATime()
    {
        using var p = Base();
        // A page covers the tutorial list, so Tuto3 can be clicked only after TutoBack.
        p.Run("click TutorialButton", "wait 1", "click Tuto2");
        Assert.Contains("PageText: Hold to charge an attack.", p.Screen());
        Assert.Contains("no button: Tuto3", p.Run("click Tuto3")); // the list under the page
        p.Run("click TutoBack", "click Tuto3");
        Assert.DoesNotContain("charge", p.Screen());
        Assert.Contains("PageText: Pick an item slot with keys 1 to 5.", p.Screen());
        // Time stands still (timeScale 0) while the tutorial is open and is set back to 1 when it
        // closes.
        Assert.Equal(0, Time.timeScale);
        p.Run("click TutoClose", "wait 1");
        Assert.DoesNotContain("PageText", p.Screen());
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ASecretCodePaysOnlyAfterStory2AndOnlyOnce()
    {
        using var p = Base();
        // Before Story 2 is cleared, the code pays nothing.
        Keys(p, Coin);
        Assert.Equal(0, CoinManager.Instance.GetCoinCount);
        Clear(StageEdition.Story, 2);
        // After the clear, the same presses pay 500 coins, and entering the code a third time pays
        // nothing more.
        Keys(p, Coin);
        Assert.Contains("Message: Secret code success! + 500 coins", p.Screen());
        Assert.Contains("Coin: 500", p.Screen());
        p.Run("wait 4");
        Assert.DoesNotContain("Message: ", p.Screen()); // its Show clip has ended
        Keys(p, Coin);
        Assert.Equal(500, CoinManager.Instance.GetCoinCount);
        Assert.Equal(0, Engine.ExceptionCount);
        // The reload shows that the code was recorded under SecretCoin and that the coins were
        // saved.
        using var again = new Play(p.Dir);
        again.Run("wait 4");
        Assert.True(GameDataManager.Instance.IsSecret("SecretCoin"));
        Assert.Equal(500, CoinManager.Instance.GetCoinCount);
    }

    [Fact]
    public void TheMinimapZoomsByClicksAndWhileHeldBetween30And60()
    {
        using var p = Base();
        // Two plus clicks and one minus click leave the camera at size 41; holding MapPlus for 2
        // stops at the upper limit of 60.
        p.Run("click MapPlus", "click MapPlus", "click MapMinus");
        Assert.Contains("MiniCamera: size 41", p.Screen());
        p.Run("hold MapPlus 2");
        Assert.Contains("MiniCamera: size 60", p.Screen());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ASideMessageShowsForTwoSecondsAndKillsAreCounted()
    {
        using var p = Base();
        Assert.False(Cursor.visible);
        // The side asset is edited in place before Show, which prints its sound; the English text
        // shows because langJP is not set here.
        var data = SceneBuilder.Asset<SideMessageData>("side");
        data.message = "ボーナス！";
        data.messageEng = "Bonus!";
        data.seName = "パッ";
        SideMessageUI.Instance.Show(data);
        // Calling EnemyKill directly raises the kill count on screen to 1.
        KillManager.Instance.EnemyKill();
        p.Run("wait 1");
        Assert.Contains("sound: SE パッ", p.Printed);
        Assert.Contains("SideText: Bonus!", p.Screen());
        Assert.Contains("Kill: 1", p.Screen());
        // By 2.1 in all the side message is gone.
        p.Run("wait 1.1");
        Assert.DoesNotContain("SideText", p.Screen());
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
