/*
 * Keeps a bought flag per item ID and drives the window that sells the items. All bought state
 * lives in one dictionary: save and load replace it wholesale, InitializeBoughtItems seeds it for
 * a first run, TryBuy sets entries to true, and the queries read it. The window's rows are built
 * on the first UIShow and only refreshed after that. Showing the window stops game time through
 * Time.timeScale, and hiding it restarts time and saves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Item shop: owns every ItemData, the bought state per itemID (saved under "ActionShop"), and the
/// shop window. The window is canvasGroup's object, not this one, because this manager must stay
/// active for the save, the loadout and the item checks.
/// </summary>
public class ActionShopManager : SingletonMonoBehaviour<ActionShopManager>, IUI
{
    //==================================================================
    // セーブしたい物はここに記述していく
    //==================================================================

    /// <summary>
    /// 購入情報をセーブデータに変換する
    /// </summary>
    public SaveData ActionItemToSaveData()
    {
        // Keys and Values of one unchanged Dictionary enumerate in matching order, so index i of
        // the two lists forms one pair, which ActionItemLoadFrom relies on.
        return new SaveData()
        {
            boughtItemsKeys = boughtItems.Keys.ToList(),
            boughtItemsValues = boughtItems.Values.ToList()
        };
    }

    /// <summary>
    /// セーブデータから購入情報を復元する
    /// </summary>
    public void ActionItemLoadFrom(SaveData data)
    {
        // A fresh dictionary drops any state from before the load; IDs missing from the save stay
        // absent, which IsBought reads as not bought.
        boughtItems = new Dictionary<string, bool>();

        for (int i = 0; i < data.boughtItemsKeys.Count; i++)
        {
            // The indexer overwrites, so a key saved twice keeps its last value; values are read
            // by index up to the key list's count.
            boughtItems[data.boughtItemsKeys[i]] = data.boughtItemsValues[i];
        }
    }

    /// <summary>
    /// セーブが無い初回: 何も買っていない状態にし、最初から装備しているアイテムだけ購入済みにする
    /// </summary>
    public void InitializeBoughtItems()
    {
        // Every listed item gets a false entry first, and the slot loop runs after it so its true
        // wins over that false.
        boughtItems = new Dictionary<string, bool>();

        foreach (var item in itemList)
        {
            boughtItems[item.itemID] = false;
        }

        // 初期装備（LevelUPItemManagerのスロット）は入れ替え画面で選べるように所持扱い
        foreach (var item in SingletonMonoBehaviour<LevelUPItemManager>.Instance.inventorySlots)
        {
            // Empty slots are skipped. A slot item missing from itemList still gets an entry and
            // counts in BoughtCount, but GetBoughtItems walks itemList and won't yield it.
            if (item != null)
            {
                boughtItems[item.itemID] = true;
            }
        }
    }

    //==================================================================
    // データ
    //==================================================================

    [Header("全アイテム（ショップの並び順）")]
    public List<ItemData> itemList = new List<ItemData>();

    [Header("効果をコードで判定するアイテム")]
    public ItemData bombItem;
    public ItemData fireItem;
    public ItemData iceItem;
    public ItemData thunderItem;
    public ItemData AngelRing;
    public ItemData HandWarmer;
    public ItemData WarmBlanket;
    public ItemData WateringCan;

    // itemID -> 購入済み
    private Dictionary<string, bool> boughtItems = new Dictionary<string, bool>();

    // 購入済みか
    public bool IsBought(ItemData item)
    {
        // An ID with no entry counts as not bought instead of throwing; a null item throws on
        // itemID.
        return boughtItems.TryGetValue(item.itemID, out bool bought) && bought;
    }

    // 購入済みの数
    public int BoughtCount()
    {
        // Counts true values only, including any IDs that aren't in itemList.
        return boughtItems.Values.Count(b => b);
    }

    // IDからアイテムを取得（プリセットの復元用）
    public ItemData GetItemByID(string itemId)
    {
        // Returns the first item with that ID, or null when none matches.
        return itemList.Find(x => x.itemID == itemId);
    }

    // 購入済みのアイテム（itemListの順）
    public IEnumerable<ItemData> GetBoughtItems()
    {
        // Where is deferred, so the bought check runs when the result is enumerated and a held
        // sequence sees later purchases.
        return itemList.Where(x => IsBought(x));
    }

    // 購入(ActionShopItemUIで使用) 価格は表示側で計算済み
    public bool TryBuy(ItemData item, int finalPrice)
    {
        // An owned item is refused whatever the coins. Coins equal to the price are enough: 100
        // coins buy a 100-coin item and leave 0.
        if (IsBought(item) || SingletonMonoBehaviour<CoinManager>.Instance.GetCoinCount < finalPrice)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("クイズ不正解2");
            return false;
        }

        // Coins and the flag change only after both checks pass, so a refused buy changes neither.
        SingletonMonoBehaviour<CoinManager>.Instance.CoinUse(finalPrice);
        boughtItems[item.itemID] = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("金額表示");

        // 所持数とコインが変わると他の行の価格も変わるので全部更新
        RefreshAllItems();
        return true;
    }

    //==================================================================
    // ショップ画面
    //==================================================================

    /// <summary>
    /// フェード用 CanvasGroup（このオブジェクトが画面として表示・非表示される）
    /// </summary>
    [Header("フェードさせるCanvasGroup")]
    [SerializeField]
    private CanvasGroup canvasGroup;

    /// <summary>
    /// ショップのアイテム一覧を表示するパネルの親オブジェクト
    /// </summary>
    [SerializeField]
    private Transform content;

    /// <summary>
    /// ショップアイテムの表示テンプレート（ActionShopItemUI 付きプレハブ）
    /// </summary>
    [SerializeField]
    private GameObject itemPrefab;

    /// <summary>
    /// false: 購入済みのアイテムは一覧に出さない / true: 「購入済」として出す
    /// </summary>
    [SerializeField]
    private bool allShow = false;

    /// <summary>
    /// UIを開いたことがあるかチェック
    /// </summary>
    bool setInit = false;

    /// <summary>
    /// ショップアイテムの表示UI
    /// </summary>
    List<ActionShopItemUI> uiList = new List<ActionShopItemUI>();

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
        // The active state of canvasGroup's object serves as the open flag, so a second UIShow
        // while open neither replays the sound nor registers again.
        if (canvasGroup.gameObject.activeSelf == true)
        {
            return;
        }

        Open();
        // Alpha goes to 0 before activation so the window doesn't show at full opacity before the
        // fade starts.
        canvasGroup.alpha = 0f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        Time.timeScale = 0f;
        // With timeScale at 0 a normally timed tween would not advance, so the fade runs on
        // independent update time.
        canvasGroup.DOFade(1f, 0.2f).SetUpdate(true);
        canvasGroup.gameObject.SetActive(true);

        // setInit is set before building so rows are instantiated once; later openings reuse
        // uiList and only refresh it.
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
        // The object stays active until the fade-out completes, so a UIShow during that fade
        // returns early.
        if (canvasGroup.gameObject.activeSelf == false)
        {
            return;
        }

        Close();
        // 閉じるたびにセーブ
        SingletonMonoBehaviour<SaveLoadManager>.Instance.SaveAll();
        canvasGroup.alpha = 1f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // Time scale goes back to 1, not to whatever it was before UIShow.
        Time.timeScale = 1f;
        canvasGroup.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            canvasGroup.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// ショップの一覧を作る
    /// </summary>
    void GenerateShopList()
    {
        foreach (var item in itemList)
        {
            // Rows are created in itemList order, so uiList indices line up with itemList.
            var obj = Instantiate(itemPrefab, content);
            var ui = obj.GetComponent<ActionShopItemUI>();
            ui.Setup(item, allShow);
            uiList.Add(ui);
        }
    }

    /// <summary>
    /// ショップをリフレッシュする
    /// </summary>
    void RefreshAllItems()
    {
        // Before the first UIShow uiList is empty, so a TryBuy then refreshes nothing.
        foreach (ActionShopItemUI ui in uiList)
        {
            ui.Refresh(allShow);
        }
    }
}
