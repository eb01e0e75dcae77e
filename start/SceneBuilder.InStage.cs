using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static DataEnum;

// Inside a stage: the support skill and its cut-ins (J30), the buffs and their HUD icons (J31), candy (J32), chests and
// breakables (J33), the crystal's revive (J34, the battery item), the stage gimmicks (J35) and the Hard start debuff (J36).
// Four stages come after the stage part's: Treasure (chests, breakables), Volcano (start debuff, magma, fire rock, debuff
// timer, Hard-only objects, post-processing), Sky (rocks, bullets, wind, black hole) and Ruins (water, spider net,
// spikes, platforms, neon, background tiles, UV scroll); each ends with the boss. Then Story stages 7-11, plain.
public static partial class SceneBuilder
{
    public static StageDataInfo TreasureStage, VolcanoStage, SkyStage, RuinsStage;

    static partial void BuildInStage()
    {
        BuildCutIn();
        BuildBuffs();
        BuildSupportSkill();
        BuildCandy();
        BuildStageDebuff();
        BuildTreasure();
        BuildVolcano();
        BuildSky();
        BuildRuins();
        BuildLastStages();
        Set(Get<EnemyPoolManager>(), "poolSettings", EnemyPools);
        Set(Get<EnemyAttackPool>(), "poolSettings", EnemyAttackPools);
    }

    public static SideMessageData SideMessage(string name, string jp, string eng, string se = "")
    {
        var d = Asset<SideMessageData>(name);
        d.icon = Sprite(name);
        d.message = jp;
        d.messageEng = eng;
        d.seName = se;
        return d;
    }

    public static CutInData CutIn(string name, string jp, string eng)
    {
        var d = Asset<CutInData>(name);
        d.sprite = Sprite(name);
        d.text = jp;
        d.textEng = eng;
        return d;
    }

    // the stage cut-in: image and text for 2 s (the side message is the extras part's)
    static void BuildCutIn()
    {
        var cut = Get<CutInUI>();
        if (Get(cut, "panel") != null) return;
        var panel = Obj("CutIn", Canvas, false);
        Set(cut, "panel", panel);
        Set(cut, "image", Image("CutInImage", panel.transform));
        Set(cut, "text", Text("CutInText", panel.transform));
    }

    // J31: one BuffEffect per EffectID, and the HUD list of icons with the seconds left
    static void BuildBuffs()
    {
        var settings = new List<BuffSetting>();
        foreach (EffectID id in Enum.GetValues(typeof(EffectID)))
        {
            if (id == EffectID.None) continue;
            string n = id.ToString();
            var e = Asset<BuffEffect>(n);
            e.effectID = id;
            e.icon = Sprite("Buff" + n);
            e.isDebuff = n.StartsWith("De_") || n.StartsWith("Stage");
            bool support = id >= EffectID.Kou && id <= EffectID.Moka && id != EffectID.De_Panic;
            bool candy = id >= EffectID.CandyBlue && id <= EffectID.HeartStar;
            e.buffType = support ? BuffType.Suppot : candy ? BuffType.Candy : BuffType.None;
            e.duration = support ? 10 : candy ? 15 : n.StartsWith("De_") ? 5 : n.StartsWith("Stage") ? 20 : id >= EffectID.Zabuton ? 600 : 10;
            settings.Add(new BuffSetting { effectID = id, effect = e });
        }
        var buffs = Get<BuffManager>();
        Set(buffs, "buffSettings", settings);

        var list = Add<BuffUIListManager>(Obj("BuffList", GameHUD));
        Set(list, "contentParent", list.transform);
        var icon = Obj("BuffIcon", Prefabs);
        var controller = Add<BuffIconController>(icon);
        Set(controller, "iconImage", Image("BuffIconImage", icon.transform));
        Set(controller, "timeText", Text("BuffTime", icon.transform));
        Set(list, "buffIconPrefab", controller);
        Set(buffs, "uiManager", list);
    }

