/*
 * Asset for one edition: its shared display data, the edition value, and how many stages the
 * edition holds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StageEditionData", menuName = "GameData/StageEditionData")]
public class StageEditionData : ScriptableObject
{
    [Header("基本データ")]
    public DataInfoBase dataInfoBase;

    [Header("エディション")]
    public StageEdition stageEdition;
    [Header("エディションのステージ数")]
    public int stageCount;
}
