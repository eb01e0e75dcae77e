/*
 * Opens and closes the slime-shop panel with a fade and a game pause, building one SlimeShopItemUI
 * row per SlimeShopManager item on the first open. Unlike ShopUIManager it subscribes to no event.
 * Rows are refreshed on reopen, and by each row after a buy attempt through the public
 * RefreshAllItems.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlimeShop : MonoBehaviour, IUI
{
    /// <summary>
    /// フェード用 CanvasGroup
    /// </summary>
    [Header("フェードさせるCanvasGroup")]
    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <summary>
    /// UIを開いたことがあるかチェック
    /// </summary>
    bool setInit = false;

    /// <summary>
    /// ショップのアイテム一覧を表示するパネルの親オブジェクト
    /// </summary>
    [SerializeField]
    private Transform content;

    /// <summary>
    /// ショップアイテムの表示テンプレート（プレハブ）
    /// </summary>
    [SerializeField]
    private GameObject itemPrefab;

    /// <summary>
    /// ショップアイテムの表示UI
    /// </summary>
    List<SlimeShopItemUI> uiList = new List<SlimeShopItemUI>();

    /// <summary>
    /// UIManager登録
    /// </summary>
    public void Open()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Register(this);
    }

    /// <summary>
    /// UIManager登録解除
    /// </summary>
    public void Close()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Unregister(this);
    }

    /// <summary>
    /// フェードイン表示
    /// </summary>
    public void UIShow()
    {
        if (gameObject.activeSelf == true)
        {
            return;
        }
        
        Open();
        canvasGroup.alpha = 0f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // A timeScale of 0 pauses play, so the fade runs on unscaled time through SetUpdate(true).
        Time.timeScale = 0f;
        canvasGroup.DOFade(1f, 0.2f).SetUpdate(true).OnComplete(() =>
        {

        });
        this.gameObject.SetActive(true);

        // setInit limits row creation to the first open. Setup already refreshes each new row, so
        // only later opens call RefreshAllItems here.
        if (!setInit)
        {
            setInit = true;
            GenerateShopList();
        }
        else
        {
            RefreshAllItems();
        }
    }

    /// <summary>
    /// フェードアウトして非表示
    /// </summary>
    public void UIHide()
    {
        if (gameObject.activeSelf == false)
        {
            return;
        }

        Close();
        SingletonMonoBehaviour<SaveLoadManager>.Instance.SaveAll();
        canvasGroup.alpha = 1f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        Time.timeScale = 1f;
        // Deactivation waits for the fade to complete, so a UIShow during the 0.2 seconds sees
        // activeSelf as true and returns. Saving happens before the fade starts.
        canvasGroup.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            this.gameObject.SetActive(false);
        });
    }

    private void Start()
    {
        
    }

    /// <summary>
    /// ショップの一覧を作る
    /// </summary>
    void GenerateShopList()
    {
        var items = SingletonMonoBehaviour<SlimeShopManager>.Instance.GetItemList();

        foreach (var item in items)
        {
            var obj = Instantiate(itemPrefab, content);
            var ui = obj.GetComponent<SlimeShopItemUI>();
            ui.Setup(item, this);
            uiList.Add(ui);
        }
    }

    /// <summary>
    /// ショップをリフレッシュする
    /// </summary>
    public void RefreshAllItems()
    {
        // Called by every SlimeShopItemUI after a purchase attempt, so a single buy updates
        // affordability colours and button states on all rows.
        foreach (SlimeShopItemUI ui in uiList)
        {
            ui.RefreshUI();
        }
    }
}