    // J30: the HUD's support button (made by the select part) fires the skill; a cut-in per support with its skip button
    static void BuildSupportSkill()
    {
        var support = Get<SupportManager>();
        var hud = (GameObject)Get(support, "supportObj");
        Add<Image>(hud);
        Add<Button>(hud).onClick.AddListener(support.ButtonTap);
        Set(support, "sideMessageData", SideMessage("SupportReady", "サポートの準備ができた！", "Your support is ready!", "パッ"));

        var lines = new (SupportCharacter who, string jp, string eng)[]
        {
            (SupportCharacter.Kou, "コウ：ショットの威力2倍！", "Kou: shot power x2!"),
            (SupportCharacter.Sae, "サエ：連射！", "Sae: rapid fire!"),
            (SupportCharacter.Gacchan, "ガッチャン：コインと宝箱！", "Gacchan: coins and chests!"),
            (SupportCharacter.Kei, "ケイ：爆弾！", "Kei: bombs!"),
            (SupportCharacter.Shion, "シオン：経験値3倍、クリスタル回復！", "Shion: exp x3, the crystal heals!"),
            (SupportCharacter.Shishyo, "師匠：つらぬけ！", "Shishyo: piercing shots!"),
            (SupportCharacter.Moka, "モカ：30連発！", "Moka: 30 shots!"),
        };
        var cutIns = new List<GameObject>();
        foreach (var (who, jp, eng) in lines)
        {
            var cut = Obj("SupportCutIn" + who, Canvas, false);
            Image("SupportCutInImage", cut.transform).sprite = Supports[who].icon;
            Lang(Text("SupportCutInText", cut.transform), jp, eng);
            var skip = Button("SupportSkip", cut.transform);
            skip.onClick.AddListener(Add<SupportSkipButton>(skip.gameObject).TapButton);
            Lang(Text("Label", skip.transform), "スキップ", "Skip");
            cutIns.Add(cut);
        }
        Set(support, "supportEffect", cutIns);
    }

    // J32: a button per candy on the HUD (hidden while none is held), its count and its message
    static void BuildCandy()
    {
        var names = new (string jp, string eng, string what, string whatEng)[]
        {
            ("青いキャンディ", "Blue candy", "足と連射が速くなる！", "faster steps and shots!"),
            ("赤いキャンディ", "Red candy", "攻撃力アップ！", "more attack!"),
            ("金のキャンディ", "Gold candy", "経験値がキラキラに！", "sparkling exp!"),
            ("ハートスター", "Heart star", "パワー全開！", "full power!"),
            ("おにぎり", "Rice ball", "クリスタルが100回復！", "the crystal heals 100!"),
            ("バナナ", "Banana", "クリスタルが200回復！", "the crystal heals 200!"),
            ("金のリンゴ", "Gold apple", "クリスタルが390回復！", "the crystal heals 390!"),
        };
        var bar = Obj("Candies", GameHUD).transform;
        var entries = new List<CandyManager.GelTextEntry>();
        var messages = new List<SideMessageData>();
        foreach (CandyType t in Enum.GetValues(typeof(CandyType)))
        {
            var (jp, eng, what, whatEng) = names[(int)t];
            var button = Button("Candy" + t, bar);
            var candy = Add<CandyButton>(button.gameObject);
            candy.candyTypeToConsume = t;
            button.onClick.AddListener(candy.OnClickConsume);
            var noItem = Obj("Candy" + t + "NoItem", button.transform, false);
            Lang(Text("Label", noItem.transform), "×", "x");
            entries.Add(new CandyManager.GelTextEntry { type = t, text = Text("Candy" + t + "Count", button.transform), noItem = noItem });
            messages.Add(SideMessage("Candy" + t, jp + "：" + what, eng + ": " + whatEng));
        }
        var manager = Get<CandyManager>();
        Set(manager, "candyTextEntries", entries);
        Set(manager, "sideMessageDatas", messages);
    }

