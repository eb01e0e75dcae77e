/*
 * Saves and restores persistent game state through QuickSave: SaveAll collects one object per
 * subsystem from each manager singleton and writes them under fixed string keys into one
 * AES-encrypted, Gzip-compressed root, and LoadAll opens that root and hands each key that exists
 * to the matching manager's LoadFrom method. Key strings and value types must match one to one on
 * both sides, and when no root exists LoadAll starts a new game instead.
 */
using System.Collections.Generic;
using CI.QuickSave;
using UnityEngine;

/// <summary>
/// Stage progress as three lists, built and read back by GameDataManager for the normal, hard and
/// endless stage keys.
/// </summary>
public class StageSaveData
{
    public List<StageEdition> editions;
    public List<int> floors;
    public List<int> clearCounts;
}

public class SaveLoadManager : SingletonMonoBehaviour<SaveLoadManager>
{
    
    /// <summary>
    /// Root name shared by writer and reader; renaming it makes RootExists false for old saves, so
    /// LoadAll treats them as a new game.
    /// </summary>
    private const string SAVE_ROOT_NAME = "SaveData";
    /// <summary>
    /// Encryption password used by both settings objects; a save can only be read with the same
    /// value it was written with.
    /// </summary>
    private const string SAVE_PASSWORD = "SAVE_PASSWORD_PLACEHOLDER"; 

    //保存
    public void SaveAll()
    {
        // 2. QuickSaveWriterで保存処理
        var settings = new QuickSaveSettings
        {
            SecurityMode = SecurityMode.Aes,
            Password = SAVE_PASSWORD,
            CompressionMode = CompressionMode.Gzip,
        };

        // Each manager here is reached through its Instance, which is null when no such component
        // is in the scene, so a missing manager throws before Commit and nothing is written.
        var gameData = GameDataManager.Instance;
        // Each Write stores one subsystem under a key that LoadAll must repeat exactly, case
        // included (candyFlags versus CrystalStats); the writes are collected and the final Commit
        // stores them.
        QuickSaveWriter.Create(SAVE_ROOT_NAME, settings)  
            .Write("systemData", GM.Instance.SystemDataToSaveData())
            .Write("gameSystem", gameData.GameSystemToSaveData())
            .Write("charaName", gameData.CharacterDataDictToSaveData())
            .Write("secretSave", gameData.SecretSaveToSaveData())
            .Write("stageData", gameData.StageToSaveData())//難易度別にキーを変える
            .Write("hardStageData", gameData.HardStageToSaveData())
            .Write("endlessStageData", gameData.EndlessStageToSaveData())
            .Write("gameTitle", gameData.GameTitleStatToSaveData())
            .Write("storyProgress",gameData.StoryProgressToSaveData())
            .Write("candyFlags",gameData.CandyFlagsToSaveData())
            .Write("itemStats",gameData.ItemStatsToSaveData())
            .Write("CrystalStats",gameData.CrystalStatsToSaveData())
            .Write("SupportStats",gameData.SupportStatsToSaveData())
            .Write("EnemyCount",gameData.EnemyCountToSaveData())
            .Write("AllData", gameData.AllDataToSaveData())
            .Write("AchievementMap",AchievementManager.Instance.AchievementMapToSaveData())
            .Write("Coin",CoinManager.Instance.CoinToSaveData())
            .Write("CandyAmounts",CandyManager.Instance.CandyAmountsToSaveData())
            .Write("CrystalUnlock",CrystalManager.Instance.CrystalUnlockToSaveData())
            .Write("MaidoShop",MaidoShopManager.Instance.MaidoShopToSaveData())
            .Write("Shop",ShopManager.Instance.ShopToSaveData())
            .Write("SlimeShop",SlimeShopManager.Instance.SlimeShopToSaveData())
            .Write("ActionShop",ActionShopManager.Instance.ActionItemToSaveData())
            .Write("Inventory",LevelUPItemManager.Instance.InventoryToSaveData())
            .Write("StartData",StartManager.Instance.StartDataSaveData())
            .Write("SupportData",SupportManager.Instance.SupportSaveData())
            .Write("CharaUnlock", CharaUnlockManager.Instance.CharaUnlockToSaveData())
            .Write("NPCManager",NPCManager.Instance.NPCManagerToSaveData())
            .Write("CharaManager",CharaManager.Instance.CharaManagerToSaveData())
            .Commit();
    }

