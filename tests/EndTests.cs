/*
 * Plays whole runs of stage 0 to their ends: a clear that pays a score and coins, counts the clear
 * and opens Forest in the stage list; a loss where enemies reach the crystal and shoot it; and
 * giving up from the status screen. Each run ends on the result screen, and most go Back to the
 * base. Each test asserts that Engine counted no exception. Until, StartStage0 and Level come from
 * StageTests.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static StageTests;

// J03 the opening into stage 0, J37 clear, J39 result and back to base, J26 enemies at the crystal, J38 game over,
// J09 giving up.
public class EndTests
{
    /// <summary>
    /// Finds the spawned stage by its clone name, so it is true only while an instance of Stage 0
    /// is in the scene.
    /// </summary>
    static bool StageAlive => Engine.AllGameObjects.Any(g => g.name == "Stage 0(Clone)");

    [Fact]
    public void TheOpeningLeadsIntoStageZeroWhoseClearIsPaidSavedAndOpensTheNextStage()
    {
        // Both Play runs share this new temporary directory, so the second one starts from the
        // save the first one left.
        string dir = Directory.CreateTempSubdirectory("game-test").FullName;
        using (var p = new Play(dir))
        {
            p.Run("wait 4");
            // Puts the glove item in slot 0 through the manager before Start is clicked, so the
            // run begins with it.
            LevelUPItemManager.Instance.SetItem(0, SceneBuilder.Items["glove"]);
            p.Run("click StartButton", "wait 6", "click SkipButton", "wait 1");
            Assert.True(GameDataManager.Instance.CheckOPning);
            Assert.True(StageAlive);

            // Runs until the Clear state; the clear sound and text are only checked after a
            // further 1.1 of waiting.
            Until(p, () => GM.Instance.NowState == GM.StateGame.Clear);
            Assert.Contains("sound: SE パッ", p.Run("wait 1.1"));
            Assert.Contains("ClearText: Stage clear!", p.Screen());
            // Result follows Clear within the limit of 4; after 1.5 more the stage instance has
            // been removed and the result panel shows.
            Until(p, () => GM.Instance.NowState == GM.StateGame.Result, 4);
            p.Run("wait 1.5");
            Assert.False(StageAlive);
            string screen = p.Screen();
            Assert.Contains("Label: Clear!", screen);
            Assert.Contains("ResultText: ", screen);
            // ScoreText holds the score on its first line and the coins on its second, both
            // written with N0, so 3000 shows as 3,000 and the commas are removed before parsing.
            string[] score = Play.Object("ScoreText").GetComponent<TMP_Text>().text.Split('\n');
            Assert.True(int.Parse(score[0].Replace(",", "")) >= 3000); // the clear bonus
            Assert.Equal(score[1], CoinManager.Instance.GetCoinCount.ToString("N0")); // the pickups and the bonus coins
            Assert.Equal(1, GameDataManager.Instance.GetStageClearCount(StageEdition.Story, 0));
            Assert.Equal("Lv.2", Level(1));

            p.Run("click BackButton", "wait 2");
            Assert.Equal(GM.StateGame.Base, GM.Instance.NowState);
            Assert.Equal("Lv.1", Level(1)); // levels reset at the base
            Assert.True(Play.Object("StageSelectButton").activeInHierarchy);
            Assert.Equal(0, Engine.ExceptionCount);
        }
        using (var p = new Play(dir, own: true))
        {
            // Opening the stage list in the second run shows that the save was read: Forest is
            // named, and every stage but two still reads ???.
            p.Run("wait 4", "click StartButton", "wait 2", "click StageSelectButton");
            string screen = p.Screen();
            Assert.Contains("Name: Forest", screen);
            Assert.Equal(SceneBuilder.Stages.Count - 2, screen.Split('\n').Count(l => l == "Name: ???"));
            Assert.True(CoinManager.Instance.GetCoinCount > 0);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void EnemiesWalkIntoAndShootTheCrystalUntilItBreaks()
    {
        using var p = Play.InBase();
        StartStage0(p);
        p.Run("move 1 0 2"); // out of the enemies' lane: they go by
        // Waits for an enemy shot (BulletHP on screen) and then for the crystal to break.
        Until(p, () => p.Screen().Contains("BulletHP"));
        Until(p, () => GM.Instance.NowState == GM.StateGame.GameOver);
        // Each slime that reaches the crystal prints this sound line, so counting the lines gives
        // how many got there.
        int reached = p.Printed.Split('\n').Count(l => l == "sound: SE ビシッとツッコミ2 0.3"); // slimes that got there
        Assert.True(reached >= 1);
        Assert.True(GameDataManager.Instance.currentStage.crystalDamageTotal > 20 * reached); // and the shots hit it
        Assert.Contains("sound: SE 爆発1", p.Printed);
        p.Run("wait 1.1");
        Assert.Contains("GameOverText: The crystal broke...", p.Screen());

        // A loss uses the same result screen, told apart by the missing Clear! label, and no clear
        // is counted for the stage.
        Until(p, () => GM.Instance.NowState == GM.StateGame.ResultGameOver, 4);
        p.Run("wait 1.5");
        Assert.False(StageAlive);
        Assert.Contains("ResultText: ", p.Screen());
        Assert.DoesNotContain("Label: Clear!", p.Screen());
        Assert.Equal(0, GameDataManager.Instance.GetStageClearCount(StageEdition.Story, 0));
        p.Run("click BackButton", "wait 2");
        Assert.Equal(GM.StateGame.Base, GM.Instance.NowState);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void GivingUpFromTheStatusScreenEndsTheRun()
    {
        using var p = Play.InBase();
        StartStage0(p);
        // Esc during a stage opens the status screen; ExitBack closes only the give-up dialog, and
        // the run carries on in the Game state.
        p.Run("press Esc");
        Assert.True(Play.Object("CharaStatusUI").activeSelf);
        p.Run("click ExitButton");
        Assert.Contains("Give up this stage?", p.Screen());
        p.Run("click ExitBack");
        Assert.DoesNotContain("Give up this stage?", p.Screen());
        Assert.Equal(GM.StateGame.Game, GM.Instance.NowState);

        // EndButton confirms giving up: the run goes straight to ResultGameOver, the stage is
        // removed, the status screen closes and stageClear stays false.
        p.Run("click ExitButton", "click EndButton", "wait 1.5");
        Assert.Equal(GM.StateGame.ResultGameOver, GM.Instance.NowState);
        Assert.False(StageAlive);
        Assert.False(Play.Object("CharaStatusUI").activeSelf);
        Assert.Contains("ResultText: ", p.Screen());
        Assert.False(GameDataManager.Instance.stageClear);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
