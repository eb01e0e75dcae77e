/*
 * Runs a shop where each item can be bought once. Items come from an inspector list, and purchase
 * state is kept in a dictionary keyed by item id. TryBuy finds the item and checks it through
 * CanBuy, then spends coins through CoinManager, writes a fixed bonus into CharaManager's
 * slimePlusData and marks the item bought, in that order. The state is saved as two parallel lists
 * of keys and values, and loading rebuilds the dictionary from them, replacing what it held.
 * Loading restores only the flags, not the bonuses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SlimeShopManager : SingletonMonoBehaviour<SlimeShopManager>
{
    //==================================================================
    // セーブしたい物はここに記述していく
    //==================================================================

    /// <summary>
    /// 購入情報をセーブデータに変換する
    /// </summary>
    public SaveData SlimeShopToSaveData()
    {
        // Keys and Values of one dictionary enumerate in the same order, so index i of the key
        // list pairs with index i of the value list.
        return new SaveData()
        {
            slimeShopPurchaseKeys = purchaseDict.Keys.ToList(),
            slimeShopPurchaseValues = purchaseDict.Values.ToList()
        };
    }

    /// <summary>
    /// セーブデータから購入情報を復元する
    /// </summary>
    public void SlimeShopLoadFrom(SaveData data)
    {
        // 購入情報が入っているDictionaryを初期化
        purchaseDict = new Dictionary<string, SlimeShopPurchaseData>();

        // The loop counts keys, so the value list must be at least as long as the key list. A key
        // that appears twice keeps the value at its later index.
        for (int i = 0; i < data.slimeShopPurchaseKeys.Count; i++)
        {
            purchaseDict[data.slimeShopPurchaseKeys[i]] = data.slimeShopPurchaseValues[i];
        }
    }

    //==================================================================
    // データ
    //==================================================================

    [SerializeField]
    private List<SlimeShopData> shopItems = new();

    // itemId -> purchased の管理
	private Dictionary<string, SlimeShopPurchaseData> purchaseDict = new();

    //==================================================================
    // 購入判定
    //==================================================================

    // 購入済みか
    public bool IsAlreadyBought(string itemId)
	{
		// An id that is not in shopItems returns false without creating a purchase record.
		var item = shopItems.Find(i => i.itemId == itemId);
		if (item == null) 
			return false;

		var data = GetPurchaseData(itemId);
		return data.purchased;
	}

	public List<SlimeShopData> GetItemList()
    {
        return shopItems;
    }

    // データ呼び出し
    private SlimeShopPurchaseData GetPurchaseData(string itemId)
	{
		// A missing record is created and stored, so checking an unknown id adds a default entry
		// that the next save will include.
		if (!purchaseDict.TryGetValue(itemId, out var data))
		{
			data = new SlimeShopPurchaseData();
			purchaseDict[itemId] = data;
		}
		return data;
	}

    // 購入できるか確認
    public bool CanBuy(SlimeShopData item)
	{
		// Coins equal to the price pass, so 100 coins can buy a 100-coin item. The coin check runs
		// before the purchase lookup.
		if (SingletonMonoBehaviour<CoinManager>.Instance.GetCoinCount < item.price) 
			return false;

		var data = GetPurchaseData(item.itemId);

		if (data.purchased == true) 
			return false;

		return true;
	}

    // 購入(Shopで使用)
	public bool TryBuy(string itemId)
	{
		var item = shopItems.Find(i => i.itemId == itemId);

		if (item == null) 
			return false;
		if (!CanBuy(item)) 
			return false;

		// Coins are spent before the effect and the flag are set. An item already bought never
		// reaches this point because CanBuy refuses it.
		SingletonMonoBehaviour<CoinManager>.Instance.CoinUse(item.price);

		ApplyItemEffect(item);

		var data = GetPurchaseData(itemId);
		data.purchased = true;

        return true;
	}

    // アイテム効果付与
    private void ApplyItemEffect(SlimeShopData item)
    {
        var chara = SingletonMonoBehaviour<CharaManager>.Instance;

        // Each case assigns a fixed value rather than adding to it, so Green sets hpPlus to 10
        // whatever it held before. A type with no case leaves every stat unchanged.
        switch (item.itemType)
        {
            case SlimeShopItemType.Green:
                chara.slimePlusData.hpPlus = 10;
                break;
            case SlimeShopItemType.Blue:
                chara.slimePlusData.moveSpeed = 5f;
                break;
            case SlimeShopItemType.Red:
                chara.slimePlusData.AttackPower = 3f;
                break;
            case SlimeShopItemType.Orange:
                chara.slimePlusData.candyTime = 3f;
                break;
            case SlimeShopItemType.Yellow:
                chara.slimePlusData.luck = 3;
                break;
            case SlimeShopItemType.Purple:
                chara.slimePlusData.criticalPower = 4f;
                break;
            case SlimeShopItemType.White:
                chara.slimePlusData.supportTime = 3f;
                break;
            case SlimeShopItemType.Black:
                chara.slimePlusData.attackSpeed = 5f;
                break;
            case SlimeShopItemType.Pinky:
                chara.slimePlusData.hitCount = 1;
                break;
        }
    }
}
