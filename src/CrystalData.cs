/*
 * Designer-made asset describing one crystal: shared info, type, the prefab to spawn, its icon and
 * the in-game HP, 100 by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CrystalData", menuName = "Game/Crystal Data")]
public class CrystalData : ScriptableObject
{
    [Header("基本情報")] public DataInfoBase dataInfoBase;
    [Header("タイプ")] public CrystalType crystalType;
    [Header("生成するプレハブ")] public GameObject insObj;
    [Header("アイコン")] public Sprite icon;
    [Header("ゲームでのデータ")] public int HP = 100;
}
