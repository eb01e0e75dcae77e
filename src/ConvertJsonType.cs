/*
 * Declares EffectID, which names buff and debuff items, items an enemy gets when debuffed, several
 * item groups and stage effects. It also declares BuffSetting, a serializable pairing of one
 * EffectID with a BuffEffect.
 */
using CI.QuickSave.Core.Converters;
using UnityEngine;

public enum EffectID
{
    /// <summary>
    /// None is -1, so XXXSpeedUp takes 0 and later entries count up from it. Inserting an entry
    /// shifts the number of every later one, so data stored by number would then name a different
    /// entry.
    /// </summary>
    None   = -1,
    
    //バフ・デバフ使用アイテム
    XXXSpeedUp,
    XXXAttackBoost,
    CandyBlue,
    CandyRed,
    CandyGold,
    HeartStar,
    //敵側がデバフ時になるアイテム
    De_Fire,
    De_Ice,
    De_Thunder,
    De_Poison,
    De_Stun,
    De_Dark,
    De_Smoke,
    
    //海賊の島専用アイテム
    Kou,
    Sae,
    Gacchan,
    De_Panic,
    Kei,
    Shion,
    Shishyo,
    Moka,
    //スライムスキン専用アイテム
    Zabuton,
    HANYABI,
    //スキンレア要素アイテム
    Nekokan,
    CatNail,
    CatTower,
    OshiCat,
    YoungMasterCat,
    //ステージ効果
    StageIce,
    StageFire,
    StageDark,
    StageNoNormal,
    StageNoCharge,
    StageSpeedUP
    
    
}

/// <summary>
/// Marked serializable so Unity can store it in serialized fields and lists.
/// </summary>
[System.Serializable]
public struct BuffSetting
{
    public EffectID effectID;
    public BuffEffect effect;
}
