/*
 * One selectable entry in the item-set list. Setup fills it from an ItemData and hooks up its
 * button. RefreshState labels it by where the item now sits in LevelUPItemManager's inventory.
 * OnSelect either sets the item into the slot that ActionSelectUI has selected or swaps it with
 * that slot. The parent reference, given by InitButtonSet or Setup, must be set before
 * RefreshState, OnSelect or InitButton run, since all three call into it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionSelectItemUI : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TMPro.TMP_Text nameText;
    [SerializeField] private TMPro.TMP_Text info;
    [SerializeField] private TMPro.TMP_Text stateText;
    [SerializeField] private Button selectButton;

    private ItemData itemData;
    private ActionSelectUI parent; // 親UIへの参照
    [SerializeField] private Image bg;
    [SerializeField] private Color[] colors;

    [SerializeField] private Image gage;

    public void InitButtonSet(ActionSelectUI a)
    {
        parent = a;
    }

    public void Setup(ItemData data, ActionSelectUI parentUI)
    {
        itemData = data;
        parent = parentUI;

        // Tiers 1 to 4 map to colors[0] to colors[3], so colors needs at least four entries; any
        // other tier keeps the current background color.
        if (data.tier == 4)
        {
            bg.color = colors[3];
        }
        if (data.tier == 3)
        {
            bg.color = colors[2];
        }
        if (data.tier == 2)
        {
            bg.color = colors[1];
        }
        if (data.tier == 1)
        {
            bg.color = colors[0];
        }

        icon.sprite = data.dataInfoBase.icon[0];
        nameText.text = data.dataInfoBase.GetName();
        info.text = data.dataInfoBase.GetDescription();

        // ボタンのクリックイベントを登録
        selectButton.onClick.AddListener(OnSelect);

        RefreshState();

        float maxLevel = 1f;

        // The gauge shows 2 minus the level-up multiplier, clamped to 0..1: a multiplier of 1.25
        // fills 0.75, 2 or more shows empty, and 1 or less shows full.
        float displayValue = (2f - data.itemLevelUPData.multiplier) / maxLevel;

        gage.fillAmount = Mathf.Clamp01(displayValue);
    }

    /// <summary>
    /// There are three states: the item is in the slot the parent has selected (button disabled,
    /// nothing to do), in another slot (swap), or not held at all (set).
    /// </summary>
    public void RefreshState()
    {
        if (LevelUPItemManager.Instance.HasItem(itemData)) // 持ってるなら入れ替え
        {
            int hasItemNumber = LevelUPItemManager.Instance.HasItemNumber(itemData); // 1-12
            
            if (hasItemNumber != -1 && hasItemNumber == parent.GetCurrentSelectNum)
            {
                stateText.text = GM.Instance.GetMessage("セット済み");
                selectButton.GetComponent<Image>().color = Color.yellow;
                selectButton.interactable = false;
            }
            else
            {
                stateText.text = GM.Instance.GetMessage("入れ替える");
                selectButton.GetComponent<Image>().color = Color.blue;
                selectButton.interactable = true;
            }
        }
        else
        {
            stateText.text = GM.Instance.GetMessage("セットする");
            selectButton.GetComponent<Image>().color = Color.orange;
            selectButton.interactable = true;
        }
    }

    private void OnSelect()
    {
        int wantedItemInventoryNumber = LevelUPItemManager.Instance.HasItemNumber(itemData); // 持ってないなら-1    1-12
        int currentSelectedItemInventoryNumber = parent.GetCurrentSelectNum; // これからセットしようとしているInventory // 1-12

        // Only the swap branch reads the selected slot's current item, which ExecuteSwap receives
        // along with the slot the chosen item leaves.
        if ( wantedItemInventoryNumber == -1) // 持ってないならセット
        {
            parent.IconUpdate(itemData);
            parent.SelectItem();
        }
        else // 持ってるなら入れ替え
        {
            ItemData currentSelectedItemData = LevelUPItemManager.Instance.GetInventoryData(currentSelectedItemInventoryNumber);

            parent.ExecuteSwap(itemData, wantedItemInventoryNumber, currentSelectedItemData);

            parent.SelectItem();
        }

        SoundManager.Instance.PlaySe("決定ボタンを押す2");
    }

    public void InitButton()
    {
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        parent.InitButton();
    }
}
