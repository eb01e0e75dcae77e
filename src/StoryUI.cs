/*
 * Shows a story list while game time is paused, with one button for each talk entry held by
 * TalkUI. Entries already read show their name, description and icon. Unread entries show ??? and
 * a black icon, and their Lock object stays as the prefab has it. A click asks TalkUI to play that
 * talk by its raw name, and further clicks are blocked until TalkUI calls EndStory.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryUI : MonoBehaviour, IUI
{
    //----- フェードさせるCanvasGroup -----
    [Header("フェードさせるCanvasGroup")]
    [SerializeField]
    private CanvasGroup canvasGroup;

    //----- イベントコード -----
    private bool tap; // タップ制限

    //----- ボタンの生成 -----
    [Header("ボタンの生成")]
    [SerializeField]
    private Transform insPar; // ステージボタンの表示場所
    [SerializeField]
    private GameObject buttonPrefab; // 生成するボタンのプレハブ

    //========================================
    // UI本体
    //========================================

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

        // Alpha starts at 0 before activation so the unscaled fade-in starts from invisible while
        // timeScale is 0.
        canvasGroup.alpha = 0;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");

        Time.timeScale = 0;
        canvasGroup.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() =>
        {

        });

        gameObject.SetActive(true);

        // ボタン生成メソッドの呼び出し
        CreateButton();
    }

    public void UIHide()
    {
        // 非表示状態なら何もしない
        if (!gameObject.activeSelf) return;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");

        Close(); // UIを削除

        // Clearing tap means a story left mid-click does not block buttons the next time the list
        // opens.
        tap = false; // タップ制限を解除
        canvasGroup.alpha = 1;

        // Game time resumes at once, while the fade-out keeps running on unscaled time until it
        // deactivates the object.
        Time.timeScale = 1;
        canvasGroup.DOFade(0, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// ストーリーの数だけボタンを作る
    /// </summary>
    private void CreateButton()
    {
        // 子オブジェクトがあれば削除して初期化
        foreach (Transform child in insPar)
        {
            // Destroy takes effect at the end of the frame, so the old buttons remain until the
            // new ones are built.
            Destroy(child.gameObject);
        }

        // ボタンを生成
        foreach (var stageData in SingletonMonoBehaviour<TalkUI>.Instance.GetTalkEntries)
        {
            GameObject newStageObj = Instantiate(buttonPrefab, insPar);
            Button newButton = newStageObj.transform.Find("Button").GetComponent<Button>();

            // The raw Name is the key for IsRead and SetTalk, while the labels use GetName. Each
            // listener keeps its own copy of the key.
            string talkNameCopy = stageData.dataInfoBase.Name; // クロージャ対策([FYI]C#の話)
            if (newButton != null)
            {
                // The listener is added for read and unread entries alike.
                newButton.onClick.AddListener(() => StageButton(talkNameCopy));
            }

            // 子オブジェクトのテキストを取得
            var Textname = newStageObj.transform.Find("Name").GetComponent<TextMeshProUGUI>();
            // Only read entries get their Lock object turned off and their white-tinted icon from
            // icon[0].
            var Textinfo = newStageObj.transform.Find("Info").GetComponent<TextMeshProUGUI>();

            // 既読なら解除
            if (SingletonMonoBehaviour<GameDataManager>.Instance.IsRead(talkNameCopy))
            {
                // ロックを消す
                newStageObj.transform.Find("Lock").gameObject.SetActive(false);

                // テキスト
                Textname.text = stageData.dataInfoBase.GetName();
                Textinfo.text = stageData.dataInfoBase.GetDescription();
                // 本来のアイコンに変更
                newStageObj.transform.Find("Icon").GetComponent<Image>().color = Color.white;
                // アイコンを変更
                newStageObj.transform.Find("Icon").GetComponent<Image>().sprite = stageData.dataInfoBase.icon[0];
            }
            else
            {
                // テキスト
                Textname.text = "???";
                Textinfo.text = "???";
                // ステージ画像を消す
                newStageObj.transform.Find("Icon").GetComponent<Image>().color = Color.black;
            }
        }
    }

    //----- ボタンに設定されているイベント -----
    /// <summary>
    /// ストーリー再生イベント
    /// </summary>
    /// <param name="st"></param>
    public void StageButton(string st)
    {
        // 連打防止
        if (tap) return;

        tap = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // tap is cleared only by EndStory, passed here as the callback, or by UIHide.
        SingletonMonoBehaviour<TalkUI>.Instance.SetTalk(st, EndStory, false);
    }

    public void EndStory()
    {
        tap = false;
    }
}
