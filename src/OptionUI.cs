/*
 * Options panel for BGM and SE volume, language and the damage-text toggle, each writing straight
 * into GM.Instance.systemData. Opening and closing fade over 0.2 seconds on unscaled time, and
 * hideWait blocks the Escape close while a fade runs. Time is paused only when the panel opens in
 * the Base state, and closing saves unless the state is Game.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionUI : MonoBehaviour, IUI
{
    [SerializeField] private CanvasGroup canvasGroup;
    bool hideWait = false;

    [Header("設定")]
    //スライダー
    public Slider[] soundSlider;
    [SerializeField] private TMP_Dropdown dropdown;
    [SerializeField] private Toggle damageText;

    public void Open()
    {
        UIManager.Instance.Register(this);
    }
    public void Close()
    {
        UIManager.Instance.Unregister(this);
    }
    void Start()
    {
        //スライダーの初期化
        soundSlider[0].value = GM.Instance.systemData.bgmVolume;
        // Index 0 holds the BGM volume and index 1 the SE volume, so the array needs at least two
        // sliders.
        soundSlider[1].value = GM.Instance.systemData.seVolume;
    }
    private void Update()
    {
        // Update only runs while the panel is active, and hideWait stops Escape from starting
        // another hide while a fade is running.
        if (hideWait) return;
        if (GM.Instance.GetEsc())
        {
            OptionHide();
        }
    }
    public void OptionShow()
    {
        if (gameObject.activeSelf)
        {
            return;
        }
        Open();
        hideWait = true;
        canvasGroup.alpha = 0;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        // Pausing is limited to the Base state, and OptionHide resumes time only in that same
        // state.
        if (GM.Instance.NowState == GM.StateGame.Base)
        {
            Time.timeScale = 0f;//時間を止める
        }

        canvasGroup.DOFade(1f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            hideWait = false;
        });
        gameObject.SetActive(true);
        //言語に合わせてドロップダウンを設定
        int val = 0;
        // Dropdown index 0 is Japanese and index 1 is English, the same mapping ChangeLang reads
        // back.
        if (!GM.Instance.systemData.langJP)val = 1;
        dropdown.value = val;//value = 0 = 日本語
        damageText.isOn = GM.Instance.systemData.damageText;
    }

    public void OptionHide()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

    
        if (GM.Instance.NowState != GM.StateGame.Game)
        {
            SaveLoadManager.Instance.SaveAll();
        }
        Close();

        hideWait = true;
        canvasGroup.alpha = 1;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        if (GM.Instance.NowState == GM.StateGame.Base)
        {
            Time.timeScale = 1f;
        }


        canvasGroup.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            hideWait = false;
            gameObject.SetActive(false);
        });
    }

    public void BGMSlider(float value)
    {
        GM.Instance.systemData.bgmVolume = value;
    }
    public void SESlider(float value)
    {
        GM.Instance.systemData.seVolume = value;
    }
    public void ChangeLang()
    {
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        GM.Instance.systemData.langJP = (dropdown.value == 0);//value = 0 = 日本語

        // The flag is written before the notification so that anything reacting to it reads the
        // new language.
        GM.Instance.NotifyLangChanged();
    }
    public void ChangeDamageText(bool b)
    {
        GM.Instance.systemData.damageText = b;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
    }
}
