/*
 * Asset that ties a title ID to its display info, stat type, and the achievement whose claim makes
 * the title available.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "GameTitleData", menuName = "Game/GameTitleData")]
public class GameTitleData : ScriptableObject
{
    [Header("タイトルID")]
    public string titleID;

    [Header("基本情報")]
    public DataInfoBase dataInfoBase;

    [Header("称号")]
    public GameTitleStatType statType;

    [Header("取得しているかの実績")]
    public AchievementData achievementData;
}
