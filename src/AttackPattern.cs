/*
 * Serializable set of attack stats that AttackManager reads when firing and that LevelUpdateAtMane
 * overwrites with the character's final stats.
 */
using UnityEngine;
using static DataEnum;

[System.Serializable]
public class AttackPattern {
    [Header("弾のプレハブ")]
    public PlayerAttack projectilePrefab;
    [Header("攻撃間隔(秒)")]
    public float cooldown = 0.5f;
    [Header("弾速")]
    public float speed = 10f;
    [Header("威力")]
    public float power = 10f;
    [Header("攻撃の数")]
    public int attackCount = 1;
    [Header("ヒット数")]
    public int hitCount = 1;
    [Header("攻撃のサイズ")]
    public float attackScale;
    [Header("チャージの速度")]
    public float chargeSpeed;
    [Header("属性")]
    public AttackAttribute attribute;
    [Header("クリティカル")]
    public float criticalProbability = 1;
    public float criticalPower = 1.5f;
}
