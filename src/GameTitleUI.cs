/*
 * Drives the title-selection panel. It fades in and out over 0.2 seconds on unscaled time,
 * registers with UIManager while open, and rebuilds its buttons on every open. The buttons receive
 * this panel through InitButtonSetUP and BindData. SetIcon and SetInitIcon update the
 * equipped-title preview icon and then have every tracked button refresh.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameTitleUI : MonoBehaviour, IUI
{
    [Header("フェードさせるCanvasGroup")]
    [SerializeField] private CanvasGroup canvasGroup;

    [Header("設定")]
    public GameObject AchievementItemPrefab;
    public Transform ContentParent;
    public Image icon;

    public Sprite noItemSprite;

    private List<GameTitleButton> generatedItems = new List<GameTitleButton>();
    public GameObject initButton;

    public void Open()
    {
        UIManager.Instance.Register(this);
    }
    public void Close()
    {
        UIManager.Instance.Unregister(this);
    }
    public void UIShow()
    {
        if (gameObject.activeSelf)
        {
            return;
        }
        // Opening is only allowed while the game state is Base; any other state ignores the
        // request.
        if (GM.Instance.NowState != GM.StateGame.Base)
        {
            return;
        }
        Open();
        canvasGroup.alpha = 0;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");


        // SetUpdate(true) runs the fade on unscaled time, so it still plays when timeScale is 0.
        canvasGroup.DOFade(1f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            return;
        });
        gameObject.SetActive(true);

        GenerateList();
    }

    public void UIHide()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        Close();
        canvasGroup.alpha = 1;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");


        // The object is deactivated only after the fade-out finishes, so the panel stays visible
        // for those 0.2 seconds.
        canvasGroup.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void SetIcon(GameTitleData data)
    {
        // Having no equipped title, or receiving null data, falls back to noItemSprite.
        if (GameDataManager.Instance.nowTitle == "" ||
            GameDataManager.Instance.nowTitle == "-1" || data == null)
        {
            icon.sprite = noItemSprite;
            UPdateUI();
            return;
        }

        // This checks the equipped title's statType, while the sprite shown comes from data.
        if (GameTitleManager.Instance.GetBaseData(GameDataManager.Instance.nowTitle).statType == GameTitleStatType.None)
        {
            icon.sprite = noItemSprite;
        }
        else icon.sprite = data.dataInfoBase.icon[0];
        UPdateUI();
    }
    public void SetInitIcon()
    {
        icon.sprite = noItemSprite;
        UPdateUI();
    }

    /// <summary>
    /// 称号リストを生成する処理
    /// </summary>
    public void GenerateList()
    {
        // 1. 以前生成したアイテムがあれば削除
        foreach (GameTitleButton item in generatedItems)
        {
            // Entries may already be destroyed, and Unity's null check skips those.
            if (item != null)
                Destroy(item.gameObject);
        }
        generatedItems.Clear();

        // The init button always comes first, ahead of one button per title definition.
        GameTitleButton button = Instantiate(initButton, ContentParent).GetComponent<GameTitleButton>();
        button.InitButtonSetUP(this);
        generatedItems.Add(button);
        // 2. マネージャーからすべての実績データを取得して生成
        foreach (GameTitleData title in GameTitleManager.Instance.GetAllData)
        {
            // テンプレートを複製
            GameTitleButton go = Instantiate(AchievementItemPrefab, ContentParent).GetComponent<GameTitleButton>();
            if (go != null)
            {
                // A button is bound and added to generatedItems, the list UPdateUI walks, only
                // when its title resolves by ID.
                GameTitleData main = GameTitleManager.Instance.GetBaseData(title.titleID);
                if (main != null)
                {
                    go.BindData(main, this);
                    generatedItems.Add(go);
                }
            }
        }

        UPdateUI();
    }

    public void UPdateUI()
    {
        foreach (GameTitleButton b in generatedItems)
        {
            b.UIUpdate();
        }
    }

}
