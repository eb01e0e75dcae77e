/*
 * Lets the player choose an item for one inventory slot from the list of bought items, filter that
 * list by tag or sort it by tier, and swap or clear slot contents. TapInventoryButton stores the
 * slot in currentSelectNum and shows the panel. Enabling the panel rebuilds the list, and each row
 * calls back into IconUpdate, ExecuteSwap, SelectItem or InitButton. All of these act on the
 * stored slot through LevelUPItemManager. Showing is allowed only in the Base state and goes
 * through UIManager registration, and hiding refreshes the bonus column of the linked status
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using TMPro;

public class ActionSelectUI : MonoBehaviour, IUI
{
    //フェードのCanvasGroup
    [Header("フェードさせるCanvasGroup")]
    [SerializeField] private CanvasGroup canvasGroup;
    //ステータスのUI
    [Header("キャラのステータス")]
    [SerializeField] private CharaStatusUI charaStatusUI;

    [Header("---")]
    //一覧
    [SerializeField] private Transform content;
    //プレハブ
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private GameObject itemInitPrefab;
    [SerializeField] private Image[] icons;
    [SerializeField] private Sprite initSprite;

    /// <summary>
    /// Holds the item rows built by DisplayItems; the clear-slot row is not kept here, so
    /// RefreshSelection never reaches it.
    /// </summary>
    private List<ActionSelectItemUI> itemUIs = new List<ActionSelectItemUI>();
    //セット、入れ替え
    public void Open() => SingletonMonoBehaviour<UIManager>.Instance.Register(this);
    //セットしていた、入れ替えていた
    public void Close() => SingletonMonoBehaviour<UIManager>.Instance.Unregister(this);

    //UIを出現
    public void UIShow()
    {
        if(SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Base) return;
        if(gameObject.activeSelf) return;
        Open();
        canvasGroup.alpha = 0;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // SetUpdate(true) runs the fade on unscaled time, so it still plays while the status panel
        // holds Time.timeScale at 0.
        canvasGroup.DOFade(1.0f, 0.2f).SetUpdate(true).OnComplete(()=>
        {

        });

        // Activating fires OnEnable, so the list is rebuilt on every show; alpha was zeroed first
        // so the panel does not appear fully opaque on that frame.
        gameObject.SetActive(true);
    }
    //UI非表示
    public void UIHide()
    {
        if(!gameObject.activeSelf) return;
        Close();
        canvasGroup.alpha = 1;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        canvasGroup.DOFade(0.0f, 0.2f).SetUpdate(true).OnComplete(()=>
        {
            // The object stays active until the 0.2-second fade ends.
            gameObject.SetActive(false);
        });
        // Rewrites the status panel's bonus column at once, so it reflects the slot change made
        // before the hide.
        charaStatusUI.PlusDataUpdate();
    }
    public int GetCurrentSelectNum => currentSelectNum;
    //インベントリのボタンを押したらアクティブ
    public void TapInventoryButton(int num)
    {
        if(SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Base) return;
        // Locked slots are ignored; with an inventory count of 3, num 3 returns without changing
        // currentSelectNum.
        if(SingletonMonoBehaviour<LevelUPItemManager>.Instance.GetInbentoryCount <= num) return;
        currentSelectNum = num;
        UIShow();
    }

    private void OnEnable()
    {
        Refresh();
    }

    //再描画
    public void Refresh()
    {
        AllButton();
        // Disables buttons[0] to mark it as the active filter, matching the unfiltered list that
        // AllButton just built.
        TapButton(0);
    }

    //状態更新
    public void RefreshSelection()
    {
        foreach(var item in itemUIs)
        {
            item.RefreshState();
        }
    }
    //アイテムが選択されたとき
    public void SelectItem()
    {
        RefreshSelection();
        UIHide();
    }

    //アイコンの更新
    public void IconUpdate(ItemData item)
    {
        // Shows the first sprite of the item's icon array in the stored slot and records the item
        // there in LevelUPItemManager.
        icons[currentSelectNum].sprite = item.dataInfoBase.icon[0];
        SingletonMonoBehaviour<LevelUPItemManager>.Instance.SetItem(currentSelectNum, item);     
    }

    //アイコンの入れ替え
    public void ExecuteSwap(ItemData newItem, int originalIndex, ItemData targetItem)
    {
        // newItem goes into the stored slot; originalIndex gets targetItem, or is emptied when
        // targetItem is null. Example: currentSelectNum 0, originalIndex 2, targetItem X leaves
        // newItem in slot 0 and X in slot 2. The length checks guard only the icon array, and
        // LevelUPItemManager is updated either way.
        if(currentSelectNum < icons.Length)
        {
            icons[currentSelectNum].sprite = newItem.dataInfoBase.icon[0];
        }
        SingletonMonoBehaviour<LevelUPItemManager>.Instance.SetItem(currentSelectNum, newItem);

        if (targetItem != null)
        {
            if(originalIndex < icons.Length)
            {
                icons[originalIndex].sprite = targetItem.dataInfoBase.icon[0];
            }
            SingletonMonoBehaviour<LevelUPItemManager>.Instance.SetItem(originalIndex, targetItem);
        }
        else
        {
            if(originalIndex < icons.Length)
            {
                icons[originalIndex].sprite = initSprite;
            }
            SingletonMonoBehaviour<LevelUPItemManager>.Instance.RemoveItem(originalIndex);
        }
    }

    //アイテムスロットを初期化
    public void InitButton()
    {
        // Empties the stored slot with the placeholder sprite, removes its item, then closes the
        // panel.
        icons[currentSelectNum].sprite = initSprite;
        SingletonMonoBehaviour<LevelUPItemManager>.Instance.RemoveItem(currentSelectNum);
        UIHide();
    }

    public void AllButton()
    {
        // Keeps the shop's order; TierButton shows the same items sorted by tier.
        RefreshByFilter(ItemTag.None, false);
    }

    public void TierButton()
    {
        RefreshByFilter(ItemTag.None, true);
    }

    /// <summary>
    /// With sortByTier left at its default, each tag filter below also orders its result by tier.
    /// </summary>
    public void AttackButton()
    {
        RefreshByFilter(ItemTag.Attack);
    }

    public void SpeedButton()
    {
        RefreshByFilter(ItemTag.Speed);
    }

    public void CrystalButton()
    {
        RefreshByFilter(ItemTag.Cristal);
    }

    public void AddButton()
    {
        RefreshByFilter(ItemTag.Effect);
    }

    public void EnemyButton()
    {
        RefreshByFilter(ItemTag.EnemyDebuff);
    }

    public void CoinExpButton()
    {
        RefreshByFilter(ItemTag.Economy);
    }

    public void SpecialButton()
    {
        RefreshByFilter(ItemTag.Special);
    }

    //選ばれたタグでアイテムを絞って取得
    private void RefreshByFilter(ItemTag targetTag, bool sortByTier = true)
    {
        var items = SingletonMonoBehaviour<ActionShopManager>.Instance.GetBoughtItems();

        // HasFlag matches any item whose flags include the tag, so an item with several tags
        // appears under each of them.
        if (targetTag != ItemTag.None)
            items = items.Where(i => i.tags.HasFlag(targetTag));

        // OrderBy is stable, so items with equal tier keep their shop order; both queries are lazy
        // and run when DisplayItems enumerates them.
        if (sortByTier)
            items = items.OrderBy(i => i.tier);

        DisplayItems(items);
    }

    //UIにアイテムを表示
    private void DisplayItems(IEnumerable<ItemData> items)
    {
        // Destroy takes effect at the end of the frame; itemUIs is cleared so RefreshSelection
        // sees only the new rows.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }

        itemUIs.Clear();

        // The clear-slot row is always placed first, above the item rows.
        var initUI = Instantiate(itemInitPrefab, content);
        initUI.GetComponent<ActionSelectItemUI>().InitButtonSet(this);

        foreach (var item in items)
        {
            var itemUI = Instantiate(itemPrefab, content).GetComponent<ActionSelectItemUI>();
            itemUI.Setup(item, this);
            itemUIs.Add(itemUI);
        }

        RefreshSelection();
    }

    [SerializeField] private Button[] buttons;
    /// <summary>
    /// Re-enables every button, then disables buttons[num] to show it as selected; num indexes the
    /// array directly.
    /// </summary>
    public void TapButton(int num)
    {
        foreach(var button in buttons)
        {
            button.interactable = true;
        }
        buttons[num].interactable = false;
    }
    //共通のボタン音
    public void ButtonSE()=> SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
    /// <summary>
    /// Slot index set by TapInventoryButton and used by IconUpdate, ExecuteSwap and InitButton; it
    /// keeps its last value between openings.
    /// </summary>
    int currentSelectNum;
}
