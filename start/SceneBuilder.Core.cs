/*
 * Builds the core scene objects and hands them to GM, UIManager, TalkUI and StartManager. These
 * are the input actions, the world root, the title and base canvases, the screens several parts
 * share, and the opening animation with its talk. BuildOverlays adds the talk window, the fade and
 * the logo. Talk, Info, NpcSpeech and Lang make the placeholder assets and labels these use, each
 * with a Japanese and an English string, so text shows under either language setting.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// The title, the opening, the fade and logo, the talk window, sound and saving: what boot, Start, back to title and quit use.
public static partial class SceneBuilder
{
    public static Transform TitleUI;  // GM.title[]
    public static Transform BaseHUD;  // GM.normal[]: the base's buttons; each part adds the buttons that open its screens
    public static Transform GameHUD;  // GM.opUI[]: the counters and gauges hidden during the opening
    public static Transform World;    // the base's world objects (StartManager.baseObj)

    /// <summary>
    /// Each name becomes an action in the asset built in BuildCore. Runner's hold checks this list,
    /// ignoring case, to tell a held action from a held button.
    /// </summary>
    public static readonly string[] ActionNames =
    {
        "Esc", "Movement", "Look", "LeftCtrl", "MouseWheel", "E", "Alt", "R", "T", "MouseLeft", "MouseCenter", "MouseRight",
        "Run", "Jump", "Tab", "Q", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9",
    };

    static void BuildCore()
    {
        var gm = Get<GM>();
        var ui = Get<UIManager>();
        Get<SaveLoadManager>();

        var actions = ScriptableObject.CreateInstance<InputActionAsset>();
        foreach (var a in ActionNames) actions.AddAction(a);

        World = Obj("World", Root).transform;
        TitleUI = Obj("Title", Canvas).transform;
        Lang(Text("TitleLogo", TitleUI), "タイトル", "Title");
        LangButton("StartButton", TitleUI, gm.StartButton, "スタート", "Start");
        var quit = Button("QuitButton", TitleUI, gm.QuitButton);
        // The quit button starts inactive, and Runner only finds controls active in the hierarchy,
        // so clicking QuitButton prints "no button" until something shows it.
        quit.gameObject.SetActive(false);
        Lang(Text("Label", quit.transform), "ゲーム終了", "Quit");
        BaseHUD = Obj("Base", Canvas, false).transform;
        LangButton("BackTitleButton", BaseHUD, gm.BackTitle, "タイトルへ", "Title");
        GameHUD = Obj("HUD", Canvas, false).transform;
        var op = Obj("OP", World, false);

        // This must be in place before any frame runs, because SoundManager.Update and
        // CutInUI.Show read it through GM.
        gm.systemData = new SystemData();
        gm.NowState = GM.StateGame.Title;
        gm.charaName = CharaName.Cuel;
        gm.actions = actions;
        gm.cameraController = Get<CameraController>();
        Set(gm, "op", op);
        Set(gm, "normal", new[] { BaseHUD.gameObject });
        Set(gm, "opUI", new[] { GameHUD.gameObject });
        Set(gm, "title", new[] { TitleUI.gameObject });
        Set(gm, "quitButton", quit.gameObject);
        Set(gm, "loadEffect", new GameObject[0]);

        // the screens that several parts call; each part wires its own
        var status = Add<CharaStatusUI>(Backdrop(Obj("CharaStatusUI", Canvas, false)).gameObject);
        Set(ui, "charaStatusUI", status);
        Set(status, "canvasGroup", Add<CanvasGroup>(status.gameObject));
        Set(status, "plusMinusObj", new[] { Obj("Plus", status.transform), Obj("Minus", status.transform, false) });
        // Five images, Slot1 to Slot5, go to the status screen's icons array in that order.
        var slots = new Image[5];
        for (int i = 0; i < 5; i++) slots[i] = Image("Slot" + (i + 1), status.transform);
        Set(status, "icons", slots);
        var presets = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            // The copy gives each lambda its own index. Capturing the loop variable would make all
            // three buttons call ChangePreset(3), its value after the loop.
            int n = i;
            presets[i] = Button("Preset" + (i + 1), status.transform, () => status.ChangePreset(n), (i + 1).ToString());
        }
        Set(status, "preset", presets);
        Set(status, "gameTitleUI", Add<GameTitleUI>(Backdrop(Obj("GameTitleUI", Canvas, false)).gameObject));
        Set(ui, "resultUI", Add<ResultUI>(Obj("ResultUI", Canvas, false)));
        Add<OptionUI>(Backdrop(Obj("OptionUI", Canvas, false)).gameObject);
        Add<CharacterSelectUI>(Backdrop(Obj("CharacterSelectUI", Canvas, false)).gameObject);

        Set(ui, "ver", Text("Version", TitleUI));
        Set(ui, "cameraController", Get<CameraController>());
        Set(ui, "startUI", Obj("StartUI", Canvas, false));
        Set(ui, "clearUI", Obj("ClearUI", Canvas, false));
        Set(ui, "gameOverUI", Obj("GameOverUI", Canvas, false));
        Set(ui, "warningObj", Obj("Warning", Canvas, false));
        Set(ui, "endrollButton", Obj("EndrollButton", BaseHUD, false));
        // These hold no objects in this scene.
        Set(ui, "baseObj", new GameObject[0]);
        Set(ui, "mainGameObj", new GameObject[0]);

        // the opening: its animation calls the sounds, the wake-up animation, then the talk "OP"
        var opAnime = Add<Animator>(op);
        opAnime.AddState("OP", 3f,
            new AnimationEvent { time = 0.5f, functionName = "ShotSound", intParameter = 0 },
            new AnimationEvent { time = 1.5f, functionName = "ChangeAnime" },
            new AnimationEvent { time = 2.5f, functionName = "FallEnd" });
        var opScript = Add<OP>(op);
        Set(opScript, "seName", new[] { "ペタッ" });
        Set(opScript, "anime", Anime(Obj("Chara", op.transform), "Idle", "Okiru"));

        // the talks (their window is drawn over every screen: BuildOverlays)
        var talk = Get<TalkUI>();
        talk.talkSceneDatas = new List<TalkSceneData>();
        // Only the opening talk is registered here, with the three lines that Talk builds.
        Set(talk, "talkEntry", new List<TalkDataSO> { Talk("OP", 3) });

        // sky and start announcers
        var start = Get<StartManager>();
        // Five materials that differ only by name.
        Set(start, "skyMaterials", new[] { new Material { name = "None" }, new Material { name = "Base" }, new Material { name = "Main" }, new Material { name = "Black" }, new Material { name = "Red" } });
        Set(start, "baseObj", new[] { World.gameObject });
        Set(start, "talkObj", Obj("TalkButton", BaseHUD, false));
        Set(start, "startExpMoka", Obj("StartExpMoka", Canvas));
        Set(start, "startMaido", Obj("StartMaido", Canvas));
        Set(start, "cameraController", Get<CameraController>());
        Set(start, "profiles", new UnityEngine.Rendering.VolumeProfile[0]);
    }

    /// <summary>What is drawn over every screen, made last: the talk window, then the fade overlay and the logo.</summary>
    static void BuildOverlays()
    {
        var talk = Get<TalkUI>();
        // Made after every screen, so in Runner's drawing order, where later siblings are drawn
        // over earlier ones, this window sits above the screens' controls.
        var talkWindow = Backdrop(Obj("Talk", Canvas, false)).transform;
        Set(talk, "ShowHideObj", talkWindow.gameObject);
        talk.nameText = Text("TalkName", talkWindow);
        talk.dialogueText = Text("TalkText", talkWindow);
        Set(talk, "left", Image("Left", talkWindow));
        Set(talk, "right", Image("Right", talkWindow));
        Set(talk, "noCharaSprite", Sprite("noChara"));
        Set(talk, "leftAnime", Anime(Obj("LeftAnime", talkWindow), "Jump"));
        Set(talk, "rightAnime", Anime(Obj("RightAnime", talkWindow), "Jump"));
        Set(talk, "leftEmoteAnime", Add<Animator>(Obj("LeftEmote", talkWindow, false)));
        Set(talk, "rightEmoteAnime", Add<Animator>(Obj("RightEmote", talkWindow, false)));
        Set(talk, "imegeShow", Image("ShowImage", talkWindow, false));
        Set(talk, "imegeShowBG", Image("ShowImageBG", talkWindow, false));
        // The Next and Skip buttons are children of the window, so Covered never counts the window
        // as covering them.
        Button("NextButton", talkWindow, talk.NextButton);
        Button("SkipButton", talkWindow, talk.SkipButton);

        var ui = Get<UIManager>();
        // The fade comes after the talk window and so is drawn over it; the logo, made next, is
        // drawn over the fade.
        Set(ui, "canvasGroup", Add<CanvasGroup>(Backdrop(Obj("Fade", Canvas)).gameObject));
        Set(ui, "logoImage", Image("Logo", Canvas));
    }

    /// <summary>A talk of placeholder lines in both languages, named as the code asks for it.</summary>
    public static TalkDataSO Talk(string name, int lines, ConditionType condition = ConditionType.StageClear, int value = 0)
    {
        var data = Asset<TalkData>(name);
        data.talks = new List<TalkDataInfo>();
        for (int i = 1; i <= lines; i++)
        {
            data.talks.Add(new TalkDataInfo
            {
                charaName = "キャラ" + i,
                sentences = name + "の会話 " + i,
                sentencesEng = name + " talk " + i,
                left = i % 2 == 1,
                charaImage = Sprite("chara" + i),
                seName = "",
            });
        }
        // Both assets take the talk's name, and Info gets it as both the English and the Japanese
        // name.
        var so = Asset<TalkDataSO>(name);
        so.dataInfoBase = Info(name, name);
        so.talkData = data;
        // The defaults are StageClear with value 0; callers pass other values for talks tied to a
        // different condition.
        so.conditionType = condition;
        so.conditionValue = value;
        return so;
    }

    public static DataInfoBase Info(string name, string nameJP, int icons = 3)
    {
        // With the default 3 icons the sprites are named name0, name1 and name2; an item's HUD
        // slot shows icon[0].
        var icon = new Sprite[icons];
        for (int i = 0; i < icons; i++) icon[i] = Sprite(name + i);
        return new DataInfoBase
        {
            Name = name,
            NameJP = nameJP,
            icon = icon,
            descriptionJP = nameJP + "の説明",
            descriptionEng = "About " + name,
            colorVariations = new List<ColorVariation> { new ColorVariation { icons = new[] { Sprite(name), Sprite(name + "2") } } },
        };
    }

    public static SpeechData NpcSpeech(string jp, string eng, SpeechName anime, params SpeechStatModifier[] stats)
    {
        // The asset is named by its English text, and ToList copies the params array into a new
        // list for stats.
        var d = Asset<SpeechData>(eng);
        d.jpText = jp;
        d.engText = eng;
        d.speechName = anime;
        d.stats = stats.ToList();
        return d;
    }

    /// <summary>A label that follows the language (LangTextUI).</summary>
    public static TMP_Text Lang(TMP_Text text, string jp, string eng)
    {
        // Returns the same text, so the call can wrap Text(...) inline, as the title logo does.
        var l = Add<LangTextUI>(text.gameObject);
        Set(l, "jpText", jp);
        Set(l, "engText", eng);
        return text;
    }
}
