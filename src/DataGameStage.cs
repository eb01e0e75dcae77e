/*
 * Serializable per-stage statistics record. Most fields are counters filled by other code; it also
 * derives a critical rate and an average DPS, and keeps a sliding one-second damage window for
 * instant DPS and its peak. Both derived properties return 0 rather than dividing by zero.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DataGameStage
{
    public int levelUpCount;
    public int getExp;

    public int getCoin;
    public int killEnemy; // 撃破
    public int chestCount; // 宝箱
    public int objCount; // 破壊オブジェクト

    public int chargeAttackCount; // チャージアタック回数
    public int chargeLevel; // チャージレベル到達回数

    public int supportCount; // サポート回数

    public int crystalHitCount;
    public int crystalDamageTotal;
 
    public float playTime; // 秒（ステージ滞在時間）

    public int totalHitCount;
    public int criticalHitCount;
    public float totalDamage;
    /// <summary>
    /// Example: 40 hits with 10 crits gives 0.25; with no hits it is 0.
    /// </summary>
    public float CriticalRate =>
    totalHitCount > 0 ? (float)criticalHitCount / totalHitCount : 0f;


    /// <summary>
    /// Average over the whole stay: 3000 damage over 60 seconds gives 50.
    /// </summary>
    public float CurrentDps =>
    playTime > 0 ? totalDamage / playTime : 0f;


    public int candyCount; // お菓子食った数

    public int hitCount;   // 敵に入ったダメージ回数
    public int attackCount;// 敵に入ったダメージ回数
    public float instantDps; // リアルタイムDPS
    /// <summary>
    /// High-water mark of instantDps; nothing in this class resets it.
    /// </summary>
    public float maxInstantDps; // 最大・最多ダメ
    // 直近1秒のダメージログ
    private Queue<(float time, float dmg)> damageLog
        = new Queue<(float, float)>();

    /// <summary>
    /// 秒間ダメージ更新（before/exact 確定時に呼び出す）
    /// </summary>
    public void AddDamageInstant(float damage)
    {
        // UnityEngine.Time.time is scaled time, so entries do not age while timeScale is 0.
        float now = UnityEngine.Time.time;

        // 現在のダメージをキューに記録
        damageLog.Enqueue((now, damage));

        // 1秒より古いダメージを削除
        while (damageLog.Count > 0 &&
               now - damageLog.Peek().time > 1f)
        {
            // Only entries more than one second old are dropped; one exactly one second old stays.
            // Example: hits of 50 at 0.0, 30 at 0.6 and 20 at 1.2 leave, at 1.2, the last two, so
            // the window sums to 50.
            damageLog.Dequeue();
        }

        // 1秒間の合計ダメージ = DPS
        float sum = 0f;
        foreach (var d in damageLog)
        {
            sum += d.dmg;
        }

        // Updated only when damage arrives, so between hits it keeps its last value instead of
        // falling toward zero.
        instantDps = sum;

        if (instantDps > maxInstantDps)
            maxInstantDps = instantDps;
    }
}
