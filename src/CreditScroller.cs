/*
 * Plays the ending credits. Show pauses the game and activates the panel, which triggers OnEnable
 * to fill both texts, record the ending, save, and pick the animation clip. Skip freezes the
 * animation and closes the panel after a one-second realtime wait, restoring time scale and
 * background music. The tap flag stops Show and Skip from starting a second coroutine while one is
 * running.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class CreditScroller : MonoBehaviour
{
    [Header("データの表示")]
    [SerializeField] private TMP_Text tMP_Text;
    [SerializeField] private TMP_Text tMP_Text2;

    [SerializeField] private Animator anime;
    private bool tap;
    private void OnEnable()
    {
        tMP_Text.text = SingletonMonoBehaviour<GameDataManager>.Instance.GetAllData();
        tMP_Text2.text = SingletonMonoBehaviour<GameDataManager>.Instance.GetAllData();
        // SetEnding runs before SaveAll and before GetEnding is read, so the saved data and the
        // chosen clip both reflect it.
        SingletonMonoBehaviour<GameDataManager>.Instance.SetEnding();
        SingletonMonoBehaviour<SaveLoadManager>.Instance.SaveAll();
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetEnding == 3)
        {
            anime.Play("Omake");
        }
        else
        {
            anime.Play("Ending");
        }
        anime.speed = 1f;
    }

    public void Skip()
    {
        if (tap) return;
        tap = true;
        // Speed 0 freezes the credits in place while the closing coroutine runs.
        anime.speed = 0f;
        StartCoroutine(EndCor());
    }

    IEnumerator EndCor()
    {
        SingletonMonoBehaviour<UIManager>.Instance.SetFade(false);
        // WaitForSecondsRealtime keeps counting while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(1f);
        SingletonMonoBehaviour<UIManager>.Instance.SetFade(true);
        Time.timeScale = 1f;
        SingletonMonoBehaviour<GM>.Instance.ChangeBgm();
        tap = false;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        if (tap) return;
        tap = true;
        gameObject.SetActive(true);
        Time.timeScale = 0f;
        StartCoroutine(ShowCor());
    }

    IEnumerator ShowCor()
    {
        SingletonMonoBehaviour<UIManager>.Instance.SetFade(false);
        yield return new WaitForSecondsRealtime(1f);
        Time.timeScale = 0f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm("wakuwaku");
        tap = false;
        SingletonMonoBehaviour<UIManager>.Instance.SetFade(true);
    }
}
