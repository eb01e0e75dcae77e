using System;
using System.Collections.Generic;
using System.Linq;
using CartoonFX;
using UnityEngine;
using UnityEngine.UI;
using static DataEnum;

// A stage run: the stage select screen, the stages (waves, a boss), the enemies, the pools and their prefabs, the crystal,
// the player's shot and the HUD. The lists below stay open so that other parts can add stages, enemies, pools and effects.
public static partial class SceneBuilder
{
    public static readonly List<StageDataInfo> Stages = new();          // StageSelectUI.stageDataList (order = stage number)
    public static readonly Dictionary<string, EnemyData> Enemies = new(); // by name: "Slime", "Shooter", "Boss"
    public static readonly List<PoolSetting> EffectPools = new();         // PoolManager.poolSettings
    public static readonly List<EnemySetting> EnemyPools = new();         // EnemyPoolManager.poolSettings
    public static readonly List<EnemyAttackPoolSetting> EnemyAttackPools = new(); // EnemyAttackPool.poolSettings
    public static Transform StageHolder;                                  // the pools' parent

    static partial void BuildStage()
    {
        Stages.Clear(); Enemies.Clear(); EffectPools.Clear(); EnemyPools.Clear(); EnemyAttackPools.Clear();
        UnityEngine.Random.InitState(7); // the runs of a test play out the same way every time
        StageHolder = Obj("Pools", Root).transform;

        // the player's numbers: one shot fells a small enemy
        foreach (var c in Characters.Values) c.charaBase.attackPower = 10;

        BuildPools();
        BuildEnemies();
        BuildCrystal();
        BuildPlayerAttack();
        BuildHud();

        // Story stages 0-2: each opens once the one before it is cleared; a wave of small ones, then the boss
        var slime = Enemies["Slime"];
        var shooter = Enemies["Shooter"];
        AddStage("Grassland", "草原", Wave(Group(4, 1.5f, slime, shooter, slime)), BossWave(2));
        AddStage("Forest", "森", Wave(Group(3, 1.5f, slime, slime, shooter, slime)), BossWave(2));
        AddStage("Cave", "洞窟", Wave(Group(3, 1f, shooter, shooter, slime, slime)), BossWave(2));
        Get<EnemyManager>().enemies = Enemies.Values.ToList();
        Set(Get<OP>(), "stageObj", Stages[0].insPrefab); // the opening ends in stage 0

        // the base's buttons hide during a stage and come back with the base; the player stays (it is not part of the base)
        Get<GM>().player.transform.SetParent(Root, false);
        var start = Get<StartManager>();
        var baseObj = ((GameObject[])Get(start, "baseObj")).ToList();
        if (!baseObj.Contains(BaseHUD.gameObject)) baseObj.Add(BaseHUD.gameObject);
        Set(start, "baseObj", baseObj);

        BuildStageSelect();
    }

    // ---- data ----

    public static WaveData Wave(params WaveData.SpawnGroup[] groups)
    {
        var w = Asset<WaveData>("Wave");
        w.spawnGroups = groups.ToList();
        return w;
    }

    /// <summary>The last wave: the boss alone, after the delay (a stage clears when its boss falls).</summary>
    public static WaveData BossWave(float startDelay) => Wave(Group(startDelay, 0, Enemies["Boss"]));

    /// <summary>A group that spawns the given enemies in order at the stage's main point.</summary>
    public static WaveData.SpawnGroup Group(float startDelay, float interval, params EnemyData[] enemies)
    {
        return new WaveData.SpawnGroup
        {
            enemyType = enemies, enemyInsPattern = EnemyInsPattern.Center, count = enemies.Length,
            startDelay = startDelay, interval = interval, gap = true, story = "",
        };
    }

