/*
 * Owns the coin-shop catalogue and per-item purchase records, decides whether an item may be
 * bought, and applies its effect to the relevant manager. Records are kept in purchaseDict by
 * itemId and are created on first lookup; one-time types set purchased, and the other types
 * increment count. TryBuy runs CanBuy, spends coins, applies the effect, updates the record and
 * fires OnShopItemChanged. ShopToSaveData and ShopLoadFrom move the dictionary to and from
 * SaveData as parallel key and value lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ShopPurchaseData
{
    public bool purchased;
    public int count;
}

public class ShopManager : SingletonMonoBehaviour<ShopManager>
{
    /// <summary>
    /// 購入リスト
    /// </summary>
    [SerializeField]
    private List<ShopItem> shopItems = new List<ShopItem>();

    /// <summary>
    /// 購入状況
    /// </summary>
    private Dictionary<string, ShopPurchaseData> purchaseDict = new Dictionary<string, ShopPurchaseData>();

    /// <summary>
    /// 購入済リスト更新通知
    /// </summary>
    public event System.Action OnShopItemChanged;

    

    

    /// <summary>
    /// 購入データをセーブデータに保存
    /// </summary>
    /// <param name="data">セーブデータ</param>
    public SaveData ShopToSaveData()
    {
        // Returns a new SaveData with only the shop lists filled. Dictionary enumerates Keys and
        // Values in the same order, so index i of each list belongs to the same item.
        return new SaveData
        {
            shopPurchaseKeys = purchaseDict.Keys.ToList(),
            shopPurchaseValues = purchaseDict.Values.ToList()
        };
    }

    /// <summary>
    /// セーブデータから購入データをロード
    /// </summary>
    /// <param name="data">セーブデータ</param>
    public void ShopLoadFrom(SaveData data)
    {
        // Replaces the whole dictionary, dropping any records created before load. Entries are
        // paired by index, so shopPurchaseValues must be at least as long as shopPurchaseKeys. A
        // repeated key keeps its last value, and the dictionary holds the same ShopPurchaseData
        // instances as the lists.
        purchaseDict = new Dictionary<string, ShopPurchaseData>();
        for (int i = 0; i < data.shopPurchaseKeys.Count; i++)
        {
            purchaseDict[data.shopPurchaseKeys[i]] = data.shopPurchaseValues[i];
        }
    }

    /// <summary>
    /// 購入済アイテムチェック
    /// </summary>
    /// <param name="itemId">アイテムName</param>
    /// <returns>false:購入可能 true:購入不可</returns>
    public bool IsAlreadyBought(string itemId)
    {
        // Unknown ids and repeatable types both report false, so only one-time catalogue items can
        // read as bought. The lookup through GetPurchaseData adds a default record if none exists
        // yet.
        ShopItem item = shopItems.Find(i => i.itemId == itemId);
        if (item == null)
        {
            return (false);
        }

        if (IsOneTimeItem(item.itemType) == false)
        {
            return (false);
        }

        return (GetPurchaseData(itemId).purchased);
    }

    /// <summary>
    /// 購入リストを返す
    /// </summary>
    /// <returns>購入リスト</returns>
    public List<ShopItem> GetItemList()
    {
        return (shopItems);
    }

    /// <summary>
    /// 購入リストから購入状況を返す。データがなければデータを作成する。
    /// </summary>
    /// <param name="itemId">アイテムName</param>
    /// <returns>購入データ</returns>
    private ShopPurchaseData GetPurchaseData(string itemId)
    {
        // Because records are created lazily, every itemId that is queried ends up in purchaseDict
        // and is written by ShopToSaveData, even if it was never bought.
        if (!purchaseDict.TryGetValue(itemId, out var data))
        {
            data = new ShopPurchaseData();
            purchaseDict[itemId] = data;
        }

        return data;
    }

    /// <summary>
    /// 購入出来るかチェック
    /// </summary>
    /// <param name="item">アイテム</param>
    /// <returns></returns>
    public bool CanBuy(ShopItem item)
    {
        // Refusals are checked in order: too few coins, a one-time item already bought, a candy
        // already held, then an exp boost for this itemId already active.
        if (SingletonMonoBehaviour<CoinManager>.Instance.GetCoinCount < item.price)
        {
            return (false);
        }

        ShopPurchaseData data = GetPurchaseData(item.itemId);

        if (IsOneTimeItem(item.itemType) &&
            data.purchased)
        {
            return (false);
        }

        if(item.itemType == ShopItemType.Candy &&
            SingletonMonoBehaviour<CandyManager>.Instance.GetCandyAmount(item.candyType) >= 1)
        {
            // キャンディーを1つ所持していたら、購入不可
            return (false);
        }

        if (item.itemType == ShopItemType.ExpPack &&
            SingletonMonoBehaviour<StartManager>.Instance.ContainsExpBoost(item.itemId))
        {
            return (false);
        }
        

        return (true);
    }

    /// <summary>
    /// 購入する
    /// </summary>
    /// <param name="itemId">アイテムName</param>
    /// <returns></returns>
    public bool TryBuy(string itemId)
    {
        ShopItem item = shopItems.Find(i => i.itemId == itemId);

        if (item == null)
        {
            return (false);
        }

        if (!CanBuy(item))
        {
            return (false);
        }

        // Coins are spent and the effect applied before the record is updated, and the change
        // event fires only on this success path.
        SingletonMonoBehaviour<CoinManager>.Instance.CoinUse(item.price);
        ApplyItemEffect(item);

        ShopPurchaseData data = GetPurchaseData(itemId);

        if (IsOneTimeItem(item.itemType))
        {
            data.purchased = true;
        }
        else
        {
            data.count++;
        }

        OnShopItemChanged?.Invoke();
        return (true);
    }

    /// <summary>
    /// 一回購入するとなくなるアイテムかチェック
    /// </summary>
    /// <param name="type">アイテムの種類</param>
    /// <returns></returns>
    private bool IsOneTimeItem(ShopItemType type)
    {
        // Types not listed here, such as ExpPack and Candy, count as repeatable. IsAlreadyBought
        // is always false for them, and TryBuy increments count instead of setting purchased.
        switch (type)
        {
            case ShopItemType.InventoryExpand:
            case ShopItemType.CrystalUnlock:
            case ShopItemType.CrystalUpgrade:
            case ShopItemType.ExpDropIncrease:
            case ShopItemType.PlayerSpeed:
            case ShopItemType.PlayerAttack:
            case ShopItemType.PlayerCharge:
            case ShopItemType.PlayerHitCount:
            case ShopItemType.SupportCharacter:
            case ShopItemType.SideMenu:
                return (true);
        }
        return (false);
    }

    /// <summary>
    /// ショップ UI起動
    /// </summary>
    public void ShopUIOpen()
    {
        // Raises the same event as a purchase, so subscribers such as
        // ShopUIManager.RefreshAllItems update when the shop opens.
        OnShopItemChanged?.Invoke();
    }

    /// <summary>
    /// アイテムを購入した際の個々のアイテムの処理
    /// </summary>
    /// <param name="item">アイテム</param>
    private void ApplyItemEffect(ShopItem item)
    {

        // item.value is passed to most managers as the amount. Candy ignores it and always adds
        // one unit, ExpPack passes itemId along with value, and types with no case do nothing.
        switch (item.itemType)
        {
            case ShopItemType.InventoryExpand:
                SingletonMonoBehaviour<LevelUPItemManager>.Instance.Expand(item.value);
                break;
            case ShopItemType.ExpPack:
                SingletonMonoBehaviour<StartManager>.Instance.AddExpBoost(item.itemId, item.value);
                break;
            case ShopItemType.Candy:
                SingletonMonoBehaviour<CandyManager>.Instance.AddCandy(item.candyType, 1);
                break;
            case ShopItemType.CrystalUnlock:
                CrystalType crystalType = ConvertToCrystalType(item.itemId);
                SingletonMonoBehaviour<CrystalManager>.Instance.UnlockCrystal(crystalType);
                break;
            case ShopItemType.CrystalUpgrade:
                SingletonMonoBehaviour<CrystalManager>.Instance.UpgradeHP(item.value);
                break;
            case ShopItemType.ExpDropIncrease:
                SingletonMonoBehaviour<CharaManager>.Instance.AddExpDropRate(item.value);
                break;
            case ShopItemType.PlayerSpeed:
                SingletonMonoBehaviour<CharaManager>.Instance.SpeedUp(item.value);
                break;
            case ShopItemType.PlayerAttack:
                SingletonMonoBehaviour<CharaManager>.Instance.AttackUp(item.value);
                break;
            case ShopItemType.PlayerCharge:
                SingletonMonoBehaviour<CharaManager>.Instance.ChargeUp(item.value);
                break;
            case ShopItemType.PlayerHitCount:
                SingletonMonoBehaviour<CharaManager>.Instance.IncreaseHitCount(item.value);
                break;
            case ShopItemType.SupportCharacter:
                SupportCharacter support = ConvertToSupportType(item.itemId);
                SingletonMonoBehaviour<SupportManager>.Instance.UnlockCharacter(support);
                break;
            case ShopItemType.SideMenu:
                SingletonMonoBehaviour<GameDataManager>.Instance.SetSideMenu();
                break;
        }
    }

    /// <summary>
    /// itemIdをCrystalTypeに変換
    /// </summary>
    /// <param name="id">itemId</param>
    /// <returns>CrystalType</returns>
    private CrystalType ConvertToCrystalType(string id)
    {
        // For example, crystal_blue becomes Blue and is parsed as a CrystalType name; an id that
        // does not parse falls back to Gold. An id with nothing after the prefix leaves an empty
        // name, and name[0] then throws.
        string name = id.Replace("crystal_", "");

        // 先頭を大文字
        name = char.ToUpper(name[0]) + name.Substring(1);

        if (System.Enum.TryParse(name, out CrystalType result))
        {
            return result;
        }

        return CrystalType.Gold;
    }

    /// <summary>
    /// itemIdをSupportCharacterに変換
    /// </summary>
    /// <param name="id">itemId</param>
    /// <returns>SupportCharacter</returns>
    private SupportCharacter ConvertToSupportType(string id)
    {
        // Uses the same scheme as ConvertToCrystalType: support_kou becomes Kou, and a name that
        // does not parse yields SupportCharacter.None.
        string name = id.Replace("support_", "");

        // 先頭を大文字
        name = char.ToUpper(name[0]) + name.Substring(1);

        if (System.Enum.TryParse(name, out SupportCharacter result))
        {
            return result;
        }

        return SupportCharacter.None;
    }
}
