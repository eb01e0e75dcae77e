/*
 * Plain container that QuickSave serializes for most keys in SaveLoadManager: map-like state is
 * stored as pairs of Keys and Values lists, where entry i of a Keys list belongs with entry i of
 * its Values list, so both lists of a pair must keep the same length and order.
 */
using System.Collections.Generic;
using UnityEngine;
using CI.QuickSave;
using CI.QuickSave.Core.Storage;
using DG.Tweening;
using UnityEngine.Serialization;

public class SaveData
{
    /// <summary>
    /// systemData and gameSystem are nested objects stored whole.
    /// </summary>
    public SystemData systemData;
    public GameSystem gameSystem;
    
    //キャラデータ
    //mapとかは保存できないので、path.Zipして保存する。
    public List<CharaName> charaNameKeys;
    /// <summary>
    /// Index i holds the data for charaNameKeys[i].
    /// </summary>
    public List<CharacterPlayData> charaNameValues;

    //シークレット開放状態
    public List<string> secretSaveKeys;
    public List<bool> secretSaveValues;
    
    //難易度解放状態
    public string nowTitle;
    
    public List<string> storyProgressKeys;
    public List<bool> storyProgressValues;

  
    public List<CandyType> candyFlagsKeys;
    public List<bool> candyFlagsValues;
    
    public List<string> itemStatsKeys;
    public List<float> itemStatsValues;
    public List<CrystalType> crystalStatsKeys;
    public List<int> crystalStatsValues;
    public List<SupportCharacter> supportStatsKeys;
    public List<int> supportStatsValues;
    public List<int> enemyCountKeys;
    public List<int> enemyCountValues;

    /// <summary>
    /// allData is stored as one object rather than split into key and value lists.
    /// </summary>
    public DataAllGame allData;

    public List<string> achievementMapKeys;
    /// <summary>
    /// Achievement states, matched by index to achievementMapKeys.
    /// </summary>
    public List<AchievementState> achievementMapValues;
    
    //セーブデータに必要なもの
    public int coinCount;
    
    public List<CandyType> candyAmountsKeys;
    public List<int> candyAmountsValues;
    
    
    public List<CrystalType> crystalUnlockedKeys;
    public List<bool> crystalUnlockedValues;
    public CrystalType currentCrystal;
    public int hpUpgradePercent;
    
    public List<string> MaidoPurchaseKeys;
    public List<MaidoPurchaseData> MaidoPurchaseValues;
    
    public List<string> shopPurchaseKeys;
    public List<ShopPurchaseData> shopPurchaseValues;
    
    public List<string> slimeShopPurchaseKeys;
    public List<SlimeShopPurchaseData> slimeShopPurchaseValues;
    
    public List<string> boughtItemsKeys;
    public List<bool> boughtItemsValues;
    
    //インベントリ
    public List<string> itemIDs;
    public List<string> preset0;
    public List<string> preset1;
    public List<string> preset2;
    /// <summary>
    /// presetNum and inventoryMax are single ints stored next to the item and preset lists.
    /// </summary>
    public int presetNum;
    public int inventoryMax;

    
    //アイテム
    public List<string> startExpKeys;
    public List<int> startExpValues;
    /// <summary>
    /// ownedBuffs is a plain list with no matching values list.
    /// </summary>
    public List<EffectID> ownedBuffs;
    
    //支援キャラ
    public SupportCharacter nowChara;
    public List<SupportCharacter> supportUnlockedKeys;
    public List<bool> supportUnlockedValues;

    //スライム解放状態
    public List<CharaName> charaUnlockKeys;
    public List<bool> charaUnlockValues;

    //スライム状態
    public PlusData baseData { get; set; }
    public OtherData otherData { get; set; }
    public SlimePlusData slimePlusData { get; set; }
    public CharaName currentCharaName;
    public bool maidoCat;
    public int currentColorIndex;
    
    //NPC状態
    public List<string> titleUnlockMapKeys;
    public List<bool> titleUnlockMapValues;
}
