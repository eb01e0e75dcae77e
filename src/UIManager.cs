/*
 * Runs screen-level UI: the fade overlay and startup logo, the start, clear, game-over and result
 * panels, the swap between base and in-game object sets, the paused boss warning, and the Esc
 * toggle of the status screen. Register and Unregister keep a set of open UIs, which UIUpdate
 * reads to decide whether Esc may reach the status screen. The fade and the boss warning run on
 * unscaled or real time, since both are used while Time.timeScale is 0.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : SingletonMonoBehaviour<UIManager>
{
    [SerializeField] private Transform mainCanvas;

    [Header("フェードさせるCanvasGroup")]
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Image logoImage;
    [Header("表示するUI")]
    [SerializeField] private GameObject startUI;
    [SerializeField] private GameObject clearUI;
    [SerializeField] private GameObject gameOverUI;
    [Header("攻撃のクールタイム")]
    public Image AttackCoolTimeTex;
    [Header("システム")]
    [SerializeField] private TMPro.TextMeshProUGUI ver;
    [Header("設定画面")]
    [SerializeField] private CharaStatusUI charaStatusUI;
    [SerializeField] private ResultUI resultUI;

    [Header("ゲーム中の切り替え")]
    [SerializeField] private GameObject[] baseObj;
    [SerializeField] private GameObject[] mainGameObj;

    [Header("Boss Warning")]
    [SerializeField] private GameObject warningObj;
    [SerializeField] private CameraController cameraController;

    public bool bossWait { get; private set; }

    /// <summary>
    /// UIs that registered themselves as open; while any other than the status screen remain,
    /// UIUpdate ignores the Esc toggle of the status screen.
    /// </summary>
    private HashSet<IUI> openedUIs = new HashSet<IUI>();
    public bool HasOpenedUI => openedUIs.Count > 0;

    [Header("エンドロールのボタン")]
    [SerializeField] private GameObject endrollButton;

    public void Register(IUI ui)
    {
        // This is a HashSet, so registering the same UI twice still counts it once and a single
        // Unregister removes it.
        openedUIs.Add(ui);
    }

    public void Unregister(IUI ui)
    {
        openedUIs.Remove(ui);
    }

    /// <summary>
    /// true fades the overlay out to alpha 0 in 0.3 s and stops it blocking clicks when done; false
    /// fades it to black and blocks clicks. SetUpdate(true) runs the tween on unscaled time, which
    /// TalkUI relies on while Time.timeScale is 0.
    /// </summary>
    public void SetFade(bool fadeIn = true)
    {
        logoImage.gameObject.SetActive(false);
        canvasGroup.gameObject.SetActive(true);
        if (fadeIn)
        {
            canvasGroup.GetComponent<Image>().raycastTarget = true;
            canvasGroup.DOFade(0f, 0.3f).SetUpdate(true).OnComplete(() => {
                canvasGroup.GetComponent<Image>().raycastTarget = false;
            });
        }
        else
        {
            canvasGroup.GetComponent<Image>().raycastTarget = true;
            canvasGroup.DOFade(1f, 0.3f).SetUpdate(true).OnComplete(() => {
            });
        }
    }

    /// <summary>
    /// The overlay stays black for 3 s, then fades out and is disabled; meanwhile the logo fades in
    /// at 0.5 s, holds, and is gone by 2.3 s. These sequences follow scaled time, unlike SetFade.
    /// </summary>
    public void StartFade()
    {
        canvasGroup.gameObject.SetActive(true);
        canvasGroup.alpha = 1;
        logoImage.gameObject.SetActive(true);
        logoImage.color = new Color(1, 1, 1, 0);
        DOTween.Sequence()
            .AppendInterval(3)
            .Append(canvasGroup.DOFade(0, 0.3f))
            .OnComplete(() => {
            canvasGroup.gameObject.SetActive(false);
            });

        DOTween.Sequence()
            .AppendInterval(0.5f)
            .Append(logoImage.DOFade(1, 0.3f))
            .AppendInterval(1.2f)
            .Append(logoImage.DOFade(0, 0.3f))
            .OnComplete(() => {
            logoImage.gameObject.SetActive(false);
            });

    }

    public void StartShow()
    {
        startUI.SetActive(true);
    }

    public void ClearShow()
    {
        clearUI.SetActive(true);
    }

    public void GameOverShow()
    {
        gameOverUI.SetActive(true);
    }

    public void ResultShow()
    {
        resultUI.UIShow();
    }

    public void ChangeGame(bool b)
    {
        // The arrays are paired by index, and mainGameObj needs at least baseObj's length; both
        // sets are hidden first so exactly one set is left showing.
        for (int i = 0; i < baseObj.Length; i++)
        {
            baseObj[i].SetActive(false);
            mainGameObj[i].SetActive(false);
        }
        if (b)
        {
            for (int i = 0; i < baseObj.Length; i++)
            {
                mainGameObj[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < baseObj.Length; i++)
            {
                baseObj[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// bossWait stays true and the game stays paused for the 4 s warning; Boss waits in real time
    /// because timeScale is 0, then unpauses, hides the warning and shakes the camera.
    /// </summary>
    public void BossIns()
    {
        bossWait = true;
        warningObj.SetActive(true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("警報が鳴る");
        Time.timeScale = 0f;
        StartCoroutine(Boss());
    }

    private IEnumerator Boss()
    {
        // No boss music is started in Endless mode.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() != GameMode.Endless)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm("Cinema_01");
        }
        yield return new WaitForSecondsRealtime(4f);
        bossWait = false;
        Time.timeScale = 1f;
        warningObj.SetActive(false);
        StartCoroutine(cameraController.Shake());
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("爆発1");
    }

    void Start()
    {
        ver.text = "ver." + Application.version;
    }

    /// <summary>
    /// The credits button shows once any ending is recorded. The Esc toggle only works in the Base
    /// or Game state and only while no registered UI other than the status screen is open.
    /// </summary>
    public void UIUpdate()
    {
        endrollButton.SetActive(false);
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetEnding > 0)
        {
            endrollButton.SetActive(true);
        }
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Base && SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            return;
        }

        // If the status screen itself is registered, one open UI is allowed: the status screen
        // plus one other UI gives 2 > 1 and Esc is ignored, while the status screen alone gives 1
        // > 1, which is false.
        if (openedUIs.Count > (openedUIs.Contains(charaStatusUI) ? 1 : 0))
        {
            return;
        }
        // Esc hides the status screen if it is showing and shows it otherwise.
        if (SingletonMonoBehaviour<GM>.Instance.GetEsc())
        {
            if (charaStatusUI.gameObject.activeSelf)
            {
                charaStatusUI.CharaStatusUIHide(true);
            }
            else
            {
                charaStatusUI.CharaStatusUIShow();
            }
        }
    }
}
