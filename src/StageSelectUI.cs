/*
 * Shows the stage select screen while game time is paused and builds one button for each stage in
 * the selected edition. Clicking a button opens a start-check panel for that stage. Stage order is
 * the order of the edition's entries in stageDataList, and the same filtered index is used to
 * build buttons, look up clear counts, call SetCurrentStage and run GetStageDataInfo. StageButton
 * stores the chosen prefab and index, and GameStartButton, the mode toggles and UpdateUI read them
 * later. The screen closes one real second after the game start is requested.
 */
using DG.Tweening;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StageSelectUI : MonoBehaviour, IUI
{
    //----- フェードさせるCanvasGroup -----
    [Header("フェードさせるCanvasGroup")]
    [SerializeField]
    private CanvasGroup canvasGroup;

    //----- イベントコード -----
    private bool tap; // タップ制限

    //----- データ -----
    [Header("データ")]
    [SerializeField]
    private List<StageDataInfo> stageDataList;
    [SerializeField]
    private Transform parObj; // 親オブジェクト
    [SerializeField]
    private GameObject insButton; // ボタンオブジェクト

    /// <summary>
    /// Set to Story each time the screen opens. The click handlers read this field when they are
    /// clicked, not when they are built.
    /// </summary>
    private StageEdition selectedEdition; // 選択されたエディション

    /// <summary>
    /// Stored by StageButton and passed to the game start by GameStartButton.
    /// </summary>
    private GameObject selectObj; // 仮記憶オブジェクト
    [SerializeField]
    private GameObject startCheckUI;
    [SerializeField]
    private TMP_Text titleText;
    [SerializeField]
    private TMP_Text infoText;
    [SerializeField]
    private Image icon;
    /// <summary>
    /// An index into the selected edition's filtered list, not into stageDataList. UpdateUI and
    /// CheckIfNormal read it.
    /// </summary>
    private int selectNum; // 仮記憶番号


    //----- モード -----
    [Header("モード")]
    [SerializeField]
    private Toggle[] toggles; // ハードステージ
    /// <summary>
    /// Index 0 is the hard mode icon and index 1 the endless one, matching toggles[0] and
    /// toggles[1].
    /// </summary>
    [SerializeField]
    private GameObject[] gameObjects; // モードアイコン管理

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

        // Alpha starts at 0 before the object is activated, so the fade-in begins from invisible.
        canvasGroup.alpha = 0;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");

        // Game time stops here, so the fade uses SetUpdate(true) to run on unscaled time; a scaled
        // tween would not advance while paused.
        Time.timeScale = 0;
        canvasGroup.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() =>
        {
           
        });

        gameObject.SetActive(true);

        // ボタン生成メソッドの呼び出し
        EditionSelect();
    }

    public void UIHide(bool shotSE = true)
    {
        // 非表示状態なら何もしない
        if (!gameObject.activeSelf) return;

        // 指定された場合のみ効果音を鳴らす
        if (shotSE) SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");

        Close(); // UIを削除

        // Clearing tap lets the start button work again the next time the screen opens.
        tap = false; // タップ制限を解除
        canvasGroup.alpha = 1;

        // Game time resumes at once, but the object is deactivated only when the fade-out
        // completes.
        Time.timeScale = 1;
        canvasGroup.DOFade(0, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    //----- エディション選択 -----
    /// <summary>
    /// ステージセレ起動時にエディションを選択する
    /// </summary>
    private void EditionSelect()
    {
        // 初期値はストーリー
        selectedEdition = StageEdition.Story;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        CreateStageButtons();
    }

    /// <summary>
    /// エディション選択済みのステージボタンを作成する
    /// </summary>
    public void CreateStageButtons()
    {
        // 子オブジェクトがあれば削除して初期化
        foreach (Transform child in parObj)
        {
            // Destroy takes effect at the end of the frame, so the old buttons still exist while
            // the new ones are being created.
            Destroy(child.gameObject);
        }

        // 選択されたエディションのステージだけ取得
        var selectedStages = stageDataList.Where(s => s.stageEdition == selectedEdition).ToList();

        // ボタンを生成
        for (int i = 0; i < selectedStages.Count; i++)
        {
            // A for loop shares one variable i across all iterations. Each listener therefore
            // copies its own index; without the copy, every button would receive the final count.
            int stageIndex = i; // クロージャ対策
            var stageData = selectedStages[i];
            GameObject newStageObj = Instantiate(insButton, parObj);

            // ボタン
            Button newButton = newStageObj.transform.Find("Button").GetComponent<Button>();

            // アイコン
            Image NewIcon = newStageObj.transform.Find("Icon").GetComponent<Image>();
            NewIcon.color = Color.white;

            // テキスト
            var textName = newStageObj.transform.Find("Name").GetComponent<TextMeshProUGUI>();
            textName.text = stageData.dataInfoBase.GetName();

            // テキスト
            var textInfo = newStageObj.transform.Find("Info").GetComponent<TextMeshProUGUI>();
            textInfo.text = stageData.dataInfoBase.GetDescription();

            // アイコンを変更
            NewIcon.GetComponent<Image>().sprite = stageData.dataInfoBase.icon[0];

            // ロック
            GameObject lockObj = newStageObj.transform.Find("Lock").gameObject;

            // 解禁用ステージをクリアしていたら解禁
            if (i == 0 || SingletonMonoBehaviour<GameDataManager>.Instance.GetStageClearCount(selectedEdition, i - 1) > 0)
            {
                // Reached for the first stage, or when the previous stage has at least one clear.
                // For example, with only stage 0 cleared, stages 0 and 1 open and stage 2 stays
                // locked.
                newButton.interactable = true;
                lockObj.SetActive(false);

                newButton.onClick.AddListener(() =>
                {
                    // The current stage is set on click, before the start-check panel opens, so it
                    // is changed even if the player then cancels.
                    SingletonMonoBehaviour<GameDataManager>.Instance.SetCurrentStage(selectedEdition, stageIndex);
                    StageButton(stageData.insPrefab, stageIndex);
                });
            }
            else
            {
                // A locked entry gets no listener, and its name, text and image are hidden behind
                // ??? and a black tint.
                newButton.interactable = false;
                lockObj.SetActive(true);

                // テキスト
                textName.text = "???";
                textInfo.text = "???";
                // ステージ画像を消す
                NewIcon.color = Color.black;
            }
        }
    }

    /// <summary>
    /// エディションから指定したstNum番目のステージ情報を取得
    /// </summary>
    private StageDataInfo GetStageDataInfo(StageEdition stageEdition, int stNum)
    {
        // ElementAtOrDefault returns null when stNum is past the edition's last stage.
        return stageDataList.Where(s => s.stageEdition == stageEdition).ElementAtOrDefault(stNum);
    }

    //----- ボタンに設定されているイベント -----
    /// <summary>
    /// 本来のステージ開始イベント
    /// </summary>
    /// <param name="stagePrefab"></param>
    public void StageButton(GameObject stagePrefab, int num)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // The prefab and index are kept for the start button and the mode toggles.
        selectObj = stagePrefab;
        selectNum = num;

        // 選択されたステージのデータ取得
        var stageData = GetStageDataInfo(selectedEdition, num);

        // テキスト
        titleText.text = stageData.dataInfoBase.GetName();
        infoText.text = stageData.dataInfoBase.GetDescription();
        // アイコンを変更
        icon.sprite = stageData.dataInfoBase.icon[0];

        // Both toggles and both mode icons start hidden and are shown again only for a stage that
        // has been cleared.
        foreach (Toggle toggle in toggles) toggle.gameObject.SetActive(false);
        foreach (GameObject go in gameObjects) go.SetActive(false);

        // クリア済みなら表示
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetStageClearCount(selectedEdition, num) > 0)
        {
            // 直前のステージをハードモードでクリアしていれば表示
            bool visible = num == 0 || SingletonMonoBehaviour<GameDataManager>.Instance.GetHardStageClearCount(selectedEdition, num - 1) > 0;

            // 一周以上していれば表示
            if (SingletonMonoBehaviour<GameDataManager>.Instance.CheckHardMode)
            {
                // Hard mode appears only when CheckHardMode is on, this stage is cleared and the
                // previous stage has a hard clear. Stage 0 needs no previous clear.
                toggles[0].gameObject.SetActive(visible);
            }

            // エンドレスが解放されていれば表示
            toggles[1].gameObject.SetActive(SingletonMonoBehaviour<GameDataManager>.Instance.CheckEndless);

            // 表示されていたオブジェクトをオンにした際の画像を設定
            if (toggles[0].isOn)
            {
                // A hard toggle still on from an earlier selection keeps its icon and icon[1] only
                // if hard mode is allowed here. Otherwise the mode returns to Normal and the
                // toggle is turned off.
                if (visible)
                {
                    gameObjects[0].SetActive(true);
                    icon.sprite = stageData.dataInfoBase.icon[1];
                }
                else
                {
                    SingletonMonoBehaviour<GameDataManager>.Instance.SetGameMode(GameMode.Normal);
                    toggles[0].isOn = false;
                }
            }
        }
        else
        {
            // An uncleared stage offers no modes, so both toggles are turned off and the mode is
            // reset to Normal.
            SingletonMonoBehaviour<GameDataManager>.Instance.SetGameMode(GameMode.Normal);
            toggles[0].isOn = false;
            toggles[1].isOn = false;
        }

        startCheckUI.SetActive(true);
    }

    public void GameStartButton()
    {
        // 連打防止
        if (tap) return;

        // tap stays set until StartCheckHide or UIHide clears it, so repeated presses start the
        // game only once.
        tap = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        SingletonMonoBehaviour<StartManager>.Instance.GameStart(selectObj);
        // 実時間待機
        StartCoroutine(StageStart());
    }

    public void StartCheckHide()
    {
        tap = false;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        startCheckUI.SetActive(false);
    }

    /// <summary>
    /// The wait uses real time because this screen set timeScale to 0. UIHide(false) then closes
    /// the screen without a sound and restores timeScale to 1.
    /// </summary>
    private IEnumerator StageStart()
    {
        // 実時間待機
        yield return new WaitForSecondsRealtime(1f);
        // 確認UIを非表示
        startCheckUI.SetActive(false);
        // ステセレUIを消す
        UIHide(false);
    }

    /// <summary>
    /// num is 0 for hard and 1 for endless. The sprite index is num + 1, so icon[0] is the normal
    /// image, icon[1] the hard one and icon[2] the endless one.
    /// </summary>
    private void UpdateUI(int num)
    {
        // とりあえずすべて消して
        foreach (GameObject go in gameObjects) go.SetActive(false);
        // 指定した値のオブジェクトだけ表示
        gameObjects[num].SetActive(true);
        // データを取得して画像を設定
        var stageData = GetStageDataInfo(selectedEdition, selectNum);
        icon.sprite = stageData.dataInfoBase.icon[num + 1];
    }

    public void HardToggle(bool b)
    {
        // チェックを入れたときにモードと画像を設定
        if (b)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
            SingletonMonoBehaviour<GameDataManager>.Instance.SetGameMode(GameMode.Hard);
            UpdateUI(0);
        }
        else
        {
            CheckIfNormal();
        }
    }

    public void EndlessToggle(bool b)
    {
        // チェックを入れたときにモードと画像を設定
        if (b)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
            SingletonMonoBehaviour<GameDataManager>.Instance.SetGameMode(GameMode.Endless);
            UpdateUI(1);
        }
        else
        {
            CheckIfNormal();
        }
    }

    // チェックの有無を判断して初期状態にする
    private void CheckIfNormal()
    {
        // Normal mode and icon[0] come back only when neither toggle is checked; if one stays on,
        // the mode is left as it is.
        if (!toggles[0].isOn && !toggles[1].isOn)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
            SingletonMonoBehaviour<GameDataManager>.Instance.SetGameMode(GameMode.Normal);
            foreach (GameObject go in gameObjects) go.SetActive(false);
            var stageData = GetStageDataInfo(selectedEdition, selectNum);
            icon.sprite = stageData.dataInfoBase.icon[0];
        }
    }
}
