/*
 * Drives the game through Play, which runs text commands such as wait, click and press and returns
 * what was printed, while Screen gives the visible text and Play.Object finds a scene object by
 * name. BootTests follows boot through the logo to the title and into the opening talk. BaseTests
 * goes from the base back to the title and then opens a second Play on the same directory to read
 * the save; the last test checks that Quit asks the engine to stop.
 */
using UnityEngine;
using Xunit;

// J01 boot, J02 Start, J04 quit, J05 back to title.
public class BootTests
{
    [Fact]
    public void BootShowsTheTitleWithItsMusicAfterTheLogo()
    {
        using var p = new Play();
        // After one second the title is not on screen yet: the no-save message has been printed,
        // but StartButton is not shown.
        string printed = p.Run("wait 1");
        Assert.Contains("セーブデータが見つかりません", printed);
        Assert.DoesNotContain("StartButton", p.Screen());
        Assert.Contains("no button: StartButton", p.Run("click StartButton")); // under the black overlay
        // After four seconds in all, the title music has been printed, the version text shows and
        // the Fade object is inactive.
        printed = p.Run("wait 3");
        Assert.Contains("sound: BGM キネマティック_01 0.25", printed);
        Assert.Contains("ver.1.0", p.Screen());
        Assert.False(Play.Object("Fade").activeSelf);
    }

    [Fact]
    public void StartWithNoSaveBeginsTheOpeningTalk()
    {
        using var p = new Play();
        // With no save, Start leads to the opening talk in state OP instead of the base; Skip
        // closes the talk panel.
        p.Run("wait 4", "click StartButton", "wait 6");
        Assert.Equal(GM.StateGame.OP, GM.Instance.NowState);
        Assert.Contains("TalkText: OP talk 1", p.Screen());
        p.Run("click NextButton", "wait 1");
        Assert.Contains("TalkText: OP talk 2", p.Screen());
        p.Run("click SkipButton", "wait 1");
        Assert.DoesNotContain("TalkText", p.Screen());
    }
}

public class BaseTests
{
    [Fact]
    public void StartAfterTheOpeningGoesToTheBaseAndBackTitleSaves()
    {
        using var p = Play.InBase();
        Assert.Equal(GM.StateGame.Base, GM.Instance.NowState);
        Assert.True(Play.Object("Base").activeSelf);
        Assert.False(Play.Object("Title").activeSelf);
        CoinManager.Instance.AddCoinOther(7);
        string printed = p.Run("click BackTitleButton", "wait 2");
        Assert.Contains("sound: SE 決定ボタンを押す2", printed);
        Assert.True(Play.Object("Title").activeSelf);
        Assert.False(Play.Object("Base").activeSelf);
        // Esc, which opens the status screen during a stage, must neither open it here nor leave
        // time paused.
        p.Run("press Esc", "wait 1");
        Assert.False(Play.Object("CharaStatusUI").activeSelf); // the title opens no status screen
        Assert.Equal(1, Time.timeScale);
        // A second Play on the same directory starts from what Back Title saved, so the 7 coins
        // added before it are read back.
        using var again = new Play(p.Dir);
        again.Run("wait 4");
        Assert.Equal(7, CoinManager.Instance.GetCoinCount);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        using var p = new Play();
        p.Run("wait 4", "click QuitButton");
        Assert.True(Engine.QuitRequested);
    }
}
