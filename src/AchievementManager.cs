/*
 * Holds every achievement's state (Locked, Unlocked, Claimed), keyed by ID, alongside a first-wins
 * cache of definitions from AllAchievements. Either InitializeAchievements or
 * AchievementMapLoadFrom must run before lookups, because both maps start empty.
 * CheckAllAchievements promotes Locked entries to Unlocked when every stat condition in
 * GameDataManager and the other managers is met. ClaimReward pays the coin reward and moves an
 * entry to Claimed. The state map is persisted as two parallel lists in SaveData.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;


/// <summary>
/// 実績データの統合管理（状態の保持とセーブ/ロード）
/// </summary>
public class AchievementManager : SingletonMonoBehaviour<AchievementManager>
{
    public List<AchievementData> AllAchievements; // 登録されている全実績定義

    public SaveData AchievementMapToSaveData()
    {
        // Keys and Values of an unmodified Dictionary enumerate in the same order, which keeps the
        // two lists aligned index by index.
        var saveData = new SaveData
        {
            // json保存用Listを作成
            achievementMapKeys = achievementMap.Keys.ToList(),
            achievementMapValues = achievementMap.Values.ToList()
        };
        return saveData;
    }
    public void AchievementMapLoadFrom(SaveData data)//json読み込み
    {
        // マスターデータの再構築
        masterDataMap.Clear();
        foreach (var data2 in AllAchievements)
        {
            if (!masterDataMap.ContainsKey(data2.AchievementID))
            {
                masterDataMap.Add(data2.AchievementID, data2);
            }
        }
        // 状態の読み込み
        achievementMap = new Dictionary<string, AchievementState>();
        // The two lists are read pairwise; the values list must be at least as long as the keys
        // list. Achievements missing from the save start as Locked.
        for (int i = 0; i < data.achievementMapKeys.Count; i++)
        {
            // The indexer is used rather than Add, so a duplicate key in the save keeps its later
            // value instead of throwing. IDs in the save with no definition stay in the map and
            // are included in GetUnlockCount.
            achievementMap[data.achievementMapKeys[i]] = data.achievementMapValues[i];
        }
        foreach (var id in masterDataMap.Keys)
        {
            if (!achievementMap.ContainsKey(id)) achievementMap.Add(id, AchievementState.Locked);
        }

        // Re-evaluates the loaded Locked entries against current stats, so progress made without a
        // check still unlocks.
        CheckAllAchievements();
    }
    private void Start()
    {
    }

    // マスターデータをIDで検索・保持するためのキャッシュ
    private Dictionary<string, AchievementData> masterDataMap = new Dictionary<string, AchievementData>();

    // 実績IDごとの状態
    private Dictionary<string, AchievementState> achievementMap = new Dictionary<string, AchievementState>();

    // アンロックされた数を計算する
    public int GetUnlockCount => achievementMap.Values.Count(state => state != AchievementState.Locked);

    // ゲーム起動時やデータ初期化時に呼び出す
    public void InitializeAchievements()
    {
        // achievementMapをクリアしてから再登録（重要）
        achievementMap.Clear();
        masterDataMap.Clear();

        foreach (var data in AllAchievements)
        {
            if (!masterDataMap.ContainsKey(data.AchievementID))
            {
                masterDataMap.Add(data.AchievementID, data);
            }
            if (!achievementMap.ContainsKey(data.AchievementID))
            {
                achievementMap.Add(data.AchievementID, AchievementState.Locked);
            }
        }
    }


    /// <summary>
    /// 全実績の達成状況をチェックする
    /// </summary>
    public void CheckAllAchievements()
    {
        // Entries are processed in list order. An AchiCount condition reads GetUnlockCount as it
        // stands at that point, so unlocks made later in the same pass are only seen by such an
        // achievement on the next call.
        foreach (var achievementData in AllAchievements)
        {
            ProcessAchievementUnlock(achievementData);
        }
    }

    public bool CheckAchi()
    {
        // 受け取り可能な実績（State == Unlocked）が一つでもあれば true を返す
        return achievementMap.Values.Any(state => state == AchievementState.Unlocked);
    }
    /// <summary>
    /// 1つの実績アイテムについて解除判定を行う
    /// </summary>
    private void ProcessAchievementUnlock(AchievementData data)
    {
        // IDs missing from the map (for example before initialization) are skipped rather than
        // added.
        if (!achievementMap.TryGetValue(data.AchievementID, out AchievementState currentState))
        {
            return;
        }

        // Only Locked entries are evaluated, so a state never moves back from Unlocked or Claimed.
        if (currentState != AchievementState.Locked)
        {
            return;
        }

        // 複数条件をチェック
        if (IsAchievementMet(data))
        {
            achievementMap[data.AchievementID] = AchievementState.Unlocked;
            Debug.Log($"実績解除！: {data.dataInfoBase.GetName()}");
        }
    }
    public bool GeIsClaimedUnlock(string achievementID)
    {
        if (achievementMap.TryGetValue(achievementID, out AchievementState state))
        {
            // 報酬受け取り済みか
            return state == AchievementState.Claimed;
        }

        // 辞書に存在しないID（またはリストにない場合）
        return false;
    }
    /// <summary>
    /// Every stat in data.stats must reach its requiredValue (AND logic, compared with &gt;=).
    /// Yes/no conditions are mapped to 1 or 0, so a requiredValue of 1 means "flag set". A
    /// definition with no stats never unlocks. For example, with stats EnemyKill 100 and PlayTime
    /// 3600, a save holding 150 kills but 1200 play time returns false on the second stat.
    /// </summary>
    private bool IsAchievementMet(AchievementData data)
    {
        GameDataManager gameDataManager = GameDataManager.Instance;

        if (data.stats == null || data.stats.Count == 0)
        {
            return false;
        }

        foreach (var stat in data.stats)
        {
            // Stat types without a case keep this 0, so they only count as met when requiredValue
            // is 0 or less.
            float currentValue = 0;

            switch (stat.statType)
            {
                case AchievementStatType.TargetItemLevel:
                    currentValue = gameDataManager.GetItemLevel(stat.targetItem);
                    break;
                case AchievementStatType.PlayTime:
                    currentValue = gameDataManager.allData.totalPlayTime;
                    break;
                case AchievementStatType.EnemyKill:
                    currentValue = gameDataManager.allData.totalKillEnemy;
                    break;
                case AchievementStatType.LevelUPCount:
                    currentValue = gameDataManager.allData.totalLevelUPCount;
                    break;
                case AchievementStatType.ChargeCount:
                    currentValue = gameDataManager.allData.totalChargeAttackCount;
                    break;
                case AchievementStatType.GetCoin:
                    currentValue = gameDataManager.allData.totalGetCoin;
                    break;
                case AchievementStatType.SupportCount:
                    currentValue = gameDataManager.allData.totalSupportCount;
                    break;
                case AchievementStatType.ChestCount:
                    currentValue = gameDataManager.allData.totalChestCount;
                    break;
                case AchievementStatType.ObjCount:
                    currentValue = gameDataManager.allData.totalObjCount;
                    break;
                case AchievementStatType.CriticalHitCount:
                    currentValue = gameDataManager.allData.totalCriticalHitCount;
                    break;

                case AchievementStatType.StageEdition:
                    currentValue = (gameDataManager.GetStageClearCount(stat.stageEdition, stat.stageNum) > 0) ? 1 : 0;
                    break;
                case AchievementStatType.HardStageEdition:
                    currentValue = (gameDataManager.GetHardStageClearCount(stat.stageEdition, stat.stageNum) > 0) ? 1 : 0;
                    break;

                case AchievementStatType.GetCandyBlue:
                    currentValue = (gameDataManager.HasCandy(CandyType.Blue)) ? 1 : 0;
                    break;
                case AchievementStatType.GetCandyRed:
                    currentValue = (gameDataManager.HasCandy(CandyType.Red)) ? 1 : 0;
                    break;
                case AchievementStatType.GetCandyGold:
                    currentValue = (gameDataManager.HasCandy(CandyType.Gold)) ? 1 : 0;
                    break;
                case AchievementStatType.GetCandyHeart:
                    currentValue = (gameDataManager.HasCandy(CandyType.HeartStar)) ? 1 : 0;
                    break;

                case AchievementStatType.UnlockItemCount:
                    currentValue = ActionShopManager.Instance.BoughtCount();
                    break;
                case AchievementStatType.ChargeLv:
                    currentValue = gameDataManager.allData.bestchargeLevel;
                    break;
                case AchievementStatType.HitCount:
                    currentValue = gameDataManager.allData.bestHitCount;
                    break;
                case AchievementStatType.AttackCount:
                    currentValue = gameDataManager.allData.bestAttackCount;
                    break;

                case AchievementStatType.ThreeTypeAttack:
                    currentValue = (gameDataManager.CheckTreeType) ? 1 : 0;
                    break;

                case AchievementStatType.NoItemKing:
                    currentValue = (gameDataManager.CheckNoItemKing) ? 1 : 0;
                    break;

                case AchievementStatType.CharaUnlockCount:// ★★★ 全員解除 ★★★
                    currentValue = CharaUnlockManager.Instance.unlockedCharaCount;
                    break;

                case AchievementStatType.AchiCount:// ★★★ 実績解除 ★★★
                    // This reads the live count, which includes unlocks made earlier in the
                    // current CheckAllAchievements pass.
                    currentValue = GetUnlockCount;
                    break;

                case AchievementStatType.CritRate:
                    currentValue = gameDataManager.allData.bestCriticalRate;
                    break;

                case AchievementStatType.SecretCount:
                    currentValue = gameDataManager.GetSecretCount;
                    break;
                case AchievementStatType.NoDamageKing:
                    currentValue = (gameDataManager.CheckNoDamageKing) ? 1 : 0;
                    break;
                case AchievementStatType.KingKillKing:
                    currentValue = (gameDataManager.CheckKingClear) ? 1 : 0;
                    break;
                case AchievementStatType.BestEnemyKill:
                    currentValue = gameDataManager.allData.runKillEnemy;
                    break;
                case AchievementStatType.BestSupportCount:
                    currentValue = gameDataManager.allData.bestSupportCount;
                    break;
                case AchievementStatType.BestObjCount:
                    currentValue = gameDataManager.allData.bestObjCount;
                    break;
                case AchievementStatType.BestChargeCount:
                    currentValue = gameDataManager.allData.bestCharageCount;
                    break;
                case AchievementStatType.Bakansu:
                    currentValue = (gameDataManager.GetVacation) ? 1 : 0;
                    break;

                case AchievementStatType.Gekokuzyou:
                    currentValue = (gameDataManager.GetEmpKill) ? 1 : 0;
                    break;

                case AchievementStatType.Minimalist:
                    currentValue = gameDataManager.allData.bestAttackScale;
                    break;
                case AchievementStatType.OverDrive:
                    currentValue = gameDataManager.allData.bestchargeLevel;
                    break;
            }

            // ★判定ロジック：1つでも足りないものがあれば false を返す
            if (currentValue < stat.requiredValue)
            {
                return false;
            }
        }

        // ループを抜けた＝全ての条件を満たしている
        return true;
    }

    /// <summary>
    /// 達成度の再計算を要求する
    /// </summary>
    public void OnQueryAchievementUpdate()
    {
        CheckAllAchievements();
    }
    /// <summary>
    /// 報酬を受け取る処理（報酬の付与とState更新）
    /// </summary>
    public void ClaimReward(string achievementID)
    {
        if (!achievementMap.TryGetValue(achievementID, out AchievementState state))
        {
            return; // キーが存在しない場合
        }

        // マスターデータ（報酬額）を取得
        AchievementData data = AllAchievements.FirstOrDefault(a => a.AchievementID == achievementID);
        if (data == null) return;

        // Coins are granted before the state becomes Claimed; a second call then takes the Claimed
        // branch and pays nothing. A Locked entry is ignored with no feedback.
        if (state == AchievementState.Unlocked)
        {
            // -------------------------------------
            // 1. 報酬の付与
            // -------------------------------------
            CoinManager.Instance.AddCoinOther(data.RewardAmount);

            // -------------------------------------
            // 2. 状態の更新（二重受け取り防止）
            // -------------------------------------
            achievementMap[achievementID] = AchievementState.Claimed;

            // -------------------------------------
            // 3. SEの再生
            // -------------------------------------
            SoundManager.Instance.PlaySe("パパッ");
        }
        else if (state == AchievementState.Claimed)
        {
            // 受け取り済みのアイテムを誤ってクリックした場合
            Debug.Log("既に受け取り済みです。");
        }
    }

    /// <summary>
    /// 実績の現在の状態を取得する（Viewの表示判定用）
    /// </summary>
    public AchievementState GetState(string id)
    {
        // Unknown IDs are reported as Locked rather than throwing, so rows built before a load
        // still render.
        if (!achievementMap.ContainsKey(id))
        {
            return AchievementState.Locked; // Map内にない場合はロック状態として扱う
        }
        return achievementMap[id];
    }

    /// <summary>
    /// IDに基づいて、マスターデータを返す
    /// </summary>
    public AchievementData GetAchievementData(string id)
    {
        // masterDataMap is only filled by InitializeAchievements or AchievementMapLoadFrom, so
        // before either of them runs this returns null and logs a warning for every ID.
        if (masterDataMap.TryGetValue(id, out var data))
        {
            return data;
        }
        Debug.LogWarning($"AchievementID: {id} が AllAchievements に見つかりません。");
        return null;
    }
}
