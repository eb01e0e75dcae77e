using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J20 stage select, J21 stage start, J22 movement, J23 shots, J24 procs off, J25 waves and the boss warning,
// J27 kills and drops, J28 pickups, J29 item levels.
public class StageTests
{
    /// <summary>Waits (at most s seconds) until the condition holds.</summary>
    internal static void Until(Play p, Func<bool> done, float s = 60)
    {
        for (float t = 0; t < s && !done(); t += 0.1f) p.Run("wait 0.1");
        Assert.True(done());
    }

    /// <summary>The level shown in the HUD's item slot (from 1).</summary>
    internal static string Level(int slot) => Play.Object("Inventory" + slot).transform.Find("Level").GetComponent<TMPro.TMP_Text>().text;

    /// <summary>The damage numbers on the screen.</summary>
    internal static float[] Damages(Play p) => p.Screen().Split('\n').Where(l => l.StartsWith("Damage(Clone): ")).Select(l => float.Parse(l.Substring(15))).ToArray();

    internal static void StartStage0(Play p)
    {
        p.Run("click StageSelectButton", "click StageRow(Clone)/Button", "click GameStartButton");
        Until(p, () => GM.Instance.NowState == GM.StateGame.Game);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void StageSelectShowsTheOpenStageAndStartsIt()
    {
        using var p = Play.InBase();
        StartManager.Instance.AddExpBoost("exp_pack_200", 200); // bought in the shops
        StartManager.Instance.RegisterBuff(EffectID.CatNail);
        p.Run("click StageSelectButton");
        string screen = p.Screen();
        Assert.Contains("Name: Grassland", screen);
        Assert.Equal(SceneBuilder.Stages.Count - 1, screen.Split('\n').Count(l => l == "Name: ???"));
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("no button", p.Run("click StageRow(Clone)/Button 2")); // locked stages can't be picked

        p.Run("click StageRow(Clone)/Button");
        Assert.Contains("StageTitle: Grassland", p.Screen());
        p.Run("click GameStartButton", "wait 0.7");
        Assert.Equal(GM.StateGame.Ready, GM.Instance.NowState);
        Assert.True(Play.Object("Stage 0(Clone)").activeInHierarchy);
        Assert.NotNull(GM.Instance.crystal);
        Assert.Contains("CrystalHP: 100", p.Screen());
        Assert.False(Play.Object("StageSelectButton").activeInHierarchy);

        p.Run("wait 2.2");
        Assert.True(Play.Object("StartExpMoka").activeSelf);
        Assert.True(Play.Object("StartMaido").activeSelf);
        Assert.False(StartManager.Instance.ContainsExpBoost("exp_pack_200")); // spent
        Until(p, () => GM.Instance.NowState == GM.StateGame.Game, 4);
        Assert.Contains("sound: BGM キネマティック_02", p.Printed);
        p.Run("wait 2");
        Assert.True(GameDataManager.Instance.currentStage.getExp >= 200); // the two pre-bought pickups were collected
    }

    [Fact]
    public void OnceTheGameIsClearedOnHardAClearedStageOffersEndlessWhichPlaysItsWavesAndShowsItsLoop()
    {
        using var p = Play.InBase(() =>
        {
            GameDataManager.Instance.OnStageClear(StageEdition.Story, 0);
            GameDataManager.Instance.SetGameMode(GameMode.Hard);
            GameDataManager.Instance.OnStageClear(StageEdition.Cosmos, 11); // the last story boss on Hard opens Endless
            GameDataManager.Instance.SetGameMode(GameMode.Normal);
        });
        p.Run("click StageSelectButton", "click StageRow(Clone)/Button", "click EndlessToggle");
        Assert.Equal(GameMode.Endless, GameDataManager.Instance.GetGameMode());
        Assert.True(Play.Object("EndlessMark").activeSelf);
        p.Run("click GameStartButton");
        Until(p, () => GM.Instance.NowState == GM.StateGame.Game);
        Assert.Contains("LoopCount: 0", p.Screen());
        Until(p, () => GameObject.FindGameObjectsWithTag("Enemy").Length > 0, 10);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheFightMovesShootsChargesAndFreezesForTheBoss()
    {
        using var p = Play.InBase();
        StartStage0(p);
        Transform player = GM.Instance.player.transform;
        p.Run("move 1 0 1");
        Assert.True(player.position.x > 3);
        Assert.Equal(0, player.position.y, 1); // on the ground
        p.Run("move -1 0 1");
        Assert.True(player.position.x < 1);
        Assert.True(GameDataManager.Instance.currentStage.attackCount > 0); // automatic shots

        Until(p, () => Play.Object("Warning").activeSelf);
        Assert.Contains("WARNING", p.Screen());
        Assert.Contains("BossHP: 100", p.Screen());
        Assert.Equal(0, Time.timeScale);
        Vector3 boss = GameObject.FindGameObjectsWithTag("Enemy").Single(e => e.name.StartsWith("Boss")).transform.position;
        p.Run("wait 3.8");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(boss, GameObject.FindGameObjectsWithTag("Enemy").Single(e => e.name.StartsWith("Boss")).transform.position);
        p.Run("wait 0.3");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Play.Object("Warning").activeSelf);

        string printed = p.Run("hold MouseRight 2.6", "wait 0.2");
        Assert.Contains("sound: SE ビーム砲チャージ", printed);
        Assert.Contains("sound: SE ビーム砲2", printed); // a charged shot (x2 and more)
        Assert.Equal(1, GameDataManager.Instance.currentStage.chargeAttackCount);
        Until(p, () => Damages(p).Any(d => d > 10), 3); // the charged shot lands with more than a plain shot's 10
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void KillsDropExpCoinsAndHealingThatLevelTheChosenItem()
    {
        using var p = Play.InBase();
        LevelUPItemManager.Instance.SetItem(0, SceneBuilder.Items["bomb"]); // equipped in the loadout
        LevelUPItemManager.Instance.SetItem(1, SceneBuilder.Items["fire"]);
        StartStage0(p);
        p.Run("press 2");
        Until(p, () => p.Screen().Contains("Kill: 1"));
        Until(p, () => p.Screen().Contains("Coin: 10"), 20); // the shooter's coin, picked up
        Assert.Equal("Lv.1", Level(1));

        Until(p, () => GM.Instance.NowState == GM.StateGame.Clear);
        float hp = GM.Instance.crystal.GetComponent<Crystal>().GetHP;
        p.Run("wait 3");
        Assert.Equal(hp + 30, GM.Instance.crystal.GetComponent<Crystal>().GetHP); // the boss's heal
        Assert.Contains("Kill: 4", p.Screen());
        Assert.Equal("Lv.2", Level(2)); // slot 2 took 70 % of the exp
        Assert.Equal("Lv.1", Level(1));

        // the demo flag keeps the elemental procs off even with the bomb and fire items on
        Assert.False(CharaManager.Instance.GetBombCheck(10, 0) || CharaManager.Instance.GetFireCheck(10, 0));
        Assert.DoesNotContain(Engine.AllGameObjects, g => g.name.StartsWith("Attribute") && g.name.EndsWith("(Clone)") && g.activeSelf);

        Until(p, () => GM.Instance.NowState == GM.StateGame.Result, 10);
        p.Run("wait 1.5", "click BackButton", "wait 2");
        StartStage0(p);
        Assert.Contains("Kill: 0", p.Screen()); // the count starts again with the next stage
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