    /// <summary>A Story stage: its data, its prefab (WaveManager, its points, the ground) and its entry in the select list.</summary>
    public static StageDataInfo AddStage(string name, string nameJP, params WaveData[] waves)
    {
        var data = Asset<StageData>(name);
        data.waves = waves.ToList();
        var info = Asset<StageDataInfo>(name);
        info.dataInfoBase = Info(name, nameJP);
        info.stageEdition = StageEdition.Story;
        info.insPrefab = StagePrefab("Stage " + Stages.Count, data);
        Stages.Add(info);
        return info;
    }

    public static GameObject StagePrefab(string name, StageData data)
    {
        var go = Obj(name, Prefabs);
        var ground = Obj("Ground", go.transform, true, "Ground");
        ground.transform.localPosition = new Vector3(0, -1, 15);
        Add<BoxCollider>(ground).size = new Vector3(60, 1, 60); // top at y -0.5, under the feet of the player and the crystal
        var wave = Add<WaveManager>(go);
        wave.currentStage = data;
        Set(wave, "mainPoints", Point("MainPoints", go, 0, 25));
        Set(wave, "startPos", Point("StartPos", go, 0, 20));
        Set(wave, "startPos2", Point("StartPos2", go, 0, 25));
        Set(wave, "crystalPoints", Point("CrystalPoints", go, 0, 0));
        return go;
    }

    static Transform Point(string name, GameObject stage, float x, float z)
    {
        var t = Obj(name, stage.transform).transform;
        t.localPosition = new Vector3(x, 0, z);
        return t;
    }

    public static EnemyData NewEnemy(string name, string nameJP, int id, EnemyType type, int hp, float speed)
    {
        var e = Asset<EnemyData>(name);
        e.enemyId = id;
        e.dataInfoBase = Info(name, nameJP);
        e.enemyType = type;
        e.sprites = new[] { Sprite(name) };
        e.rainbowSprites = new Sprite[0];
        e.maxHP = hp;
        e.moveSpeed = speed;
        e.crystalDamage = 20;
        e.enemyAttack = AttackAttribute.Normal;
        e.specialAttack = AttackAttribute.None;
        e.droppedItems = new[] { new DroppedItem { itemType = ItemType.Exp, value = 40 } };
        Enemies[name] = e;
        return e;
    }

    static void BuildEnemies()
    {
        NewEnemy("Slime", "スライム", 0, EnemyType.Normal, 10, 2f);
        var shooter = NewEnemy("Shooter", "うつスライム", 1, EnemyType.Normal, 10, 2f);
        shooter.attackInterval = 2f;   // stops after 2 s and shoots the crystal
        shooter.attackPower = 5;
        shooter.attackSpeed = 6;
        shooter.attckCount = 2;
        shooter.attackType = AttackType.Burst;
        shooter.droppedItems = new[] { new DroppedItem { itemType = ItemType.Exp, value = 40 }, new DroppedItem { itemType = ItemType.Coin, value = 5 } };
        var boss = NewEnemy("Boss", "ボススライム", 2, EnemyType.Boss, 100, 1.2f);
        boss.charaType = CharaType.Boss;
        boss.droppedItems = new[] { new DroppedItem { itemType = ItemType.Exp, value = 100 }, new DroppedItem { itemType = ItemType.HP, value = 30 } };

        EnemyPools.Add(new EnemySetting { type = EnemyType.Normal, pool = NewPool("Enemies", EnemyPrefab("Slime", "EnemyHP"), 3) });
        EnemyPools.Add(new EnemySetting { type = EnemyType.Boss, pool = NewPool("Bosses", EnemyPrefab("Boss", "BossHP"), 1) });
        Set(Get<EnemyPoolManager>(), "poolSettings", EnemyPools);
    }

