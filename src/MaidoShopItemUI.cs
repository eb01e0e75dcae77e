/*
 * One row of the shop list. Setup stores the item and the owning MaidoShopUI and wires the buy
 * button; Refresh redraws the name, description, price and button state from MaidoShopManager and
 * the coin balance. A buy goes through MaidoShopManager.TryBuy, and then the parent refreshes
 * every row, because spending coins changes which other items are affordable.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MaidoShopItemUI : MonoBehaviour
{
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private TMP_Text priceText;
    [SerializeField] private Image iconImage;
    [SerializeField] private Button buyButton;

    private MaidoShopData shopItem;
    private MaidoShopUI maidoShopUI;

    public void Setup(MaidoShopData item,MaidoShopUI mShop)
    {
        maidoShopUI = mShop;
        shopItem = item;

        iconImage.sprite = item.icon;//アイコン
        // Each call adds another click listener, so Setup should run once per row.
        buyButton.onClick.AddListener(OnBuyPressed);//ボタン監視

        int price = item.price;

        if (MaidoShopManager.Instance.goldMaido)
        {
            // The goldMaido discount keeps 80 percent and truncates: a price of 99 becomes 79.
            price = (int)(price * 0.8f);
        }
        priceText.text = price.ToString();
        Refresh();
    }

    private void Refresh()
    {
        nameText.text = shopItem.GetName();
        descriptionText.text = shopItem.GetDescription();
        

        bool canBuy = MaidoShopManager.Instance.CanBuy(shopItem);
        bool alreadyBought = MaidoShopManager.Instance.IsAlreadyBought(shopItem.itemId);

        // CanBuy is false both when coins are short and when the item is already bought, so one
        // flag covers both cases.
        buyButton.interactable = canBuy;

        if (alreadyBought)
        {
            priceText.text = GM.Instance.GetMessage("所持中");
            priceText.color = Color.yellow;
            
        }
        else
        {
            int price = shopItem.price;

            if (MaidoShopManager.Instance.goldMaido)
            {
                price = (int)(price * 0.8f);
            }
            bool moneyOk = CoinManager.Instance.GetCoinCount >= price;
            priceText.text = price.ToString();
            // Red marks a price the player cannot afford and white one they can.
            priceText.color = moneyOk ? Color.white : Color.red;
        }
    }

    private void OnBuyPressed()
    {
        bool success = MaidoShopManager.Instance.TryBuy(shopItem.itemId);
        if (success)
        {
            MessageManager.Instance.SetMessage("購入しました！");
            SoundManager.Instance.PlaySe("金額表示");
        }
        else
        {
            SoundManager.Instance.PlaySe("クイズ不正解2");
            MessageManager.Instance.SetMessage("コインが足りません");
        }

        maidoShopUI.RefreshAllItems();
    }
    public void RefreshUI()
    {
        Refresh();
    }
}