    // J36: the curse's animation, the cut-in of each stage debuff and of a miss; the post-processing and sky of J35
    static void BuildStageDebuff()
    {
        var start = Get<StartManager>();
        var magic = Obj("Magic", Canvas, false);
        Lang(Text("MagicText", magic.transform), "のろいの魔法が…", "A curse is coming...");
        var anime = Add<Animator>(magic);
        anime.AddState("Idle", 3f);
        anime.AddState("Miss", 1f);
        Set(start, "magicAnime", anime);
        Set(start, "volume", Add<Volume>(Obj("PostVolume", Root)));
        Set(start, "profiles", new[] { Asset<VolumeProfile>("BaseProfile"), Asset<VolumeProfile>("VolcanoProfile") });
        Set(start, "distortionObj", Obj("Distortion", Canvas, false));

        var stage = Get<StageManager>();
        stage.cutInData = new List<StageCutINData>
        {
            new StageCutINData { effectID = EffectID.StageIce, cutInData = CutIn("CutInIce", "クリスタルが凍りついた！", "The crystal froze!") },
            new StageCutINData { effectID = EffectID.StageFire, cutInData = CutIn("CutInFire", "クリスタルが燃えている！", "The crystal is burning!") },
            new StageCutINData { effectID = EffectID.StageDark, cutInData = CutIn("CutInDark", "あたりが暗くなった！", "Darkness falls!") },
            new StageCutINData { effectID = EffectID.StageNoNormal, cutInData = CutIn("CutInNoNormal", "チャージ攻撃しか効かない！", "Only charged shots work!") },
            new StageCutINData { effectID = EffectID.StageNoCharge, cutInData = CutIn("CutInNoCharge", "チャージ攻撃が効かない！", "Charged shots don't work!") },
            new StageCutINData { effectID = EffectID.StageSpeedUP, cutInData = CutIn("CutInSpeedUp", "敵が速くなった！", "The enemies speed up!") },
        };
        stage.missCutIN = CutIn("CutInMiss", "のろいをはねかえした！", "The curse missed!");
    }

