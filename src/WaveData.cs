/*
 * Describes one wave as a list of spawn groups, which WaveManager starts together. Each group sets
 * which enemies appear, how they are placed and picked, their timing, any cut-in, message or
 * story, and the modifiers passed on to each enemy's initialisation.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewWave", menuName = "TD/Wave Data")]
public class WaveData : ScriptableObject
{
    public List<SpawnGroup> spawnGroups;

    [System.Serializable]
    public class SpawnGroup
    {
        public string note;

        [Header("敵データ 割合もここで")]
        public EnemyData[] enemyType;

        [Header("生成のパターン")]
        public EnemyInsPattern enemyInsPattern;

        [Header("ランダムで生成するか、順番か")]
        public bool insRandom;

        /// <summary>
        /// Used only when insRandom is set; otherwise each entry of enemyType spawns once, in
        /// order.
        /// </summary>
        [Header("生成数")]
        public int count;

        [Header("開始時の待ち時間")]
        public float startDelay;

        [Header("生成間隔")]
        public float interval;

        /// <summary>
        /// With a story set, true plays it before spawning and false plays it after the last spawn.
        /// </summary>
        public bool startStory = false;

        [Header("カットインを入れるとき")]
        public CutInData cutInData;

        [Header("メッセージ")]
        public SideMessageData sideMessageData;

        [Header("ボスラッシュの時、中ボスは演出をしないからチェックと入れる")]
        public bool bossRush;

        [Header("HPを増やす。ボスだけでなく雑魚も可能 +%")]
        public float bossHPMul;
        [Header("個体差 --- 特殊生成の場合などは個体差をなくして合わせる")]
        public bool gap = true;

        [Header("カプセルのとき、HPを設定する")]
        public float capsuleHP = 2000;

        [Header("RGBの強化")]
        public RGBPowerUP rGBPowerUP;

        [Header("ストーリー --- ないときはなし")]
        public string story = "";
    }
}
