/*
 * Builds the base's selection screens: the item picker with the HUD item slots, character select,
 * colour change, crystal, support and title pickers. BuildSelect runs one builder for each screen.
 * Each builder either creates a panel or reuses a scene component, sets its fields through Set,
 * makes row prefabs under Prefabs, and adds an opening button to BaseHUD. The builders read the
 * dictionaries filled by BuildManagersCore, for example Items["shoes"], Crystals[Gold] and the
 * achievement ids of the titles, so those must already be filled or the indexers throw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The loadout and the selection screens: the item slots (J10), character select and unlock (J15), colour (J16),
// crystal (J17), support (J18) and title (J19); the base buttons that open them, their row prefabs and their data.
public static partial class SceneBuilder
{
    static partial void BuildSelect()
    {
        BuildLoadout();
        BuildCharaSelect();
        BuildColor();
        BuildCrystalSelect();
        BuildSupportSelect();
        BuildTitleSelect();
    }

    /// <summary>A panel's close button.</summary>
    static void CloseButton(string name, Transform panel, UnityEngine.Events.UnityAction onClick)
    {
        LangButton(name, panel, onClick, "閉じる", "Close");
    }

    /// <summary>A list row prefab: icon, name, description, and a select button carrying the state text.</summary>
    static T Row<T>(string name, string prefix, out Button select) where T : MonoBehaviour
    {
        // The state text is made as a child of the select button, not of the row. For the prefix
        // "Item" the objects are ItemIcon, ItemName, ItemInfo, ItemSelect and ItemState. Callers
        // that have no use for the button pass out _.
        var go = Obj(name, Prefabs);
        var row = Add<T>(go);
        Set(row, "icon", Image(prefix + "Icon", go.transform));
        Set(row, "nameText", Text(prefix + "Name", go.transform));
        Set(row, "info", Text(prefix + "Info", go.transform));
        select = Button(prefix + "Select", go.transform);
        Set(row, "stateText", Text(prefix + "State", select.transform));
        Set(row, "selectButton", select);
        return row;
    }

    // J10: the HUD's five item slots are buttons in the base that open the item picker; the picker lists the bought items with filter tabs.
    static void BuildLoadout()
    {
        var panel = Panel("ActionSelectUI");
        var ui = Add<ActionSelectUI>(panel.gameObject);
        Set(ui, "canvasGroup", panel);
        Set(ui, "charaStatusUI", Get<CharaStatusUI>());
        Lang(Text("Header", panel.transform), "アイテム選択", "Select item");
        Set(ui, "content", Obj("Content", panel.transform).transform);
        Set(ui, "initSprite", Sprite("emptySlot"));

        // the filter tabs; index 0 ("all") is the one Refresh selects
        var filters = new (string name, string jp, string eng, System.Action call)[]
        {
            ("FilterAll", "すべて", "All", ui.AllButton), ("FilterTier", "ティア順", "Tier", ui.TierButton),
            ("FilterAttack", "攻撃", "Attack", ui.AttackButton), ("FilterSpeed", "速さ", "Speed", ui.SpeedButton),
            ("FilterCrystal", "クリスタル", "Crystal", ui.CrystalButton), ("FilterAdd", "追加効果", "Effect", ui.AddButton),
            ("FilterEnemy", "敵", "Enemy", ui.EnemyButton), ("FilterCoinExp", "コイン・経験値", "Coin/Exp", ui.CoinExpButton),
            ("FilterSpecial", "特殊", "Special", ui.SpecialButton),
        };
        var tabs = new Button[filters.Length];
        for (int i = 0; i < filters.Length; i++)
        {
            // Copies the index so each lambda keeps its own value; capturing i directly would give
            // every tab the final value 9, which is filters.Length.
            int n = i;
            var f = filters[i];
            tabs[i] = Button(f.name, panel.transform, () => { ui.ButtonSE(); f.call(); ui.TapButton(n); });
            Lang(Text("Label", tabs[i].transform), f.jp, f.eng);
        }
        Set(ui, "buttons", tabs);
        CloseButton("ActionSelectClose", panel.transform, ui.UIHide);

        // one bought item a row, its background coloured by tier
        var row = Row<ActionSelectItemUI>("ActionSelectItem", "Item", out _);
        Set(row, "bg", Image("BG", row.transform));
        Set(row, "gage", Image("Gage", row.transform));
        // Four colours; the Item calls use tiers 1 to 4.
        Set(row, "colors", new[] { Color.white, new Color(0f, 1f, 0f, 1f), Color.blue, Color.yellow });
        Set(ui, "itemPrefab", row.gameObject);

        // the first row clears the slot
        var init = Obj("ActionSelectInit", Prefabs);
        var initUI = Add<ActionSelectItemUI>(init);
        var clear = Button("ClearSlot", init.transform);
        // Bound to the row's own component by the method name "InitButton", not by a lambda.
        clear.onClick.AddPersistentListener(initUI, "InitButton");
        Lang(Text("Label", clear.transform), "外す", "Remove");
        Set(ui, "itemInitPrefab", init);

        // the slots of the HUD: icon, level and experience of each equipped item; in the base a slot's icon is the button
        // that opens the picker for it
        var hud = Obj("Inventory", GameHUD).transform;
        var slots = new InventoryUI[5];
        var slotIcons = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            // Same index copy as for the tabs, so slot k opens the picker for k, with names
            // numbered from 1: slot 0 is "Inventory1".
            int n = i;
            var go = Obj("Inventory" + (i + 1), hud);
            slots[i] = Add<InventoryUI>(go);
            // The slot button's own Image serves as both the InventoryUI icon and the entry in the
            // picker's icons array.
            slotIcons[i] = Button("InventorySlot" + (i + 1), go.transform, () => ui.TapInventoryButton(n)).GetComponent<Image>();
            Set(slots[i], "icon", slotIcons[i]);
            Set(slots[i], "levelText", Text("Level", go.transform));
            Set(slots[i], "expGage", Image("ExpGage", go.transform));
            // The selection marker starts hidden.
            Set(slots[i], "selectObj", Obj("Selected", go.transform, false));
        }
        Set(ui, "icons", slotIcons);
        var levelUp = Get<LevelUPItemManager>();
        Set(levelUp, "inventoryUIs", slots);
        Set(levelUp, "locked", Sprite("lockedSlot"));
        Set(levelUp, "emptySprite", Sprite("emptySlot"));
        Set(levelUp, "charaStatusUI", Get<CharaStatusUI>());
        // the starting loadout: bought from the first run on, and kept by preset 0
        levelUp.inventorySlots[0] = Items["shoes"];
        levelUp.preset0[0] = "shoes";
    }

    // J15: the character list (one button per CharaUnlockManager.allCharacters), the details and the unlock button.
    static void BuildCharaSelect()
    {
        // Reuses the scene's CharacterSelectUI instead of making a panel, so it needs its own
        // CanvasGroup.
        var ui = Get<CharacterSelectUI>();
        var t = ui.transform;
        Set(ui, "canvasGroup", Add<CanvasGroup>(ui.gameObject));
        Set(ui, "buttonPar", Obj("CharaButtons", t).transform);
        Set(ui, "charaImage", Image("SelectCharaImage", t));
        Set(ui, "charaNameText", Text("SelectCharaName", t));
        Set(ui, "charaInfoText", Text("SelectCharaInfo", t));
        Set(ui, "detailedStatusText", Text("SelectCharaStatus", t));
        ui.unlockButton = Button("UnlockButton", t);
        Lang(Text("Label", ui.unlockButton.transform), "解放する", "Unlock");
        ui.costText = Text("UnlockCost", t);
        CloseButton("CharaSelectClose", t, ui.CharaStatusUIHide);

        var prefab = Obj("CharaButton", Prefabs);
        var button = Add<CharaSelectButtonUI>(prefab);
        button.charaImage = Image("CharaIcon", prefab.transform);
        // The lock overlay and the current-selection marker both start hidden in the prefab.
        button.lockOverlay = Obj("Lock", prefab.transform, false);
        button.nowSelect = Obj("NowSelect", prefab.transform, false);
        button.selectButton = Button("CharaSelect", prefab.transform);
        Set(ui, "unlockCharaButtonPrefab", prefab);

        // Opens the screen from the base HUD.
        LangButton("CharaSelectButton", BaseHUD, ui.CharaStatusUIShow, "キャラ選択", "Characters");
    }

    // J16: the colour button; the stick slime in the base comments on each change.
    static void BuildColor()
    {
        var chara = Get<CharaManager>();
        // Adds one more colour variation to every character, with two sprites named after it; for
        // example, Cuel gets "CuelPink" and "CuelPink2".
        foreach (var c in Characters.Values)
        {
            string n = c.charaName.ToString();
            c.dataInfoBase.colorVariations.Add(new ColorVariation { icons = new[] { Sprite(n + "Pink"), Sprite(n + "Pink2") } });
        }

        // Built inactive and switched on only after its fields are set, so Unity calls its
        // components' Awake with those fields already filled.
        var go = Obj("StickSlime", World, false, "NPC");
        go.transform.position = new Vector3(4, 0, 6);
        var npc = Add<NPC>(go);
        Set(npc, "anime", new[] { Anime(Obj("StickSlimeSprite", go.transform), "Idle", "Hai", "Hatena") });
        var speech = Add<Speech>(Obj("StickSlimeSpeech", go.transform));
        Set(speech, "dialogueText", Text("StickSlimeText", speech.transform));
        Set(npc, "speechObj", speech);
        // An empty array, so the stick slime has no interaction buttons.
        Set(npc, "interactionButton", new GameObject[0]);
        go.SetActive(true);

        Set(chara, "stickSlime", npc);
        // The two lines use SpeechName values Hai and Hatena, which are also state names given to
        // the stick slime's animator above.
        Set(chara, "speechData", new[]
        {
            NpcSpeech("いい色だね！", "Nice colour!", SpeechName.Hai),
            NpcSpeech("似合ってる？", "Does it suit you?", SpeechName.Hatena),
        });

        // Each press calls NextColor.
        LangButton("ColorButton", BaseHUD, chara.NextColor, "色を変える", "Colour");
    }

    // J17: the owned crystals.
    static void BuildCrystalSelect()
    {
        var panel = Panel("CrystalSelectUI");
        var ui = Add<CrystalSelectUI>(panel.gameObject);
        Set(ui, "canvasGroup", panel);
        Set(ui, "charaStatusUI", Get<CharaStatusUI>());
        Lang(Text("Header", panel.transform), "クリスタル選択", "Select crystal");
        Set(ui, "content", Obj("CrystalContent", panel.transform).transform);
        // The row prefab has only the fields set by Row.
        Set(ui, "itemPrefab", Row<CrystalSelectButton>("CrystalRow", "Crystal", out _).gameObject);
        CloseButton("CrystalSelectClose", panel.transform, ui.UIHide);

        var open = LangButton("CrystalButton", BaseHUD, ui.TapButton, "クリスタル", "Crystal");
        // Starts with the Gold crystal's icon; Crystals holds every CrystalType, so the key
        // exists. The same Image is then handed to the UI as its icon.
        open.GetComponent<Image>().sprite = Crystals[CrystalType.Gold].icon;
        Set(ui, "icon", open.GetComponent<Image>());
    }

    // J18: the unlocked support characters, and the support button of the HUD that the choice shows.
    static void BuildSupportSelect()
    {
        var panel = Panel("SupportUI");
        var ui = Add<SupportUI>(panel.gameObject);
        Set(ui, "canvasGroup", panel);
        Set(ui, "charaStatusUI", Get<CharaStatusUI>());
        Lang(Text("Header", panel.transform), "サポート選択", "Select support");
        Set(ui, "content", Obj("SupportContent", panel.transform).transform);
        Set(ui, "itemPrefab", Row<SupportSelectButton>("SupportRow", "Support", out _).gameObject);
        CloseButton("SupportSelectClose", panel.transform, ui.UIHide);

        var open = LangButton("SupportButton", BaseHUD, ui.TapButton, "サポート", "Support");
        // The opener's Image becomes the picker's icon.
        Set(ui, "icon", open.GetComponent<Image>());

        var support = Get<SupportManager>();
        // The HUD support skill starts hidden; its animator has Idle, Charge and Shot states, and
        // the progress image sits inside it.
        var hud = Obj("SupportSkill", GameHUD, false);
        var skill = Add<SupportButton>(hud);
        Set(skill, "anime", Anime(hud, "Idle", "Charge", "Shot"));
        Set(skill, "icon", Image("SupportSkillIcon", hud.transform));
        Set(support, "supportObj", hud);
        Set(support, "supportButton", skill);
        Set(support, "progress", Image("SupportProgress", hud.transform));
    }

    // J19: the titles of claimed achievements; the HUD shows the chosen title's icon.
    static void BuildTitleSelect()
    {
        var ui = Get<GameTitleUI>();
        var t = ui.transform;
        Set(ui, "canvasGroup", Add<CanvasGroup>(ui.gameObject));
        Lang(Text("Header", t), "称号選択", "Select title");
        // Title rows are placed under TitleContent.
        ui.ContentParent = Obj("TitleContent", t).transform;
        ui.noItemSprite = Sprite("noTitle");
        CloseButton("TitleSelectClose", t, ui.UIHide);

        var row = Obj("TitleRow", Prefabs);
        var title = Add<GameTitleButton>(row);
        Set(title, "icon", Image("TitleIcon", row.transform));
        title.titleText = Text("TitleName", row.transform);
        title.InfoText = Text("TitleInfo", row.transform);
        title.ClaimButton = Button("TitleSelect", row.transform);
        Lang(Text("Label", title.ClaimButton.transform), "つける", "Wear");
        Set(title, "selectObj", Obj("TitleSelected", row.transform, false));
        ui.AchievementItemPrefab = row;

        // The "no title" entry has only a clear button, with no icon or texts.
        var none = Obj("TitleNone", Prefabs);
        var noneButton = Add<GameTitleButton>(none);
        noneButton.ClaimButton = Button("TitleClear", none.transform);
        Lang(Text("Label", noneButton.ClaimButton.transform), "称号なし", "No title");
        // Assigned as initButton, separate from the regular row prefab.
        ui.initButton = none;

        // The opener's Image is kept as the screen's icon.
        var open = LangButton("TitleButton", BaseHUD, ui.UIShow, "称号", "Title");
        ui.icon = open.GetComponent<Image>();

        var manager = Get<GameTitleManager>();
        // The HUD title image starts hidden.
        Set(manager, "titleImage", Image("TitleImage", GameHUD, false));
        Set(manager, "charaStatusUI", Get<CharaStatusUI>());
        // Every title is linked to a registered achievement id ("5", "6", "100000", "100001",
        // "100002"); an id missing from Achievements would make TitleData throw.
        Set(manager, "allTitleDataList", new List<GameTitleData>
        {
            TitleData("Title001", "スライムハンター", "Slime Hunter", GameTitleStatType.Slime3000, "5"),
            TitleData("Title002", "会心の達人", "Critical Master", GameTitleStatType.Cri100, "6"),
            TitleData("Title014", "逆転の石", "Reversal", GameTitleStatType.Reversal, "100000"),
            TitleData("Title015", "ミニマリスト", "Minimalist", GameTitleStatType.Minimalist, "100001"),
            TitleData("Title016", "オーバードライブ", "Overdrive", GameTitleStatType.Overdrive, "100002"),
        });
    }

    /// <summary>
    /// Passes the English name first and the Japanese name second, the same order as the other Info
    /// calls. Achievements is indexed directly, so an unknown achievement id throws
    /// KeyNotFoundException.
    /// </summary>
    static GameTitleData TitleData(string id, string jp, string eng, GameTitleStatType stat, string achievement)
    {
        var d = Asset<GameTitleData>(id);
        d.titleID = id;
        d.dataInfoBase = Info(eng, jp);
        d.statType = stat;
        d.achievementData = Achievements[achievement];
        return d;
    }
}