    /// <summary>An enemy: a kinematic body the shots and the crystal touch, its sprite, its HP label and its effects.</summary>
    public static GameObject EnemyPrefab(string name, string hpName)
    {
        var go = Obj(name, Prefabs, true, "Enemy");
        var rb = Add<Rigidbody>(go);
        rb.isKinematic = true;
        rb.useGravity = false;
        var box = Add<BoxCollider>(go);
        box.size = new Vector3(1.5f, 1, 1);
        var e = Add<Enemy>(go);
        var sprite = Obj("Sprite", go.transform);
        Set(e, "anime", Anime(sprite, "Idle", "Attack", "Debuff", "DebuffIce", "Die", "Wai", "DogRun", "DogRun2"));
        Set(e, "playerSpriteChange", Add<PlayerSpriteChange>(sprite));
        Set(e, "spritePar", sprite);
        Set(e, "rainbowSprite", Obj("Rainbow", go.transform, false));
        Set(e, "enemySpecialObj", new List<EnemySpecialObj> { new EnemySpecialObj { name = "Mole", spObj = Obj("Mole", go.transform, false) } });
        Set(e, "boxCollider", box);
        var hp = Obj("HP", go.transform);
        Set(e, "hpObj", hp);
        Set(e, "hpText", Text(hpName, hp.transform));
        Set(e, "hpValue", Image("HPBar", hp.transform));
        var voice = Add<AudioSource>(Obj("KnockSound", go.transform));
        voice.clip = new AudioClip { name = "吹っ飛ぶ" };
        Set(e, "audioSource", voice);
        Set(e, "buffEffect", new[] { Obj("Burn", go.transform, false), Obj("Freeze", go.transform, false), Obj("Shock", go.transform, false) });
        return go;
    }

    // ---- pools ----

    public static Pool NewPool(string name, GameObject prefab, int count)
    {
        var pool = Add<Pool>(Obj(name, StageHolder));
        Set(pool, "insObj", prefab);
        pool.insCount = count;
        return pool;
    }

    /// <summary>An effect that hides itself when its clip ends (the pools take it again then).</summary>
    public static GameObject Effect(string name, float length = 0.5f)
    {
        var go = Obj(name, Prefabs);
        Add<AfterEffect>(go);
        Add<Animator>(go).AddState("Play", length, new AnimationEvent { time = length, functionName = "AnimeEnd" });
        return go;
    }

    public static void AddEffect(EffectType type, GameObject prefab, int count = 2)
    {
        EffectPools.Add(new PoolSetting { type = type, pool = NewPool(type + "Pool", prefab, count) });
    }

    static void BuildPools()
    {
        foreach (var t in new[] { EffectType.Hit, EffectType.PlayerDamage, EffectType.BossDes, EffectType.ItemGet, EffectType.MapItemDes,
                                  EffectType.AfterEffect, EffectType.Chest, EffectType.AttackEffect, EffectType.AreaBroken, EffectType.LevelUP,
                                  EffectType.CrystalRecovery, EffectType.BossIns, EffectType.MapBigItemDes })
        {
            AddEffect(t, Effect(t.ToString()));
        }
        foreach (var t in new[] { EffectType.Damage, EffectType.DamageCritical, EffectType.LevelCountText })
        {
            var go = Effect(t.ToString());
            Add<CFXR_ParticleText>(go);
            AddEffect(t, go);
        }
        // the elemental procs (the demo flag keeps them from ever being asked for)
        var bomb = Obj("AttributeBomb", Prefabs);
        var sphere = Add<SphereCollider>(bomb);
        sphere.isTrigger = true;
        Set(Add<AttributeBomb>(bomb), "sphereCollider", sphere);
        Set(bomb.GetComponent<AttributeBomb>(), "itemData", Items["bomb"]);
        AddEffect(EffectType.AttributeBomb, bomb);
        foreach (var (type, attr, itemId) in new[] { (EffectType.AttributeFire, AttackAttribute.Fire, "fire"), (EffectType.AttributeIce, AttackAttribute.Ice, "ice"),
                                                   (EffectType.AttributeThunder, AttackAttribute.Thunder, "thunder") })
        {
            var go = Obj(type.ToString(), Prefabs);
            Add<SphereCollider>(go).isTrigger = true;
            var f = Add<AttributeFire>(go);
            Set(f, "attackAttribute", attr);
            Set(f, "itemData", Items[itemId]);
            Add<Animator>(go).AddState("Play", 1f, new AnimationEvent { time = 1f, functionName = "AnimeHide" });
            AddEffect(type, go);
        }
        Set(Get<PoolManager>(), "poolSettings", EffectPools);

        // the enemies' shots: the normal one and the magma's bomb
        EnemyAttackPools.Add(new EnemyAttackPoolSetting { type = AttackAttribute.Normal, pool = NewPool("EnemyShots", EnemyShot("EnemyShot", AttackAttribute.Normal), 4) });
        EnemyAttackPools.Add(new EnemyAttackPoolSetting { type = AttackAttribute.Bom, pool = NewPool("Bombs", EnemyShot("Bom", AttackAttribute.Bom), 2) });
        Set(Get<EnemyAttackPool>(), "poolSettings", EnemyAttackPools);

        // pickups: exp, coins, healing...
        var item = Obj("Item", Prefabs);
        Add<Rigidbody>(item);
        Add<SphereCollider>(item).radius = 0.25f;
        var it = Add<Item>(item);
        Set(it, "itemSprite", Enum.GetNames(typeof(ItemType)).Select(n => Sprite(n)).ToArray());
        Set(it, "spriteRenderer", Add<SpriteRenderer>(Obj("Sprite", item.transform)));
        var items = Get<ItemManager>();
        Set(items, "insObj", item);
        items.insCount = 6;
        Get<ProjectileManager>();
        Get<EnemyBulletManager>();
    }

