/*
 * Keeps the game's lasting progress and each run's statistics in one singleton: stage clear counts
 * for normal, hard and endless play, unlock flags in a GameSystem object, secret and story flags,
 * per-character play data, and candy, item, crystal, support and enemy-kill tallies. Each
 * dictionary has a ToSaveData and LoadFrom pair that flattens it into parallel key and value lists
 * and rebuilds it by index. A run begins with StartStage, which creates the currentStage record
 * that the Add methods fill during play. EndStage then scores the run, turns part of the score
 * into coins, folds the run into the lifetime totals and records, and credits the clear and the
 * character data. Several methods add GM's game time to the lifetime play time and then reset that
 * timer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using System.Text;

public class GameDataManager : SingletonMonoBehaviour<GameDataManager>
{
    /// <summary>
    /// Holds the unlock and achievement flags read by the Check and Get properties;
    /// GameSystemLoadFrom replaces it outright, so a reference kept to the old object stops seeing
    /// changes.
    /// </summary>
    private GameSystem gameSystem = new GameSystem();

    // ステージごとのクリア回数
    public Dictionary<(StageEdition, int), int> stageClearStats = new Dictionary<(StageEdition, int), int>();
    /// <summary>
    /// Keyed by edition and stage number; counts only clears made in Hard mode, and each of those
    /// is also counted in stageClearStats.
    /// </summary>
    public Dictionary<(StageEdition, int), int> hardStageClearStats = new Dictionary<(StageEdition, int), int>();
    /// <summary>
    /// Counts only clears made in Endless mode, on top of the same clear in stageClearStats.
    /// </summary>
    public Dictionary<(StageEdition, int), int> endlessStageClearStats = new Dictionary<(StageEdition, int), int>(); // 宇宙エンドレス

    // タイトルに表示する
    public string nowTitle = "";

    // シークレットクリアのセーブデータ
    public Dictionary<string, bool> secretSave = new Dictionary<string, bool>();
    // ストーリー進行フラグ
    public Dictionary<string, bool> storyProgress = new Dictionary<string, bool>();

    // キャラクターごとのデータ
    private Dictionary<CharaName, CharacterPlayData> characterDataDict = new Dictionary<CharaName, CharacterPlayData>();
    // キャンディゲットフラグ
    private Dictionary<CandyType, bool> _candyFlags = new Dictionary<CandyType, bool>();
    /// <summary>
    /// Highest level reached per item ID, kept as a float even though OnItemLevelUp writes whole
    /// levels.
    /// </summary>
    public Dictionary<string, float> itemStats = new Dictionary<string, float>();
    /// <summary>
    /// Pickup counts per crystal type, raised by SetCrystal; types never picked up have no key and
    /// read as zero.
    /// </summary>
    private Dictionary<CrystalType, int> crystalStats = new Dictionary<CrystalType, int>();
    private Dictionary<SupportCharacter, int> supportStats = new Dictionary<SupportCharacter, int>();
    /// <summary>
    /// Kill counts keyed by an integer enemy ID; an entry is created on the first kill of that ID.
    /// </summary>
    private Dictionary<int, int> enemyCount = new Dictionary<int, int>();

    

    /// <summary>
    /// Weights per unit that CalculateFinalScore adds up before the difficulty multiplier; damage
    /// is weighted per point, so 200000 damage adds 1000.
    /// </summary>
    [Header("Score Coefficients")]
    // スコア計算用の係数
    private int scorePerKill = 5;
    private int scorePerLevel = 50;
    private int scorePerChest = 1000;
    private float scorePerDamage = 0.005f;
    private int scorePerobj = 50;

    // ★追加: スコアからコインへの変換レート
    // スコアに対して何パーセントのコインを渡すか (0.01 = 1%)
    private float scoreToCoinRate = 0.01f;

    // 読込み
    #region

    private void Start()
    {
        // Makes sure every CharaName has a CharacterPlayData before anything reads it; loading
        // character data repeats this step.
        InitializeData();
    }

    /// <summary>
    /// Each ToSaveData method fills only its own fields of a new SaveData and leaves the rest at
    /// their defaults.
    /// </summary>
    public SaveData GameSystemToSaveData()
    {
        var data = new SaveData
        {
            gameSystem = this.gameSystem
        };

        return data;
    }

    /// <summary>
    /// Keys and values come out as two lists in the same enumeration order, so they match index by
    /// index; CharacterDataDictLoadFrom depends on that pairing.
    /// </summary>
    public SaveData CharacterDataDictToSaveData()
    {
        var data = new SaveData
        {
            charaNameKeys = characterDataDict.Keys.ToList(),
            charaNameValues = characterDataDict.Values.ToList()
        };
        return data;
    }

    public SaveData SecretSaveToSaveData()
    {
        var data = new SaveData
        {
            secretSaveKeys = secretSave.Keys.ToList(),
            secretSaveValues = secretSave.Values.ToList()
        };
        return data;
    }

    /// <summary>
    /// Splits each tuple key into parallel editions and floors lists and puts the count in a third
    /// list, so entry i stands for (editions[i], floors[i]) with clearCounts[i].
    /// </summary>
    public StageSaveData StageToSaveData()
    {
        var data = new StageSaveData { editions = new List<StageEdition>(), floors = new List<int>(), clearCounts = new List<int>() };
        foreach (var kvp in stageClearStats)
        {
            data.editions.Add(kvp.Key.Item1);
            data.floors.Add(kvp.Key.Item2);
            data.clearCounts.Add(kvp.Value);
        }

        return data;
    }

    /// <summary>
    /// Uses the same three-list layout as StageToSaveData, filled from the hard-mode counts.
    /// </summary>
    public StageSaveData HardStageToSaveData()
    {
        var data = new StageSaveData { editions = new List<StageEdition>(), floors = new List<int>(), clearCounts = new List<int>() };
        foreach (var kvp in hardStageClearStats)
        {
            data.editions.Add(kvp.Key.Item1);
            data.floors.Add(kvp.Key.Item2);
            data.clearCounts.Add(kvp.Value);
        }

        return data;
    }

    public StageSaveData EndlessStageToSaveData()
    {
        var data = new StageSaveData { editions = new List<StageEdition>(), floors = new List<int>(), clearCounts = new List<int>() };
        foreach (var kvp in endlessStageClearStats)
        {
            data.editions.Add(kvp.Key.Item1);
            data.floors.Add(kvp.Key.Item2);
            data.clearCounts.Add(kvp.Value);
        }

        return data;
    }

    public SaveData GameTitleStatToSaveData()
    {
        var data = new SaveData
        {
            nowTitle = this.nowTitle
        };

        return data;
    }

    public SaveData StoryProgressToSaveData()
    {
        var data = new SaveData
        {
            storyProgressKeys = storyProgress.Keys.ToList(),
            storyProgressValues = storyProgress.Values.ToList()
        };

        return data;
    }

    public SaveData CandyFlagsToSaveData()
    {
        var data = new SaveData
        {
            candyFlagsKeys = _candyFlags.Keys.ToList(),
            candyFlagsValues = _candyFlags.Values.ToList(),
        };

        return data;
    }

    public SaveData ItemStatsToSaveData()
    {
        var data = new SaveData
        {
            itemStatsKeys = itemStats.Keys.ToList(),
            itemStatsValues = itemStats.Values.ToList(),
        };

        return data;
    }

    public SaveData CrystalStatsToSaveData()
    {
        var data = new SaveData
        {
            crystalStatsKeys = crystalStats.Keys.ToList(),
            crystalStatsValues = crystalStats.Values.ToList(),
        };

        return data;
    }

    public SaveData SupportStatsToSaveData()
    {
        var data = new SaveData
        {
            supportStatsKeys = supportStats.Keys.ToList(),
            supportStatsValues = supportStats.Values.ToList(),
        };

        return data;
    }

    public SaveData EnemyCountToSaveData()
    {
        var data = new SaveData
        {
            enemyCountKeys = enemyCount.Keys.ToList(),
            enemyCountValues = enemyCount.Values.ToList(),
        };

        return data;
    }

    /// <summary>
    /// Before exporting, adds the game time GM has built up to totalPlayTime and resets GM's timer,
    /// so a second save does not add the same span again.
    /// </summary>
    public SaveData AllDataToSaveData()
    {
        allData.totalPlayTime += SingletonMonoBehaviour<GM>.Instance.GetGameTime;
        SingletonMonoBehaviour<GM>.Instance.SetGameTimeInit();

        var data = new SaveData
        {
            allData = this.allData
        };

        return data;
    }

    /// <summary>
    /// Replaces the flag object outright; if the save holds no gameSystem, every Check property
    /// will throw on access.
    /// </summary>
    public void GameSystemLoadFrom(SaveData data)
    {
        gameSystem = data.gameSystem;
    }

    /// <summary>
    /// Rebuilds the dictionary from parallel key and value lists, pairing them by index. The key
    /// list's length drives the loop, and if a key repeats, the later entry wins. Characters
    /// missing from the save get a new entry.
    /// </summary>
    public void CharacterDataDictLoadFrom(SaveData data)
    {
        characterDataDict = new Dictionary<CharaName, CharacterPlayData>();
        for (int i = 0; i < data.charaNameKeys.Count; i++)
        {
            characterDataDict[data.charaNameKeys[i]] = data.charaNameValues[i];
        }
        InitializeData();
    }

    /// <summary>
    /// Rebuilds the dictionary from the paired lists; if the values list is shorter than the keys
    /// list, ArgumentOutOfRangeException stops the loop partway and leaves the dictionary partly
    /// filled.
    /// </summary>
    public void SecretSaveLoadFrom(SaveData data)
    {
        secretSave = new Dictionary<string, bool>();

        for (int i = 0; i < data.secretSaveKeys.Count; i++)
        {
            secretSave[data.secretSaveKeys[i]] = data.secretSaveValues[i];
        }

        
    }

    /// <summary>
    /// Triple i becomes key (editions[i], floors[i]); the editions list sets the count, so floors
    /// and clearCounts must be at least as long.
    /// </summary>
    public void StageLoadFrom(StageSaveData data)
    {
        stageClearStats = new Dictionary<(StageEdition, int), int>();
        for (int i = 0; i < data.editions.Count; i++)
        {
            var key = (data.editions[i], data.floors[i]);
            stageClearStats[key] = data.clearCounts[i];
        }
    }

    public void HardStageLoadFrom(StageSaveData data)
    {
        hardStageClearStats = new Dictionary<(StageEdition, int), int>();
        for (int i = 0; i < data.editions.Count; i++)
        {
            var key = (data.editions[i], data.floors[i]);
            hardStageClearStats[key] = data.clearCounts[i];
        }
    }

    public void EndlessStageLoadFrom(StageSaveData data)
    {
        endlessStageClearStats = new Dictionary<(StageEdition, int), int>();
        for (int i = 0; i < data.editions.Count; i++)
        {
            var key = (data.editions[i], data.floors[i]);
            endlessStageClearStats[key] = data.clearCounts[i];
        }
    }


    /// <summary>
    /// Besides storing the title, this pushes it to GameTitleManager and refreshes its display, so
    /// that manager has to exist when this runs.
    /// </summary>
    public void GameTitleStatLoadFrom(SaveData data)
    {
        nowTitle = data.nowTitle;
        SingletonMonoBehaviour<GameTitleManager>.Instance.SetTitle(nowTitle);
        SingletonMonoBehaviour<GameTitleManager>.Instance.TitleUpdate();
    }

    public void StoryProgressLoadFrom(SaveData data)
    {
        storyProgress = new Dictionary<string, bool>();
        for (int i = 0; i < data.storyProgressKeys.Count; i++)
        {
            storyProgress[data.storyProgressKeys[i]] = data.storyProgressValues[i];
        }
    }

    public void CandyFlagsLoadFrom(SaveData data)
    {
        _candyFlags = new Dictionary<CandyType, bool>();
        for (int i = 0; i < data.candyFlagsKeys.Count; i++)
        {
            _candyFlags[data.candyFlagsKeys[i]] = data.candyFlagsValues[i];
        }
    }

    public void ItemStatsLoadFrom(SaveData data)
    {
        itemStats = new Dictionary<string, float>();
        for (int i = 0; i < data.itemStatsKeys.Count; i++)
        {
            itemStats[data.itemStatsKeys[i]] = data.itemStatsValues[i];
        }
    }

    public void CrystalStatsLoadFrom(SaveData data)
    {
        crystalStats = new Dictionary<CrystalType, int>();
        for (int i = 0; i < data.crystalStatsKeys.Count; i++)
        {
            crystalStats[data.crystalStatsKeys[i]] = data.crystalStatsValues[i];
        }
    }

    public void SupportStatsLoadFrom(SaveData data)
    {
        supportStats = new Dictionary<SupportCharacter, int>();
        for (int i = 0; i < data.supportStatsKeys.Count; i++)
        {
            supportStats[data.supportStatsKeys[i]] = data.supportStatsValues[i];
        }
    }

    public void EnemyCountLoadFrom(SaveData data)
    {
        enemyCount = new Dictionary<int, int>();
        for (int i = 0; i < data.enemyCountKeys.Count; i++)
        {
            enemyCount[data.enemyCountKeys[i]] = data.enemyCountValues[i];
        }
    }

    /// <summary>
    /// Takes the lifetime statistics object as stored; EndStage and the coin methods write into it,
    /// so they throw if it is null.
    /// </summary>
    public void AllDataLoadFrom(SaveData data)
    {
        allData = data.allData;
    }

    #endregion

    // ゲームモード
    #region
    private GameMode gameMode;

    /// <summary>
    /// The mode is set per run and is not part of any save; OnStageClear and CalculateFinalScore
    /// branch on it.
    /// </summary>
    public void SetGameMode(GameMode g)
    {
        gameMode = g;
    }

    public GameMode GetGameMode()
    {
        return gameMode;
    }

    /// <summary>
    /// Each Check or Get property below reads one GameSystem flag; no method in this class turns a
    /// flag off, though a load can replace them all.
    /// </summary>
    public bool GetSideMenu => gameSystem.sideMenu;

    public void SetSideMenu()
    {
        gameSystem.sideMenu = true;
    }

    public bool CheckHardMode => gameSystem.hardMode;

    public bool CheckEndless => gameSystem.endlessMode;

    public bool CheckTreeType => gameSystem.threeTypeAttack;

    public bool CheckNoItemKing => gameSystem.NoItemKing;

    public bool CheckOPning => gameSystem.op;


    public void SetOP()
    {
        gameSystem.op = true;
    }

    public bool CheckColorVariations => gameSystem.colorVariations;

    public void SetColorVariations()
    {
        gameSystem.colorVariations = true;
    }

    public bool CheckKingUnlock => gameSystem.kingUnlock;

    public void SetKingUnlock()
    {
        gameSystem.kingUnlock = true;
    }

    public bool CheckKingClear => gameSystem.kingClear;

    public void SetKingClear()
    {
        gameSystem.kingClear = true;
    }

    public bool CheckNoDamageKing => gameSystem.NoDamageKing;

    // ダメージを受けずに王国クリア
    public void SetNoDamageKing()
    {
        gameSystem.NoDamageKing = true;
    }

    // エンディングを見た回数
    public void SetEnding()
    {
        // Counts viewings rather than setting a flag, so GetEnding can go above one.
        gameSystem.endingCount++;
    }

    public int GetEnding => gameSystem.endingCount;

    // 休暇状態
    public void SetVacation()
    {
        gameSystem.vacation = true;
    }

    public bool GetVacation => gameSystem.vacation;

    // empを倒す
    public void SetEmpKill()
    {
        gameSystem.killEmpKing = true;
    }

    public bool GetEmpKill => gameSystem.killEmpKing;

    // 現在のステージ情報
    public StageEdition CurrentEdition { get; private set; }
    public int CurrentStageNum { get; private set; }

    // ステージ開始時にメタ進行から情報を受け取る
    public void SetCurrentStage(StageEdition edition, int stageNum)
    {
        // OnStageClear without arguments, CalculateFinalScore and EndStage all read these two
        // values, so they must be set for the current run.
        CurrentEdition = edition;
        CurrentStageNum = stageNum;
    }

    // ゲームクリア時
    public void OnStageClear()
    {
        // Credits the stage that SetCurrentStage recorded.
        OnStageClear(CurrentEdition, CurrentStageNum);
    }

    // ボス討伐時
    public void OnStageClear(StageEdition edition, int stageNum)
    {
        // Every clear raises the all-modes count, and the hard and endless tables are added on
        // top; two Hard clears of one stage leave both tables at 2.
        var key = (edition, stageNum);
        if (!stageClearStats.ContainsKey(key))
        {
            stageClearStats[key] = 0;
        }
        stageClearStats[key]++;

        if (GetGameMode() == GameMode.Hard)
        {
            key = (edition, stageNum);
            if (!hardStageClearStats.ContainsKey(key))
            {
                hardStageClearStats[key] = 0;
            }
            hardStageClearStats[key]++;
        }

        if (GetGameMode() == GameMode.Endless)
        {
            key = (edition, stageNum);
            if (!endlessStageClearStats.ContainsKey(key))
            {
                endlessStageClearStats[key] = 0;
            }
            endlessStageClearStats[key]++;
        }

        // 宇宙ストーリーボスをクリアしたらNormalはハードモードアンロック
        if (edition == StageEdition.Cosmos && stageNum == 11)
        {
            // Clearing Cosmos stage 11 in any mode unlocks hard mode; unlocking endless also needs
            // that clear to happen in Hard mode.
            gameSystem.hardMode = true;
            
            // 宇宙ストーリーボスをハードでクリアしたらエンドレスアンロック
            if (GetGameMode() == GameMode.Hard)
            {
                gameSystem.endlessMode = true;
            }

            // アイテム王でのクリア
            if (!SingletonMonoBehaviour<LevelUPItemManager>.Instance.CheckHasItem())
            {
                // Set when LevelUPItemManager reports that no item is held at the moment of the
                // clear.
                gameSystem.NoItemKing = true;
            }

            // 王国でダメージを受けずにクリアアチーブメント解除
            if (currentStage.crystalDamageTotal == 0)
            {
                // Reads currentStage, so StartStage must have run; the flag needs zero crystal
                // damage over the whole run.
                SetNoDamageKing();
            }

            // チャレンジクリア
            if (SingletonMonoBehaviour<GM>.Instance.charaName == CharaName.King)
            {
                // This flag lasts across runs and also adds 0.2 to the score multiplier of every
                // later run.
                SetKingClear();
            }
        }

        // empを倒す
        if (edition == StageEdition.Cosmos && stageNum == 22)
        {
            // Cosmos stage 22 sets the kill flag only when the run is played as King.
            if (SingletonMonoBehaviour<GM>.Instance.charaName == CharaName.King)
            {
                SetEmpKill();
            }
        }
    }


    // クリア回数
    public int GetStageClearCount(StageEdition edition, int stageNum)
    {
        // Stages never cleared have no key and read as zero.
        if (stageClearStats.TryGetValue((edition, stageNum), out int count))
        {
            return count;
        }

        return 0;
    }

    public int GetHardStageClearCount(StageEdition edition, int stageNum)
    {
        if (hardStageClearStats.TryGetValue((edition, stageNum), out int count))
        {
            return count;
        }

        return 0;
    }

    public int GetEndlessStageClearCount(StageEdition edition, int stageNum)
    {
        if (endlessStageClearStats.TryGetValue((edition, stageNum), out int count))
        {
            return count;
        }

        return 0;
    }

    public void SetSecret(string st)
    {
        
        // Whether or not the key exists, it ends up true; nothing in this class sets a secret back
        // to false.
        if (secretSave.ContainsKey(st))
        {
            secretSave[st] = true;
            return;
        }

        secretSave.Add(st, true);
    }

    public bool IsSecret(string st)
    {
        
        if (secretSave.TryGetValue(st, out var flag))
        {
            return flag;
        }

        return false;
    }

    public int GetSecretCount => secretSave.Values.Count(a => true);

    public void MarkAsRead(string storyName)
    {
        if (storyProgress.ContainsKey(storyName))
        {
            storyProgress[storyName] = true;
        }
        else
        {
            storyProgress.Add(storyName, true);
        }
    }

    public bool IsRead(string storyName)
    {
        // Story names never marked read as unread.
        if (storyProgress.TryGetValue(storyName, out var flag))
        {
            return flag;
        }
        return false;
    }

    // クリアしたか
    public bool stageClear { get; private set; }
    /// <summary>
    /// StartStage resets this flag. EndStage uses it to credit the clear and the character's clear
    /// count, and CalculateFinalScore uses it to add the 3000 clear bonus.
    /// </summary>
    public void SetClearFlag(bool b) => stageClear = b;

    #endregion


    // 初期化
    #region 

    public CharacterPlayData GetCharacterData(CharaName name)
    {
        // データが存在することを保証してから返す
        if (characterDataDict.TryGetValue(name, out CharacterPlayData data))
        {
            return data;
        }

        // ここに来ることは通常ないが、念のためのセーフティネット
        Debug.LogError($"{name} のデータが見つかりません。");
        // Callers have to handle null; EndStage does so by creating a fresh object.
        return null;
    }

    public void UpdateCharacterData(CharaName name, CharacterPlayData newData)
    {
        // Only replaces an existing entry; a name with no entry is ignored, not added.
        if (characterDataDict.ContainsKey(name))
        {
            characterDataDict[name] = newData;
        }
    }

    /// <summary>
    /// Adds a fresh CharacterPlayData for each enum value missing from the dictionary and leaves
    /// existing ones alone, so running it after a load keeps the loaded data.
    /// </summary>
    private void InitializeData()
    {
        // Enumを走査し、データがない場合は新規作成して格納
        foreach (CharaName name in System.Enum.GetValues(typeof(CharaName)))
        {
            if (!characterDataDict.ContainsKey(name))
            {
                // ★コンストラクタでクラスのnewを行っているため、ここで確実にインスタンスが生成される

                characterDataDict.Add(name, new CharacterPlayData());
            }
        }
    }
  
    // キャンディ
    public bool IsFirstGet(CandyType type)
    {
        // True only when the type has no entry at all; an entry loaded as false still counts as
        // already obtained.
        return !_candyFlags.ContainsKey(type);
    }

    public void SetCandy(CandyType type)
    {
        _candyFlags[type] = true;
    }

    public bool HasCandy(CandyType type)
    {
        // Needs both an entry and a true value.
        return _candyFlags.TryGetValue(type, out bool flag) && flag;
    }

    public void OnItemLevelUp(ItemData item, int newLevel)
    {
        // Keeps the highest level seen. Level 3 arriving after level 5 leaves 5 stored, and the
        // first level-up creates the entry.
        if (!itemStats.ContainsKey(item.itemID) || itemStats[item.itemID] < newLevel)
        {
            itemStats[item.itemID] = newLevel;
        }
    }

    /// <summary>
    /// Null items, empty IDs and unseen IDs all read as level 0.
    /// </summary>
    public float GetItemLevel(ItemData itemData)
    {
        if (itemData == null)
        {
            return 0f;
        }

        if (string.IsNullOrEmpty(itemData.itemID))
        {
            return 0f;
        }

        if (itemStats.TryGetValue(itemData.itemID, out float level))
        {
            return level;
        }
        return 0f;
    }

    public void SetCrystal(CrystalType type)
    {
        // A missing type starts at zero, so the first pickup leaves the count at 1.
        if (!crystalStats.ContainsKey(type))
        {
            crystalStats[type] = 0;
        }

        crystalStats[type]++;
    }

    public int GetCrystalCount(CrystalType type)
    {
        if (crystalStats.TryGetValue(type, out int num))
        {
            return num;
        }

        return 0;
    }

    public void SetSupport(SupportCharacter type)
    {
        if (!supportStats.ContainsKey(type))
        {
            supportStats[type] = 0;
        }

        supportStats[type]++;
    }

    public int GetSupportCount(SupportCharacter type)
    {
        if (supportStats.TryGetValue(type, out int num))
        {
            return num;
        }

        return 0;
    }

    public void AddEnemyKill(int enemyId)
    {
        if (enemyCount.ContainsKey(enemyId))
        {
            enemyCount[enemyId]++;
        }
        else
        {
            enemyCount[enemyId] = 1;
        }
    }

    public int GetKillCount(int enemyId)
    {
        if (enemyCount.TryGetValue(enemyId, out int num))
        {
            return num;
        }

        return 0;
    }

    #endregion

    // リザルト情報
    #region

    // ゲーム全体の統計データ
    public DataAllGame allData;

    // 現在のゲーム情報
    public DataGameStage currentStage;

    /// <summary>
    /// Begins a run by creating the record that the Add methods write into; all of them except
    /// AddKillCount, which checks for null, throw if this has not run yet.
    /// </summary>
    public void StartStage()
    {
        currentStage = new DataGameStage();
        stageClear = false;
    }

    /// <summary>
    /// Called from GetResultData; the steps below read currentStage, GM, CharaManager and the
    /// current stage values, so all must be set.
    /// </summary>
    public void EndStage()
    {
        // The score is computed first and decides the coin bonus. For example, a score of 10000 at
        // the 0.01 rate gives 100 bonus coins, which with 40 picked-up coins adds 140 to the
        // lifetime coin total.
        int finalScore = CalculateFinalScore();

        // 計算式: (スコア * レート) + 歩いて拾ったコイン
        int bonusCoin = CalculateBonusCoin(finalScore);
        int totalResultCoin = currentStage.getCoin + bonusCoin;

        allData.totalGetCoin += totalResultCoin; // ここにボーナス分を加算

        // ★コインマネージャーへ送る（ステージ外なので「待機中」扱い）
        SingletonMonoBehaviour<CoinManager>.Instance.AddCoinBonus(bonusCoin);

        // Adds GM's game time here, but the timer is only reset at the end of this method.
        allData.totalPlayTime += SingletonMonoBehaviour<GM>.Instance.GetGameTime;

        // Lifetime totals are plain sums of the run's counters.
        allData.totalKillEnemy += currentStage.killEnemy;
        allData.totalLevelUPCount += currentStage.levelUpCount;
        allData.totalDamage += currentStage.totalDamage;
        allData.totalExp += currentStage.getExp;
        allData.totalChargeAttackCount += currentStage.chargeAttackCount;
        allData.totalSupportCount += currentStage.supportCount;
        allData.totalChestCount += currentStage.chestCount;
        allData.totalObjCount += currentStage.objCount;

        allData.totalHitCount += currentStage.totalHitCount;
        allData.totalCriticalHitCount += currentStage.criticalHitCount;


        // --- ここから記録上書き ---
        if (currentStage.totalDamage > allData.bestTotalDamage) allData.bestTotalDamage = currentStage.totalDamage;
        // The best values below change only when the run value is strictly greater, so a tie keeps
        // the old record.
        if (currentStage.chargeLevel > allData.bestchargeLevel) allData.bestchargeLevel = currentStage.chargeLevel;

        // Dpsの系統
        float currentStageDps = currentStage.CurrentDps; // 現在のDPSと比較
        if (currentStageDps > allData.bestDps) allData.bestDps = currentStageDps;
        float currentMaxInstantDps = currentStage.maxInstantDps;
        if (currentMaxInstantDps > allData.bestMaxDps) allData.bestMaxDps = currentMaxInstantDps;

        if (currentStage.hitCount > allData.bestHitCount) allData.bestHitCount = currentStage.hitCount;
        if (currentStage.attackCount > allData.bestAttackCount) allData.bestAttackCount = currentStage.attackCount;
        if (currentStage.killEnemy > allData.runKillEnemy) allData.runKillEnemy = currentStage.killEnemy;
        if (currentStage.supportCount > allData.bestSupportCount) allData.bestSupportCount = currentStage.supportCount;
        if (currentStage.objCount > allData.bestObjCount) allData.bestObjCount = currentStage.objCount;
        if (currentStage.chargeAttackCount > allData.bestCharageCount) allData.bestCharageCount = currentStage.chargeAttackCount;

        // Critical rate and attack scale come from the character's current stats through
        // CharaManager, not from the run record.
        var baseAndGame = SingletonMonoBehaviour<CharaManager>.Instance.GetBaseAndGame();

        if (baseAndGame.criticalProbability > allData.bestCriticalRate) allData.bestCriticalRate = baseAndGame.criticalProbability;
        if (baseAndGame.attackScale > allData.bestAttackScale) allData.bestAttackScale = baseAndGame.attackScale;

        // 現時点でのボス討伐判定。内部でStageCleared == trueを付けるのでそれがある時だけ
        if (stageClear)
        {
            // ボス撃破時の処理（ステージ解放、BGM変更など）
            OnStageClear();
        }

        // ステージ終了時などにチェック (GameDataManager側で呼んでもいいですが、Manager単独でもOK)
        SingletonMonoBehaviour<AchievementManager>.Instance.OnQueryAchievementUpdate();

        // キャラの遊び方データを所持
        var data = GetCharacterData(SingletonMonoBehaviour<GM>.Instance.charaName);
        // If the character has no entry, a fresh object is filled in, but UpdateCharacterData
        // below stores it only when an entry already exists.
        if (data == null)
        {
            data = new CharacterPlayData();
        }
        // プレイ回数
        data.useCount++;
        // プレイ時間加算
        data.totalPlayTime += (int)SingletonMonoBehaviour<GM>.Instance.GetStageTime;
        // 最高チャージレベル
        if (data.maxChargeLv < currentStage.chargeLevel)
        {
            data.maxChargeLv = currentStage.chargeLevel;
        }
        // 総撃破数
        data.totalKillEnemy += currentStage.killEnemy;

        // ストーリーボス討伐したか
        if (stageClear)
        {
            // クリア回数
            data.clearCount++;

            // ストーリーボス撃破
            if (CurrentEdition == StageEdition.Cosmos && CurrentStageNum == 11)
            {
                // Marks the story boss only for a clear of Cosmos stage 11 made with this
                // character.
                data.storyBoss = true;
            }
        }

        // 保存した系統
        UpdateCharacterData(SingletonMonoBehaviour<GM>.Instance.charaName, data);
        // Resets GM's game time last, after the lifetime total has taken it.
        SingletonMonoBehaviour<GM>.Instance.SetGameTimeInit();
    }


    // プレイデータテキスト化
    public string GetAllData()
    {
        // Returns a placeholder when no lifetime data is loaded.
        if (allData == null)
            return "No Data";

        StringBuilder sb = new StringBuilder();

        // Showing the text also adds GM's game time to the lifetime play time and resets the
        // timer, so the shown total includes the current session.
        allData.totalPlayTime += SingletonMonoBehaviour<GM>.Instance.GetGameTime;
        SingletonMonoBehaviour<GM>.Instance.SetGameTimeInit();

        // Play time is counted in seconds. For 3725: 3725 / 3600 = 1 hour, (3725 % 3600) / 60 = 2
        // minutes and 3725 % 60 = 5 seconds, printed as 01:02:05.
        int hours = (int)allData.totalPlayTime / 3600;
        int minutes = (int)(allData.totalPlayTime % 3600) / 60;
        int seconds = (int)allData.totalPlayTime % 60;

        // One value per line with no labels, so whatever reads this string relies on this exact
        // order.
        sb.AppendLine($"{hours:00}:{minutes:00}:{seconds:00}");
        sb.AppendLine($"{allData.totalLevelUPCount:N0}");
        sb.AppendLine($"{allData.totalExp:N0}");
        sb.AppendLine($"{allData.totalGetCoin:N0}");
        sb.AppendLine($"{allData.totalUseCoin:N0}");
        sb.AppendLine($"{allData.totalKillEnemy:N0}");

        sb.AppendLine($"{allData.bestchargeLevel}");
        sb.AppendLine($"{allData.totalChargeAttackCount:N0}");
        sb.AppendLine($"{allData.totalSupportCount:N0}");
        sb.AppendLine($"{allData.totalChestCount:N0}");
        sb.AppendLine($"{allData.totalObjCount:N0}");
        sb.AppendLine($"{allData.totalDamage:N0}");
        sb.AppendLine($"{allData.bestTotalDamage:N0}");
        sb.AppendLine($"{allData.totalHitCount:N0}");
        sb.AppendLine($"{allData.totalCriticalHitCount:N0}");
        // P1 multiplies by 100 and shows one decimal, so a ratio of 0.1234 prints as about 12.3%.
        sb.AppendLine($"{allData.CriticalRate:P1}");

        sb.AppendLine($"{allData.bestDps:F1}");
        sb.AppendLine($"{allData.bestMaxDps:F1}");

        return sb.ToString();
    }

    // タイトルのスタットボタン情報
    public string GetResultData()
    {
        if (currentStage == null)
            return "No Data";

        StringBuilder sb = new StringBuilder();

        // Copies GM's stage time into the run record before formatting.
        currentStage.playTime = SingletonMonoBehaviour<GM>.Instance.GetStageTime;

        // Prints playTime / 60 and playTime % 60 as two two-digit fields, so 125 prints as 02:05.
        int hours = (int)currentStage.playTime / 60;
        int minutes = (int)currentStage.playTime % 60;

        sb.AppendLine($"{hours:00}:{minutes:00}");
        sb.AppendLine($"{currentStage.levelUpCount}");
        sb.AppendLine($"{currentStage.getExp}");
        sb.AppendLine($"{currentStage.getCoin}");
        sb.AppendLine($"{currentStage.chestCount}");
        sb.AppendLine($"{currentStage.objCount}");
        sb.AppendLine($"{currentStage.chargeLevel}");
        sb.AppendLine($"{currentStage.chargeAttackCount}");
        sb.AppendLine($"{currentStage.supportCount}");
        sb.AppendLine($"{currentStage.crystalHitCount}");
        sb.AppendLine($"{currentStage.crystalDamageTotal}");
        sb.AppendLine($"{currentStage.killEnemy}");
        sb.AppendLine($"{currentStage.totalHitCount}");
        sb.AppendLine($"{currentStage.totalDamage:N0}");
        sb.AppendLine($"{currentStage.criticalHitCount}");
        sb.AppendLine($"{currentStage.CriticalRate:P1}");

        // Dpsの計算方法はAdd用のDps計算メソッドを使うと良い
        sb.AppendLine($"{currentStage.CurrentDps:F1}");
        sb.AppendLine($"{currentStage.maxInstantDps:F1}");

        // ステージ終了時の統計加算処理を呼び出す
        EndStage();

        // The text is built before EndStage runs, so it shows the run before it is folded in; each
        // call runs EndStage again and adds the run to the lifetime totals again.
        return sb.ToString();
    }

    // リザルトページのスコアテキスト化
    public int CalculateFinalScore()
    {
        // No run record means a score of 0.
        if (currentStage == null) return 0;

        // Example with no clear, 100 kills, 10 level-ups, 2 chests, 200000 damage, 4 objects, 50
        // crystal damage and 3 supports: 500 + 500 + 2000 + 1000 + 200 - 100 + 300 = 4400 before
        // the multiplier. The result is clamped at 0 after multiplying.
        float score = 0;

        // === 乗算要素の計算 ===

        // 1. 難易度補正 (1.0, 2.0)
        float diffMultiplier = 1.0f;
        // The multiplier starts at 1.0 and adds 1 for Hard, 0.3 for Cosmos stage 11 and 0.2 once
        // the King clear flag is set, so Hard on stage 11 with that flag gives 2.5. Endless gets
        // no mode bonus.
        if (GetGameMode() == GameMode.Hard)
        {
            diffMultiplier += 1;
        }

        // 2. 最終ボスステージ補正
        if (CurrentEdition == StageEdition.Cosmos && CurrentStageNum == 11)
        {
            diffMultiplier += 0.3f;
        }

        // 4. 王国クリア
        if (CheckKingClear)
        {
            diffMultiplier += 0.2f;
        }

        // === 基礎スコア計算 ===
        // ステージクリアボーナス
        if (stageClear)
        {
            // A flat 3000 is added only when the run ended with stageClear set, and it is
            // multiplied along with the rest.
            score += 3000;
        }

        // 撃破スコア
        score += (currentStage.killEnemy * scorePerKill);
        // レベルアップスコア
        score += (currentStage.levelUpCount * scorePerLevel);
        // 宝箱スコア
        score += (currentStage.chestCount * scorePerChest);
        // 合計ダメージスコア
        score += (currentStage.totalDamage * scorePerDamage);
        // 木箱スコア
        score += (currentStage.objCount * scorePerobj);

        // クリスタルを壊している時間分ペナルティ
        score -= (currentStage.crystalDamageTotal * 2);

        // 仲間と協力したらスコア上昇
        score += (currentStage.supportCount * 100);

        // 最終計算（最低0点保証など）
        return Mathf.Max(0, (int)(score * diffMultiplier));
    }



    // ★ボーナスコイン計算
    private int CalculateBonusCoin(int score)
    {
        // ニャー割引だったらコインボーナスなし 
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Nekokan))
        {
            // The Nekokan effect removes only the bonus; the coins picked up are added separately
            // by the callers.
            return 0;
        }

        // The product is floored, so a score of 149 at the 0.01 rate gives 1 coin.
        float rawCoin = score * scoreToCoinRate;
        return Mathf.FloorToInt(rawCoin);
    }


    // スコアデータ
    public string GetScoreData()
    {
        StringBuilder sb = new StringBuilder();

        // Repeats EndStage's score and coin arithmetic without recording anything, so the shown
        // total matches what EndStage adds if nothing changes in between; currentStage must exist
        // because getCoin is read directly.
        int finalScore = CalculateFinalScore();
        // ボーナスコインを加味して表示
        int bonusCoin = CalculateBonusCoin(finalScore);
        int totalCoin = bonusCoin + currentStage.getCoin;

        sb.AppendLine($"{finalScore:N0}");
        sb.AppendLine($"{totalCoin:N0}");

        return sb.ToString();
    }

    // データを加算
    public void UseCoin(int num) { allData.totalUseCoin += num; 
    }
    /// <summary>
    /// Coins picked up during the run; EndStage adds them, together with the bonus, to the lifetime
    /// total.
    /// </summary>
    public void GetCurrentCoin(int num) { currentStage.getCoin += num; }
    /// <summary>
    /// Adds straight to the lifetime total, apart from the run's count.
    /// </summary>
    public void GetCoin(int num) { allData.totalGetCoin += num; }

    // 三属性になった
    public void AddTreeType()
    {
        gameSystem.threeTypeAttack = true;
    }

    public void AddHitCount(int num)
    {
        // Keeps the run's highest value rather than adding: passing 12 after 15 changes nothing.
        if (num <= currentStage.hitCount) return;

        currentStage.hitCount = num;
    }

    public void AddAttackCount(int num)
    {
        // Same maximum rule as AddHitCount.
        if (num <= currentStage.attackCount) return;

        currentStage.attackCount = num;
    }

    public void AddKillCount(int amount = 1)
    {
        // ステージ内データいじる
        if (currentStage == null)
            return;
        currentStage.killEnemy += amount;
    }

    // ダメージを数値で与えた場合(トゲとか)
    public void AddDamage(float damage, bool isCritical)
    {
        // Each call counts as one hit in totalHitCount besides adding its damage, and also passes
        // the amount to the run record's AddDamageInstant.
        currentStage.totalDamage += damage;
        currentStage.totalHitCount++;

        if (isCritical)
        {
            currentStage.criticalHitCount++;
        }

        currentStage.AddDamageInstant(damage);
    }

    // キャンディ
    public void AddCandy()
    {
        currentStage.candyCount++;
    }
    // レベルアップ
    public void AddLevelUP()
    {
        currentStage.levelUpCount++;
    }

    // 経験値
    public void AddGetExp(int num)
    {
        currentStage.getExp += num;
    }

    // 宝箱
    public void AddChestCount()
    {
        currentStage.chestCount++;
    }

    // 木箱
    public void AddObjCount()
    {
        currentStage.objCount++;
    }

    // チャージアタック回数
    public void AddChargeAttackCount()
    {
        currentStage.chargeAttackCount++;
    }

    // チャージレベルが記録上回ったか
    public void AddCharageLebel(int num)
    {
        // Keeps the highest charge level reached; an equal value simply writes the same number
        // again.
        if(currentStage.chargeLevel > num) return;

        this.currentStage.chargeLevel = num;
    }

    // サポート
    public void AddSupportCount()
    {
        currentStage.supportCount++;
    }

    // クリスタルヒット回数
    public void AddCrystalHitCount()
    {
        currentStage.crystalHitCount++;
    }

    // クリスタルのダメージ合計
    public void AddCrystalDamageTotal(int num)
    {
        // This total sets the score penalty of 2 points per unit and decides the no-damage
        // achievement on Cosmos stage 11.
        currentStage.crystalDamageTotal += num;
    }

    #endregion  
}
