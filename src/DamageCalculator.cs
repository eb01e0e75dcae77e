/// <summary>
/// Damage multiplier of an attack attribute against a defending attribute.
/// </summary>
public static class DamageCalculator
{
    public static float GetMultiplier(AttackAttribute attack, AttackAttribute defense)
    {
        // The code holds no attribute damage table (AttributeRelation only answers yes or no), so every pair is neutral.
        return 1f;
    }
}