    /// <summary>A box in a stage prefab at a local position (a trigger unless said otherwise).</summary>
    static GameObject Thing(string name, GameObject stage, Vector3 pos, Vector3 size, string tag = null, bool trigger = true)
    {
        var go = Obj(name, stage.transform, true, tag);
        go.transform.localPosition = pos;
        var box = Add<BoxCollider>(go);
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    static DroppedItem Drop(ItemType type, int value) => new DroppedItem { itemType = type, value = value };

    static ParticleSystem Particles(string name, Transform parent) => Add<ParticleSystem>(Obj(name, parent));

    /// <summary>A calm wave: a few slimes down the middle, one every few seconds.</summary>
    static WaveData Slimes(int count, float delay, float interval)
    {
        return Wave(Group(delay, interval, Enumerable.Repeat(Enemies["Slime"], count).ToArray()));
    }

    // J33: a chest placed on the stage, a breakable rock, a barrel (MapObj), and a chest that rolls in with the wave
    // (and its side chest once SideMenu is bought)
    static void BuildTreasure()
    {
        var chestData = Asset<EnemyData>("Capsule");
        chestData.enemyType = EnemyType.Capsule;
        chestData.dataInfoBase = Info("Capsule", "カプセル");
        var group = Group(16, 0, chestData);
        group.capsuleHP = 20;
        TreasureStage = AddStage("Treasure", "宝の丘", Wave(group), Slimes(2, 10, 3), BossWave(2));
        var stage = TreasureStage.insPrefab;

        Chest(Thing("Chest", stage, new Vector3(0, 0.5f, 9), new Vector3(2, 1, 1), "Chest"), 0, 20, true,
              new[] { Drop(ItemType.CandyBlue, 1), Drop(ItemType.Coin, 3) }, new[] { Drop(ItemType.Exp, 50) });

        var rock = Thing("Rock", stage, new Vector3(5, 0.5f, 9), new Vector3(1.5f, 1, 1), "MapObj");
        var breakable = Add<Breakable>(rock);
        breakable.breakPower = 5;
        Set(breakable, "desObj", rock);
        Set(breakable, "droppedItems", new[] { Drop(ItemType.Coin, 2) });

        var barrel = Thing("Barrel", stage, new Vector3(-5, 0.5f, 9), new Vector3(1.5f, 1, 1), "MapObj");
        var mapObj = Add<MapObj>(barrel);
        mapObj.hp = 25;
        Set(mapObj, "coll", new[] { barrel.GetComponent<BoxCollider>() });
        Set(mapObj, "insPos", Obj("DropPoint", barrel.transform).transform);
        Set(mapObj, "droppedItems", new[] { Drop(ItemType.Exp, 40), Drop(ItemType.HP, 10) });

        var rolling = Obj("Capsule", Prefabs, true, "Chest");
        Add<BoxCollider>(rolling).isTrigger = true;
        var rb = Add<Rigidbody>(rolling);
        rb.isKinematic = true;
        rb.useGravity = false;
        Chest(rolling, 3, 30, false, new[] { Drop(ItemType.Coin, 5), Drop(ItemType.Exp, 40) }, new DroppedItem[0]);
        EnemyPools.Add(new EnemySetting { type = EnemyType.Capsule, pool = NewPool("Capsules", rolling, 1) });

        var side = Obj("SideChest", Prefabs, true, "Chest");
        Add<BoxCollider>(side).isTrigger = true;
        var sideRb = Add<Rigidbody>(side);
        sideRb.isKinematic = true;
        sideRb.useGravity = false;
        Chest(side, 3, 10, true, new[] { Drop(ItemType.CandyRed, 1) }, new DroppedItem[0]);
        Get<StageManager>().sideTable = new[] { new StageManager.SideObjectEntry { prefab = side, weight = 1 } };
    }

    static void Chest(GameObject go, float speed, float hp, bool candy, DroppedItem[] drops, DroppedItem[] luck)
    {
        var c = Add<Capsule>(go);
        Set(c, "moveSpeed", speed);
        Set(c, "hp", hp);
        Set(c, "setStageCapsule", speed == 0);
        Set(c, "candy", candy);
        Set(c, "anime", Anime(Obj("Sprite", go.transform), "Idle", "Open"));
        var hpObj = Obj("HP", go.transform);
        Set(c, "hpObj", hpObj);
        Set(c, "hpText", Text(go.name + "HP", hpObj.transform));
        Set(c, "hpValue", Image("HPBar", hpObj.transform));
        Set(c, "droppedItems", drops);
        Set(c, "luckItem", luck);
    }

    // J35/J36: the Hard start debuff (fire), magma, a fire rock, the debuff timer, Normal/Hard-only objects, post-processing
    static void BuildVolcano()
    {
        // the boss comes after the first eruption (45 s of play): its 80 s delay runs at most twice as fast (while the field is empty)
        VolcanoStage = AddStage("Volcano", "火山", Slimes(3, 8, 4), BossWave(80));
        var stage = VolcanoStage.insPrefab;
        Set(stage.GetComponent<WaveManager>(), "startDebuff", EffectID.StageFire);
        EnemyAttackPools.Add(new EnemyAttackPoolSetting { type = AttackAttribute.Fire, pool = NewPool("FireShots", EnemyShot("FireShot", AttackAttribute.Fire), 3) });

        var magma = Add<StageMagma>(Obj("Magma", stage.transform));
        Set(magma, "insPos", Point("MagmaPoint", stage, 0, 28));
        Set(magma, "effect", new[] { Particles("MagmaSmoke", magma.transform) });
        Set(magma, "cutInData", CutIn("CutInMagma", "マグマが噴き出した！", "Magma erupts!"));

        // the fire rock burns whoever stands in its flame while the flame is up
        var fireRock = Add<FireRock>(Thing("FireRock", stage, new Vector3(-7, 0.5f, 3), new Vector3(1, 1, 1)));
        var flame = Thing("Flame", stage, new Vector3(-7, 0.5f, 3), new Vector3(2, 2, 2));
        flame.SetActive(false);
        var burn = Add<SpikeDamage>(flame);
        Set(burn, "debuffEnum", EffectID.De_Fire);
        Set(fireRock, "collObj", flame);
        Set(fireRock, "effect", Particles("FireRockSmoke", fireRock.transform));
        Set(fireRock, "coolTime", 4f);

        var timer = Add<StageDebuffTimer>(Obj("DebuffTimer", stage.transform));
        Set(timer, "effectIDs", new[] { EffectID.StageDark, EffectID.StageIce });
        Set(timer, "changeTime", 8f);

        var showHide = Add<StageHardShowHide>(Obj("HardShowHide", stage.transform));
        Set(showHide, "normalObj", new[] { Obj("LavaBridge", stage.transform) });
        Set(showHide, "hardObj", new[] { Obj("LavaPillars", stage.transform, false) });

        var post = Add<StageChengePost>(Obj("Post", stage.transform));
        Set(post, "postNum", 1);
        Set(post, "skyBox", SkyBox.Red);
        Set(post, "distortion", true);
    }

    // J35: rolling rocks, bullet volleys, wind that swaps sides and pushes the enemies, and a black hole that bends shots
    static void BuildSky()
    {
        SkyStage = AddStage("Sky", "空の島", Slimes(4, 4, 2.5f), BossWave(2));
        var stage = SkyStage.insPrefab;

        // two kinds of rock: a small one and a big one that takes a stronger shot
        var rockPrefabs = new[] { ("RollRock", 5f, 0.5f), ("BigRollRock", 15f, 1f) }.Select(r =>
        {
            var go = Obj(r.Item1, Prefabs, true, "MapObj");
            Add<Rigidbody>(go);
            Add<SphereCollider>(go).radius = r.Item3;
            var breakable = Add<Breakable>(go);
            breakable.breakPower = r.Item2;
            Set(breakable, "desObj", go);
            Set(breakable, "rollRock", Add<RollRock>(go));
            Set(breakable, "droppedItems", new[] { Drop(ItemType.Exp, 20) });
            return go;
        }).ToArray();
        var rocks = Add<StageRock>(Obj("Rocks", stage.transform));
        Set(rocks, "coolTime", 8f);
        Set(rocks, "insPos", new[] { Point("RockPointL", stage, -3, 26), Point("RockPointR", stage, 3, 26) });
        Set(rocks, "insObj", rockPrefabs);
        Set(rocks, "cutInData", CutIn("CutInRock", "岩が転がってくる！", "Rocks are rolling in!"));

        var bullets = Add<StageBullet>(Obj("Bullets", stage.transform));
        Set(bullets, "coolTime", 6f);
        Set(bullets, "bulletPower", 10f);
        Set(bullets, "insPos", new[] { Point("BulletPointL", stage, -4, 26), Point("BulletPointR", stage, 4, 26) });
        Set(bullets, "attackAttribute", new[] { AttackAttribute.Normal });
        Set(bullets, "cutInData", CutIn("CutInBullet", "弾が飛んでくる！", "Incoming bullets!"));

        var wind = Add<StageWind>(Obj("Wind", stage.transform));
        Set(wind, "changeTime", 10f);
        var zones = new List<GameObject>();
        var clouds = new List<GameObject>();
        foreach (var (side, x) in new[] { ("Right", 1f), ("Left", -1f) })
        {
            var zone = Thing("Wind" + side, stage, new Vector3(0, 0.5f, 19), new Vector3(30, 3, 22));
            var push = Add<WindGimmick>(zone);
            push.useForwardDirection = false;
            push.customDirection = new Vector3(x, 0, 0);
            push.enemy = true;
            zones.Add(zone);
            clouds.Add(Obj("Clouds" + side, stage.transform));
        }
        Set(wind, "gameObjects", zones);
        Set(wind, "cloudPar", clouds);
        Set(wind, "animes", new[] { Anime(Obj("WindArrow", stage.transform), "Right", "Left") });
        Set(wind, "sideMessageData", SideMessage("WindChange", "風向きが変わった！", "The wind turned!", "ルアー着水"));

        var hole = Obj("BlackHole", stage.transform);
        hole.transform.localPosition = new Vector3(-9, 0.5f, 16);
        var sphere = Add<SphereCollider>(hole);
        sphere.isTrigger = true;
        sphere.radius = 5;
        Set(Add<StageBlackhole>(hole), "pullForce", 30f); // stronger than the wind
    }

    // J35/J31: water and a spider net that slow, spikes that poison, a falling and a moving platform, neon signs,
    // background tiles that follow the player and a scrolling river
    static void BuildRuins()
    {
        RuinsStage = AddStage("Ruins", "遺跡", Slimes(10, 40, 1.2f), BossWave(2));
        var stage = RuinsStage.insPrefab;

        var water = Thing("Water", stage, new Vector3(4, 0, 3), new Vector3(3, 2, 3));
        Set(Add<Water>(water), "waterSlowdownFactor", 0.5f);
        var river = Add<FlatKit.UvScroller>(water);
        river.targetMaterial = new Material { name = "River" };
        river.speedX = 0.5f;
        Set(Add<SpiderNet>(Thing("SpiderNet", stage, new Vector3(-4, 0, 3), new Vector3(3, 2, 3))), "waterSlowdownFactor", 0.5f);

        var spikes = Thing("Spikes", stage, new Vector3(9, 0, 3), new Vector3(2, 1, 3));
        var spike = Add<SpikeDamage>(spikes);
        Set(spike, "debuffEnum", EffectID.De_Poison);
        var trap = Add<SpikeTrapController>(spikes);
        trap.spikeAnimator = Add<Animator>(spikes);
        trap.spikeAnimator.AddState("Idle", 1f);
        trap.spikeAnimator.AddState("Attack", 1f, new AnimationEvent { time = 0.1f, functionName = "StartParticle" },
                                                  new AnimationEvent { time = 0.8f, functionName = "TrapEnd" });
        Set(trap, "thornTime", 2f);
        Set(trap, "particle", Particles("SpikeDust", spikes.transform));

        // the platforms lie flush with the ground, left of the net; the falling one has a body that gravity takes
        var falling = Thing("FallingPlatform", stage, new Vector3(-9, -0.75f, 3), new Vector3(2, 0.5f, 3), null, false);
        Add<Rigidbody>(falling).isKinematic = true;
        Add<FallingPlatform>(falling);
        var moving = Thing("MovingPlatform", stage, new Vector3(-14, -0.75f, 3), new Vector3(2, 0.5f, 3), null, false);
        Set(Add<MovingPlatformWithPause>(moving), "moveAmount", new Vector3(-4, 0, 0));

        var neon = Obj("NeonSign", stage.transform);
        Add<MeshRenderer>(neon).material = new Material { name = "NeonPink" };
        Set(Add<StageChangeNeon>(neon), "changeNeonObjs", new[]
        {
            new ChangeNeonObj { meshRenderer = neon.GetComponent<MeshRenderer>(), materials = new[] { new Material { name = "NeonPink" }, new Material { name = "NeonBlue" } } },
        });

        var tiles = Add<FollowPlayerObjects>(Obj("Background", stage.transform));
        tiles.playerTransform = Get<GM>().player.transform;
        tiles.unitSizeZ = 40;
        tiles.backgroundObjects = Enumerable.Range(0, 3).Select(i => Point("BackgroundTile" + i, stage, 0, i * 40)).ToArray();
    }

    // Story stages 7-11 in their plainest form: small ones, then the boss; four waves, so the HUD's counter reaches 2
    static void BuildLastStages()
    {
        foreach (var (name, jp) in new[] { ("Snowfield", "雪原"), ("Desert", "砂漠"), ("Seaside", "海辺"), ("Castle", "お城"), ("Throne", "王の間") })
        {
            AddStage(name, jp, Slimes(2, 2, 1), Wave(Group(2, 1, Enemies["Slime"], Enemies["Shooter"])), Slimes(3, 2, 1), BossWave(2));
        }
    }
}