    public static GameObject EnemyShot(string name, AttackAttribute attribute)
    {
        var go = Obj(name, Prefabs, true, "EnemyAttack");
        var rb = Add<Rigidbody>(go);
        rb.useGravity = false;
        Add<SphereCollider>(go).isTrigger = true;
        var b = Add<EnemyBullet>(go);
        Set(b, "attribute", attribute);
        Set(b, "rb", rb);
        Set(b, "rotObj", Obj("Rot", go.transform).transform);
        var hp = Obj("HP", Obj("HPRoot", go.transform).transform);
        Set(b, "hpObj", hp);
        Set(b, "hpText", Text("BulletHP", hp.transform));
        Set(b, "hpValue", Image("HPBar", hp.transform));
        return go;
    }

    // ---- the crystal, the player's shot ----

    static void BuildCrystal()
    {
        var go = Obj("Crystal", Prefabs, true, "Crystal");
        Anime(go, "Idle");
        var box = Add<BoxCollider>(go);
        box.isTrigger = true;
        box.size = new Vector3(3, 2, 2);
        var c = Add<Crystal>(go);
        var hp = Obj("HP", go.transform);
        Set(c, "hpObj", hp);
        Set(c, "hpText", Text("CrystalHP", hp.transform));
        var burst = Obj("CrystalBurst", go.transform, false);
        Add<SphereCollider>(burst).isTrigger = true;
        burst.GetComponent<SphereCollider>().radius = 5;
        Set(c, "crystalBurst", Add<CrystalBurst>(burst));
        Set(c, "playerBuffManager", BuffEffects(Obj("Debuff", go.transform)));
        foreach (var data in Crystals.Values) data.insObj = go;
    }

    /// <summary>A PlayerBuffManager whose darkening animation has its clips (the player's and the crystal's).</summary>
    static PlayerBuffManager BuffEffects(GameObject go)
    {
        var b = Add<PlayerBuffManager>(go);
        if (Get(b, "darkAnime") == null) Set(b, "darkAnime", Anime(Obj("Dark", go.transform), "Idle", "Start", "DarkMain", "End"));
        return b;
    }

