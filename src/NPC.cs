/*
 * Shows an NPC's interaction buttons and a speech with matching animations when a collider tagged
 * Player enters its trigger, and hides them when it leaves. Speeches are picked by weight from
 * those whose requirements GameDataManager reports as met, without repeating the last pick while
 * more than one speech exists. SetSpeech shows a given speech directly, and on entry the character
 * number is passed to NPCManager.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NPC : MonoBehaviour
{
    [SerializeField]
    private GameObject[] interactionButton;

    [SerializeField] private Animator[] anime;

    [SerializeField] private Transform[] emotePos;

    [SerializeField] private Speech speechObj;
    [SerializeField] private SpeechData[] speechDatas;

    [SerializeField] private int charaNum;
    /// <summary>
    /// Index of the last randomly shown speech, which is excluded from the next pick; -1 excludes
    /// none.
    /// </summary>
    private int _lastIndex = -1;

    /// <summary>
    /// Starts with every button hidden and every animator in Idle.
    /// </summary>
    private void Start()
    {
        ShowHideButton();
        Init();
    }

    public void ForceHide()
    {
        // トリガーを抜けた時も判定があるため、安全策としてボタンを非表示
        ShowHideButton();

        for (int i = 0; i < anime.Length; i++)
        {
            anime[i].Play("Idle");
        }
        speechObj.Hide();
    }

    /// <summary>
    /// ダイアログの初期化
    /// </summary>
    public void Init()
    {
        ShowHideButton();

        for (int i = 0; i < anime.Length; i++)
        {
            anime[i].Play("Idle");
        }
        speechObj.Init();
    }

    private void ShowHideButton(bool b = false)
    {
        for (int i = 0; i < interactionButton.Length; i++)
        {
            interactionButton[i].SetActive(b);
        }
    }

    /// <summary>
    /// ダイアログの再生
    /// </summary>
    public void TalkButton()
    {
        SpeechShow();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (interactionButton != null)
            {
                ShowHideButton(true);
                SingletonMonoBehaviour<NPCManager>.Instance.InCharaNum(charaNum);

                SpeechShow();
            }
        }
    }

    /// <summary>
    /// スピーチの表示とアニメーションの再生
    /// </summary>
    private void SpeechShow()
    {
        // Returns before the object is activated or any sound plays when no speeches are set or no
        // speech qualifies. A lone speech stays eligible even when it was the last one shown.
        if (speechDatas == null || speechDatas.Length == 0) return;

        // --- ここが「ランダム選択 (重み) + 直前スピーチを選ばない」処理 ---

        // 1. 表示可能なスピーチを候補としてリストアップし、重みの合計を計算
        List<int> availableSpeechIndices = new List<int>();
        int totalWeight = 0;

        for (int i = 0; i < speechDatas.Length; i++)
        {
            // 直前に出したものでなければ候補に追加
            // ※候補が1つしかない場合は、直前のものでも再表示するように調整（例: speechDatas.Length > 1）
            if (i != _lastIndex || speechDatas.Length <= 1)
            {
                if (IsSpeechMet(speechDatas[i]))
                {
                    availableSpeechIndices.Add(i);
                    totalWeight += speechDatas[i].weight;
                }
            }
        }

        // 候補がなかったら何もしない
        if (availableSpeechIndices.Count == 0) return;


        base.gameObject.SetActive(true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ペタッ");
        // 2. 重みに応じてランダムに番号を決める
        int randomWeight = Random.Range(0, totalWeight);
        // Weighted pick: with candidate weights 3 and 1, Random.Range(0, 4) yields 0 to 3, where
        // 0–2 fall in the first range and 3 in the second. If every weight is 0 the roll is 0, no
        // range matches and the first candidate is used.
        int currentWeightRange = 0;
        int selectedIndex = availableSpeechIndices[0]; // フォールバック

        // 候補リストをループして、重みの区間内かチェック
        foreach (int index in availableSpeechIndices)
        {
            currentWeightRange += speechDatas[index].weight;
            if (randomWeight < currentWeightRange)
            {
                selectedIndex = index;
                break;
            }
        }

        _lastIndex = selectedIndex;

        // 3. 選ばれたスピショと対応するアニメーションを実行する
        SpeechData selectedSpeech = speechDatas[selectedIndex];

        speechObj.Show(selectedSpeech);
        for (int i = 0; i < anime.Length; i++)
        {
            // Every animator plays the state whose name is the speech's speechName text.
            anime[i].Play(selectedSpeech.speechName.ToString());
        }
    }

    /// <summary>
    /// このスピーチが解禁条件を満たしているかチェック
    /// </summary>
    private bool IsSpeechMet(SpeechData data)
    {
        // Every requirement must hold. A stage clear scores 1 or 0, an item requirement uses the
        // stored item level and any other type scores 0; a score below requiredValue rejects the
        // speech.
        var dm = SingletonMonoBehaviour<GameDataManager>.Instance;
        // 条件設定がなければ常に表示
        if (data.stats == null || data.stats.Count == 0) return true;

        foreach (var requirement in data.stats)
        {
            float currentVal = 0;
            switch (requirement.statType)
            {
                case SpeechStatType.TargetStageClear:
                    currentVal = dm.GetStageClearCount(requirement.stageEdition, requirement.stageNum) > 0 ? 1 : 0;
                    break;
                case SpeechStatType.TargetItemLevel:
                    currentVal = dm.GetItemLevel(requirement.targetItem);
                    break;
            }

            // どれか1つでも満たしていなければ false (AND条件の場合)
            if (currentVal < requirement.requiredValue)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 演出的に、任意のスピーチを強制表示したい場合に使用
    /// </summary>
    public void SetSpeech(SpeechData speechData)
    {
        // Shows the given speech without the weight or requirement checks.
        base.gameObject.SetActive(true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ペタッ");
        _lastIndex = -1; // 特定条件として発動したスピーチは、ランダムの連続防止のためにリセットする（必要に応じて）

        speechObj.Show(speechData);
        for (int i = 0; i < anime.Length; i++)
        {
            anime[i].Play(speechData.speechName.ToString());
        }
    }

    /// <summary>
    /// プレイヤーが離れたらスピーチとボタンを非表示にする
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (interactionButton != null)
            {
                ForceHide();
            }
        }
    }
}
