/*
 * Asset for one stage: its shared display data, its edition, and the prefab handed to the game
 * start when the stage is chosen.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StageDataInfo", menuName = "GameData/StageDataInfo")]
public class StageDataInfo : ScriptableObject
{
    [Header("基本データ")]
    public DataInfoBase dataInfoBase;

    [Header("エディション")]
    public StageEdition stageEdition;
    [Header("生成するプレハブ")]
    public GameObject insPrefab;
}
