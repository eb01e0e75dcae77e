/*
 * End-of-run result screen. Opening pauses time, fades in on unscaled time, fills the result and
 * score text from GameDataManager, and plays either a game-over or a clear presentation. BackTitle
 * ends the stage through StartManager and hides the screen half a second later, which restores
 * timeScale to 1.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultUI : MonoBehaviour
{
    [Header("フェードさせるCanvasGroup")]
    [SerializeField] private CanvasGroup canvasGroup;

    [Header("テキスト")]
    [SerializeField] private TMP_Text tMP_Text;
    [SerializeField] private TMP_Text scoreText;
    [Header("クリアの演出")]
    [SerializeField] private GameObject clearObj;
    [Header("キャラ")]
    [SerializeField] Image charaImage;
    Sprite[] charaSprite;
    [SerializeField] Animator anime;


    public void ChangeCharaTex(int num)
    {
        var chara = CharaManager.Instance.GetCharacterDataByName(GM.Instance.charaName);
        charaSprite = chara.charaBase.charaSprite;

        // num indexes the current character's sprite array; UIShow passes 0.
        charaImage.sprite = charaSprite[num];
    }
    public void UIShow()
    {
        if (gameObject.activeSelf)
        {
            return;
        }

        canvasGroup.alpha = 0;
        Time.timeScale = 0f;//時間を止める
        

        canvasGroup.DOFade(1f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            return;
        });
        gameObject.SetActive(true);
        ChangeCharaTex(0);
        tMP_Text.text = GameDataManager.Instance.GetResultData();
        scoreText.text = GameDataManager.Instance.GetScoreData();
        //ここからクリアかどうか
        clearObj.SetActive(false);
        // The game-over animation starts first and is replaced by the clear animation when
        // stageClear is set.
        anime.Play("CharaGameOver");
        if (GameDataManager.Instance.stageClear)
        {
            clearObj.SetActive(true);//クリア演出出す
            anime.Play("CharaClear");

            //SE演出
            StartCoroutine(StartSE());
        }

    }

    private IEnumerator StartSE()
    {
        // This wait uses real time because timeScale is 0 while the screen is shown, and a scaled
        // wait would never finish.
        yield return new WaitForSecondsRealtime(1.1f);
        SoundManager.Instance.PlaySe("ラッパのファンファーレ");
    }

    public void UIHide()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        canvasGroup.alpha = 1;
        Time.timeScale = 1f;


        canvasGroup.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void BackTitle()
    {
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        StartManager.Instance.StageEnd();
        StartCoroutine(Wait());
    }

    IEnumerator Wait()
    {
        // This wait uses real time because time is still paused when it runs.
        yield return new WaitForSecondsRealtime(0.5f);
        UIHide();
    }
}