    //復帰
    public void LoadAll()
    {
        // Must match the settings in SaveAll exactly, or the stored root cannot be decrypted and
        // decompressed.
        var settings = new QuickSaveSettings
        {
            SecurityMode = SecurityMode.Aes,
            Password = SAVE_PASSWORD, 
            CompressionMode = CompressionMode.Gzip
        };

        // With no save, only bought items and achievements are initialized and the method returns;
        // every other manager keeps whatever state it already has.
        if (!QuickSaveBase.RootExists(SAVE_ROOT_NAME))
        {
            Debug.Log("セーブデータが見つかりません。新しいゲームを開始します。");
            ActionShopManager.Instance.InitializeBoughtItems();
            AchievementManager.Instance.InitializeAchievements();
            return;
        }

        var reader = QuickSaveReader.Create(SAVE_ROOT_NAME, settings);

        // SystemData
        if (reader.Exists("systemData"))
        {
            // Each key is read only if present, so a save written without some key still loads,
            // leaving that subsystem unchanged.
            GM.Instance.SystemDataLoadFrom(
                reader.Read<SaveData>("systemData"));
        }

        // Cached once; every GameDataManager key below goes through it.
        var gameData = GameDataManager.Instance;

        // GameSystem (ステージ他)
        if (reader.Exists("gameSystem"))
        {
            gameData.GameSystemLoadFrom(reader.Read<SaveData>("gameSystem"));
        }

        // キャラデータ
        if (reader.Exists("charaName"))
        {
            gameData.CharacterDataDictLoadFrom(reader.Read<SaveData>("charaName"));
        }

        // シークレット & 難易度解放状態
        if (reader.Exists("secretSave"))
        {
            gameData.SecretSaveLoadFrom(reader.Read<SaveData>("secretSave"));
        }

        // The three stage keys are read as StageSaveData rather than SaveData, matching what the
        // stage ToSaveData methods write.
        if (reader.Exists("stageData"))
        {
            StageSaveData data = reader.Read<StageSaveData>("stageData");
            gameData.StageLoadFrom(data);
        }
        if (reader.Exists("hardStageData"))
        {
            StageSaveData data = reader.Read<StageSaveData>("hardStageData");
            gameData.HardStageLoadFrom(data);
        }
        if (reader.Exists("endlessStageData"))
        {
            StageSaveData data = reader.Read<StageSaveData>("endlessStageData");
            gameData.EndlessStageLoadFrom(data);
        }
        if (reader.Exists("gameTitle"))
        {
            gameData.GameTitleStatLoadFrom(reader.Read<SaveData>("gameTitle"));
        }
        if (reader.Exists("storyProgress"))
        {
            gameData.StoryProgressLoadFrom(reader.Read<SaveData>("storyProgress"));
        }
        if (reader.Exists("candyFlags"))
        {
            gameData.CandyFlagsLoadFrom(reader.Read<SaveData>("candyFlags"));
        }
        if (reader.Exists("itemStats"))
        {
            gameData.ItemStatsLoadFrom(reader.Read<SaveData>("itemStats"));
        }
        if (reader.Exists("CrystalStats"))
        {
            gameData.CrystalStatsLoadFrom(reader.Read<SaveData>("CrystalStats"));
        }
        if (reader.Exists("SupportStats"))
        {
            gameData.SupportStatsLoadFrom(reader.Read<SaveData>("SupportStats"));
        }
        if (reader.Exists("EnemyCount"))
        {
            gameData.EnemyCountLoadFrom(reader.Read<SaveData>("EnemyCount"));
        }

        if (reader.Exists("AllData"))
        {
            gameData.AllDataLoadFrom(reader.Read<SaveData>("AllData"));
        }
        // From here on each key goes to a different manager singleton, each fetched through
        // Instance at the time of the call.
        if (reader.Exists("AchievementMap"))
        {
            AchievementManager.Instance.AchievementMapLoadFrom(reader.Read<SaveData>("AchievementMap"));
        }
        if (reader.Exists("Coin"))
        {
            CoinManager.Instance.CoinLoadFrom(reader.Read<SaveData>("Coin"));
        }
        if (reader.Exists("CandyAmounts"))
        {
            CandyManager.Instance.CandyAmountsLoadFrom(reader.Read<SaveData>("CandyAmounts"));
        }
        // These braceless ifs guard only the single call that follows each check.
        if (reader.Exists("CrystalUnlock"))
            CrystalManager.Instance.CrystalUnlockLoadFrom(
                reader.Read<SaveData>("CrystalUnlock"));
        if (reader.Exists("MaidoShop"))
            MaidoShopManager.Instance.MaidoShopLoadFrom(
                reader.Read<SaveData>("MaidoShop"));
        if (reader.Exists("Shop"))
            ShopManager.Instance.ShopLoadFrom(reader.Read<SaveData>("Shop"));
        if (reader.Exists("SlimeShop"))
            SlimeShopManager.Instance.SlimeShopLoadFrom(
                reader.Read<SaveData>("SlimeShop"));
        // On a new game InitializeBoughtItems runs instead of this load.
        if (reader.Exists("ActionShop"))
            ActionShopManager.Instance.ActionItemLoadFrom(
                reader.Read<SaveData>("ActionShop"));
        if (reader.Exists("Inventory"))
            LevelUPItemManager.Instance.InventoryLoadFrom(
                reader.Read<SaveData>("Inventory"));
        if(reader.Exists("StartData"))
            StartManager.Instance.StartDataFrom(
                reader.Read<SaveData>("StartData"));
        if (reader.Exists("SupportData"))
        {
            SupportManager.Instance.SupportLoadFrom(reader.Read<SaveData>("SupportData"));
        }

        if (reader.Exists("CharaUnlock"))
        {
            CharaUnlockManager.Instance.CharaUnlockLoadFrom(reader.Read<SaveData>("CharaUnlock"));
        }

        if (reader.Exists("NPCManager"))
        {
            NPCManager.Instance.NPCManagerLoadFrom(reader.Read<SaveData>("NPCManager"));
        }

        if (reader.Exists("CharaManager"))
        {
            // CharaManager is read last, as it is written last in SaveAll.
            CharaManager.Instance.CharaManagerLoadFrom(reader.Read<SaveData>("CharaManager"));
        }
    }
}
