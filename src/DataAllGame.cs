/// <summary>
/// Lifetime totals and best-single-run records for the whole game, serialized as one save record.
/// Fields named total accumulate across runs; fields named best or run hold the highest value seen
/// in one run.
/// </summary>
[System.Serializable]
public class DataAllGame
{
    // 플레이 타임 
    public float totalPlayTime;
    // 레벨업 카운트 
    public int totalLevelUPCount;

    // 득응 경험치 총합
    public int totalExp;
    // 획득 골드 총합
    public int totalGetCoin;
    // 소모한 골드 총합
    public int totalUseCoin;

    // 처리한 적 수 
    public int totalKillEnemy;
    // 처리한 적 수 최고기록 (한판에서)
    public int runKillEnemy;

    // 기본 공격 총 횟수 
    public int totalChargeAttackCount;
    // 기본 공격 충전 횟수 최고기록  (한판에서)
    public int bestCharageCount;
    // 기본 공격 충전 레벨 최고기록  (한판에서)
    public int bestchargeLevel;

    // 한판에서 보조무기 교체횟수 (총합)
    public int totalSupportCount;
    // 한판에서 보조무기 교체횟수 최고기록 (한판에서)
    public int bestSupportCount;

    //상자 획득 수 (총합)
    public int totalChestCount;
    //얻은 오브젝트 수 (총합)
    public int totalObjCount;
    //얻은 오브젝트 수 최고기록 (한판에서)
    public int bestObjCount;

    // 최고 DPS
    public float bestDps;
    //동시 최대 DPS 
    public float bestMaxDps;

    //피해 총량 (총합)
    public float totalDamage;
    //피해 총량 최고기록 (한판에서)
    public float bestTotalDamage;

    //명중 총합 (총합)
    public int totalHitCount;
    //치명타 총합 (총합)
    public int totalCriticalHitCount;
    //명중 최고기록 (한판에서)
    public int bestHitCount;
    //공격수 최고기록 (한판에서)
    public int bestAttackCount;
    //치명타율 최고기록 (한판에서)
    public float bestCriticalRate;

    //배율 최고기록 (한판에서)
    public float bestAttackScale;

    /// <summary>
    /// Derived on read and not serialized as a field. Guarded so a save with zero hits yields 0
    /// instead of NaN. Example: 30 critical hits out of 120 hits gives 0.25.
    /// </summary>
    public float CriticalRate => totalHitCount > 0 ? totalCriticalHitCount / (float)totalHitCount : 0f;
}
