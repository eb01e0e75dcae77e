/*
 * Opens and closes the coin-shop panel with a fade, pauses game time while it is open, and owns
 * one ShopItemUI row per ShopManager item. Rows are built on the first open, which also subscribes
 * RefreshAllItems to ShopManager.OnShopItemChanged. Later opens refresh the existing rows instead
 * of rebuilding them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShopUIManager : MonoBehaviour, IUI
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
    List<ShopItemUI> uiList = new List<ShopItemUI>();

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
        // A timeScale of 0 pauses the game, so the fade uses SetUpdate(true) to run on unscaled
        // time; otherwise it would not advance.
        Time.timeScale = 0f;
        canvasGroup.DOFade(1f, 0.2f).SetUpdate(true).OnComplete(() =>
        {

        });
        this.gameObject.SetActive(true);
                 
        // setInit keeps rows from being instantiated, and the event from being subscribed, more
        // than once. On reopen, ShopUIOpen raises the event, which already runs RefreshAllItems,
        // and the direct call then refreshes every row a second time.
        if (!setInit)
        {
            setInit = true;
            GenerateShopList();
            SingletonMonoBehaviour<ShopManager>.Instance.OnShopItemChanged += RefreshAllItems;

        }
        else
        {
            SingletonMonoBehaviour<ShopManager>.Instance.ShopUIOpen();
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
        // SaveAll runs on every close, before time resumes.
        SingletonMonoBehaviour<SaveLoadManager>.Instance.SaveAll();
        canvasGroup.alpha = 1f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        Time.timeScale = 1f;
        canvasGroup.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            // The object stays active until the fade finishes, so a UIShow during those 0.2
            // seconds returns early at its activeSelf check.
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
        var items = SingletonMonoBehaviour<ShopManager>.Instance.GetItemList();

        foreach (var item in items)
        {
            var obj = Instantiate(itemPrefab, content);
            var ui = obj.GetComponent<ShopItemUI>();
            ui.Setup(item);
            uiList.Add(ui);
        }
    }

    /// <summary>
    /// ショップをリフレッシュする
    /// </summary>
    void RefreshAllItems()
    {
        foreach (ShopItemUI ui in uiList)
        {
            ui.RefreshUI();
        }
    }
}
