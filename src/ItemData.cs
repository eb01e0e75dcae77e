/*
 * Defines an item asset, set in the inspector: display info, ID, tier, coin price, tags, stats
 * scaled by level, experience growth per level and support additions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ItemData", menuName = "Game/Item Data")]
public class ItemData : ScriptableObject
{
    [Header("基本情報")] public DataInfoBase dataInfoBase;
    /// <summary>
    /// Preset and save key (LevelUPItemManager presets, ActionShopManager bought state, itemStats).
    /// </summary>
    [Header("ID")] public string itemID;
    /// <summary>
    /// The header gives tiers 1 to 4; the field itself accepts any int.
    /// </summary>
    [Header("ティア 1～4")] public int tier;
    [Header("購入に必要なコイン")] public int coinCount;
    [Header("タグ")] public ItemTag tags;
    [Header("ステータス（レベル倍）")] public List<StatModifier> stats = new List<StatModifier>();
    /// <summary>
    /// Both helper objects are created inline, so a freshly made asset starts with their defaults,
    /// such as a multiplier of 1.5.
    /// </summary>
    [Header("レベルアップ")] public ItemLevelUPData itemLevelUPData = new ItemLevelUPData();
    [Header("サポート警戒度")] public ItemLevelUPSupportData itemLevelUPSupportData = new ItemLevelUPSupportData();
}

[Serializable]
public class ItemLevelUPData
{
    // レベルアップ毎に必要経験値に掛ける倍率（1.0で一定）
    public float multiplier = 1.5f;
}

[Serializable]
public class ItemLevelUPSupportData
{
    // サポートに必要な撃破数の追加分
    public int itemCount;
    // サポートの待ち時間の追加分（秒）
    public float itemCountTime;
}
