/*
 * Drives one shop entry. Setup stores the item, colors the background by tier, sets the icon,
 * wires the buy button and fills a level gauge. Refresh computes the scaled price and enables
 * buying only when the item is unbought and affordable. Refresh then activates the entry, and a
 * chain of achievement, name and object-count checks can each hide it; none of them shows it
 * again, so any failing check wins. OnBuy passes the final price to the shop manager and refreshes
 * only when the purchase succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ActionShopItemUI : MonoBehaviour
{
    [SerializeField] Image bg;
    [SerializeField] Image icon;
    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text infoText;
    [SerializeField] TMP_Text priceText;
    [SerializeField] Button buyButton;

    [SerializeField] Color[] colors;

    [SerializeField] private Image gage;
    ItemData itemData;

    int finalPrice = 0;

    bool allShow;

    //セットアップ
    public void Setup(ItemData data, bool b)
    {
        allShow = b;

        //dataをセットしておく
        itemData = data;

        //ティアごとの色を指定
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

        //アイコンを反映
        icon.sprite = data.dataInfoBase.icon[0];

        // Refresh reads itemData, so it has to run after the assignment above.
        Refresh(allShow);

        //ボタンにイベントを追加しておく
        buyButton.onClick.AddListener(() => OnBuy());

        //アイテムのレベル
        float value = 1; //数
        // With value fixed at 1, the fill is 2 minus the multiplier, clamped to 0..1: a multiplier
        // of 1.5 gives 0.5, and a multiplier of 1 or below gives a full gauge.
        float maxValue = (2f - data.itemLevelUPData.multiplier) / value; //倍率
        gage.fillAmount = Mathf.Clamp01(maxValue);
    }

    //リフレッシュ
    public void Refresh(bool b)
    {
        allShow = b;

        //テキスト反映
        nameText.text = itemData.dataInfoBase.GetName();

        //情報はマルチリンガルに
        infoText.text = itemData.dataInfoBase.GetDescription();

        //金額
        int basePrice = itemData.coinCount;
        //アイテムを何個持ってるか
        int count = SingletonMonoBehaviour<ActionShopManager>.Instance.BoughtCount() - 10;
        //倍率の最大値
        float maxMultiplyer = 0f;
        //もし プレイヤーが持っている　プレイヤーが初期所持を除いて　しかし　何かしら　アイテムを持っているならば
        if (count > 0)
        {
            // Each purchase beyond ten adds 5%: 30 bought gives 20 × 0.05 = 1.0, so a base price
            // of 100 becomes 200. The 2.5 cap is reached at 60 bought, so the price is at most 3.5
            // times the base.
            maxMultiplyer = count * 0.05f;

            //(250%)アイテム所持で最大値
            if (maxMultiplyer > 2.5f)
            {
                maxMultiplyer = 2.5f;
            }
        }

        // The result is rounded down, so a base of 15 with a 0.05 surcharge gives 15.75 and
        // charges 15.
        finalPrice = Mathf.FloorToInt(basePrice * (1f + maxMultiplyer));
        bool bought = SingletonMonoBehaviour<ActionShopManager>.Instance.IsBought(itemData);
        bool canAfford = SingletonMonoBehaviour<CoinManager>.Instance.GetCoinCount >= finalPrice;

        //購入可否に応じて制御
        buyButton.interactable = !bought && canAfford;

        //表示
        if (bought)
        {
            priceText.text = SingletonMonoBehaviour<GM>.Instance.GetMessage("購入済");

            // 金色に変更
            priceText.color = Color.yellow;
        }
        else
        {
            priceText.text = finalPrice.ToString();
            priceText.color = canAfford ? Color.white : Color.red;
        }

        // The entry is activated before the checks, so one hidden by an earlier refresh can show
        // again once its condition is met.
        gameObject.SetActive(true);

        //特定の条件を満たさないと非表示にする処理
        GameDataManager gm = SingletonMonoBehaviour<GameDataManager>.Instance;

        AchievementManager am = SingletonMonoBehaviour<AchievementManager>.Instance;

        int tier = itemData.tier;

        //アチーブメント一直線の場合

        //もしトロフィーが未解放のままなら非表示にする
        if (am.GetState("23") != AchievementState.Claimed)
        {
            // Tiers 3, 2 and 1 each need a different achievement to be Claimed before they are
            // shown.
            if (tier == 3)
            {
                gameObject.SetActive(false);
            }
        }

        if (am.GetState("1") != AchievementState.Claimed)
        {
            if (tier == 2)
            {
                gameObject.SetActive(false);
            }
        }

        if (am.GetState("2") != AchievementState.Claimed)
        {
            if (tier == 1)
            {
                gameObject.SetActive(false);
            }
        }


        //トロフィー二直線の場合２

        if (itemData.dataInfoBase.Name == "Champion Glove"  && 
            am.GetState("100004") != AchievementState.Claimed)
        {
            gameObject.SetActive(false);
        }

        if (itemData.dataInfoBase.Name == "Champion Belt" &&
            am.GetState("100006") != AchievementState.Claimed)
        {
            gameObject.SetActive(false);
        }

        // Unlike the other items, this one depends on the saved total object count reaching 30
        // rather than on an achievement.
        if (itemData.dataInfoBase.Name == "Bomb Paw" &&
            gm.allData.totalObjCount < 30)
        {
            gameObject.SetActive(false);
        }

        //トロフィー三直線の場合3
        if (itemData.dataInfoBase.Name == "Hero Cape" &&
            am.GetState("16") != AchievementState.Claimed)
        {
            gameObject.SetActive(false);
        }

        if (itemData.dataInfoBase.Name == "Castanets" &&
            am.GetState("17") != AchievementState.Claimed)
        {
            gameObject.SetActive(false);
        }

        if (itemData.dataInfoBase.Name == "Diamond Spike Punch" &&
            am.GetState("18") != AchievementState.Claimed)
        {
            gameObject.SetActive(false);
        }

        if (itemData.dataInfoBase.Name == "Glow Stick" &&
            am.GetState("19") != AchievementState.Claimed)
        {
            gameObject.SetActive(false);
        }

        if (itemData.dataInfoBase.Name == "Trumpet" &&
            am.GetState("20") != AchievementState.Claimed)
        {
            gameObject.SetActive(false);
        }

        if (itemData.dataInfoBase.Name == "Spike Punch" &&
            am.GetState("21") != AchievementState.Claimed)
        {
            gameObject.SetActive(false);
        }

        if (itemData.dataInfoBase.Name == "Paw Shoes" &&
            am.GetState("22") != AchievementState.Claimed)
        {
            gameObject.SetActive(false);
        }


        //allShowモードじゃなくて買ってたら表示しない
        if (!allShow)
        {
            // When allShow is false, bought items are hidden; when it is true, they stay visible
            // with the bought label.
            if (bought)
            {
                gameObject.SetActive(false);
            }
        }
    }

    //購入ボタンを押したときの処理
    void OnBuy()
    {
        // The price passed here comes from the latest Refresh, so the charge matches the price the
        // label showed.
        if (!SingletonMonoBehaviour<ActionShopManager>.Instance.TryBuy(itemData, finalPrice))
        {
            //買えない場合は何もしない
            return;
        }

        //購入に成功したら更新表示
        Refresh(allShow);
    }
}
