/*
 * Builds and controls the achievement screen. AchiUIShow re-checks achievement progress, pauses
 * the game and fades the panel in, then rebuilds one AchievementItemUI row per achievement.
 * AchiUIHide saves, unpauses and fades the panel out. Two pieces of view state are shared by every
 * row's UIUpdate call in UPdateUI: allShow, which keeps claimed rows visible, and an optional type
 * filter. The toggle and the type buttons change these and then refresh all rows.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 実績画面全体の管理（一覧表示、スクロール、サイドバー）
/// </summary>
public class AchievementListUI : MonoBehaviour, IUI
{
    [Header("フェードさせるCanvasGroup")]
    [SerializeField] private CanvasGroup canvasGroup;

    [Header("設定")]
    public GameObject AchievementItemPrefab; // 実績アイテムのプレハブ
    public Transform ContentParent;         // ScrollViewのContent

    //  実績アイテムの生成リスト
    private List<AchievementItemUI> generatedItems = new List<AchievementItemUI>();
    /// <summary>
    /// true shows claimed achievements; the hide toggle sets it to false.
    /// </summary>
    private bool allShow = true;

    [Header("称号はキングを倒してから")]
    [SerializeField] private GameObject titleObj;

    [SerializeField] private TMP_Text tggleText;

    [Header("設定")]
    private AchievementType currentFilterType;
    /// <summary>
    /// When false, currentFilterType is ignored and every type matches.
    /// </summary>
    private bool isFilteringByType;
    public void Open()
    {
        UIManager.Instance.Register(this);
    }
    public void Close()
    {
        UIManager.Instance.Unregister(this);
    }

    /// <summary>
    /// 実績UIを表示
    /// </summary>
    public void AchiUIShow()
    {
        // 既に表示中なら何もしない
        if (gameObject.activeSelf) return;

        // Runs first so achievements met since the last check are already Unlocked when the rows
        // are built.
        AchievementManager.Instance.OnQueryAchievementUpdate();
        tggleText.text = (GM.Instance.systemData.langJP ? "取得済みを非表示に" : "Hide unlocked");
        Open();

        titleObj.SetActive(false);

        if (GameDataManager.Instance.GetStageClearCount(StageEdition.Story, 11) > 0)
        {
            titleObj.SetActive(true);
        }


        canvasGroup.alpha = 0;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        // The game is paused while the screen is open, so the fade uses SetUpdate(true) to run on
        // unscaled time; without it the tween would never advance at timeScale 0.
        Time.timeScale = 0;
        canvasGroup.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() =>
        {
        });

        gameObject.SetActive(true);

        // UIの更新
        GenerateList();
    }
    public void AchiUIHide()
    {
        if (!gameObject.activeSelf) return;

        Close();
        // Saving happens on close, which persists any rewards claimed while the screen was open.
        SaveLoadManager.Instance.SaveAll();

        canvasGroup.alpha = 1;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        Time.timeScale = 1f;
        canvasGroup.DOFade(0, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            // Deactivation waits for the fade to finish so the panel stays visible while it fades
            // out.
            gameObject.SetActive(false);
        });
    }
    /// <summary>
    /// 全実績アイテムを生成して表示
    /// </summary>
    public void GenerateList()
    {
        // 1. 既存のアイテムをクリーンアップ（重要）
        foreach (var item in generatedItems)
        {
            // The old rows are destroyed before rebuilding, so reopening the screen does not
            // duplicate entries.
            if (item != null) Destroy(item.gameObject);
        }
        generatedItems.Clear();

        // 2. AchievementManagerからマスターデータを取得して生成
        foreach (var masterData in AchievementManager.Instance.AllAchievements)
        {
            // プレハブの生成
            GameObject itemGO = Instantiate(AchievementItemPrefab, ContentParent);
            AchievementItemUI item = itemGO.GetComponent<AchievementItemUI>();

            if (item != null)
            {
                // ★ マスターデータを元に、最新の状態を取得して紐付け
                AchievementData currentData = AchievementManager.Instance.GetAchievementData(masterData.AchievementID);
                if (currentData != null)
                {
                    item.BindData(currentData, allShow, this);
                    generatedItems.Add(item); // リストに登録
                }
            }
        }

        // After binding, the type filter is reset to "all" and button 0 is marked selected, so
        // each reopen starts unfiltered.
        UPdateUI();
        AllShowButton();
        TapButton(0);
    }

    public void UPdateUI()
    {
        foreach (var item in generatedItems)
        {
            // A row matches when no type filter is active or its type equals the chosen one.
            bool typeMatch = !isFilteringByType ||
                             item.GetAchievementType() == currentFilterType;

            item.UIUpdate(allShow, typeMatch);
        }
    }
    public void ChangeTggle(bool b)
    {
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        // A checked toggle means "hide claimed", so it clears allShow.
        if (b)
        {
            allShow = false;
        }
        else
        {
            allShow = true;
        }
        UPdateUI();
    }

    [SerializeField] private Button[] buttons;
    public void RunButton()
    {
        FilterByType(AchievementType.Run);
    }

    public void TotalButton()
    {
        FilterByType(AchievementType.Total);
    }

    public void NewButton()
    {
        FilterByType(AchievementType.Unlock);
    }

    public void ChallengeButton()
    {
        FilterByType(AchievementType.Challenge);
    }
    public void TitleButton()
    {
        FilterByType(AchievementType.Title);
    }

    public void AllShowButton()
    {
        isFilteringByType = false;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        UPdateUI();
    }

    private void FilterByType(AchievementType type)
    {
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        currentFilterType = type;
        isFilteringByType = true;
        UPdateUI();
    }

    /// <summary>
    /// The chosen button is made non-interactable to mark it selected, and all the others are
    /// re-enabled; num must be a valid index into buttons.
    /// </summary>
    public void TapButton(int num)
    {
        foreach (var item in buttons)
        {
            item.interactable = true;
        }
        buttons[num].interactable = false;
    }
}
