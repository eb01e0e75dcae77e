/*
 * Runs a stage's enemy waves. StageInit places the crystal, picks the stage asset by game mode and
 * starts ProcessStage, which plays the waves in turn. RunWave starts every spawn group of a wave
 * at once, and each group waits, shows its presentation and spawns enemies placed by GetInsPos and
 * SpawnEnemy. Outside Normal mode, HardEffect may put a start debuff on the player, and in Endless
 * mode the stage restarts after its last wave, alternating the normal and hard assets. The shared
 * IsPaused flag, set when a story opens and cleared by EndStory, holds back spawning in every
 * group.
 */
using ZALLEVEX;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static WaveData;

public class WaveManager : MonoBehaviour
{
    [Header("Settings")]
    private StageData setStageSata;
    public StageData currentStage;
    public StageData hardStage;
    /// <summary>
    /// One-based index of the wave in progress, 0 before the first wave starts. It is also passed
    /// to every spawned enemy.
    /// </summary>
    public int GetCurrentWave { get { return currentWaveIndex; } }
    /// <summary>
    /// Number of finished Endless loops; its parity picks the stage asset for the next loop.
    /// </summary>
    public int loopCount { get; private set; }

    [Header("ステージの属性")]
    public StageAttribute stageAttribute;

    [Header("敵の生成位置")]
    [SerializeField] private Transform mainPoints;
    [SerializeField] private Transform startPos;
    [SerializeField] private Transform startPos2;
    [SerializeField] private Transform leftLint;
    [SerializeField] private Transform rightLine;

    [Header("クリスタルの位置")]
    [SerializeField] Transform crystalPoints;

    /// <summary>
    /// None turns HardEffect off entirely.
    /// </summary>
    [Header("スタートデバフ")]
    [SerializeField] EffectID startDebuff = EffectID.None;

    Animator magicAnime;

    StageManager stageManager;
    int currentWaveIndex;

    /// <summary>
    /// Shared by all group coroutines. While it is true, none of them spawns and their interval
    /// timers stop.
    /// </summary>
    bool IsPaused;

    /// <summary>
    /// Registers with StageManager and caches the magic animator. The coroutines started by
    /// StageInit rely on these fields, so this must have run first.
    /// </summary>
    void Start()
    {
        stageManager = StageManager.Instance;
        stageManager.waveManager = this;
        CharaManager.Instance.stageAttribute = stageAttribute;
        magicAnime = StartManager.Instance.GetMagic;
    }

