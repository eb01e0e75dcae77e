/*
 * Tracks how many of each candy type the player holds, shows the counts in TextMeshPro labels, and
 * applies an effect when one is eaten. Start first fills the amount table with a zero for every
 * CandyType. It then maps each inspector entry to its label and "no item" object, and finally
 * redraws every label. Loading save data rebuilds the amount table and redraws again. ConsumeCandy
 * gates eating: it refuses during the boss wait or while that candy's own buff is still running,
 * and it calls ApplyBuff only after deducting stock. ApplyBuff either grants a player buff or
 * sends HP recovery to the current crystal.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class CandyManager : SingletonMonoBehaviour<CandyManager>
{
    /// <summary>
    /// One inspector row binding a candy type to its count label and its "no item" marker; a null
    /// reference in a row simply skips that mapping.
    /// </summary>
    [System.Serializable]
    public struct GelTextEntry
    {
        public CandyType type;
        public TextMeshProUGUI text;
        public GameObject noItem;
    }

    /// <summary>
    /// Each entry's type becomes the key in candyUITexts and candyNoItem; a type listed twice keeps
    /// the later entry because the maps are filled by assignment, not Add.
    /// </summary>
    [Header("所持数")]
    [SerializeField] private GelTextEntry[] candyTextEntries;

    /// <summary>
    /// ApplyBuff picks a message by casting CandyType to int, so this array must follow the enum's
    /// numeric order, and it must be long enough to reach every type that can be eaten.
    /// </summary>
    [Header("仕様時のメッセージ")]
    [SerializeField] private SideMessageData[] sideMessageDatas;

    /// <summary>
    /// Keys and values are written as two parallel lists in the dictionary's enumeration order;
    /// CandyAmountsLoadFrom relies on index i pointing at the same pair in both lists.
    /// </summary>
    public SaveData CandyAmountsToSaveData()
    {
        return new SaveData
        {
            candyAmountsKeys = candyAmounts.Keys.ToList(),
            candyAmountsValues = candyAmounts.Values.ToList()
        };
    }

    public void CandyAmountsLoadFrom(SaveData data)
    {
        // Replacing the dictionary drops every type missing from the save; GetCandyAmount then
        // returns 0 for those types, and UpdateAllCandyDisplays, which walks only the saved keys,
        // leaves their labels as they were.
        candyAmounts = new Dictionary<CandyType, int>();
        // Bounded by the key count, so a values list shorter than the keys throws, while extra
        // values are ignored.
        for (int i = 0; i < data.candyAmountsKeys.Count; i++)
        {
            candyAmounts[data.candyAmountsKeys[i]] = data.candyAmountsValues[i];
        }
        UpdateAllCandyDisplays();
        // Hides every "no item" marker again, the same as at startup.
        NoItemChange(false);
    }

    /// <summary>
    /// Count per candy type; the two UI maps below hold only the types that had a non-null
    /// reference in the inspector.
    /// </summary>
    Dictionary<CandyType, int> candyAmounts = new Dictionary<CandyType, int>();
    Dictionary<CandyType, TextMeshProUGUI> candyUITexts = new Dictionary<CandyType, TextMeshProUGUI>();
    Dictionary<CandyType, GameObject> candyNoItem = new Dictionary<CandyType, GameObject>();

    /// <summary>
    /// Order matters: the display pass walks candyAmounts keys and looks labels up in candyUITexts,
    /// so both must be filled before UpdateAllCandyDisplays.
    /// </summary>
    void Start()
    {
        InitializeCandyAmounts();
        InitializeUITexts();
        UpdateAllCandyDisplays();
    }

    void InitializeCandyAmounts()
    {
        foreach (CandyType type in System.Enum.GetValues(typeof(CandyType)))
        {
            // Dictionary.Add throws on a key that is already present, so this must run on a table
            // that does not yet hold these types.
            candyAmounts.Add(type, 0);
        }
    }

    void InitializeUITexts()
    {
        // Gel配列（Inspectorで設定したやつ）を回してUI参照を登録
        foreach (var entry in candyTextEntries)
        {
            if (entry.text != null)
                candyUITexts[entry.type] = entry.text;

            if (entry.noItem != null)
                candyNoItem[entry.type] = entry.noItem;
        }

        NoItemChange(false);
    }

    public int GetCandyAmount(CandyType type)
    {
        // An unknown type reads as 0 instead of throwing.
        return candyAmounts.ContainsKey(type) ? candyAmounts[type] : 0;
    }

    /// <summary>
    /// Switches all "no item" markers at once; within this class it is only called with false.
    /// </summary>
    public void NoItemChange(bool show)
    {
        foreach ( var no in candyNoItem)
        {
            no.Value.SetActive(show);
        }
    }

    /// <summary>
    /// Types without a registered label are ignored.
    /// </summary>
    void UpdateCandyDisplay(CandyType type)
    {
        if (candyUITexts.ContainsKey(type))
        {
            candyUITexts[type].text = GetCandyAmount(type).ToString();

            // The label's parent is switched on and then switched off again for a zero count, so
            // the group shows only while at least one is held: with a count of 0, "0" is written
            // but the parent stays hidden.
            candyUITexts[type].transform.parent.gameObject.SetActive(true);
            if (GetCandyAmount(type) == 0)
            {
                candyUITexts[type].transform.parent.gameObject.SetActive(false);
            }
        }
    }

    void UpdateAllCandyDisplays()
    {
        foreach (var pair in candyAmounts)
        {
            UpdateCandyDisplay(pair.Key);
        }
    }

    /// <summary>
    /// Zero or negative amounts are ignored, and a type missing from candyAmounts only logs a
    /// warning.
    /// </summary>
    public void AddCandy(CandyType type, int amount = 1)
    {
        if (amount <= 0) { return; }

        if (candyAmounts.ContainsKey(type))
        {
            // The pickup is reported to GameDataManager before the stored count and label change.
            GameDataManager.Instance.SetCandy(type);

            candyAmounts[type] = 1;
            UpdateCandyDisplay(type);
        }
        else
        {
            Debug.LogWarning($"CandyType {type} is not initialized in candyAmounts.");
        }
    }

    /// <summary>
    /// Returns true only when a candy was actually eaten. Checks run in order: positive amount,
    /// boss wait, the candy's own running effect, then stock. Example: Blue held 1 while CandyBlue
    /// is active returns false, and the count stays 1.
    /// </summary>
    public bool ConsumeCandy(CandyType type, int amount = 1)
    {
        if (amount <= 0) { return false; }

        // Nothing can be eaten while UIManager's bossWait flag is set.
        if (UIManager.Instance.bossWait) { return false; }

        // Each buff candy is refused while its own effect is active; HeartStar is checked against
        // EffectID.HeartStar rather than a Candy-prefixed ID.
        if (type == CandyType.Blue && BuffManager.Instance.HasEffect(EffectID.CandyBlue))
        {
            return false;
        }

        if (type == CandyType.Red && BuffManager.Instance.HasEffect(EffectID.CandyRed))
        {
            return false;
        }

        if (type == CandyType.Gold && BuffManager.Instance.HasEffect(EffectID.CandyGold))
        {
            return false;
        }

        if (type == CandyType.HeartStar && BuffManager.Instance.HasEffect(EffectID.HeartStar))
        {
            return false;
        }

        // Because GetCandyAmount returns 0 for unknown types, an unknown type fails here instead
        // of throwing in the subtraction below.
        if (GetCandyAmount(type) >= amount)
        {
            candyAmounts[type] -= amount;
            UpdateCandyDisplay(type);

            // The effect is applied only after the stock has dropped and the label has been
            // redrawn.
            ApplyBuff(type);

            return true;
        }
        return false;
    }


    // ここにお菓子を食べた時の効果を書く
    void ApplyBuff(CandyType type)
    {
        // The switch sets these flags to choose between the two blocks after it; a type not listed
        // in the switch leaves both false, so no sound, message or effect follows.
        bool isBuff = false; // バフかどうか
        bool isItem = false; // HP回復かどうか
        int HPRecovery = 0; // 回復量

        // お菓子ごとの効果
        switch (type)
        {
            case CandyType.Blue:
                GM.Instance.player.SetBuffEffect(EffectID.CandyBlue);
                isBuff = true;
                break;

            case CandyType.Red:
                GM.Instance.player.SetBuffEffect(EffectID.CandyRed);
                isBuff = true;

                break;

            case CandyType.Gold:
                GM.Instance.player.SetBuffEffect(EffectID.CandyGold);
                isBuff = true;

                break;

            case CandyType.HeartStar:
                GM.Instance.player.SetBuffEffect(EffectID.HeartStar);
                isBuff = true;

                break;

            // The heal values 100, 200 and 390 reach LevelUPRecovery unchanged.
            case CandyType.Onigiri:
                isItem = true;
                HPRecovery = 100;
                break;

            case CandyType.Banana:
                isItem = true;
                HPRecovery = 200;
                break;

            case CandyType.GoldApple:
                isItem = true;
                HPRecovery = 390;
                break;
        }

        // Itemは即効果
        if (isItem)
        {
            // Playerのクリスタルの子にデータを渡す
            if (CrystalManager.Instance.nowCrystal != null)
            {
                // With no current crystal the heal is skipped, but the sound and side message
                // below still play.
                CrystalManager.Instance.nowCrystal.LevelUPRecovery(HPRecovery);
            }

            SoundManager.Instance.PlaySe("ステータス治療1");
            // Same enum-to-index lookup as for buffs, so healing items also need a slot in
            // sideMessageDatas.
            SideMessageUI.Instance.Show(sideMessageDatas[(int)type]);
        }

        if (isBuff)
        {
            SoundManager.Instance.PlaySe("ステータス治療1");
            SideMessageUI.Instance.Show(sideMessageDatas[(int)type]);

            // Only buff candies are counted through GameDataManager.AddCandy; healing items are
            // not.
            GameDataManager.Instance.AddCandy();
        }
    }
}
