/*
 * Builds the options window on the existing OptionUI and the status screen on the existing
 * CharaStatusUI, adding every control as a child of their transforms. Sliders, the dropdown, the
 * toggle and the buttons are bound straight to the components' public methods. The status screen
 * also reaches back into OptionUI for its in-stage Options button. It also reaches into its own
 * gameTitleUI field for the title row, so that field must already hold a GameTitleUI when this
 * runs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The options window (volumes, language, damage numbers), the status screen that Esc toggles (character data, items,
// crystal, support, bonuses, presets) and its give-up buttons.
public static partial class SceneBuilder
{
    /// <summary>
    /// Options are built first; the status screen later binds a button to the same OptionUI's
    /// OptionShow.
    /// </summary>
    static partial void BuildStatus()
    {
        BuildOptions();
        BuildStatusScreen();
    }

    static void BuildOptions()
    {
        var option = Get<OptionUI>();
        var t = option.transform;
        Set(option, "canvasGroup", Add<CanvasGroup>(option.gameObject));
        Lang(Text("OptionTitle", t), "オプション", "Options");

        // volumes: 0 to 1.5, as SystemData says
        Lang(Text("BGMLabel", t), "BGM音量", "BGM volume");
        var bgm = Add<Slider>(Obj("BGMSlider", t));
        Lang(Text("SELabel", t), "効果音音量", "SE volume");
        var se = Add<Slider>(Obj("SESlider", t));
        // Both sliders share the 0 to 1.5 range, so a volume of 1.2 shows near the upper end of
        // the track.
        foreach (var s in new[] { bgm, se })
        {
            s.minValue = 0f;
            s.maxValue = 1.5f;
        }
        bgm.onValueChanged.AddListener(option.BGMSlider);
        se.onValueChanged.AddListener(option.SESlider);
        // The array order is BGM, then SE, matching the two listeners above.
        option.soundSlider = new[] { bgm, se };

        // language: 0 = 日本語
        Lang(Text("LangLabel", t), "言語", "Language");
        var dropdown = Add<TMP_Dropdown>(Obj("LangDropdown", t));
        dropdown.AddOptions(new List<string> { "日本語", "English" });
        // The lambda drops the chosen index and calls ChangeLang with no argument.
        dropdown.onValueChanged.AddListener(_ => option.ChangeLang());
        Set(option, "dropdown", dropdown);

        var damage = Add<Toggle>(Obj("DamageTextToggle", t));
        // isOn is set before the listener is added, so this starting value does not call
        // ChangeDamageText.
        damage.isOn = true;
        Lang(Text("Label", damage.transform), "ダメージ表示", "Damage numbers");
        damage.onValueChanged.AddListener(option.ChangeDamageText);
        Set(option, "damageText", damage);

        LangButton("OptionCloseButton", t, option.OptionHide, "閉じる", "Close");

        // the buttons that open it: on the title and in the base
        foreach (var parent in new[] { TitleUI, BaseHUD })
        {
            // Both parents get a child with the same name, "OptionButton", each opening the same
            // window.
            LangButton("OptionButton", parent, option.OptionShow, "オプション", "Options");
        }
    }

    static void BuildStatusScreen()
    {
        var status = Get<CharaStatusUI>();
        var t = status.transform;

        Set(status, "charaImage", Image("CharaImage", t));
        Set(status, "charaName", Text("CharaName", t));
        Set(status, "charaInfo", Text("CharaInfo", t));
        // the rows of CharaData (CharaBase's fields, then the crystal HP) and of UpData beside it (their bonuses, then HP%)
        Lang(Text("DataLabels", t),
            "属性\n移動速度\n攻撃数\n攻撃力\n攻撃間隔\n攻撃サイズ\n攻撃速度\nチャージ速度\nヒット数\nクリティカル率\nクリティカル威力\n運\nHP",
            "Attribute\nMove speed\nShots\nAttack\nInterval\nShot size\nShot speed\nCharge speed\nHits\nCritical rate\nCritical power\nLuck\nHP");
        // DataLabels holds 13 lines, with Japanese and English in the same order, so either
        // language lines up row for row with the texts beside it.
        Set(status, "charaDataText", Text("CharaData", t));
        Set(status, "upData", Text("UpData", t));
        Set(status, "lockSprite", Sprite("lock"));
        Set(status, "noneSprite", Sprite("none"));

        Lang(Text("CrystalLabel", t), "クリスタル", "Crystal");
        Set(status, "crystalIcon", Image("CrystalIcon", t));
        Lang(Text("SupportLabel", t), "サポート", "Support");
        Set(status, "supportIcon", Image("SupportIcon", t));
        Lang(Text("PresetLabel", t), "プリセット", "Preset");

        // the title row (shown after story stage 11) opens the title select
        var titleRow = Obj("TitleRow", t);
        Lang(Text("TitleLabel", titleRow.transform), "称号", "Title");
        // The field is read, not created, and its UIShow is bound to the button on the next line.
        var titleUI = (GameTitleUI)Get(status, "gameTitleUI");
        LangButton("TitleSelectButton", titleRow.transform, titleUI.UIShow, "変更", "Change");
        Set(status, "titleObj", titleRow);

        // shown only during a stage: options and giving up
        var optionButton = Button("OptionButton", t, Get<OptionUI>().OptionShow);
        Lang(Text("Label", optionButton.transform), "オプション", "Options");
        var exitButton = Button("ExitButton", t, status.ExitButton);
        Lang(Text("Label", exitButton.transform), "あきらめる", "Give up");
        Set(status, "buttons", new[] { optionButton.gameObject, exitButton.gameObject });

        // The give-up prompt is created with false, like the other hidden pieces; its "あきらめる"
        // button calls status.End, while ExitButton only calls status.ExitButton.
        var endUI = Obj("EndUI", t, false).transform;
        Lang(Text("EndText", endUI), "ステージをあきらめますか？", "Give up this stage?");
        LangButton("EndButton", endUI, status.End, "あきらめる", "Give up");
        LangButton("ExitBack", endUI, status.ExitBack, "もどる", "Back");
        Set(status, "endUI", endUI.gameObject);

        // The close button passes true to CharaStatusUIHide, the same argument the stage select's
        // close button passes to its UIHide.
        Lang(Text("Label", Button("StatusCloseButton", t, () => status.CharaStatusUIHide(true)).transform), "閉じる", "Close");
    }
}
