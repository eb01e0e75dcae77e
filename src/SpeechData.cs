/*
 * Data for one speech line: Japanese and English text, a weight from 1 to 100, the animation to
 * play and a list of stat conditions. Each condition names a stat type, an item, a stage edition
 * and number, and a target value.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpeechStatModifier
{
    public SpeechStatType statType;

    [Header("アイテム指定 (TargetItemLevel用)")]
    public ItemData targetItem;

    [Header("クリア用のエディション")]
    public StageEdition stageEdition;
    public int stageNum;

    [Header("目標値")]
    public float requiredValue;
}

[CreateAssetMenu(menuName = "SpeechData", fileName = "SpeechData")]
public class SpeechData : ScriptableObject
{
    [Multiline] public string jpText;
    [Multiline] public string engText;

    [RangeAttribute(1, 100)] public int weight = 10;

    [Header("アニメの名前")]
    public SpeechName speechName;

    [Header("達成する実績の項目、複数ある")]
    public List<SpeechStatModifier> stats;

    /// <summary>
    /// Picks the language from GM's system data each time it is read.
    /// </summary>
    public string GetText => SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? jpText : engText;
}