    public void StageInit()
    {
        loopCount = 0;
        ItemManager.Instance.SetLoopCount(loopCount);
        SingletonMonoBehaviour<StageManager>.Instance.HideLoop();
        // The current crystal's prefab is placed at crystalPoints under this object. GM only
        // learns of it when it carries a Crystal component.
        GameObject cry = Instantiate(SingletonMonoBehaviour<CrystalManager>.Instance.GetCrystalData(SingletonMonoBehaviour<CrystalManager>.Instance.GetCurrentCrystal).insObj,
                            crystalPoints.position, Quaternion.identity, transform);
        if (cry.TryGetComponent(out Crystal c))
        {
            c.CrystalInit();
            SingletonMonoBehaviour<GM>.Instance.crystal = c.transform;
        }

        // Normal and Endless (its first loop is even) play currentStage.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() != GameMode.Hard)
        {
            setStageSata = currentStage;
        }

        // Hard falls back to currentStage when no hard stage is set.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Hard)
        {
            if (hardStage != null)
            {
                setStageSata = hardStage;
            }
            else
            {
                setStageSata = currentStage;
            }
        }

        // The first pass starts here in every mode. Endless then shows its loop display, and only
        // Normal skips the start debuff.
        StartCoroutine(ProcessStage());

        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Endless)
        {
            SingletonMonoBehaviour<StageManager>.Instance.SetLoop();
        }

        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Normal)
        {
            return;
        }

        StartCoroutine(HardEffect(startDebuff));
    }

    /// <summary>
    /// Reports Clear or GameOver and, when it does, also hides the magic animation. Unlike
    /// CheckGameEnd, it ignores ResultGameOver.
    /// </summary>
    bool CheckState()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Clear ||
            SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.GameOver)
        {
            magicAnime.gameObject.SetActive(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs on real time, so a zero timeScale does not stall it. The sequence is 2.2 s, the magic
    /// animation, 3 s, the debuff attempt, and on failure the miss animation and cut-in, then 1 s
    /// before hiding the animation. A Clear or GameOver at any check ends it early.
    /// </summary>
    public IEnumerator HardEffect(EffectID setDeBuff)
    {
        if (setDeBuff == EffectID.None)
        {
            yield break;
        }

        if (CheckState())
        {
            yield break;
        }

        yield return new WaitForSecondsRealtime(2.2f);
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() != GameMode.Normal)
        {
            magicAnime.gameObject.SetActive(true);
            magicAnime.Play("Idle");
        }

        if (CheckState())
        {
            yield break;
        }

        yield return new WaitForSecondsRealtime(3f);

        if (CheckState())
        {
            yield break;
        }

        if (SetStartDeBuff(setDeBuff) == false)
        {
            magicAnime.Play("Miss");
            SingletonMonoBehaviour<CutInUI>.Instance.Show(stageManager.missCutIN);
        }


        yield return new WaitForSecondsRealtime(1f);
        magicAnime.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true only when the debuff was applied. Checks run in this order: game state, None,
    /// Normal mode, the resistances for the debuff kind, a luck roll, then the state again. Debuffs
    /// other than ice, fire and dark skip the resistance step.
    /// </summary>
    bool SetStartDeBuff(EffectID setDeBuff)
    {
        //武器属性によって抑制
        if (CheckState())
        {
            return false;
        }

        if (setDeBuff == EffectID.None)
        {
            return false;
        }

        //ハードモードでは発動させる
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Normal)
        {
            return false;
        }

        // Ice is resisted by an ice or fire weapon attribute, or by holding any of the five listed
        // items.
        if (setDeBuff == EffectID.StageIce)
        {
            if (CharaManager.Instance.GetFinalCharaStats().attackAttribute == AttackAttribute.Ice)
            {
                return false;
            }

            if (CharaManager.Instance.GetFinalCharaStats().attackAttribute == AttackAttribute.Fire)
            {
                return false;
            }

            if(SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.iceItem))
            {
                return false;
            }
            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.fireItem))
            {
                return false;
            }
            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.HandWarmer))
            {
                return false;
            }
            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.WarmBlanket))
            {
                return false;
            }
            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.AngelRing))
            {
                return false;
            }

        }

        // Fire has the same attribute checks as ice, with the watering can in place of the two
        // warming items.
        if (setDeBuff == EffectID.StageFire)
        {
            if (CharaManager.Instance.GetFinalCharaStats().attackAttribute == AttackAttribute.Ice)
            {
                return false;
            }

            if (CharaManager.Instance.GetFinalCharaStats().attackAttribute == AttackAttribute.Fire)
            {
                return false;
            }

            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.iceItem))
            {
                return false;
            }
            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.fireItem))
            {
                return false;
            }
            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.WateringCan))
            {
                return false;
            }
            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.AngelRing))
            {
                return false;
            }
            // Called once every fire resistance check has failed, before the luck roll and the
            // later state checks.
            SingletonMonoBehaviour<CandyManager>.Instance.NoItemChange(true);
        }

        // Dark is resisted only by a thunder attribute, the thunder item or the angel ring.
        if (setDeBuff == EffectID.StageDark)
        {
            if (CharaManager.Instance.GetFinalCharaStats().attackAttribute == AttackAttribute.Thunder)
            {
                return false;
            }

            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.thunderItem))
            {
                return false;
            }
            if (SingletonMonoBehaviour<LevelUPItemManager>.Instance.HasItem(SingletonMonoBehaviour<ActionShopManager>.Instance.AngelRing))
            {
                return false;
            }
        }

        //運を参照
        if (UnityEngine.Random.value <= CharaManager.Instance.GetFinalCharaStats().luck)
        {
            // Random.value lies in 0 to 1, so a luck of 0.25 avoids the debuff on about a quarter
            // of attempts, and a luck of 1 or more always avoids it.
            return false;
        }

        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            return false;
        }

        // The cut-in is shown before the last state check. The debuff is then applied to the buff
        // manager, the player and, if present, the crystal.
        SingletonMonoBehaviour<CutInUI>.Instance.Show(stageManager.GetCutIN(setDeBuff));

        if (CheckState())
        {
            return false;
        }

        SingletonMonoBehaviour<BuffManager>.Instance.ApplyBuff(setDeBuff);
        SingletonMonoBehaviour<GM>.Instance.player.GetPlayerBuffManager.SetBuff(setDeBuff);

        if (SingletonMonoBehaviour<GM>.Instance.crystal != null)
        {
            SingletonMonoBehaviour<GM>.Instance.crystal.GetComponent<Crystal>().SetDebuff(setDeBuff);
        }

        return true;
    }

    IEnumerator ProcessStage()
    {
        currentWaveIndex = 0;
        // The counter hides the first two waves. With 12 waves the maximum reads 10, and wave 3 is
        // the first to read above 0, showing 1.
        SingletonMonoBehaviour<StageManager>.Instance.valueTex.text = Mathf.Clamp(currentWaveIndex-2, 0, 10000000000f).ToString();
        SingletonMonoBehaviour<StageManager>.Instance.maxValueTex.text = Mathf.Clamp(setStageSata.waves.Count - 2, 0, 10000000000f).ToString();
        yield return new WaitForSeconds(0.15f);

        // Waves run strictly one after another, and a game end stops the loop before the next
        // wave.
        foreach (WaveData wave in setStageSata.waves)
        {
            if (CheckGameEnd())
            {
                yield break;
            }

            currentWaveIndex++;
            SingletonMonoBehaviour<StageManager>.Instance.valueTex.text = Mathf.Clamp(currentWaveIndex-2, 0, 10000000000f).ToString();
            yield return StartCoroutine(RunWave(wave));
        }

        // Endless loops without end. 12 s after the last wave the loop count rises, even loops
        // play currentStage and odd ones hardStage when it is set, and a fresh ProcessStage starts
        // while this one ends, resetting the wave index.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.GetGameMode() == GameMode.Endless)
        {
            yield return new WaitForSeconds(12f);

            loopCount += 1;
            ItemManager.Instance.SetLoopCount(loopCount);
            SingletonMonoBehaviour<StageManager>.Instance.SetLoop();
            if (loopCount % 2 == 0)
            {
                setStageSata = currentStage;
            }
            else
            {
                if (hardStage != null)
                {
                    setStageSata = hardStage;
                }
                else
                {
                    setStageSata = currentStage;
                }
            }
            StartCoroutine(ProcessStage());
        }
    }

    /// <summary>
    /// True for GameOver, ResultGameOver or Clear. Every spawning coroutine checks it before its
    /// next step.
    /// </summary>
    bool CheckGameEnd()
    {

        if(SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.GameOver)
        {
            return true;
        }
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.ResultGameOver)
        {
            return true;
        }
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Clear)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// All groups of the wave spawn in parallel. Waiting on each coroutine in turn means the wave
    /// ends only when its slowest group has finished.
    /// </summary>
    IEnumerator RunWave(WaveData waveData)
    {
        if (CheckGameEnd())
        {
            yield break;
        }

        List<Coroutine> coroutines = new List<Coroutine>();

        foreach (var group in waveData.spawnGroups)
        {
            coroutines.Add(StartCoroutine(SpawnEnemyGroup(group)));
        }

        foreach (var c in coroutines)
        {
            yield return c;
        }

    }

    IEnumerator SpawnEnemyGroup(SpawnGroup group)
    {
        if (CheckGameEnd())
        {
            yield break;
        }

        // The start delay runs at double speed while fewer than two enemies are alive. enemyCount
        // / 2 is integer division, so 0 or 1 enemy gives Lerp(2, 1, 0) = 2, and 2 or more clamps
        // to 1. A 10 s delay on an empty field therefore passes in 5 s.
        float timer = group.startDelay;
        while (timer > 0)
        {
            int enemyCount = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyCount;
            float timeScale = Mathf.Lerp(2f, 1f, enemyCount / 2);
            timer -= Time.deltaTime * timeScale;
            yield return null; // 1フレーム待つ（本当にフレーム単位になる）
        }

        yield return new WaitForSeconds(0.15f);

        if (CheckGameEnd())
        {
            yield break;
        }


        // A story marked startStory and not yet read opens before spawning and pauses every group
        // until TalkUI calls EndStory.
        if (group.story != "")
        {
            if (SingletonMonoBehaviour<GameDataManager>.Instance.IsRead(group.story) == false && group.startStory)
            {
                SingletonMonoBehaviour<TalkUI>.Instance.SetTalk(group.story, EndStory, true);
                IsPaused = true;
            }
        }

        if (group.cutInData != null)
        {
            SingletonMonoBehaviour<CutInUI>.Instance.Show(group.cutInData);
        }

        if (group.sideMessageData != null)
        {
            SingletonMonoBehaviour<SideMessageUI>.Instance.Show(group.sideMessageData);
        }

        int count = 0;

        // Random groups spawn count picks, with repeats allowed. Ordered groups spawn each
        // enemyType entry once and ignore count.
        int insCountMax = 0;

        if (group.insRandom)
        {
            insCountMax = group.count;
        }
        else
        {
            insCountMax = group.enemyType.Length;
        }


        for (int i = 0; i < insCountMax; i++)
        {

            // A story opened by any group holds this group here too.
            while (IsPaused)
            {
                yield return null;
            }

            if (CheckGameEnd())
            {
                yield break;
            }

            EnemyData data;

            if (group.insRandom)
            {
                data = group.enemyType[UnityEngine.Random.Range(0, group.enemyType.Length)];
            }
            else
            {
                data = group.enemyType[count];
            }

            SpawnEnemy(data, GetInsPos(group.enemyInsPattern), i, insCountMax, group.enemyInsPattern, group);

            // Boss arrivals are announced unless the group is marked as a boss rush.
            if (data.charaType == CharaType.Boss)
            {
                if(group.bossRush == false)
                {
                    SingletonMonoBehaviour<UIManager>.Instance.BossIns();
                }
            }

            count++;

            // The interval runs on unscaled time and stands still while paused. Unlike the start
            // delay, it is not stretched by changes to timeScale.
            float t = 0f;
            while (t < group.interval)
            {
                if (IsPaused == false)
                {
                    t += Time.unscaledDeltaTime;
                }
                yield return null;
            }
        }

        // A story not marked startStory opens after this group's last spawn. Its pause holds any
        // group still spawning, including those of later waves, until EndStory.
        if (group.story != "")
        {
            if (SingletonMonoBehaviour<GameDataManager>.Instance.IsRead(group.story) == false && group.startStory == false)
            {
                SingletonMonoBehaviour<TalkUI>.Instance.SetTalk(group.story, EndStory, true);
                IsPaused = true;
            }
        }
    }

    /// <summary>
    /// Passed to TalkUI as the callback that lifts the story pause.
    /// </summary>
    public void EndStory()
    {
        IsPaused = false;
    }

    /// <summary>
    /// All formation patterns share mainPoints, with their shapes coming from SpawnEnemy. Start and
    /// Start2 use their own points, the line patterns fall back to mainPoints when their point is
    /// unset, and AllLine picks one at random.
    /// </summary>
    private Transform GetInsPos(EnemyInsPattern enemyInsPattern)
    {
        Transform ins;
        switch (enemyInsPattern)
        {
            case EnemyInsPattern.Normal:
                ins = mainPoints;
                break;
            case EnemyInsPattern.Left:
                ins = mainPoints;
                break;
            case EnemyInsPattern.Right:
                ins = mainPoints;
                break;
            case EnemyInsPattern.Straight:
                ins = mainPoints;
                break;
            case EnemyInsPattern.Circle:
                ins = mainPoints;
                break;
            case EnemyInsPattern.Vertical:
                ins = mainPoints;
                break;
            case EnemyInsPattern.X:
                ins = mainPoints;
                break;
            case EnemyInsPattern.Diagonal:
                ins = mainPoints;
                break;
            case EnemyInsPattern.DiagonalReversed:
                ins = mainPoints;
                break;
            case EnemyInsPattern.MuchLessThan:
                ins = mainPoints;
                break;
            case EnemyInsPattern.MuchLessThanReversed:
                ins = mainPoints;
                break;
            case EnemyInsPattern.Center:
                ins = mainPoints;
                break;
            case EnemyInsPattern.Start:
                ins = startPos;
                break;
            case EnemyInsPattern.Start2:
                ins = startPos2;
                break;
            case EnemyInsPattern.LeftLine:
                ins = leftLint != null ? leftLint : mainPoints;
                break;
            case EnemyInsPattern.RightLine:
                ins = rightLine != null ? rightLine : mainPoints;
                break;
            case EnemyInsPattern.AllLine:
                ins = GetAllLine();
                break;
            default:
                ins = mainPoints;
                break;
        }

        return ins;
    }

    Transform GetAllLine()
    {
        // Gives about 30% left line, 30% right line and 40% main point, with the same fallbacks.
        float r = UnityEngine.Random.value;

        if (r <= 0.3f)
        {
            return leftLint != null ? leftLint : mainPoints;
        }

        if (r <= 0.6f)
        {
            return rightLine != null ? rightLine : mainPoints;
        }

        return mainPoints;
    }

    /// <summary>
    /// Offsets the spawn point by pattern, using index out of total spawns in the group. It then
    /// takes an enemy from the pool and initialises it with the group's settings and the current
    /// wave index.
    /// </summary>
    private void SpawnEnemy(EnemyData data, Transform origin, int index, int total, EnemyInsPattern pattern, WaveData.SpawnGroup group)
    {
        Vector3 offset = origin.position;
        float spacing = stageManager.spacing;
        // Places index symmetrically around the origin: with 5 spawns and spacing 2, indexes 0, 2
        // and 4 get -4, 0 and 4.
        float centeredOffset = (index - (total - 1) / 2f) * spacing;

        switch (pattern)
        {
            case EnemyInsPattern.Normal:

                offset = origin.position;
                // Range with an int and a float uses the float overload, so the scatter reaches 5
                // units each way. Left and Right narrow x to -5..1 and -1..5.
                offset += new Vector3(UnityEngine.Random.Range(-5, 5f), 0, UnityEngine.Random.Range(-5, 5f));
                break;
            case EnemyInsPattern.Left:

                offset = origin.position;
                offset += new Vector3(UnityEngine.Random.Range(-5, 1f), 0, UnityEngine.Random.Range(-5, 5f));
                break;
            case EnemyInsPattern.Right:

                offset = origin.position;
                offset += new Vector3(UnityEngine.Random.Range(-1, 5f), 0, UnityEngine.Random.Range(-5, 5f));
                break;
            case EnemyInsPattern.LeftLine:

                offset = origin.position;
                offset += new Vector3(UnityEngine.Random.Range(-4f, 4f), 0, UnityEngine.Random.Range(-4f, 4f));
                break;
            case EnemyInsPattern.RightLine:

                offset = origin.position;
                offset += new Vector3(UnityEngine.Random.Range(-4f, 4f), 0, UnityEngine.Random.Range(-4f, 4f));
                break;
            case EnemyInsPattern.AllLine:

                offset = origin.position;
                offset += new Vector3(UnityEngine.Random.Range(-4f, 4f), 0, UnityEngine.Random.Range(-4f, 4f));
                break;
            case EnemyInsPattern.Start:

                offset = origin.position;
                offset += new Vector3(UnityEngine.Random.Range(-3f, 3f), 0, UnityEngine.Random.Range(-3f, 3f));
                break;
            case EnemyInsPattern.Start2:

                offset = origin.position;
                offset += new Vector3(UnityEngine.Random.Range(-4f, 4f), 0, UnityEngine.Random.Range(-4f, 4f));


                break;
            case EnemyInsPattern.Vertical:
                // This step is not centred for even totals: with 4 spawns, the steps are -2, -1, 0
                // and 1 times the spacing.
                offset += new Vector3(0, 0, (index - (float)total / 2) * stageManager.verticalSpacing);
                break;
            case EnemyInsPattern.Straight:
                offset += new Vector3((index - (float)total / 2) * spacing, 0, 0);
                break;
            case EnemyInsPattern.Circle:
                // Spawns are spread evenly on a 5-unit circle, so 4 spawns sit at 0°, 90°, 180°
                // and 270°.
                float angle = index * Mathf.PI * 2f / (total);
                float radius = 5f;
                offset += new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
                break;
            case EnemyInsPattern.X:
                // Pairs share one step, with even indexes on one diagonal and odd on the other.
                // With 4 spawns and spacing 2, indexes 0 and 1 get -1, and indexes 2 and 3 get 1.
                float xOffset = (index / 2 - (total / 2 - 1) / 2f) * spacing;
                offset += (index % 2 == 0) ? new Vector3(xOffset, 0, xOffset) : new Vector3(xOffset, 0, -xOffset);
                break;
            case EnemyInsPattern.Diagonal:
                offset += new Vector3(centeredOffset, 0, -centeredOffset);
                break;
            case EnemyInsPattern.DiagonalReversed:
                offset += new Vector3(centeredOffset, 0, centeredOffset);
                break;
            case EnemyInsPattern.MuchLessThan:
                // Forms a V: with 3 spawns and spacing 2, the points are (-1.4, 0, 2), (0, 0, 0)
                // and (1.4, 0, 2). The reversed pattern mirrors z.
                float absIndex = Mathf.Abs(centeredOffset);
                offset += new Vector3(centeredOffset * 0.7f, 0, absIndex);
                break;
            case EnemyInsPattern.MuchLessThanReversed:
                float absIndex2 = Mathf.Abs(centeredOffset);
                offset += new Vector3(centeredOffset * 0.7f, 0, -absIndex2);
                break;
            case EnemyInsPattern.Center:
                // Center leaves every enemy on the origin itself.
                break;
        }

        GameObject enemy = EnemyPoolManager.Instance.EnemyIns(data.enemyType, offset, Quaternion.identity);
        if (enemy.TryGetComponent(out Enemy enemyc))
        {
            enemyc.EnemyInit(
                data,
                group.gap,
                currentWaveIndex,
                group.bossRush,
                group.bossHPMul,
                group.rGBPowerUP
            );
        }

        // Capsules also take the group's capsule HP.
        if (enemy.TryGetComponent(out Capsule capsule))
        {
            capsule.CapsuleInit(group.capsuleHP);
        }
 
    }
}
