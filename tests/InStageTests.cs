/*
 * xUnit tests that drive the game through Play by typing commands (click, move, wait), then read
 * the screen text, the printed sounds and the managers' state to check what happens inside a
 * stage. Open builds a save at the base through GameDataManager, runs the optional setup while
 * still at the base, then clicks through stage select. Into also waits until the state reaches
 * Game. The tests cover the support skill, buffs and debuffs, candy, chests and breakables, the
 * crystal's revive, the Hard start curse and each stage's gimmicks. Each test ends by asserting
 * that the engine counted no exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static StageTests;

// J30 support skill, J31 buffs and debuffs, J32 candy, J33 chests and breakables, J34 crystal revive, J35 stage gimmicks,
// J36 the Hard start debuff; on the stages Treasure, Volcano, Sky and Ruins.
public class InStageTests
{
    /// <summary>At the base with every stage before this one cleared (on Hard this one too, with Hard mode open), the stage picked.</summary>
    static Play Open(string stage, bool hard = false, Action before = null)
    {
        // InBase gives a run whose save has seen the opening, started into the base, so the clears
        // below are made on a live GameDataManager.
        var p = Play.InBase();
        // n is the stage's index in SceneBuilder.Stages. An unknown name gives -1, so nothing is
        // cleared and Button 0 is clicked.
        int n = SceneBuilder.Stages.FindIndex(s => s.name == stage);
        // Because && binds tighter than ||, the loop clears stages 0 to n-1 and, only on Hard,
        // stage n as well. For n = 4 on Hard it runs i = 0 to 4, five clears, and stops at i = 5.
        for (int i = 0; i < n || hard && i == n; i++)
        {
            // The mode is set before each clear, so every clear is recorded under the mode being
            // tested.
            GameDataManager.Instance.SetGameMode(hard ? GameMode.Hard : GameMode.Normal);
            GameDataManager.Instance.OnStageClear(StageEdition.Story, i);
        }
        // The mode goes back to Normal after the clears, so choosing Hard is left to the
        // HardToggle click.
        GameDataManager.Instance.SetGameMode(GameMode.Normal);
        // On Hard the Cosmos edition's stage 11 is cleared too, after the mode is back to Normal.
        if (hard) GameDataManager.Instance.OnStageClear(StageEdition.Cosmos, 11);
        // The setup runs after the clears and before the stage starts, so the unlocks, items and
        // buffs it adds are in place when the stage loads.
        before?.Invoke();
        // Stage rows are numbered from 1, so index n is clicked as Button n + 1.
        p.Run("click StageSelectButton", $"click StageRow(Clone)/Button {n + 1}");
        // The toggle has to be clicked before GameStartButton, or the stage starts on Normal.
        if (hard) p.Run("click HardToggle");
        p.Run("click GameStartButton");
        // Open does not wait for play to begin, so callers that use it directly, such as the Hard
        // test, wait on their own.
        return p;
    }

    static Play Into(string stage, Action before = null)
    {
        var p = Open(stage, false, before);
        // This blocks until the game state is Game, so the test's first command already runs
        // inside the stage.
        Until(p, () => GM.Instance.NowState == GM.StateGame.Game);
        return p;
    }

    static bool Has(EffectID id) => BuffManager.Instance.HasEffect(id);
    static float CrystalHP => GM.Instance.crystal.GetComponent<Crystal>().GetHP;
    static float PlayerX => GM.Instance.player.transform.position.x;
    /// <summary>
    /// Active is true if any object of that name is active, so a clone that was made later still
    /// counts.
    /// </summary>
    static bool Active(string name) => Engine.AllGameObjects.Any(g => g.name == name && g.activeInHierarchy);
    /// <summary>
    /// Each LevelUP call counts as one level-up toward the support gauge.
    /// </summary>
    static void Charge(int n) { for (int i = 0; i < n; i++) SupportManager.Instance.LevelUP(); }

    [Fact]
    public void TheSupportGaugeFillsWithLevelUpsAndItsButtonFreezesTheGameForTheCutIn()
    {
        using var p = Into("Ruins", () =>
        {
            SupportManager.Instance.UnlockCharacter(SupportCharacter.Shion);
            SupportManager.Instance.SetSupportCharacter(SupportCharacter.Shion);
            StartManager.Instance.AddExpBoost("exp_pack_200", 200);
        });
        // The gauge's fill fraction is read straight from its Image.
        var gauge = Play.Object("SupportProgress").GetComponent<Image>();
        p.Run("wait 1.5");
        // One level-up fills 1/15 of the gauge, so 14 more fill it on first use.
        Assert.Equal(1 / 15f, gauge.fillAmount, 3); // the item's level-up from the exp pack
        p.Run("click SupportSkill");
        // Clicking the skill before the gauge is full leaves time running.
        Assert.Equal(1, Time.timeScale); // not charged yet
        Charge(14);
        Assert.Contains("SideText: Your support is ready!", p.Screen());

        // Run returns the output of both clicks together, so the charge sound is found even though
        // the skip click comes second.
        string printed = p.Run("click SupportSkill", "click SupportSkip");
        Assert.Contains("sound: SE ビーム砲チャージ", printed);
        // Time is still stopped after SupportSkip, so the first cut-in runs to its end.
        Assert.Equal(0, Time.timeScale); // the first cut-in can't be skipped
        Assert.Contains("SupportCutInText: Shion: exp x3, the crystal heals!", p.Screen());
        Assert.Equal(220, CrystalHP);
        Assert.True(Has(EffectID.Shion));
        // After 2.8 s the second sound plays and the cut-in object is gone.
        Assert.Contains("sound: SE ビーム砲2", p.Run("wait 2.8"));
        Assert.Equal(1, Time.timeScale);
        Assert.False(Active("SupportCutInShion"));

        Charge(30); // no charge while the support's buff lasts
        // The gauge stays empty through 30 level-ups while the buff is on.
        Assert.Equal(0, gauge.fillAmount);
        p.Run("wait 10");
        Assert.False(Has(EffectID.Shion));
        Charge(17);
        // 17 level-ups leave the gauge below full and the 18th fills it, so the second use needs
        // 15 + 3.
        Assert.True(gauge.fillAmount < 1); // the next use needs 3 more
        Charge(1);
        p.Run("click SupportSkill", "click SupportSkip");
        // This time the skip ends the cut-in at once, so time runs again right after the click.
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(2, GameDataManager.Instance.currentStage.supportCount);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void KousSkillDoublesThePowerOfTheShotsThatLand()
    {
        using var p = Into("Grassland", () =>
        {
            SupportManager.Instance.UnlockCharacter(SupportCharacter.Kou);
            SupportManager.Instance.SetSupportCharacter(SupportCharacter.Kou);
        });
        // 16 level-ups are more than the 15 a first use needs.
        Charge(16);
        p.Run("click SupportSkill", "wait 3");
        Assert.True(Has(EffectID.Kou));
        // Until waits here for a damage value of 20 among those Damages reports, with 5 as its
        // limit.
        Until(p, () => Damages(p).Contains(20), 5); // a plain shot's 10, doubled
        // The buff is still on after the doubled hit lands.
        Assert.True(Has(EffectID.Kou));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void BuffsAndDebuffsShowTheirSecondsOnTheHudAndEnd()
    {
        using var p = Into("Ruins", () => StartManager.Instance.RegisterBuff(EffectID.CatNail));
        p.Run("wait 1.5");
        Assert.True(Has(EffectID.CatNail)); // the Maido buff, for the whole stage
        // The countdown shows 599 after the 1.5 s wait.
        Assert.Contains("BuffTime: 599", p.Screen());

        string printed = p.Run("move 1 0 2.6"); // through the water onto the spikes
        Assert.Contains("sound: SE ビシッとツッコミ2", printed);
        Assert.True(Has(EffectID.De_Poison));
        // An Animator speed of 0.2 on the crystal marks the debuff.
        Assert.Equal(0.2f, GM.Instance.crystal.GetComponent<Animator>().speed); // the crystal's debuff look
        var poison = GM.Instance.player.GetPlayerBuffManager.transform.Find("dePoison").GetComponent<ParticleSystem>();
        Assert.True(poison.isEmitting);
        p.Run("move 1 0 0.5", "wait 2");
        // About 2.5 s after the poison lands, its countdown shows 3.
        Assert.Contains("BuffTime: 3", p.Screen());
        Assert.True(CrystalHP <= 94); // 3 a second while poisoned

        p.Run("wait 3");
        Assert.False(Has(EffectID.De_Poison));
        Assert.False(poison.isEmitting);
        // After the poison ends, exactly one screen line starts with BuffTime.
        Assert.Single(p.Screen().Split('\n'), l => l.StartsWith("BuffTime")); // only the Maido buff's icon is left
        float hp = CrystalHP;
        p.Run("wait 2");
        // The HP holds steady for 2 s, so no poison tick runs after the debuff ends.
        Assert.Equal(hp, CrystalHP);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheAngelRingShortensTheDebuffAndTheWateringCanSoftensThePoison()
    {
        using var p = Into("Ruins", () =>
        {
            LevelUPItemManager.Instance.SetItem(0, SceneBuilder.Items["angel"]);
            LevelUPItemManager.Instance.SetItem(1, SceneBuilder.Items["wateringcan"]);
        });
        // The player steps right 0.1 at a time, up to 30 steps, and stops as soon as the poison
        // lands. This way the countdown is read at its start.
        for (int i = 0; i < 30 && !Has(EffectID.De_Poison); i++) p.Run("move 1 0 0.1"); // onto the spikes
        Assert.Contains("BuffTime: 4", p.Screen()); // the poison's 5 s, a second less at ring level 1
        float hp = CrystalHP;
        // The player steps back off the spikes before the ticks are measured.
        p.Run("move -1 0 0.5", "wait 3");
        // For example, from 100 HP: 3 ticks of 2.97 take 8.91 and the can adds 3, which gives
        // 94.09, checked to 2 decimals.
        Assert.Equal(hp - 3 * 2.97f + 3, CrystalHP, 2); // 3 ticks of 3 less 1 % at can level 1, and the can's +1 a second
        p.Run("wait 1");
        // After the fourth second the shortened 4 s poison is over.
        Assert.False(Has(EffectID.De_Poison));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void CandyFromItsButtonGivesItsBuffOrHealsTheCrystalWithItsMessage()
    {
        using var p = Into("Ruins", () =>
        {
            CandyManager.Instance.AddCandy(CandyType.Blue);
            CandyManager.Instance.AddCandy(CandyType.Banana);
        });
        // Each candy type shows its count on its own screen line.
        Assert.Contains("CandyBlueCount: 1", p.Screen());
        string printed = p.Run("click CandyBlue");
        Assert.Contains("sound: SE ステータス治療1", printed);
        Assert.Contains("SideText: Blue candy: faster steps and shots!", p.Screen());
        Assert.True(Has(EffectID.CandyBlue));
        // The button hides once its count reaches zero.
        Assert.False(Active("CandyBlue")); // none left
        Assert.Contains("BuffTime: 15", p.Screen());

        p.Run("click CandyBanana");
        // The banana raises the crystal to 300.
        Assert.Equal(300, CrystalHP);
        Assert.Contains("SideText: Banana: the crystal heals 200!", p.Screen());

        CandyManager.Instance.AddCandy(CandyType.Blue); // as a chest drops it
        p.Run("click CandyBlue");
        // A click while the candy's buff is still on spends nothing.
        Assert.Equal(1, CandyManager.Instance.GetCandyAmount(CandyType.Blue)); // not while its buff lasts
        // After the 15 s buff the same click spends the candy.
        p.Run("wait 15", "click CandyBlue");
        Assert.Equal(0, CandyManager.Instance.GetCandyAmount(CandyType.Blue));
        Assert.Equal(2, GameDataManager.Instance.currentStage.candyCount);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ChestsAndBreakablesTakeHitsAndDropWhatTheyHoldAndTheBossClearsTheStage()
    {
        using var p = Into("Treasure", () => GameDataManager.Instance.SetSideMenu());
        // The placed chest starts at 20 HP.
        Assert.Contains("ChestHP: 20", p.Screen());
        // The chest's candy reaches the counter without a click, within the 10 s limit.
        Until(p, () => p.Screen().Contains("CandyBlueCount: 1"), 10); // the placed chest's candy, picked up
        Assert.False(Active("Chest"));
        // Coins arrive after the chest breaks.
        Until(p, () => CoinManager.Instance.GetCoinCount > 0, 3);

        Until(p, () => Active("Capsule(Clone)"), 10); // a chest rolls in, with one beside it
        Assert.Contains("CapsuleHP: 20", p.Screen());
        // The side chest sits 3.5 from the centre on either side, within 0.01.
        Assert.Contains(Engine.AllGameObjects, g => g.name == "SideChest(Clone)" && Math.Abs(Math.Abs(g.transform.position.x) - 3.5f) < 0.01f);
        // Both broken chests are counted.
        Until(p, () => GameDataManager.Instance.currentStage.chestCount == 2, 10);

        p.Run("move 1 0 1.1", "wait 1");
        Assert.False(Active("Rock")); // one shot breaks it
        // objCount counts breakables, so the rock makes 1 and the barrel 2.
        Assert.Equal(1, GameDataManager.Instance.currentStage.objCount);
        p.Run("move -1 0 2.2");
        Until(p, () => !Active("Barrel"), 5); // 25 HP takes three
        Assert.Equal(2, GameDataManager.Instance.currentStage.objCount);

        p.Run("move 1 0 1.1"); // back into the boss's lane: its fall clears the stage and opens the Volcano
        // The boss fight may take up to 40 s before the Result state.
        Until(p, () => GM.Instance.NowState == GM.StateGame.Result, 40);
        // From the result the run goes back to the base and opens row 5 of stage select.
        p.Run("wait 1.5", "click BackButton", "wait 3", "click StageSelectButton", "click StageRow(Clone)/Button 5");
        Assert.Contains("StageTitle: Volcano", p.Screen());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheCrystalRegeneratesRevivesOnceWithTheBatteryThenBreaks()
    {
        using var p = Into("Ruins", () =>
        {
            StartManager.Instance.RegisterBuff(EffectID.Zabuton);
            LevelUPItemManager.Instance.SetItem(0, SceneBuilder.Items["battery"]);
        });
        p.Run("move -1 0 0.4");
        // Waiting until the HP drops below 100 makes the next wait start right after a hit.
        Until(p, () => CrystalHP < 100, 30); // the slimes walk in
        float hit = CrystalHP;
        // 1.05 s lets exactly one regen tick land.
        p.Run("wait 1.05");
        Assert.Equal(hit + 1, CrystalHP); // Zabuton: +1 a second

        // The battery is consumed when it revives the crystal.
        Until(p, () => !LevelUPItemManager.Instance.HasItem(SceneBuilder.Items["battery"]), 30);
        // Printed holds the whole run's output, because the revive sound came during Until and not
        // from a Run whose output was kept.
        Assert.Contains("sound: SE ステータス治療1", p.Printed);
        Assert.Equal(5, CrystalHP); // 5 % of 100 at battery level 1
        // After the revive the stage keeps going.
        Assert.Equal(GM.StateGame.Game, GM.Instance.NowState);

        Until(p, () => GM.Instance.NowState == GM.StateGame.GameOver, 30);
        p.Run("wait 1.2");
        Assert.Contains("GameOverText: The crystal broke...", p.Screen());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void OnHardTheStartCurseLandsWithItsCutInUnlessAnItemBlocksItAndTheTimerCastsMore()
    {
        // Each block is its own fresh Play, so the first block's curse does not carry into the
        // second.
        using (var p = Open("Volcano", hard: true))
        {
            // Open does not wait for play to begin, so a fixed 3.2 s wait covers the start and the
            // warning.
            p.Run("wait 3.2");
            Assert.Contains("MagicText: A curse is coming...", p.Screen());
            Until(p, () => Has(EffectID.StageFire), 4);
            Assert.Contains("CutInText: The crystal is burning!", p.Screen());
            Assert.Contains("BuffTime: 20", p.Screen());
            // On Hard the blue candy button shows its no-item state.
            Assert.True(Play.Object("CandyBlueNoItem").activeSelf);
            Assert.True(Active("LavaPillars")); // Hard-only
            Assert.False(Active("LavaBridge"));
            p.Run("wait 2.1");
            // From 100 HP, two 1-a-second ticks leave 98.
            Assert.Equal(98, CrystalHP); // burning: 1 a second
            Assert.True(PlayerX < -3); // and the burning player can't stop
            // The next curse is cast within 15 s.
            Until(p, () => Has(EffectID.StageDark), 15); // the debuff timer casts the next curse
            Assert.Contains("CutInText: Darkness falls!", p.Screen());
            Assert.Equal(0, Engine.ExceptionCount);
        }
        // Here the angel ring is equipped at the base before the Hard start.
        using (var p = Open("Volcano", hard: true, () => LevelUPItemManager.Instance.SetItem(0, SceneBuilder.Items["angel"])))
        {
            Until(p, () => p.Screen().Contains("CutInText: The curse missed!"), 10);
            // A missed curse means no fire debuff.
            Assert.False(Has(EffectID.StageFire));
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }

    [Fact]
    public void TheVolcanoChangesTheLookBurnsInTheFireRockAndEruptsBeforeItsBossComes()
    {
        using var p = Into("Volcano");
        // The Volcano swaps the post-processing profile and the skybox.
        Assert.Equal("VolcanoProfile", Play.Object("PostVolume").GetComponent<UnityEngine.Rendering.Volume>().profile.name);
        Assert.Equal("Red", RenderSettings.skybox.name);
        Assert.True(Active("Distortion"));
        Assert.True(Active("LavaBridge"));

        // The player waits for a flame and then walks left into it.
        Until(p, () => Active("Flame"), 5);
        p.Run("move -1 0 1.5");
        Assert.True(Has(EffectID.De_Fire)); // the flame burns

        // The eruption may take up to 50 s.
        Until(p, () => p.Screen().Contains("CutInText: Magma erupts!"), 50);
        Assert.Contains("sound: SE ゴゴゴゴ", p.Printed);
        // Either kind of projectile counts.
        Assert.Contains(Engine.AllGameObjects, g => (g.name == "Bom(Clone)" || g.name == "FireShot(Clone)") && g.activeInHierarchy);
        Assert.False(Has(EffectID.StageDark) || Has(EffectID.StageIce)); // the debuff timer runs only on Hard
        Assert.DoesNotContain("sound: SE 警報が鳴る", p.Printed); // the boss comes after the eruption
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void InTheSkyRocksAndBulletsComeTheWindPushesAndTheBlackHolePulls()
    {
        using var p = Into("Sky");
        p.Run("move -1 0 1.2");
        // The player walks left, then waits for an active shot more than 0.5 to the left of the
        // player.
        Until(p, () => Engine.AllGameObjects.Any(g => g.name == "Shot(Clone)" && g.activeInHierarchy && g.transform.position.x < PlayerX - 0.5f), 3);
        // A slime more than 2 to the right shows that enemies are coming in.
        Until(p, () => Engine.AllGameObjects.Any(g => g.name == "Slime(Clone)" && g.activeInHierarchy && g.transform.position.x > 2), 10);

        Until(p, () => p.Screen().Contains("SideText: The wind turned!"), 20);
        // When the wind turns, exactly one of the two wind objects is active.
        Assert.True(Active("WindLeft"));
        Assert.False(Active("WindRight"));
        // Both the cut-in text and an active enemy bullet must appear together.
        Until(p, () => p.Screen().Contains("CutInText: Incoming bullets!") && Active("EnemyShot(Clone)"), 10);
        Until(p, () => Active("RollRock(Clone)") || Active("BigRollRock(Clone)"), 20);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void InTheRuinsWaterAndTheNetSlowThePlayerAndThePlatformFalls()
    {
        using var p = Into("Ruins");
        var body = GM.Instance.player.GetComponent<Rigidbody>();
        p.Run("move 1 0 0.4");
        // This is the speed on dry ground after 0.4 s of walking right, the base the later speeds
        // are compared with.
        float free = body.linearVelocity.x;
        Assert.Contains("sound: SE ルアー着水", p.Run("move 1 0 0.5"));
        // In the water the speed falls below 60 % of free speed.
        Assert.True(body.linearVelocity.x < free * 0.6f); // in the water
        p.Run("move -1 0 2");
        Assert.True(PlayerX < -3);
        // Walking left makes the velocity negative, so it is negated before it is compared.
        Assert.True(-body.linearVelocity.x < free * 0.6f); // in the net

        var platform = Engine.AllGameObjects.First(g => g.name == "FallingPlatform" && g.activeInHierarchy);
        // The condition also steps the player left by 0.1, so every check moves the player further
        // onto the platform until it drops below -2.
        Until(p, () => { p.Run("move -1 0 0.1"); return platform.transform.position.y < -2; }, 5);
        // An exact match to -0.75 checks that the platform is back at its resting height.
        Until(p, () => platform.transform.position.y == -0.75f, 5); // back after a while
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
