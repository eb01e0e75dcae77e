/*
 * Buff definition asset holding its ID, kind, icon, debuff flag and base duration in seconds;
 * BuffManager calls ApplyEffect on add and RemoveEffect on removal.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewBuff", menuName = "Buff/Buff Effect")]
public class BuffEffect : ScriptableObject
{
    public EffectID effectID; // 重複防止用のユニークなID

    [Header("バフの種類")]
    public BuffType buffType;

    [Header("UI設定")]
    public Sprite icon;        // UIに表示するアイコン
    public bool isDebuff;      // スピードダウンなどの場合はtrue

    [Header("効果設定")]
    public float duration = 10f;

    public void ApplyEffect(GameObject target)
    {
    }

    public void RemoveEffect(GameObject target)
    {
    }
}
