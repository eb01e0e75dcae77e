/*
 * Shows one slime-shop row, setting its label and button from SlimeShopManager's CanBuy and
 * IsAlreadyBought and the current coin count, and buys through SlimeShopManager when pressed. It
 * keeps the owning SlimeShop from Setup so that a purchase attempt can refresh every row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SlimeShopItemUI : MonoBehaviour
{
    [SerializeField]
    private TMP_Text nameText;

    [SerializeField]
    private TMP_Text descriptionText;

    [SerializeField]
    private TMP_Text priceText;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Button buyButton;


    /// <summary>
    /// SlimeShop 記憶用
    /// </summary>
    SlimeShopData shopItem;

    /// <summary>
    /// SlimeShop
    /// </summary>
    private SlimeShop slimeShop;

    /// <summary>
    /// アイテムのセットアップ
    /// </summary>
    /// <param name="item">アイテム</param>
    /// <param name="sShop">SlimeShop</param>
    public void Setup(SlimeShopData item, SlimeShop sShop) 
    {
        // SlimeShop.GenerateShopList calls this once per row; each call adds another click
        // listener.
        slimeShop= sShop;
        shopItem = item;
        iconImage.sprite = item.icon;
        buyButton.onClick.AddListener(OnBuyPressed);
        priceText.text = item.price.ToString();

        Refresh();
    }

    /// <summary>
    /// ショップUIの更新
    /// </summary>
    private void Refresh()
    {
        nameText.text = shopItem.GetName();
        descriptionText.text = shopItem.GetDescription();

        bool canBuy = SingletonMonoBehaviour<SlimeShopManager>.Instance.CanBuy(shopItem);
        bool isBought = SingletonMonoBehaviour<SlimeShopManager>.Instance.IsAlreadyBought(shopItem.itemId);

        buyButton.interactable = canBuy;

        // Bought items keep their row visible with a yellow label from the 購入済 message, whereas
        // the coin shop hides them. Otherwise the price is white when affordable and red when not;
        // for example, a price of 50 with 49 coins shows red.
        if (isBought)
        {
            priceText.text = SingletonMonoBehaviour<GM>.Instance.GetMessage("購入済");
            priceText.color = Color.yellow;
        }
        else
        {
            bool flag = SingletonMonoBehaviour<CoinManager>.Instance.GetCoinCount >= shopItem.price;

            priceText.text = shopItem.price.ToString();
            priceText.color = flag ? Color.white : Color.red;
        }
    }

    /// <summary>
    /// 購入が押された場合の処理
    /// </summary>
    private void OnBuyPressed()
    {
        if (SingletonMonoBehaviour<SlimeShopManager>.Instance.TryBuy(shopItem.itemId))
        {
            SingletonMonoBehaviour<MessageManager>.Instance.SetMessage("購入しました！");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("金額表示");
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("クイズ不正解2");
            SingletonMonoBehaviour<MessageManager>.Instance.SetMessage("コインが足りません");
        }

        // Refreshes all rows through the owning shop whether or not the purchase succeeded.
        slimeShop.RefreshAllItems();
    }

    /// <summary>
    /// UI更新
    /// </summary>
    public void RefreshUI()
    {
        Refresh();
    }
}
