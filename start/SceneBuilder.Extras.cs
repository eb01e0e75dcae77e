/*
 * Builds the base's extra screens and objects, one builder per feature, run in a fixed order by
 * BuildExtras. Each builder makes GameObjects under the shared holders (Prefabs, BaseHUD, GameHUD,
 * Canvas, World) and hands them to the matching manager fetched with Get<T>. Set and Get take the
 * target's field name as a string, so those strings must match the field names in the receiving
 * classes. BuildAchievements edits the shared Achievements dictionary before copying its values
 * into AchievementManager. BuildStory appends to TalkUI's own talkEntry list rather than replacing
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The base's extras: achievements, the encyclopedia, the NPCs and their speech, the story talks and their replay, the
// credits, the tutorial, the secret codes, the minimap zoom and the message popups.
public static partial class SceneBuilder
{
    static partial void BuildExtras()
    {
        BuildAchievements();
        BuildData();
        BuildNpcs();
        BuildStory();
        BuildTutorial();
        BuildSecretCodes();
        BuildMiniMap();
        BuildMessages();
    }

    /// <summary>J40: the achievement list, its filter tabs and claimable rows.</summary>
    static void BuildAchievements()
    {
        // the two that open encyclopedia categories, and one of each type the filter tabs pick
        Unlocks("11", AchievementStatType.StageEdition, 1, StageEdition.Story, 1);
        // Unlocks indexes the dictionary, so "11" and "12" must already be in Achievements; a
        // missing key throws KeyNotFoundException instead of adding an entry.
        Unlocks("12", AchievementStatType.StageEdition, 1, StageEdition.Story, 2);
        // Set after Unlocks, which leaves RewardAmount as it was, so only "12" gets 200.
        Achievements["12"].RewardAmount = 200;
        // Extra stores its result under the id, so an existing "24" or "25" entry is replaced, not
        // merged.
        Extra("24", AchievementType.Run, AchievementStatType.BestEnemyKill, 100);
        Extra("25", AchievementType.Title, AchievementStatType.KingKillKing, 1);
        // Copied only after every edit above so the manager sees them; the order follows
        // dictionary enumeration, not the ids.
        Get<AchievementManager>().AllAchievements = Achievements.Values.ToList();

        // A row template kept under Prefabs; the list gets it as AchievementItemPrefab, with
        // ContentParent as the place for rows.
        var row = Obj("Achievement", Prefabs);
        var item = Add<AchievementItemUI>(row);
        item.bg = Add<Image>(row);
        item.typeTex = Image("Type", row.transform);
        item.typeText = Text("TypeText", row.transform);
        item.InfoText = Text("InfoText", row.transform);
        item.ItemCountText = Text("Reward", row.transform);
        item.ClaimButton = Button("ClaimButton", row.transform);
        Lang(Text("Label", item.ClaimButton.transform), "受け取る", "Claim");
        item.CheckMark = Obj("CheckMark", row.transform, false);
        Lang(Text("Label", item.CheckMark.transform), "受け取り済み", "Claimed");
        item.lockObj = Obj("Lock", row.transform, false);
        Lang(Text("Label", item.lockObj.transform), "未達成", "Locked");
        // Enum.GetNames returns names by underlying value, so index k holds the sprite of the k-th
        // AchievementType value; each type needs a sprite named exactly like it.
        Set(item, "typeTextures", Enum.GetNames(typeof(AchievementType)).Select(n => Sprite(n)).ToArray());

        var panel = Panel("AchievementListUI");
        var list = Add<AchievementListUI>(panel.gameObject);
        Set(list, "canvasGroup", panel);
        list.AchievementItemPrefab = row;
        list.ContentParent = Obj("Content", panel.transform).transform;
        Lang(Text("Title", panel.transform), "実績", "Achievements");
        var toggle = Add<Toggle>(Obj("HideClaimed", panel.transform));
        toggle.onValueChanged.AddListener(list.ChangeTggle);
        Set(list, "tggleText", Text("Label", toggle.transform));
        var title = Obj("TitleFilter", panel.transform, false);
        Set(list, "titleObj", title);
        var tabs = new List<Button>();
        // n is read before the Add, so each tab passes its own index to TapButton and that index
        // matches its slot in the buttons list: AllTab 0, RunTab 1, and so on up to TitleTab 5.
        // The filter runs before TapButton.
        void Tab(string name, Transform parent, Action filter, string jp, string eng)
        {
            int n = tabs.Count;
            var b = Button(name, parent, () => { filter(); list.TapButton(n); });
            Lang(Text("Label", b.transform), jp, eng);
            tabs.Add(b);
        }
        Tab("AllTab", panel.transform, list.AllShowButton, "すべて", "All");
        Tab("RunTab", panel.transform, list.RunButton, "1ラン", "Run");
        Tab("TotalTab", panel.transform, list.TotalButton, "累計", "Total");
        Tab("NewTab", panel.transform, list.NewButton, "新要素", "New");
        Tab("ChallengeTab", panel.transform, list.ChallengeButton, "チャレンジ", "Challenge");
        // Parented under TitleFilter, which starts inactive, so this tab shows only while that
        // object is active; its index is still 5.
        Tab("TitleTab", title.transform, list.TitleButton, "称号", "Title");
        Set(list, "buttons", tabs);
        LangButton("AchievementClose", panel.transform, list.AchiUIHide, "閉じる", "Close");
        LangButton("AchievementButton", BaseHUD, list.AchiUIShow, "実績", "Achievements");
    }

    /// <summary>
    /// Turns an existing entry into an Unlock achievement whose stats are replaced by a single
    /// modifier; stage 0 is the default when no stage is given.
    /// </summary>
    static void Unlocks(string id, AchievementStatType stat, float value, StageEdition edition = StageEdition.Story, int stage = 0)
    {
        var a = Achievements[id];
        a.achievementType = AchievementType.Unlock;
        a.stats = new List<AchievementStatModifier>
        {
            new AchievementStatModifier { statType = stat, requiredValue = value, stageEdition = edition, stageNum = stage },
        };
    }

    static void Extra(string id, AchievementType type, AchievementStatType stat, float value)
    {
        // Fills every field the achievement list reads, with a reward of 300 and a white colour,
        // then stores it under its id.
        var a = Asset<AchievementData>(id);
        a.AchievementID = id;
        a.dataInfoBase = Info("Achievement " + id, "実績" + id);
        a.RewardAmount = 300;
        a.color = Color.white;
        a.achievementType = type;
        a.stats = new List<AchievementStatModifier> { new AchievementStatModifier { statType = stat, requiredValue = value } };
        Achievements[id] = a;
    }

    /// <summary>J41: the data screen, its categories and the entry list.</summary>
    static void BuildData()
    {
        var panel = Panel("DataUI");
        var data = Add<DataUI>(panel.gameObject);
        Set(data, "canvasGroup", panel);
        // Eighteen newline-separated labels per language; both strings need the same count and
        // order so either language lines up with the same values.
        Lang(Text("DataLabels", panel.transform),
            "プレイ時間\nレベルアップ\n経験値\n獲得コイン\n使用コイン\n倒した敵\n最大チャージ\nチャージ攻撃\nサポート\n宝箱\n壊したもの\n"
            + "総ダメージ\n最大総ダメージ\nヒット\nクリティカル\nクリティカル率\n最高DPS\n最高瞬間DPS",
            "Play time\nLevel ups\nExp\nCoins got\nCoins used\nEnemies defeated\nBest charge\nCharge attacks\nSupports\nChests\n"
            + "Objects broken\nTotal damage\nBest total damage\nHits\nCritical hits\nCritical rate\nBest DPS\nBest peak DPS");
        Set(data, "tMP_Text", Text("DataText", panel.transform));

        var infoPanel = Panel("CharaInfoDataUI", panel.transform);
        var info = Add<CharaInfoDataUI>(infoPanel.gameObject);
        Set(info, "canvasGroup", infoPanel);
        Set(info, "nameText", Text("EntryName", infoPanel.transform));
        Set(info, "infoText", Text("EntryInfo", infoPanel.transform));
        Set(info, "dataText", Text("EntryData", infoPanel.transform));
        Set(info, "parObj", Obj("Entries", infoPanel.transform).transform);
        // A template for the entry buttons, kept under Prefabs and given to CharaInfoDataUI as
        // insButton.
        var entry = Obj("Entry", Prefabs);
        Add<Image>(entry);
        Add<Button>(entry);
        Set(info, "insButton", entry);
        Set(info, "rainbow", Sprite("rainbowButton"));
        Set(info, "charaImage", Image("EntryImage", infoPanel.transform));
        Set(info, "rainbowBG", Image("RainbowBG", infoPanel.transform, false));
        // Three sprites in the order rainbow0, rainbow1, rainbow2.
        Set(info, "rainbowSprite", new[] { Sprite("rainbow0"), Sprite("rainbow1"), Sprite("rainbow2") });
        LangButton("EntryBack", infoPanel.transform, info.UIHide, "戻る", "Back");
        Set(data, "charaInfoDataUI", info);

        // The button is returned so the item and enemy buttons can also be handed to DataUI.
        Button Category(string name, Action onClick, string jp, string eng)
        {
            var b = Button(name, panel.transform, () => onClick());
            Lang(Text("Label", b.transform), jp, eng);
            return b;
        }
        Category("DataFriends", data.CharaButton, "なかま", "Friends");
        Category("DataCharas", data.CuelButton, "キャラ", "Characters");
        Category("DataCrystals", data.CrystalButton, "クリスタル", "Crystals");
        Set(data, "itemButton", Category("DataItems", data.ItemButton, "アイテム", "Items"));
        // Order matters: index 0 is the enemies button and index 1 the bosses button.
        Set(data, "enemyButton", new[] { Category("DataEnemies", data.EnemyButton, "てき", "Enemies"), Category("DataBosses", data.BossButton, "ボス", "Bosses") });
        LangButton("DataClose", panel.transform, data.UIHide, "閉じる", "Close");
        LangButton("DataButton", BaseHUD, data.UIShow, "図鑑", "Data");
    }

    /// <summary>J42: the base's NPCs: a trigger around each, a speech bubble, a talk button shown while the player is near.</summary>
    static void BuildNpcs()
    {
        // Tagged Ground; with a height of 1 at y = -1, its top is at y = -0.5, and its 10-deep box
        // spans z from -2 to 8, around the NPCs at z = 3.
        var ground = Obj("BaseGround", World, true, "Ground");
        ground.transform.position = new Vector3(0, -1, 3);
        Add<BoxCollider>(ground).size = new Vector3(100, 1, 10);

        // AttackManager.Start hides the charge gauge's parent: without a holder of its own that would be the player
        var attack = Get<GM>().player.GetComponent<AttackManager>();
        // Only when no gauge is set yet, so one that was already assigned is kept.
        if (Get(attack, "chargeGage") == null)
        {
            // The gauge gets its own ChargeGauge holder, so hiding the gauge's parent hides only
            // that holder.
            Set(attack, "chargeGage", Image("ChargeGage", Obj("ChargeGauge", attack.transform).transform));
        }

        var manager = Get<NPCManager>();
        var holders = (GameObject[])Get(manager, "npcObj");
        var npcs = new List<NPC>();
        // manager.npc needs at least six entries and npcObj at least two: NPCs 0-3 go under World,
        // and NPCs 4 and 5 under holders[0] and holders[1].
        for (int i = 0; i < 6; i++)
        {
            var s = manager.npc[i].supportCharacter;
            // Created inactive and switched on only once fully wired, so the NPC's Awake and
            // OnEnable see every field set.
            var go = Obj("NPC " + s, i < 4 ? World : holders[i - 4].transform, false, "NPC");
            // Alternating sides, spaced 6 apart: i = 0 to 5 give x = 3, -3, 9, -9, 15, -15 (i / 2
            // is integer division). This is a world position, even under a holder.
            go.transform.position = new Vector3((i % 2 == 0 ? 1 : -1) * (3 + 6 * (i / 2)), 0, 3);
            var trigger = Add<BoxCollider>(go);
            trigger.isTrigger = true;
            trigger.size = new Vector3(2, 2, 2);
            var npc = Add<NPC>(go);
            Set(npc, "charaNum", i);
            // One animator with a state for every SpeechName name.
            Set(npc, "anime", new[] { Anime(Obj("Sprite", go.transform), Enum.GetNames(typeof(SpeechName))) });
            var bubble = Obj("Speech", go.transform, false);
            Set(Add<Speech>(bubble), "dialogueText", Text("SpeechText", bubble.transform));
            Set(npc, "speechObj", bubble.GetComponent<Speech>());
            var talk = Button("TalkButton", go.transform, manager.TalkButton);
            Lang(Text("Label", talk.transform), "はなす", "Talk");
            Set(npc, "interactionButton", new[] { talk.gameObject });
            // The second line carries a stage-clear condition for stage 1; the first has none.
            Set(npc, "speechDatas", new[]
            {
                NpcSpeech(s + "こんにちは！" + s + "だよ", "Hi! I'm " + s + ".", SpeechName.Hai),
                NpcSpeech("ストーリー1クリアおめでとう！", "You cleared Story 1!", SpeechName.Odoroki,
                    new SpeechStatModifier { statType = SpeechStatType.TargetStageClear, stageNum = 1, requiredValue = 1 }),
            });
            go.SetActive(true);
            npcs.Add(npc);
        }
        Set(manager, "nPCs", npcs);
    }

    /// <summary>J43, J44: the story talks, their replay screen and the credits an ending talk starts.</summary>
    static void BuildStory()
    {
        var talk = Get<TalkUI>();
        // The list is TalkUI's own, so the entries below are added to whatever it already holds.
        var entries = (List<TalkDataSO>)Get(talk, "talkEntry");
        // Sets the priority, appends, and returns the asset so a caller can set more on it, as the
        // ending does with endRoll.
        TalkDataSO Entry(TalkDataSO so, int priority)
        {
            so.Priority = priority;
            entries.Add(so);
            return so;
        }
        Entry(Talk("Story1", 2, ConditionType.StageClear, 1), 1);
        Entry(Talk("Story2", 2, ConditionType.StageClear, 2), 2);
        Entry(Talk("Color", 1, ConditionType.SecretColor), 5);
        Entry(Talk("King", 1, ConditionType.SecretKing), 6);
        Entry(Talk("Ending", 1, ConditionType.StageClear, 11), 10).endRoll = true; // after the last Story stage

        var panel = Panel("StoryUI");
        var story = Add<StoryUI>(panel.gameObject);
        Set(story, "canvasGroup", panel);
        Lang(Text("Title", panel.transform), "ストーリー", "Story");
        Set(story, "insPar", Obj("Stories", panel.transform).transform);
        var row = Obj("StoryRow", Prefabs);
        // No listener is added here, so the row's button does nothing until one is attached.
        LangButton("Button", row.transform, null, "みる", "Watch");
        Text("Name", row.transform);
        Text("Info", row.transform);
        Image("Icon", row.transform);
        Backdrop(Obj("Lock", row.transform)); // over the row: a locked story takes no click
        Set(story, "buttonPrefab", row);
        LangButton("StoryClose", panel.transform, story.UIHide, "閉じる", "Close");
        LangButton("StoryButton", BaseHUD, story.UIShow, "ストーリー", "Story");

        // the credits roll on unscaled time (the game is paused meanwhile) and end by themselves
        var credits = Obj("Credits", Canvas, false);
        var roll = Add<Animator>(credits);
        roll.updateMode = AnimatorUpdateMode.UnscaledTime;
        roll.AddState("Idle", 1f);
        // Ending and Omake each call Skip when their clip ends, at 20 s and 25 s; Idle has no
        // event.
        roll.AddState("Ending", 20f, new AnimationEvent { time = 20f, functionName = "Skip" });
        roll.AddState("Omake", 25f, new AnimationEvent { time = 25f, functionName = "Skip" });
        var scroller = Add<CreditScroller>(credits);
        Set(scroller, "anime", roll);
        Lang(Text("Staff", credits.transform), "スタッフ", "Staff");
        Set(scroller, "tMP_Text", Text("CreditData", credits.transform));
        Set(scroller, "tMP_Text2", Text("CreditData2", credits.transform));
        LangButton("CreditSkipButton", credits.transform, scroller.Skip, "スキップ", "Skip");
        Set(talk, "creditScroller", scroller);

        // Expects UIManager's endrollButton to already be set; the image, button and label are
        // added to that object.
        var endroll = (GameObject)Get(Get<UIManager>(), "endrollButton");
        Add<Image>(endroll);
        Add<Button>(endroll).onClick.AddListener(scroller.Show);
        Lang(Text("Label", endroll.transform), "エンドロール", "Credits");
    }

    /// <summary>J45: the tutorial's list and its pages.</summary>
    static void BuildTutorial()
    {
        var panel = Panel("TutoUI");
        var tuto = Add<TutoUI>(panel.gameObject);
        Set(tuto, "canvasGroup", panel);
        Lang(Text("Title", panel.transform), "あそびかた", "How to play");
        string[][] pages =
        {
            new[] { "いどう", "Move", "スティックで左右にうごく", "Move left and right with the stick." },
            new[] { "こうげき", "Attack", "おしっぱなしでチャージこうげき", "Hold to charge an attack." },
            new[] { "アイテム", "Items", "1〜5キーでアイテムをえらぶ", "Pick an item slot with keys 1 to 5." },
        };
        // Filled only after the buttons exist; the click lambdas read all[n] when clicked, so a
        // late fill still works.
        var all = new List<GameObject>();
        for (int i = 0; i < pages.Length; i++)
        {
            // A copy of i, because a for loop's variable is shared by every lambda; without it,
            // each button would see i = 3 and go out of range.
            int n = i;
            // Opens the info view, then that page: Tuto2 has n = 1 and shows all[1], TutoPage2.
            var b = Button("Tuto" + (i + 1), panel.transform, () => { tuto.InfoShow(); all[n].SetActive(true); });
            Lang(Text("Label", b.transform), pages[i][0], pages[i][1]);
        }
        var info = Backdrop(Obj("TutoInfo", panel.transform, false)).gameObject; // an open page covers the list
        Set(tuto, "infoObj", info);
        foreach (var page in pages)
        {
            // all.Count + 1 is read before the Add, so the pages are named TutoPage1 to TutoPage3,
            // in the same order as the buttons.
            var go = Obj("TutoPage" + (all.Count + 1), info.transform, false);
            Lang(Text("PageText", go.transform), page[2], page[3]);
            all.Add(go);
        }
        Set(tuto, "allInfoObj", all);
        LangButton("TutoBack", info.transform, tuto.InfoBack, "戻る", "Back");
        LangButton("TutoClose", panel.transform, tuto.UIHide, "閉じる", "Close");
        LangButton("TutorialButton", BaseHUD, tuto.UIShow, "あそびかた", "Tutorial");
    }

    /// <summary>J46: the codes typed with the slot keys in the base (slot 0 is key 1).</summary>
    static void BuildSecretCodes()
    {
        // Each code is an asset whose key sequence, reward, coins and messages are written by
        // field name.
        SecretCodeDefinition Code(string name, SecretReward reward, int coins, string jp, string eng, params int[] keys)
        {
            var c = Asset<SecretCodeDefinition>(name);
            Set(c, "codeName", name);
            Set(c, "sequence", keys.ToList());
            Set(c, "secretReward", reward);
            Set(c, "rewardCoins", coins);
            Set(c, "jpText", jp);
            Set(c, "engText", eng);
            return c;
        }
        // Sequences use slot indices: SecretColor's 4, 3, 4, 3, 2 is typed as keys 5, 4, 5, 4, 3.
        Set(Get<SecretInputManager>(), "codes", new List<SecretCodeDefinition>
        {
            Code("SecretCoin", SecretReward.Coin, 500, "", "", 0, 1, 0, 1, 2),
            Code("SecretColor", SecretReward.Color, 0, "いろがえができるようになった！", "Colour variations unlocked!", 4, 3, 4, 3, 2),
            Code("SecretKing", SecretReward.King, 0, "キングがつかえるようになった！", "The King can now be played!", 2, 2, 4, 4, 0),
        });
    }

    /// <summary>J47: the minimap camera above the player and its zoom buttons, pressed and released by the pointer.</summary>
    static void BuildMiniMap()
    {
        // A child of the player, 50 units above it, so the minimap camera moves with the player.
        var cam = Obj("MiniCamera", Get<GM>().player.transform, true, "MiniCamera");
        cam.transform.localPosition = new Vector3(0, 50, 0);
        Add<Camera>(cam).orthographicSize = 40;
        var map = Obj("MiniMap", GameHUD);
        Image("MiniMapImage", map.transform);
        var mini = Add<MiniCamera>(map);
        // Zoom acts on press and release rather than on click, so holding a button keeps zooming
        // until the pointer comes up.
        Pointer(Button("MapPlus", map.transform, null, "+"), mini.PlusButtonDown, mini.PlusButtonUP);
        Pointer(Button("MapMinus", map.transform, null, "-"), mini.MinusButtonDown, mini.MinusButtonUP);
    }

    /// <summary>What the pointer's going down and coming up on the button call (an EventTrigger), so that it can be held.</summary>
    static void Pointer(Button button, UnityAction down, UnityAction up)
    {
        var trigger = Add<EventTrigger>(button.gameObject);
        // One EventTrigger entry per event type: down for PointerDown and up for PointerUp.
        foreach (var (type, call) in new[] { (EventTriggerType.PointerDown, down), (EventTriggerType.PointerUp, up) })
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(call);
            trigger.triggers.Add(entry);
        }
    }

    /// <summary>J48: the centre message (its Show clip shows the text, then hides it), the side popup and the hidden cursor.</summary>
    static void BuildMessages()
    {
        var message = Get<MessageManager>();
        var box = Obj("MessageBox", Canvas);
        var anime = Add<Animator>(box);
        anime.updateMode = AnimatorUpdateMode.UnscaledTime; // it shows in the shops, which pause the game
        anime.AddState("Idle", 1f);
        anime.AddState("Show", 2f);
        anime.ShowWhilePlaying("Show", "Message");
        Set(message, "anime", anime);
        var text = Text("Message", box.transform);
        // Starts hidden; the Show state is what brings it up.
        text.gameObject.SetActive(false);
        Set(message, "textMeshProUGUI", text);

        var side = Get<SideMessageUI>();
        // The side popup starts inactive and is given to SideMessageUI, together with its icon and
        // text.
        var obj = Obj("SideMessage", Canvas, false);
        Set(side, "obj", obj);
        Set(side, "image", Image("SideIcon", obj.transform));
        Set(side, "message", Text("SideText", obj.transform));
        Get<CursorHider>();
    }
}
