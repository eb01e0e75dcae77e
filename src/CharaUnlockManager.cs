/*
 * Keeps each character's unlocked state and a count of unlocked ones, and turns that count into
 * coin costs. Start fills the table from allCharacters, marking initialUnlockedChara and Cuel.
 * TryUnlockChara spends coins through CoinManager once Check's achievement gates pass. Save and
 * load carry the table as parallel key and value lists. On load, the stored character is reapplied
 * through CharacterSelectUI and CharaManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharaUnlockManager : SingletonMonoBehaviour<CharaUnlockManager>
{
    //---全キャラクターのマスターデータリスト---
    [Header("全キャラクターデータ")]
    public List<CharacterData> allCharacters;

    /// <summary>
    /// The one character marked unlocked when the table is first filled; Cuel is added on top of it
    /// in Start.
    /// </summary>
    public CharaName initialUnlockedChara;

    [Header("キャラの選択UI")]
    public CharacterSelectUI characterSelectUI;

    // --- キャラアンロック記録 ---
    private Dictionary<CharaName, bool> charaUnlockStatus = new Dictionary<CharaName, bool>();

    private float costMultiplierPerUnlockedChara = 50f;  // アンロックしたキャラ一人ごとに必要なコスト倍率

    public int unlockedCharaCount { get; private set; } = 1;  // 初期値としてデフォルトキャラ1体分

    // セーブ
    public SaveData CharaUnlockToSaveData()
    {
        // The select UI is initialised first if it has not been. The character in play is saved,
        // not a locked one last viewed.
        characterSelectUI.StartInit();

        // Keys and Values of one dictionary enumerate in matching order, so index i in the two
        // lists forms one pair, as the load loop expects.
        return new SaveData
        {
            charaUnlockKeys = charaUnlockStatus.Keys.ToList(),
            charaUnlockValues = charaUnlockStatus.Values.ToList(),
            currentCharaName = SingletonMonoBehaviour<GM>.Instance.charaName
        };
    }


    //ロード
    public void CharaUnlockLoadFrom(SaveData data)
    {
        //----キャラ解放データのロード----
        charaUnlockStatus = new Dictionary<CharaName, bool>();
        // Entries are paired by index, so the values list must be at least as long as the keys
        // list; a repeated key keeps its last value.
        for (int i = 0; i < data.charaUnlockKeys.Count; i++)
        {
            charaUnlockStatus[data.charaUnlockKeys[i]] = data.charaUnlockValues[i];
        }

        //----キャラ情報のロード----
        characterSelectUI.StartInit();
        characterSelectUI.SelectCharacter(SingletonMonoBehaviour<CharaManager>.Instance.GetCharacterDataByName(data.currentCharaName));

        SingletonMonoBehaviour<CharaManager>.Instance.ApplyColor();

        // 解放されているキャラ数を再計算
        unlockedCharaCount = charaUnlockStatus.Count(status => status.Value == true);
    }


    void Start()
    {
        InitializeUnlockStatus();

        // Cuel is always unlocked on top of initialUnlockedChara, so the count is taken again.
        charaUnlockStatus[CharaName.Cuel] = true;
        // If initialUnlockedChara is Cuel the count stays 1, otherwise it becomes 2.
        unlockedCharaCount = charaUnlockStatus.Count(status => status.Value == true);
    }

    //キャラクターの解放状態を初期化
    void InitializeUnlockStatus()
    {
        foreach (var charData in allCharacters)
        {
            // Add throws if allCharacters lists the same charaName twice.
            charaUnlockStatus.Add(charData.charaName, charData.charaName == initialUnlockedChara);
        }

        unlockedCharaCount = charaUnlockStatus.Count(status => status.Value == true);
    }

    //キャラクターが解放済みか
    public bool IsCharaUnlocked(CharaName charaName)
    {
        return charaUnlockStatus.ContainsKey(charaName) && charaUnlockStatus[charaName];
    }

    //キャラ解放コストの計算
    public int GetUnlockCost(CharaName charaName)
    {
        if (IsCharaUnlocked(charaName)) return 0;

        var targetCharaData = SingletonMonoBehaviour<CharaManager>.Instance.GetCharacterDataByName(charaName);
        // Each unlocked character beyond the first adds 50. For example, unlockCoun 100 with three
        // unlocked gives 100 + 50 × 2 = 200. Any sum of 10000 or more is clamped to 10000.
        float cost = targetCharaData.unlockCoun + (costMultiplierPerUnlockedChara * (unlockedCharaCount - 1));
        if(cost >= 10000)
        {
            cost = 10000;
        }
        return Mathf.CeilToInt(cost);
    }

    /// <summary>
    /// Gates Fire, Ice and Plug on achievements "13", "14" and "15": each is refused while its
    /// state equals the default AchievementState value, and every other character passes.
    /// </summary>
    public bool Check(CharaName charaName)
    {
        AchievementManager achievementManager = SingletonMonoBehaviour<AchievementManager>.Instance;

        // 各キャラの解放条件を判定
        if (charaName == CharaName.Fire && achievementManager.GetState("13") == default(AchievementState))
        {
            return false;
        }

        if (charaName == CharaName.Ice && achievementManager.GetState("14") == default(AchievementState))
        {
            return false;
        }

        if (charaName == CharaName.Plug && achievementManager.GetState("15") == default(AchievementState))
        {
            return false;
        }


        // 条件を満たしていれば唯一trueになる
        return true;
    }



    //キャラクター解放試行
    public bool TryUnlockChara(CharaName charaName)
    {
        // An already unlocked character counts as success and costs nothing.
        if (IsCharaUnlocked(charaName))
        {
            Debug.Log($"{charaName} は既にアンロック済みです。");
            return true;
        }

        int cost = GetUnlockCost(charaName);

        if(!Check(charaName))
        {
            return false;
        }

        if (SingletonMonoBehaviour<CoinManager>.Instance.GetCoinCount >= cost)
        {
            SingletonMonoBehaviour<CoinManager>.Instance.CoinUse(cost);

            // The indexer adds the entry if the name was absent, and the count is incremented here
            // rather than recounted from the table.
            charaUnlockStatus[charaName] = true;

            unlockedCharaCount++;
            return true;
        }
        else
        {
            Debug.Log($"コインが不足しています。必要コイン: {cost}, 所持コイン: {SingletonMonoBehaviour<CoinManager>.Instance.GetCoinCount}");
            return false;
        }

    }
}
