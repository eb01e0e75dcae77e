/*
 * Keeps the crystal data catalogue, which crystal types are unlocked, which one is selected, and
 * an accumulated HP upgrade percentage. It turns the selected type into stat multipliers. Start
 * marks every CrystalType locked except Gold. A save load replaces the whole unlock table, the
 * selection and the HP percentage. SetCrystal changes the selection only for an unlocked type,
 * while SetCrystalType sets it unchecked. The modifier getters are plain switches on
 * currentCrystal, and each returns 1, or 0 for the drop bonus, for any type it does not name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CrystalManager : SingletonMonoBehaviour<CrystalManager>
{
    [Header("すべてのクリスタルデータ")]
    public CrystalData[] crystals; // インスペクターから設定する

    [Header("バッテリーのアイテム")]
    public ItemData battery; // バッテリーのアイテムデータ。判定するなら中身の「ItemID」と「eItemKind」を見たらいいと思う

    [Header("選択中のクリスタル")]
    [SerializeField] private CrystalType currentCrystal; // 現在選択しているクリスタル

    /// <summary>
    /// A type absent from this table reads as locked in GetUnlockCrystal, but the indexer in
    /// IsUnlocked and SetCrystal throws KeyNotFoundException for it.
    /// </summary>
    private Dictionary<CrystalType, bool> unlocked = new Dictionary<CrystalType, bool>();

    /// <summary>
    /// Running total of every UpgradeHP call, in percent, exposed as HPBonusPercent; nothing in
    /// this class applies it to HP.
    /// </summary>
    private int hpUpgradePercent;

    public SaveData CrystalUnlockToSaveData()
    {
        return new SaveData
        {
            crystalUnlockedKeys = unlocked.Keys.ToList(),
            crystalUnlockedValues = unlocked.Values.ToList(),
            currentCrystal = this.currentCrystal,
            hpUpgradePercent = this.hpUpgradePercent

        };
    }

    public void CrystalUnlockLoadFrom(SaveData data)
    {
        unlocked = new Dictionary<CrystalType, bool>();
        // Same parallel-list pairing as the save method: index i of the keys goes with index i of
        // the values, and the loop length follows the keys list.
        for (int i = 0; i < data.crystalUnlockedKeys.Count; i++)
        {
            unlocked[data.crystalUnlockedKeys[i]] = data.crystalUnlockedValues[i];
        }
        currentCrystal = data.currentCrystal;
        hpUpgradePercent = data.hpUpgradePercent;
    }

    // GameData から渡される現在のクリスタル参照
    public Crystal nowCrystal { get; set; }


    // GameData 用が欲しいと言われたとき用の
    // クリスタルのデータを取る
    public CrystalData GetCrystal(int id)
    {
        // id is a position in the crystals array, not a CrystalType value; out of range yields
        // null.
        if (id < 0 || id >= crystals.Length) return null; // 範囲外はnull

        return crystals[id];
    }


    // クリスタルのデータを取る
    public CrystalData GetCrystalData(CrystalType type)
    {
        if (crystals == null) return null; // 配列が null の場合は null を返す

        // Linear scan that returns the first matching entry, so a later duplicate of a type is
        // never reached; returns null when none matches.
        foreach (var c in crystals)
        {
            if (c.crystalType == type) return c;
        }
        return null;
    }

    public int CrystalHP() // カメラの距離のために作ったメゾット
    {
        // Reads the base HP from the data entry, without HPBonusPercent or GetHPModifier.
        CrystalData data = GetCrystalData(currentCrystal);

        int i = data.HP;

        return i;
    }

    // クリスタルを選ぶ
    // 次のステージ時の真ん中の選択か、クリスタルの購入時に使う
    public void SetCrystalType(CrystalType type)
    {
        // Unlike SetCrystal, this does not check the unlock table.
        currentCrystal = type;
    }

    // 購入で現れるものか、最初からあるものか取得するゲッター
    public bool GetUnlockCrystal(CrystalType cType)
    {
        if (unlocked.TryGetValue(cType, out bool isUnlocked))
        {
            return isUnlocked;
        }
        return false; // キーが存在しない場合は false
    }

    public int HPBonusPercent => hpUpgradePercent;

    public CrystalType GetCurrentCrystal => currentCrystal;

    void Start()
    {
        Initialize(); // 所持状態の初期化
    }

    void Initialize()
    {
        // Uses indexer assignment, so it overwrites every type's flag, including any values
        // already loaded, instead of throwing on existing keys.
        foreach (CrystalType type in System.Enum.GetValues(typeof(CrystalType)))
        {
            unlocked[type] = false; // すべて未解放にしておく
        }

        // Gold is the one type unlocked from the start.
        unlocked[CrystalType.Gold] = true; // 最初はゴールドだけ始めから購入していることにしとこうぜ
    }

    // クリスタル解放処理
    public void UnlockCrystal(CrystalType type)
    {
        // Sets the flag directly; no cost or precondition is checked here.
        unlocked[type] = true;
    }

    // クリスタルが解放されているか
    public bool IsUnlocked(CrystalType type)
    {
        return unlocked[type];
    }

    // クリスタル変更処理
    public void SetCrystal(CrystalType type)
    {
        // A locked type leaves the selection unchanged and only logs a warning.
        if (unlocked[type])
        {
            currentCrystal = type;
        }
        else
        {
            Debug.LogWarning($"Crystal {type} is not unlocked!");
        }
    }

    // HPを上昇させる（全クリスタルに作用）
    public void UpgradeHP(int percent)
    {
        // Accumulates: UpgradeHP(10) twice gives HPBonusPercent 20, and a negative argument lowers
        // it.
        hpUpgradePercent += percent;
    }

    // ---- ステータス補正系 ----

    public float GetHPModifier()
    {
        // Gold doubles HP and Black cuts it to a fifth; Black is also the type that doubles coin
        // gain here and in CoinManager.CoinPlus.
        switch (currentCrystal)
        {
            case CrystalType.Gold: return 2.0f;
            case CrystalType.Black: return 0.2f;
            default: return 1.0f;
        }
    }

    public float GetMoveSpeedModifier()
    {
        switch (currentCrystal)
        {
            case CrystalType.Blue: return 1.2f;
                default: return 1.0f;
        }
    }

    public float GetCooldownModifier()
    {
        switch (currentCrystal)
        {
            // Green returns 0.95; every other type returns 1.
            case CrystalType.Green: return 0.95f;
            default: return 1.0f;
        }
    }

    public float GetAttackModifier()
    {
        switch (currentCrystal)
        {
            case CrystalType.Red: return 1.2f;
            default: return 1.0f;
        }
    }

    // Orange は「箱出現確率」などにも対応可（GameDataManagerで確認）
    public float GetCoinDropChanceBonus()
    {
        // Returns an additive fraction, 0.03 for Orange and 0 for every other type.
        if (currentCrystal == CrystalType.Orange)
        {
            return 0.03f; // +3%
        }
        return 0f;
    }

    public float GetCoinGainModifier()
    {
        // The same Black doubling that CoinManager.CoinPlus applies through its own check of
        // GetCurrentCrystal.
        if (currentCrystal == CrystalType.Black)
        {
            return 2f; // 2倍
        }

        return 1f; // 通常
    }
}
