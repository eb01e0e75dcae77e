/// <summary>
/// Level and experience of one equipped item during a run; LevelUPItemManager replaces it with a
/// new one to reset the item.
/// </summary>
public class ItemLevelData
{
    // 最初の必要経験値（レベル毎に itemLevelUPData.multiplier 倍）。調整はここかデータ側で行う。
    private const float BASE_REQUIRED_EXP = 100f;

    public int currentLevel;
    public float currentExp;
    public float requiredExp;

    public ItemLevelData(ItemData item)
    {
        // レベルは1から（アイテム無しのレベルも1として扱われる）
        currentLevel = 1;
        currentExp = 0f;
        requiredExp = BASE_REQUIRED_EXP;
    }
}
