using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a stage cut-in (image and text) for a short time. Runs on unscaled time because it is
/// often shown while the game is stopped. A new Show replaces the one on screen.
/// </summary>
public class CutInUI : SingletonMonoBehaviour<CutInUI>
{
    [Header("表示するパネル（このオブジェクトとは別）")]
    [SerializeField] private GameObject panel;
    [SerializeField] private Image image;
    [SerializeField] private TMP_Text text;

    [Header("表示時間")]
    [SerializeField] private float showTime = 2f;

    private Coroutine showCoroutine;

    public void Show(CutInData data)
    {
        // データが無いときは何も出さない
        if (data == null)
        {
            return;
        }

        if (showCoroutine != null)
        {
            StopCoroutine(showCoroutine);
        }

        image.sprite = data.sprite;
        text.text = SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? data.text : data.textEng;
        panel.SetActive(true);
        showCoroutine = StartCoroutine(HideWait());
    }

    IEnumerator HideWait()
    {
        yield return new WaitForSecondsRealtime(showTime);
        panel.SetActive(false);
        showCoroutine = null;
    }
}
