/*
 * One talk that TalkUI can queue: dataInfoBase.Name keys its read state, the condition fields gate
 * queueing, the lowest Priority plays first, and endRoll shows credits afterwards.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game/TalkDataSO", fileName = "TalkDataSO")]
public class TalkDataSO : ScriptableObject
{
    [Header("基本データ")]
    public DataInfoBase dataInfoBase;
    [Header("会話データ")]
    public TalkData talkData;
    [Header("発生条件")]
    public ConditionType conditionType;
    public StageEdition stageEdition;
    public ItemData targetItem;
    public int conditionValue = 0;
    [Header("優先度 (小さいほど先)")]
    public int Priority;
    [Header("エンドロール")]
    public bool endRoll;
}
