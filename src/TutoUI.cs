/*
 * Shows a tutorial panel while game time is paused, with a detail area infoObj and a set of detail
 * objects allInfoObj. Each opening first calls InfoBack so every detail and the detail area start
 * hidden. InfoShow opens the area and InfoBack closes it again. Fades run on unscaled time so they
 * play while paused.
 */
using DG.Tweening;
using UnityEngine;

public class TutoUI : MonoBehaviour, IUI
{
    //----- フェードさせるCanvasGroup -----
    [Header("フェードさせるCanvasGroup")]
    [SerializeField]
    private CanvasGroup canvasGroup;

    [Header("詳細オブジェクト")]
    [SerializeField]
    private GameObject infoObj;

    [Header("全てのデータ")]
    [SerializeField]
    private GameObject[] allInfoObj;

    public void Open()
    {
        // UIをリストに登録
        SingletonMonoBehaviour<UIManager>.Instance.Register(this);
    }

    public void Close()
    {
        // リストから削除
        SingletonMonoBehaviour<UIManager>.Instance.Unregister(this);
    }

    public void UIShow()
    {
        // 既に表示中なら何もしない
        if (gameObject.activeSelf) return;

        Open(); // UIを登録

        // Runs before the object is shown, so a detail left open last time does not reappear. It
        // also plays the tap sound.
        InfoBack(); // 現在表示している情報を消す

        canvasGroup.alpha = 0;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");

        Time.timeScale = 0;
        canvasGroup.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() =>
        {

        });

        gameObject.SetActive(true);
    }

    public void UIHide()
    {
        // 非表示状態なら何もしない
        if (!gameObject.activeSelf) return;

        Close(); // UIを削除

        canvasGroup.alpha = 1;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");

        // Game time resumes at once, while the fade-out still runs on unscaled time.
        Time.timeScale = 1;
        canvasGroup.DOFade(0, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// InfoShow activates only infoObj, so this reset also hides any entry of allInfoObj that was
    /// turned on.
    /// </summary>
    public void InfoBack()
    {
        // 全ての詳細を非表示
        foreach (GameObject go in allInfoObj) go.SetActive(false);

        TapSound();
        infoObj.SetActive(false);
    }

    public void TapSound()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
    }

    public void InfoShow()
    {
        TapSound();
        infoObj.SetActive(true);
    }

}
