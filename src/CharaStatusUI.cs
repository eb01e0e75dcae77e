/*
 * Shows a pausing status panel for the current character. It displays icons for the crystal,
 * support, title and inventory slots. It also shows a column of base stat values read by
 * reflection and a column of bonus values from CharaManager.GetBaseAndGame. Showing sets
 * Time.timeScale to 0 and every fade uses unscaled time. Hiding restores the scale, may reset item
 * levels, saves, and then calls TalkUI after the fade. MakeData must run before ChangeAnime has
 * sprites to use, and PlusDataUpdate is also called by the select panels after a change.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using System.Reflection;
using System.Collections;
using System.Text;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms.Impl;

public class CharaStatusUI : MonoBehaviour, IUI
{
    //フェードのCanvasGroup
    [Header("フェードさせるCanvasGroup")]
    [SerializeField] private CanvasGroup canvasGroup;

    //キャラのUI
    [Header("キャラのデータ")]
    [SerializeField] private Image charaImage;
    [SerializeField] private TMP_Text charaName;
    [SerializeField] private TMP_Text charaInfo;
    [SerializeField] private TMP_Text charaDataText;
    [SerializeField] private TMP_Text upData;
    /// <summary>
    /// plusMinusObj[0] marks the plus case and plusMinusObj[1] the minus case of the attack
    /// interval; PlusDataUpdate shows exactly one of them on each run.
    /// </summary>
    [Header("クールタイムがプラス・マイナスか")]
    [SerializeField] private GameObject[] plusMinusObj;
    //キャラのスプライト
    private Sprite[] charaSprite;

    [Header("インベントリ")]
    //インベントリのアイコン
    [SerializeField] private Image[] icons;
    [SerializeField] private Sprite lockSprite;
    [SerializeField] private Sprite noneSprite;

    [Header("クリスタルの表示")]
    [SerializeField] private Image crystalIcon;
    [Header("サポートの表示")]
    [SerializeField] private Image supportIcon;

    [Header("オプション、終了ボタン")]
    [SerializeField] private GameObject[] buttons;
    [SerializeField] private GameObject endUI;
    [Header("称号")]
    [SerializeField] private GameObject titleObj;
    [SerializeField] private GameTitleUI gameTitleUI;
    [Header("プリセット")]
    [SerializeField] private Button[] preset;
    /// <summary>
    /// Blocks repeated End presses until the exit coroutine or a hide clears it.
    /// </summary>
    private bool tap;

    //セット、入れ替え
    public void Open() => SingletonMonoBehaviour<UIManager>.Instance.Register(this);
    //セットしていた、入れ替えていた
    public void Close() => SingletonMonoBehaviour<UIManager>.Instance.Unregister(this);

    //UIを出現
    public void CharaStatusUIShow()
    {
        if(gameObject.activeSelf) return;
        Open();

        foreach(var button in buttons) {
            // Option and exit buttons appear only outside the Base state.
            button.SetActive(SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Base);
        }

        endUI.SetActive(false);
        titleObj.SetActive(true);
        // The title row stays hidden until GetStageClearCount for Story and 11 is above 0.
        if(SingletonMonoBehaviour<GameDataManager>.Instance.GetStageClearCount(StageEdition.Story, 11) <= 0)
        {
            titleObj.SetActive(false);
        }
        canvasGroup.alpha = 0;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // Pauses the game while the panel is open; the fades and the exit wait use unscaled time,
        // so they keep running.
        Time.timeScale = 0;
        canvasGroup.DOFade(1.0f, 0.2f).SetUpdate(true).OnComplete(()=>
        {
            
        });

        gameObject.SetActive(true);

        // The preset stored in LevelUPItemManager decides which preset button is disabled as
        // current, so it must be a valid index into preset.
        presetNum = SingletonMonoBehaviour<LevelUPItemManager>.Instance.presetNum;

        foreach(var p in preset)
        {
            p.interactable = true;
        }
        preset[presetNum].interactable = false;
        MakeData();
    }

    //データ一覧を作成
    public void MakeData()
    {
        var crystalData = SingletonMonoBehaviour<CrystalManager>.Instance.GetCrystalData(SingletonMonoBehaviour<CrystalManager>.Instance.GetCurrentCrystal);
        crystalIcon.sprite = crystalData.icon;
        if(SingletonMonoBehaviour<SupportManager>.Instance.GetSupportCharacter != SupportCharacter.None)
        {
            supportIcon.sprite = SingletonMonoBehaviour<SupportManager>.Instance.GetCharaSprite();
        }
        else
        {
            supportIcon.sprite = noneSprite;
        }

        gameTitleUI.SetIcon(SingletonMonoBehaviour<GameTitleManager>.Instance.GetBaseData(SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle));
        
        // Example with an inventory count of 3 and five icons: slots 0 to 2 show their item's
        // first icon, or noneSprite when empty, and slots 3 and 4 show lockSprite.
        for (int i = 0; i < icons.Length; i++)
        {
            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.GetInbentoryCount <= i)
            {
                icons[i].sprite = lockSprite;
            }
            else
            {
                var item = SingletonMonoBehaviour<LevelUPItemManager>.Instance.GetInventoryData(i);
                if (item == null)
                {
                    icons[i].sprite = noneSprite;
                }
                else
                {
                    icons[i].sprite = item.dataInfoBase.icon[0];
                }
            }
        }

        var chara = SingletonMonoBehaviour<CharaManager>.Instance.charaBase;
        charaSprite = SingletonMonoBehaviour<CharaManager>.Instance.charaBase.charaSprite;

        //CharaBaseの公開フィールドを取得
        var declaredFields = chara.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

        var sb = new StringBuilder();
        // Each public instance field becomes one text line, and array and PlayerAttack fields are
        // skipped.
        foreach (FieldInfo field in declaredFields)
        {
            if(field.FieldType.IsArray || field.FieldType == typeof(PlayerAttack))
            {
                continue;
            }
            var value = field.GetValue(chara);
            sb.AppendLine(value.ToString());
        }
        // The crystal's HP is appended as the last line of the base column.
        sb.AppendLine(crystalData.HP.ToString());
        charaDataText.text = sb.ToString();

        // Refreshes the bonus column so both columns describe the same state.
        PlusDataUpdate();

        //名前と説明を更新
        var charaData = SingletonMonoBehaviour<CharaManager>.Instance.GetCharacterDataByName(SingletonMonoBehaviour<GM>.Instance.charaName);
        charaName.text = charaData.dataInfoBase.GetName();
        charaInfo.text = charaData.dataInfoBase.GetDescription();
    }
    //ステータスを更新
    public void PlusDataUpdate()
    {
        var baseChara = SingletonMonoBehaviour<CharaManager>.Instance.GetBaseAndGame();
        var sb = new StringBuilder();
        var fields = baseChara.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        // Resets the indicator to plus before the loop, because only attackinterval can switch it
        // to minus.
        plusMinusObj[0].SetActive(true);
        plusMinusObj[1].SetActive(false);
        foreach(var field in fields)
        {
            if(field.FieldType.IsArray || field.FieldType == typeof(PlayerAttack))
            {
                continue;
            }
            var value = field.GetValue(baseChara);
            // Nonzero integers are highlighted in yellow; zero stays plain.
            if(value is int i)
            {
                if(i != 0)
                {
                    sb.AppendLine($"<color=yellow>{i}</color>");
                }
                else
                {
                    sb.AppendLine(i.ToString());
                }
            }
            else if(value is float f)
            {
                // Only a field named exactly attackinterval is negated. Example: 0.5 becomes -0.5,
                // so the minus indicator shows, but (int)-0.5 is 0 and the line reads a plain 0.
                // In another case, -3.7 becomes 3.7, the plus indicator stays, and the line reads
                // a yellow 3.
                bool isMin = field.Name == "attackinterval";
                if(isMin)
                {
                    f *= -1;
                    if(f < 0)
                    {
                        plusMinusObj[0].SetActive(false);
                        plusMinusObj[1].SetActive(true);
                    }
                }
                // Floats are truncated toward zero, so any value between -1 and 1 shows as a plain
                // 0; for attackinterval the absolute value is printed, since the indicator carries
                // the sign.
                if(Mathf.Abs((int)f) > 0)
                {
                    string valueText = "";
                    if(isMin)
                    {
                        valueText = Mathf.Abs((int)f).ToString();                      
                    }
                    else
                    {
                        valueText = ((int)f).ToString();
                    }
                    sb.AppendLine("<color=yellow>" + valueText + "</color>");
                }
                else
                {
                    sb.AppendLine(((int)f).ToString());
                }
            }
            else
            {
                sb.AppendLine(value.ToString());
            }
        }

        // The HP bonus is added last, in green when nonzero.
        var hp = SingletonMonoBehaviour<CharaManager>.Instance.GetHP();

        if(hp != 0)
        {
            sb.AppendLine($"<color=#00FF00>{hp}</color>");
        }
        else
        {
            sb.AppendLine(hp.ToString());
        }

        upData.text = sb.ToString();
    }

    //UIを非表示
    public void CharaStatusUIHide(bool seShot = true)
    {
        if(!gameObject.activeSelf) return;
        Close();
        canvasGroup.alpha = 1;
        if(seShot)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        }
        // Resumes the game before the fade starts; the fade still runs on unscaled time.
        Time.timeScale = 1;
        tap = false;
        //所持しているアイテムのレベルを初め以下に
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            // Item levels are reset on every close except in the Game state.
            SingletonMonoBehaviour<LevelUPItemManager>.Instance.ResetAllItemLevels();
        }

        // Saving happens on every close, before the fade begins.
        SingletonMonoBehaviour<SaveLoadManager>.Instance.SaveAll();
        canvasGroup.DOFade(0.0f, 0.2f).SetUpdate(true).OnComplete(()=>
        {
            // TalkCheck runs only after the fade completes, just before the panel is deactivated.
            SingletonMonoBehaviour<TalkUI>.Instance.TalkCheck();
            gameObject.SetActive(false);
        });
    }

    //スタート画面でキャラのアニメーションを変える
    public void ChangeAnime(int num)
    {
        // charaSprite stays null until MakeData has run once, so earlier calls do nothing; num
        // must be within the sprite array.
        if(charaSprite == null) return;
        charaImage.sprite = charaSprite[num];
    }
    //終了UIを表示
    public void ExitButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        endUI.SetActive(true);
    }
    //終了UIを非表示
    public void ExitBack()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        endUI.SetActive(false);
    }
    //終了処理
    public void End()
    {
        // Presses during the one-second wait return early.
        if(tap) return;
        tap = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        SingletonMonoBehaviour<StartManager>.Instance.ExitGame();
        StartCoroutine(EndCoro());
    }

    private IEnumerator EndCoro()
    {
        // WaitForSecondsRealtime ignores timeScale, so the wait ends even while the game is
        // paused; the panel then closes without its sound.
        yield return new WaitForSecondsRealtime(1.0f);
        tap = false;
        CharaStatusUIHide(false);
    }
    /// <summary>
    /// Index of the active preset, copied from LevelUPItemManager on show and updated by
    /// ChangePreset.
    /// </summary>
    public int presetNum { get; private set; }

    public void ChangePreset(int num)
    {
        // Presets switch only in the Base state; the button states and presetNum are updated
        // before LevelUPItemManager applies the preset.
        if(SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Base) return;
        foreach(var p in preset)
        {
            p.interactable = true;
        }
        preset[num].interactable = false;
        presetNum = num;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        SingletonMonoBehaviour<LevelUPItemManager>.Instance.ChangePreset(presetNum);
    }
}
