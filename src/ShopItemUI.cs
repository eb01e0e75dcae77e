/*
 * Shows one coin-shop row and keeps its price label, buy button and visibility in step with
 * ShopManager, coins, candy stock, exp boosts and story progress. ShopUIManager creates each row
 * through Setup and later calls RefreshUI, and the buy button runs TryBuy and then refreshes this
 * row. Refresh rebuilds every part of the row from current state on each call rather than tracking
 * changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemUI : MonoBehaviour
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

    private ShopItem shopItem;

    /// <summary>
    /// アイテムのセットアップ
    /// </summary>
    /// <param name="item">アイテム</param>
    public void Setup(ShopItem item)
    {
        shopItem = item;
        iconImage.sprite = item.icon;
        buyButton.onClick.AddListener(OnBuyPressed);
        priceText.text = item.price.ToString();

        Refresh();
    }

    /// <summary>
    /// アイテムUIの更新
    /// </summary>
    private void Refresh()
    {
        nameText.text = shopItem.GetName();
        descriptionText.text = shopItem.GetDescription();

        // canBuy alone decides whether the button is clickable; the flags below only choose the
        // label's text and colour.
        bool canBuy = SingletonMonoBehaviour<ShopManager>.Instance.CanBuy(shopItem);
        bool isBought = SingletonMonoBehaviour<ShopManager>.Instance.IsAlreadyBought(shopItem.itemId);
        bool hasCandy = false;
        bool hasIceCream = false;

        // 購入判定
        if (shopItem.itemType == ShopItemType.Candy)
        {
            // A candy counts as held from one unit up, the same threshold CanBuy uses to refuse
            // buying another.
            hasCandy = (SingletonMonoBehaviour<CandyManager>.Instance.GetCandyAmount(shopItem.candyType) >= 1);
        }

        if (shopItem.itemType == ShopItemType.ExpPack)
        {
            // hasIceCream is true when StartManager already holds an exp boost under this itemId,
            // matching CanBuy's ExpPack refusal.
            hasIceCream = SingletonMonoBehaviour<StartManager>.Instance.ContainsExpBoost(shopItem.itemId);
        }
        
        buyButton.interactable = canBuy;

        // Bought one-time items hide their row and return before the gates below, so the later
        // SetActive(true) does not bring them back while isBought stays true.
        if (isBought)
        {
            priceText.text = SingletonMonoBehaviour<GM>.Instance.GetMessage("購入済");
            priceText.color = Color.yellow;
            this.gameObject.SetActive(false);
            return;
        }

        if (hasCandy || hasIceCream)
        {
            priceText.text = SingletonMonoBehaviour<GM>.Instance.GetMessage("所持中");
            priceText.color = Color.yellow;
        }
        else
        {
            // The price turns red when coins fall short: with price 100, 99 coins shows red and
            // 100 shows white.
            bool flag = SingletonMonoBehaviour<CoinManager>.Instance.GetCoinCount >= shopItem.price;

            priceText.text = shopItem.price.ToString();
            priceText.color = flag ? Color.white : Color.red;
        }


        // 「アイテムを使用するために必要な条件」 を満たしていない場合は、アイテムを非表示にする。
        // GameDataManager とか ActionShopManager とかの全データを参照して、データ照合し、アイテムの表示状態を決める。

        GameDataManager gManager = SingletonMonoBehaviour<GameDataManager>.Instance;
        LevelUPItemManager lManager = SingletonMonoBehaviour<LevelUPItemManager>.Instance;
        ActionShopManager aManager = SingletonMonoBehaviour<ActionShopManager>.Instance;
        AchievementManager achievementManager = SingletonMonoBehaviour<AchievementManager>.Instance;

        // Each refresh first shows the row, then lets every matching gate hide it. The gates are
        // independent ifs, so any one failing hides the row. ShopUIManager refreshes hidden rows
        // as well, so a row reappears on a later refresh once its condition holds.
        this.gameObject.SetActive(true);
            
        // inv_1 needs both an inventory count of exactly 2 and at least 40 total level-ups. inv_2
        // and inv_3 appear only at counts of exactly 3 and 4, so at any count at most one of the
        // three shows.
        if (shopItem.itemId == "inv_1")
        {
            if (lManager.GetInbentoryCount != 2)
            {
                this.gameObject.SetActive(false);
            }
            if (gManager.allData.totalLevelUPCount < 40)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "inv_2")
        {
            if (lManager.GetInbentoryCount != 3)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "inv_3")
        {
            if (lManager.GetInbentoryCount != 4)
            {
                this.gameObject.SetActive(false);
            }
        }

        // Candy rows stay hidden until GameDataManager reports the matching candy type through
        // HasCandy.
        if (shopItem.itemId == "candy_blue")
        {
            if (gManager.HasCandy(CandyType.Blue) == false)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "candy_red")
        {
            if (gManager.HasCandy(CandyType.Red) == false)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "candy_gold")
        {
            if (gManager.HasCandy(CandyType.Gold) == false)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "candy_heart")
        {
            if (gManager.HasCandy(CandyType.HeartStar) == false)
            {
                this.gameObject.SetActive(false);
            }
        }

        // Story-progress gates: the row shows once the named story stage has at least one clear.
        if (shopItem.itemId == "banana")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 4) <= 0)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "GoldApple")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 9) <= 0)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "exp_pack_200")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 3) <= 0)
            {
                // 経験値パック200% は、ステージ3が開放されたら開放される
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "exp_pack_300")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 5) <= 0)
            {
                // 経験値パック300% は、ステージ5が開放されたら開放される
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "exp_pack_500")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 8) <= 0)
            {
                // 経験値パック500% は、ステージ8が開放されたら開放される
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "exp_pack_1000")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 10) <= 0)
            {
                // 経験値パック1000% は、ステージ10が開放されたら開放される
                this.gameObject.SetActive(false);
            }
        }

        // Two support characters share one achievement gate; their rows are hidden while GetState
        // returns 0 for that key.
        if (shopItem.itemId == "support_kou" ||
            shopItem.itemId == "support_sae")
        {
            if (achievementManager.GetState("5") == 0)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "support_gacchan")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 6) <= 0)
            {
                // ゲーム先輩の ガッちゃんは、ステージ6が開放されたら開放される
                this.gameObject.SetActive(false);
            }
        }

        // Each of these support characters has its own achievement key, with the same hide-on-0
        // rule.
        if (shopItem.itemId == "support_kei")
        {
            if (achievementManager.GetState("100000") == 0)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "support_shion")
        {
            if (achievementManager.GetState("100001") == 0)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "support_shishyo")
        {
            if (achievementManager.GetState("100002") == 0)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "support_moka")
        {
            if (achievementManager.GetState("100003") == 0)
            {
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "crystal_hp_30")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 6) <= 0)
            {
                // 本体ハートの技術向上は、ステージ6が開放されたら開放される
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "exp_drop_30")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 7) <= 0)
            {
                // 経験値ドロップ率を w 上昇 は、ステージ7が開放されたら開放される
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "player_speed_10")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 5) <= 0)
            {
                // プレイヤーのスピードを w 上昇 は、ステージ5が開放されたら開放される
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "player_atk_10")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 7) <= 0)
            {
                // プレイヤーの攻撃力を w 上昇 は、ステージ7が開放されたら開放される
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "player_charge_10")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 8) <= 0)
            {
                // プレイヤーの加重値を w 上昇 は、ステージ8が開放されたら開放される
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemId == "player_hit_1")
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 11) <= 0)
            {
                // プレイヤーの弾数を w 増加 は、エクストラステージクリアで解放
                this.gameObject.SetActive(false);
            }
        }

        // These last two gates match on itemType rather than itemId, so they apply to every
        // CrystalUnlock or SideMenu item in the list.
        if (shopItem.itemType == ShopItemType.CrystalUnlock)
        {
            if (achievementManager.GetState("6") == 0)
            {
                // タイプの解放は、ゲーム達成度のひとつが開放されたら表示される
                this.gameObject.SetActive(false);
            }
        }

        if (shopItem.itemType == ShopItemType.SideMenu)
        {
            if (gManager.GetStageClearCount(StageEdition.Story, 9) == 0)
            {
                // サイドメニューは、ステージ9クリアで解放
                this.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// 購入が押された場合の処理
    /// </summary>
    private void OnBuyPressed()
    {
        // Any TryBuy failure, from an unknown id or from CanBuy refusing, takes the second branch.
        // Only this row refreshes here; a successful purchase also fires
        // ShopManager.OnShopItemChanged, which ShopUIManager uses to refresh every row.
        if (SingletonMonoBehaviour<ShopManager>.Instance.TryBuy(shopItem.itemId))
        {
            SingletonMonoBehaviour<MessageManager>.Instance.SetMessage("購入しました！");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("金額表示");
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("クイズ不正解2");
            SingletonMonoBehaviour<MessageManager>.Instance.SetMessage("コインが足りません");
        }

        Refresh();
    }

    public void RefreshUI()
    {
        // Public entry used by ShopUIManager.RefreshAllItems, because Refresh itself is private.
        Refresh();
    }
}
