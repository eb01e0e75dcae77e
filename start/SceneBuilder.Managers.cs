/*
 * Builds the game's data and hands it to the scene's managers, then builds the player.
 * BuildManagersCore first empties the five public dictionaries and refills them with generated
 * assets for characters, items, crystals, supports and achievements. It wires those values, along
 * with sound clips, NPCs and HUD texts, into manager fields through Get and Set. The fill order
 * matters because later steps look earlier entries up by key and the indexer throws on a missing
 * key. The crystal manager needs the battery item, and the select screens read Items, Crystals and
 * Achievements once these are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static DataEnum;

// The managers that every part saves and loads, the player, and the data they hold: characters, items, crystals,
// supports and achievements (a few of each; the ids and names the code names, placeholders otherwise).
public static partial class SceneBuilder
{
    /// <summary>
    /// Keyed by enum value; the loop below adds one entry for every CharaName member, so any
    /// CharaName can be looked up.
    /// </summary>
    public static readonly Dictionary<CharaName, CharacterData> Characters = new();
    /// <summary>
    /// Keyed by item id, not display name; Item writes with the indexer, so a repeated id replaces
    /// the earlier entry instead of failing.
    /// </summary>
    public static readonly Dictionary<string, ItemData> Items = new();
    public static readonly Dictionary<CrystalType, CrystalData> Crystals = new();
    public static readonly Dictionary<SupportCharacter, SupportData> Supports = new();
    public static readonly Dictionary<string, AchievementData> Achievements = new();

    /// <summary>
    /// Each name becomes an AudioClip that carries only that name, listed in the same order as this
    /// array.
    /// </summary>
    public static readonly string[] SeNames =
    {
        "決定ボタンを押す2", "パパッ", "パッ", "金額表示", "ペタッ", "クイズ不正解2", "爆発1", "ビーム砲チャージ", "ビーム砲2",
        "ステータス治療1", "間抜け5", "間抜け6", "間抜け7", "ルアー着水", "ラッパのファンファーレ", "ビシッとツッコミ2",
        "食べ物をパクッ", "雷魔法4", "警報が鳴る", "火炎魔法2", "氷魔法1", "水をバシャッとかける1", "毒魔法1", "ゴゴゴゴ",
    };
    public static readonly string[] BgmNames = { "キネマティック_01", "キネマティック_02", "Pops_05", "wakuwaku", "Cinema_01" };

    static void BuildManagersCore()
    {
        // Clearing first means the arrays and lists later taken from Values hold only what this
        // build adds, not entries left from an earlier run.
        Characters.Clear(); Items.Clear(); Crystals.Clear(); Supports.Clear(); Achievements.Clear();

        // sound: the two speakers and the clips by name
        var sound = Get<SoundManager>();
        Set(sound, "bgmSource", Add<AudioSource>(Obj("BGM", sound.transform)));
        Set(sound, "seSource", Add<AudioSource>(Obj("SE", sound.transform)));
        Set(sound, "bgmClips", BgmNames.Select(n => new AudioClip { name = n }).ToList());
        Set(sound, "seClips", SeNames.Select(n => new AudioClip { name = n }).ToList());

        // the order of Start matters: CharaManager makes the stat objects that LevelUPItemManager's Start reads
        var chara = Get<CharaManager>();
        // Fresh game data and stage objects are set before any manager below reads them.
        var gameData = Get<GameDataManager>();
        gameData.allData = new DataAllGame();
        gameData.currentStage = new DataGameStage();

        // Asset and sprite names come from the enum text; for example, Cuel gives the asset
        // "Cuel", the select sprite "CuelSelect" and the Japanese name Cuel followed by the
        // suffix.
        foreach (CharaName n in Enum.GetValues(typeof(CharaName)))
        {
            var c = Asset<CharacterData>(n.ToString());
            c.dataInfoBase = Info(n.ToString(), n + "スライム");
            c.charaName = n;
            c.charaBase = new CharaBase
            {
                attackAttribute = AttackAttribute.Normal,
                charaSprite = new[] { Sprite(n + "Select") },
                attackPrefab = PlayerAttack.Normal,
                attackSprites = new[] { Sprite("shot"), Sprite("shot2"), Sprite("shot10") },
            };
            c.stats = new List<StatModifier>();
            // Every character gets the same unlock value of 100.
            c.unlockCoun = 100;
            Characters[n] = c;
        }
        Set(chara, "characterDatas", Characters.Values.ToArray());
        var unlock = Get<CharaUnlockManager>();
        unlock.allCharacters = Characters.Values.ToList();
        // Cuel is the character unlocked from the start; the loop above covers every CharaName, so
        // it is always among allCharacters.
        unlock.initialUnlockedChara = CharaName.Cuel;
        unlock.characterSelectUI = Get<CharacterSelectUI>();

        // items: the eight the code names, the battery, and the ones the item shop names
        Item("bomb", "Bomb Paw", 2, ItemTag.Attack | ItemTag.Special, StatType.Bomb, 1);
        Item("fire", "Fire Ball", 2, ItemTag.Attack, StatType.Fire, 1);
        Item("ice", "Ice Cube", 2, ItemTag.EnemyDebuff, StatType.AttackPower, 1);
        Item("thunder", "Thunder Rod", 3, ItemTag.Attack, StatType.AttackPower, 1);
        Item("angel", "Angel Ring", 4, ItemTag.Special, StatType.Luck, 1);
        Item("handwarmer", "Hand Warmer", 1, ItemTag.Speed, StatType.MoveSpeed, 1);
        Item("blanket", "Warm Blanket", 1, ItemTag.Cristal, StatType.MaxHP, 10);
        Item("wateringcan", "Watering Can", 1, ItemTag.Cristal, StatType.HPRecovery, 1);
        Item("battery", "Battery", 1, ItemTag.Cristal, StatType.MaxHP, 5);
        Item("glove", "Power Glove", 1, ItemTag.Attack, StatType.AttackPower, 2);
        Item("shoes", "Speed Shoes", 1, ItemTag.Speed, StatType.MoveSpeed, 1);
        Item("coinbag", "Coin Bag", 1, ItemTag.Economy, StatType.CoinDrop, 0.05f);
        Item("champion_glove", "Champion Glove", 4, ItemTag.Attack, StatType.AttackPower, 5);
        Item("hero_cape", "Hero Cape", 3, ItemTag.Speed, StatType.MoveSpeed, 2);
        // The shop list is taken after all Item calls, so it holds all fourteen items, including
        // the battery.
        var shop = Get<ActionShopManager>();
        Set(shop, "itemList", Items.Values.ToList());
        Set(shop, "bombItem", Items["bomb"]);
        Set(shop, "fireItem", Items["fire"]);
        Set(shop, "iceItem", Items["ice"]);
        Set(shop, "thunderItem", Items["thunder"]);
        Set(shop, "AngelRing", Items["angel"]);
        Set(shop, "HandWarmer", Items["handwarmer"]);
        Set(shop, "WarmBlanket", Items["blanket"]);
        Set(shop, "WateringCan", Items["wateringcan"]);

        // crystals (their prefabs come with the stage part)
        foreach (CrystalType t in Enum.GetValues(typeof(CrystalType)))
        {
            var c = Asset<CrystalData>(t.ToString());
            c.dataInfoBase = Info(t + " Crystal", t + "クリスタル");
            c.crystalType = t;
            c.icon = Sprite(t + "Crystal");
            c.HP = 100;
            Crystals[t] = c;
        }
        var crystal = Get<CrystalManager>();
        crystal.crystals = Crystals.Values.ToArray();
        // Needs the "battery" entry made by the Item calls above.
        crystal.battery = Items["battery"];

        // supports
        foreach (SupportCharacter s in Enum.GetValues(typeof(SupportCharacter)))
        {
            // None has no data, so Supports never holds a None key.
            if (s == SupportCharacter.None) continue;
            var d = Asset<SupportData>(s.ToString());
            d.supportName = s + "（支援）";
            d.supportNameEng = s.ToString();
            d.supportCharacter = s;
            d.description = s + "の支援スキル";
            d.descriptionEng = s + "'s support skill";
            d.icon = Sprite(s.ToString());
            Supports[s] = d;
        }
        Get<SupportManager>().supportDatas = Supports.Values.ToArray();

        // achievements: the ids the code names
        foreach (var id in new[] { "1", "2", "5", "6", "11", "12", "13", "14", "15", "16", "17", "18", "19", "20", "21", "22", "23",
                                   "100000", "100001", "100002", "100003", "100004", "100005", "100006" })
        {
            var a = Asset<AchievementData>(id);
            a.AchievementID = id;
            a.dataInfoBase = Info("Achievement " + id, "実績" + id);
            a.RewardAmount = 100;
            a.color = Color.white;
            a.achievementType = id.Length > 3 ? AchievementType.Challenge : AchievementType.Total;
            a.stats = new List<AchievementStatModifier>
            {
                new AchievementStatModifier { statType = AchievementStatType.EnemyKill, requiredValue = 10 * id.Length },
            };
            Achievements[id] = a;
        }
        Get<AchievementManager>().AllAchievements = Achievements.Values.ToList();

        // NPCs: the helpers that live in the base (the first four from the start, [4] and [5] later)
        var npcs = new List<CharacterData>();
        // One NPC per support character, in enum order and skipping None, so list positions follow
        // the enum.
        foreach (SupportCharacter s in Enum.GetValues(typeof(SupportCharacter)))
        {
            if (s == SupportCharacter.None) continue;
            var c = Asset<CharacterData>("NPC " + s);
            c.dataInfoBase = Info(s.ToString(), s.ToString());
            c.supportCharacter = s;
            c.charaBase = new CharaBase();
            c.stats = new List<StatModifier>();
            npcs.Add(c);
        }
        var npcManager = Get<NPCManager>();
        npcManager.npc = npcs;
        // Both extra NPC objects are created inactive.
        Set(npcManager, "npcObj", new[] { Obj("NPC4", World, false), Obj("NPC5", World, false) });

        // The coin and kill counters are texts placed on the game HUD.
        Set(Get<CoinManager>(), "coinText", Text("Coin", GameHUD));
        Set(Get<KillManager>(), "killText", Text("Kill", GameHUD));
        // These managers are fetched with nothing set on them here.
        Get<CandyManager>();
        Get<BuffManager>();
        Get<GameTitleManager>();
        Get<SecretInputManager>();
        Get<ShopManager>();
        Get<MaidoShopManager>();
        Get<SlimeShopManager>();
        Get<LevelUPItemManager>();
        Get<StageManager>();
        Get<EnemyManager>();
        Get<MessageManager>();
        Get<SideMessageUI>();
        Get<CutInUI>();

        // Runs last, after GM and the camera's managers are reachable and the data above is
        // filled.
        BuildPlayer();
    }

    /// <summary>
    /// Creates the asset under its display name but stores it under the id. The price is 50 per
    /// tier: Hand Warmer at tier 1 costs 50 and Champion Glove at tier 4 costs 200. The stats list
    /// holds the single given modifier, and the Japanese name is the English name followed by the
    /// tag.
    /// </summary>
    public static ItemData Item(string id, string name, int tier, ItemTag tags, StatType stat, float value)
    {
        var item = Asset<ItemData>(name);
        item.itemID = id;
        item.dataInfoBase = Info(name, name + "（JP）");
        item.tier = tier;
        item.coinCount = 50 * tier;
        item.tags = tags;
        item.stats = new List<StatModifier> { new StatModifier { statType = stat, value = value } };
        Items[id] = item;
        return item;
    }

    /// <summary>The player: a body on the ground, its sprite, its attacks and its buff effects.</summary>
    static void BuildPlayer()
    {
        // Created active, tagged "Player" and placed at (0, 0, 3).
        var go = Obj("Player", World, true, "Player");
        go.transform.position = new Vector3(0, 0, 3);
        var rb = Add<Rigidbody>(go);
        Add<BoxCollider>(go);
        var player = Add<Player>(go);
        // the sprite: each clip shows the colour's two frames by its animation events; Idle and Run loop
        var sprite = Obj("PlayerSprite", go.transform);
        var anime = Add<Animator>(sprite);
        foreach (var state in new[] { "Idle", "Run", "Debuff", "Charge", "Charge2", "Attack", "GameOver", "Wai" })
        {
            // In each one-second clip, the event at 0 shows frame index 0 and the event at 0.5
            // shows index 1.
            anime.AddState(state, state, 1f, state == "Idle" || state == "Run",
                new AnimationEvent { time = 0f, functionName = "ChangeSprite", intParameter = 0 },
                new AnimationEvent { time = 0.5f, functionName = "ChangeSprite", intParameter = 1 });
        }
        Set(player, "anime", anime);
        var change = Add<PlayerSpriteChange>(sprite);
        Set(change, "spriteRenderer", Add<SpriteRenderer>(sprite));
        Set(player, "playerSpriteChange", change);
        Set(player, "attackManager", Add<AttackManager>(go));
        var buffs = Add<PlayerBuffManager>(Obj("Buffs", go.transform));
        Set(player, "playerBuffManager", buffs);
        // Idle and Start loop at one second; End plays once and lasts half a second.
        var dark = Add<Animator>(Obj("Dark", buffs.transform));
        dark.AddState("Idle", "DarkNone", 1f, true);
        dark.AddState("Start", "DarkMain", 1f, true);
        dark.AddState("End", "DarkEnd", 0.5f, false);
        Set(buffs, "darkAnime", dark);
        // GM keeps the Player component, and the camera follows the player's transform.
        Get<GM>().player = player;
        Set(Get<CameraController>(), "target", go.transform);
    }
}