    static void BuildPlayerAttack()
    {
        var shot = Obj("Shot", Prefabs, true, "PlayerAttack");
        var rb = Add<Rigidbody>(shot);
        rb.useGravity = false;
        Add<BoxCollider>(shot).isTrigger = true; // a box keeps its height as the charge widens the shot
        var p = Add<Projectile>(shot);
        Set(p, "rb", rb);
        Set(p, "spriteRenderer", Add<SpriteRenderer>(Obj("Sprite", shot.transform)));
        Set(p, "rotObj", Obj("Rot", shot.transform).transform);
        var pool = Get<PlayerAttackPool>();
        Set(pool, "poolSettings", new List<PlayerAttackPoolSetting> { new PlayerAttackPoolSetting { type = PlayerAttack.Normal, pool = NewPool("Shots", shot, 4) } });

        // the player aims along +z from a point in front of it; the charge gauge sits over its head
        var player = Get<GM>().player;
        var attack = player.GetComponent<AttackManager>();
        var aim = Obj("Aim", player.transform);
        aim.transform.localPosition = new Vector3(0, 0.5f, 0);
        var rot = Obj("RotPos", aim.transform).transform;
        rot.localPosition = new Vector3(0, 0, 1);
        Set(attack, "rotPos", rot);
        Set(attack, "normalAttack", new AttackPattern { projectilePrefab = PlayerAttack.Normal });
        Set(attack, "chargeGage", Image("ChargeGage", Obj("Charge", player.transform, false).transform));
        BuffEffects(((PlayerBuffManager)Get(player, "playerBuffManager")).gameObject);
    }

    // ---- HUD ----

    static void BuildHud()
    {
        var stage = Get<StageManager>();
        stage.valueTex = Text("Wave", GameHUD);
        stage.maxValueTex = Text("WaveMax", GameHUD);
        stage.loopObj = Obj("Loop", GameHUD, false);
        stage.loopText = Text("LoopCount", stage.loopObj.transform);
        Get<UIManager>().AttackCoolTimeTex = Image("AttackCoolTime", GameHUD);
        var warning = (GameObject)Get(Get<UIManager>(), "warningObj");
        Lang(Text("Label", warning.transform), "ボスが来る！", "WARNING: the boss is coming!");
    }

    // ---- stage select ----

    static void BuildStageSelect()
    {
        var ui = Add<StageSelectUI>(Obj("StageSelectUI", Canvas, false));
        Set(ui, "canvasGroup", Add<CanvasGroup>(ui.gameObject));
        Set(ui, "stageDataList", Stages);
        Set(ui, "parObj", Obj("StageList", ui.transform).transform);
        Button("StageSelectClose", ui.transform, () => ui.UIHide(true), "×");

        // a row: its button, icon, name, description and lock mark
        var row = Obj("StageRow", Prefabs);
        Button("Button", row.transform);
        Image("Icon", row.transform);
        Text("Name", row.transform);
        Text("Info", row.transform);
        Obj("Lock", row.transform);
        Set(ui, "insButton", row);

        // the start check: the chosen stage, the modes, start and back
        var check = Obj("StartCheck", ui.transform, false).transform;
        Set(ui, "startCheckUI", check.gameObject);
        Set(ui, "titleText", Text("StageTitle", check));
        Set(ui, "infoText", Text("StageInfo", check));
        Set(ui, "icon", Image("StageIcon", check));
        var hard = Add<Toggle>(Obj("HardToggle", check, false));
        hard.onValueChanged.AddListener(ui.HardToggle);
        var endless = Add<Toggle>(Obj("EndlessToggle", check, false));
        endless.onValueChanged.AddListener(ui.EndlessToggle);
        Set(ui, "toggles", new[] { hard, endless });
        Set(ui, "gameObjects", new[] { Obj("HardMark", check, false), Obj("EndlessMark", check, false) });
        LangButton("GameStartButton", check, ui.GameStartButton, "出発！", "Start!");
        LangButton("StartCheckBack", check, ui.StartCheckHide, "もどる", "Back");

        LangButton("StageSelectButton", BaseHUD, ui.UIShow, "ステージ", "Stages");
    }
}
