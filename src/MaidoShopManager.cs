/*
 * Keeps the shop catalog and a purchased flag per itemId, saves and loads that dictionary as
 * parallel key and value lists in SaveData, and performs purchases. Prices get the same 80 percent
 * goldMaido discount here as in the UI. A successful buy deducts coins, registers the item's
 * effect with StartManager, and then marks the item purchased.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class MaidoPurchaseData
{
    public bool purchased;
}
public class MaidoShopManager : SingletonMonoBehaviour<MaidoShopManager>
{
    [SerializeField] private List<MaidoShopData> shopItems = new List<MaidoShopData>();//SOリスト

    private Dictionary<string, MaidoPurchaseData> purchaseDict = new();

    public bool goldMaido;//陶器の魔獣
    /// ------------------------------
    /// セーブ連携（API）
    /// ------------------------------
    public SaveData MaidoShopToSaveData()
    {
        // Keys and Values enumerate the dictionary in the same order, so index i of both lists
        // belongs to the same item.
        return new SaveData
        {
            MaidoPurchaseKeys = purchaseDict.Keys.ToList(),
            MaidoPurchaseValues = purchaseDict.Values.ToList()
        };
    }
    public void MaidoShopLoadFrom(SaveData data)
    {
        purchaseDict = new Dictionary<string, MaidoPurchaseData>();

        // The two lists must have matching lengths, and when a key repeats, the later value wins.
        for (int i = 0; i < data.MaidoPurchaseKeys.Count; i++)
        {
            purchaseDict[data.MaidoPurchaseKeys[i]] =
                data.MaidoPurchaseValues[i];
        }
    }

    /// ------------------------------
    /// UI 用公開メソッド
    /// ------------------------------
    public bool IsAlreadyBought(string itemId)
    {
        // An ID not in the catalog returns false without creating a dictionary entry.
        if (shopItems.Find(i => i.itemId == itemId) == null) return false;//SOに入ってないものならreturn
        return GetPurchaseData(itemId).purchased;
    }

    public List<MaidoShopData> GetItemList()
    {
        return shopItems;
    }

    /// ------------------------------
    private MaidoPurchaseData GetPurchaseData(string itemId)
    {
        // A missing entry is created on first lookup with purchased false, so plain queries also
        // add records that later get saved.
        if (!purchaseDict.TryGetValue(itemId, out var data))
        {
            data = new MaidoPurchaseData();
            purchaseDict[itemId] = data;
        }
        return data;
    }

    public void DicInit()
    {
        purchaseDict.Clear();
    }
    public bool CanBuy(MaidoShopData item)
    {
        int price = item.price;

        if (goldMaido)
        {
            price = (int)(price * 0.8f);
        }
        if (CoinManager.Instance.GetCoinCount < price)
            return false;

        // Coins are checked before ownership, and failing either check blocks the purchase.
        if (GetPurchaseData(item.itemId).purchased)
            return false;

        return true;
    }

    public bool TryBuy(string itemId)
    {
        MaidoShopData item = shopItems.Find(i => i.itemId == itemId);
        if (item == null) return false;
        if (!CanBuy(item)) return false;

        int price = item.price;

        if (goldMaido)
        {
            price = (int)(price * 0.8f);
        }

        // Coins are spent first, then the effect is registered, then the flag is set.
        CoinManager.Instance.CoinUse(price);
        ApplyItemEffect(item.effectID);
        GetPurchaseData(itemId).purchased = true;

        return true;
    }

    /// ------------------------------
    /// ここは各アイテムで分岐（ゲーム効果）
    /// ------------------------------
    private void ApplyItemEffect(EffectID effectID)
    {
        StartManager.Instance.RegisterBuff(effectID);
    }
}
