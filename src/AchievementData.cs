/*
 * Serializable achievement definitions: each asset holds an ID, display info, a reward amount, a
 * color and a kind, plus a list of conditions. Each condition pairs a stat type with an optional
 * target item, a stage edition and number, and the value to reach.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AchievementStatModifier
{
    public AchievementStatType statType;
    [Header("アイテム指定 (TargetItemLevel用)")]
    public ItemData targetItem;

    [Header("クリア用のエディション")]
    public StageEdition stageEdition;
    public int stageNum;

    [Header("目標値")]
    public float requiredValue;
}

[CreateAssetMenu(fileName = "Achievement_", menuName = "Game/Achievement Data", order = 1)]
public class AchievementData : ScriptableObject
{
    [Header("実績定義")]
    public string AchievementID;

    [Header("基本情報")]
    public DataInfoBase dataInfoBase;

    [Header("報酬設定")]
    public int RewardAmount;

    [Header("色分け")]
    public Color color;

    [Header("実績の種類 --- RUN、累計、アンロック")]
    public AchievementType achievementType;

    [Header("達成する実績の項目、複数ある")]
    public List<AchievementStatModifier> stats;
}
