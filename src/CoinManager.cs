/*
 * Holds the player's coin total, keeps it within 0 to 9,999,999, and mirrors it into one label
 * after every change. Coins enter in two ways. CoinPlus applies character and crystal multipliers,
 * while AddCoinOther adds the raw number. Both go through AddCoinBonus for the cap and the redraw,
 * then report to GameDataManager through different methods. CoinUse subtracts, reports, and then
 * floors the total at zero.
 */
using TMPro;
using UnityEngine;

public class CoinManager : SingletonMonoBehaviour<CoinManager>
{
    [Header("コインの管理")]
    [SerializeField] private TextMeshProUGUI coinText;

    private int coinCount;

    /// <summary>
    /// Upper cap enforced only in AddCoinBonus; a loaded value is not checked against it.
    /// </summary>
    private int coinMax = 9999999;

    public int GetCoinCount => coinCount;


    public SaveData CoinToSaveData()
    {
        return new SaveData
        {
            coinCount = this.coinCount
        };
    }

    public void CoinLoadFrom(SaveData data)
    {
        // The saved count is taken as is, with no clamping.
        coinCount = data.coinCount;
        UIUpdate();
    }

    void Start()
    {
        UIUpdate();
    }

    void UIUpdate() // UIを実際の値に更新させる
    {
        coinText.text = coinCount.ToString();
    }

    // コインを追加
    public void CoinPlus(int num)
    {
        // キャラ補正 箱からのコイン増加補正
        int bonus = CharaManager.Instance.GetCoinX();

        // クリスタル補正
        int cBonus = 1;

        // 黒はコイン倍率増加
        if (CrystalManager.Instance.GetCurrentCrystal == CrystalType.Black)
        {
            cBonus = 2;
        }

        // The flat bonus is added before both multipliers apply, in int arithmetic. Example: num
        // 10, GetCoinPlus 2, Black crystal so cBonus 2, GetCoinX 3 gives (10 + 2) * 2 * 3 = 72.
        int getCoin = (num + CharaManager.Instance.GetCoinPlus()) *  cBonus * bonus;

        AddCoinBonus(getCoin);

        // GameDataManager receives the multiplied amount, not num.
        GameDataManager.Instance.GetCurrentCoin(getCoin);
    }

    //  コインを直接入手
    public void AddCoinOther(int num)
    {
        AddCoinBonus(num);
        GameDataManager.Instance.GetCoin(num);
    }

    // 倍率などで加算する
    public void AddCoinBonus(int num)
    {
        // The addition happens before the cap check; a negative num lowers the total with no floor
        // here.
        coinCount += num;

        // 追加で上限値よりも多くなってしまう時
        if (coinCount > coinMax)
        {
            coinCount = coinMax;
        }

        UIUpdate();
    }

    // ここから差し引き と データ管理
    public void CoinUse(int num)
    {
        coinCount -= num; // 現在のコイン数から引く
        // The full num is reported even if the total is then floored: with 5 coins, CoinUse(8)
        // records 8 used and leaves 0.
        GameDataManager.Instance.UseCoin(num);

        if (coinCount < 0)
        {
            coinCount = 0; //　コインが０未満になるとき０以下にならないようにする
        }

        UIUpdate();
    }

}
