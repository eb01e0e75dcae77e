/*
 * Drives the moves between the base area and a stage. GameStart sets up a run, Clear, GameOver and
 * ExitGame end it with a result screen, and StageEnd returns to the base. Each move is a coroutine
 * that calls other managers' singletons in a fixed order, spaced by real-time waits so it keeps
 * going while Time.timeScale is 0. Between runs it collects start rewards: experience amounts
 * keyed by id, and buff ids. GameReady copies and clears these, then grants them a few seconds
 * into the next stage. StartDataSaveData and StartDataFrom convert the rewards to SaveData fields
 * and back.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

public class StartManager : SingletonMonoBehaviour<StartManager>
{
    [Header("拠点のオブジェクト")]
    [SerializeField] GameObject[] baseObj;
    /// <summary>
    /// Shown by BaseShow only in the Base state; hidden when a stage starts and by TalkHide.
    /// </summary>
    [SerializeField] GameObject talkObj;
    [SerializeField] CameraController cameraController;
    [Header("スカイボックス")]
    [SerializeField] Material[] skyMaterials;
    [Header("開始時のモカからExp")]
    [SerializeField] GameObject startExpMoka;
    /// <summary>
    /// Like startExpMoka, but shown only when at least one start buff is pending.
    /// </summary>
    [SerializeField] GameObject startMaido;
    [Header("ポストプロセスの変更")]
    [SerializeField] Volume volume;
    /// <summary>
    /// Profiles chosen by SetProfile; InitStage restores index 0 when returning to the base.
    /// </summary>
    [SerializeField] VolumeProfile[] profiles;
    [Header("歪ませるオブジェクト")]
    [SerializeField] GameObject distortionObj;
    [Header("ステージデバフのマジック")]
    [SerializeField] Animator magicAnime;
    public Animator GetMagic => magicAnime;

    public void SetProfile(int index)
    {
        // Out-of-range indices, including any index when profiles is empty, are ignored and leave
        // the current profile in place.
        if (index < 0 || index >= profiles.Length)
        {
            return;
        }

        volume.profile = profiles[index];
    }

    private void Start()
    {
        // Starts in the base skybox, with both start-reward indicators hidden until GameReady
        // decides to show them.
        ChangeSkyBox(SkyBox.Base);
        startExpMoka.SetActive(false);
        startMaido.SetActive(false);
    }

    //スカイボックスを変更
    public void ChangeSkyBox(SkyBox skyBox)
    {
        RenderSettings.skybox = skyMaterials[(int)skyBox];
    }

    public void SetDistortion()
    {
        distortionObj.SetActive(true);
    }

    /// <summary>
    /// Experience per id, added up by AddExpBoost; GameReady sums all values and spawns them as
    /// items.
    /// </summary>
    private Dictionary<string, int> startExpBoosts = new();// 初期の経験値入手の個数
    /// <summary>
    /// Buff ids without duplicates, applied through BuffManager once the stage reaches the Game
    /// state.
    /// </summary>
    private List<EffectID> ownedBuffs = new();                 // 初期のもかバフ

    public SaveData StartDataSaveData()
    {
        // A Dictionary's Keys and Values enumerate in matching order, so index i of the two lists
        // forms one pair again in StartDataFrom.
        return new SaveData
        {
            startExpKeys = startExpBoosts.Keys.ToList(),
            startExpValues = startExpBoosts.Values.ToList(),
            ownedBuffs = ownedBuffs    // List<EffectID> をそのまま格納
        };
    }

    public void StartDataFrom(SaveData data)
    {
        // startExpBoosts を復元
        startExpBoosts = new Dictionary<string, int>();
        // Pairs the lists by index, so startExpValues must be at least as long as startExpKeys,
        // and a repeated key keeps its last value. The dictionary is rebuilt rather than merged,
        // so boosts gathered before the load are dropped.
        for (int i = 0; i < data.startExpKeys.Count; i++)
        {
            startExpBoosts[data.startExpKeys[i]] = data.startExpValues[i];
        }

        // ownedBuffs を復元
        ownedBuffs = data.ownedBuffs;
    }

    public void RegisterBuff(EffectID id)
    {
        //バフの記録。ステージ開始時にもらえるもの
        if (!ownedBuffs.Contains(id)) { ownedBuffs.Add(id); }
    }

    public void AddExpBoost(string id, int num)
    {
        //もかからの経験値ブースト
        if (startExpBoosts.ContainsKey(id))
        {
            // Repeated ids add up: AddExpBoost("a", 30) then AddExpBoost("a", 20) leaves 50 under
            // "a".
            startExpBoosts[id] += num;
            return;
        }

        startExpBoosts.Add(id, num);
    }

    public bool ContainsExpBoost(string id)
    {
        return startExpBoosts.ContainsKey(id);
    }

    public void GameStart(GameObject prefab)
    {
        // StartCoroutine runs GameReady up to its first yield at once, so the UI fade starts
        // before the crystal is recorded on the next line.
        StartCoroutine(GameReady(prefab));
        SingletonMonoBehaviour<GameDataManager>.Instance.SetCrystal(SingletonMonoBehaviour<CrystalManager>.Instance.GetCurrentCrystal);
    }

    /// <summary>
    /// Builds the stage behind a fade and hands out the stored start rewards; every wait is
    /// real-time, so the steps keep their spacing whatever Time.timeScale is.
    /// </summary>
    IEnumerator GameReady(GameObject prefab)
    {
        SingletonMonoBehaviour<UIManager>.Instance.SetFade(false);//UIを消去
        yield return new WaitForSecondsRealtime(0.1f);

        // Every object tagged NPC that has an NPC component is initialised; tagged objects without
        // one are skipped.
        var npcList = GameObject.FindGameObjectsWithTag("NPC");
        foreach (var obj in npcList)
        {
            //NPCの初期化
            if (obj.TryGetComponent<NPC>(out var npc))
            {
                npc.Init();
            }
        }

        yield return new WaitForSecondsRealtime(0.4f);

        //プレイヤーオブジェの表示
        SingletonMonoBehaviour<GM>.Instance.player.gameObject.SetActive(true);

        yield return new WaitForSecondsRealtime(0.1f);

        //変数の初期化
        SingletonMonoBehaviour<KillManager>.Instance.Init();
        SingletonMonoBehaviour<GameDataManager>.Instance.SetClearFlag(false);
        SingletonMonoBehaviour<LevelUPItemManager>.Instance.ItemCountInit();
        SingletonMonoBehaviour<SupportManager>.Instance.SupportInit();

        // The state stays Ready while the stage is built and the player initialised, and becomes
        // Game about 5 s later, after StartShow.
        SingletonMonoBehaviour<GM>.Instance.NowState = GM.StateGame.Ready;//ゲームの状態をReadyに変更
        ChangeSkyBox(SkyBox.Main);//スカイボックスをメインに変更

        SingletonMonoBehaviour<StageManager>.Instance.StageIns(prefab);   //ステージの生成

        //プレイヤーと中央テレビの表示を消去
        foreach (var obj in baseObj)
        {
            obj.SetActive(false);
        }

        talkObj.SetActive(false);

        SingletonMonoBehaviour<GM>.Instance.player.PlayerInit();//PLの初期化

        yield return new WaitForSecondsRealtime(1f);

        // 経験値付与
        var tempExpBoosts = new Dictionary<string, int>(startExpBoosts);
        var tempOwnedBuffs = new List<EffectID>(ownedBuffs);

        //このタイミングで初期化
        startExpBoosts.Clear();
        ownedBuffs.Clear();
        SingletonMonoBehaviour<MaidoShopManager>.Instance.DicInit();

        SingletonMonoBehaviour<SaveLoadManager>.Instance.SaveAll();

        SingletonMonoBehaviour<UIManager>.Instance.SetFade(true);//Timeを表示させる

        yield return new WaitForSecondsRealtime(1f);

        SingletonMonoBehaviour<UIManager>.Instance.StartShow();//住民のメッセージを表示

        // The sum over an empty dictionary is 0, so with no boosts neither the indicator nor any
        // experience item appears.
        var totalExp = tempExpBoosts.Values.Sum();
        if (totalExp > 0)
        {
            startExpMoka.SetActive(true);
        }

        if (tempOwnedBuffs.Count > 0)
        {
            startMaido.SetActive(true);
        }

        yield return new WaitForSecondsRealtime(3f);

        SingletonMonoBehaviour<GM>.Instance.NowState = GM.StateGame.Game;//ゲームの状態をGameに変更
        SingletonMonoBehaviour<GM>.Instance.ChangeBgm();

        yield return new WaitForSecondsRealtime(0.2f);

        if (totalExp > 0)
        {
            yield return new WaitForSecondsRealtime(0.2f);

            // Splits the total into items worth at most 100. A total of 250 gives count 2 and
            // remainder 50, so items of 100, 100 and 50 are spawned; a total of 300 gives three
            // items of 100 and no remainder item.
            int maxLimit = 100;
            int count = totalExp / maxLimit;
            int remainder = totalExp % maxLimit;

            for (int i = 0; i < count; i++)
            {
                SpawnExp(maxLimit);
            }
            if (remainder > 0)
            {
                SpawnExp(remainder);
            }

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("パッ");
        }

        //バフの付与
        foreach (var id in tempOwnedBuffs)
        {
            SingletonMonoBehaviour<BuffManager>.Instance.ApplyBuff(id);
        }

        yield return new WaitForSecondsRealtime(0.8f);

        startExpMoka.SetActive(false);
        startMaido.SetActive(false);
    }

    //経験値を回収したら開始時に生成します
    void SpawnExp(int expValue)
    {
        // Integer Random.Range excludes its maximum, so relative to this manager's position the X
        // offset is a whole number from -5 to 4 and the Z offset is 4 or 5.
        var spawnPos = transform.position + new Vector3(UnityEngine.Random.Range(-5, 5), 0f, UnityEngine.Random.Range(4, 6));
        var obj = SingletonMonoBehaviour<ItemManager>.Instance.GetObject(spawnPos, Quaternion.identity);

        // An object from ItemManager without an Item component is left uninitialised.
        if (obj.TryGetComponent<Item>(out var item))
        {
            item.ItemInit(expValue, ItemType.Exp);
        }
    }

    /// <summary>
    /// Clears the clear flag at once, then plays the slower sequence in a coroutine; the buffs go once the result has seen them.
    /// </summary>
    public void GameOver()
    {
        //クリアフラグをfalseにする
        SingletonMonoBehaviour<GameDataManager>.Instance.SetClearFlag(false);

        StartCoroutine(GameOverEffect());
    }

    /// <summary>
    /// Stops enemies, bullets and projectiles at once and shows the game-over time after 1 s.
    /// Behind a fade it then switches to ResultGameOver, clears buffs, resets the stage and hides
    /// enemies.
    /// </summary>
    IEnumerator GameOverEffect()
    {
        SingletonMonoBehaviour<EnemyManager>.Instance.GameOver();

        StartCoroutine(cameraController.Shake());//カメラの振動

        SingletonMonoBehaviour<GM>.Instance.NowState = GM.StateGame.GameOver;//ゲームの状態をGameOverに変更

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("爆発1");
        SingletonMonoBehaviour<SoundManager>.Instance.StopBgm();

        SingletonMonoBehaviour<GM>.Instance.player.GameOver();//プレイヤーの演出
        SingletonMonoBehaviour<EnemyBulletManager>.Instance.AllInit();
        SingletonMonoBehaviour<ProjectileManager>.Instance.AllInit();
        // StageRock is reset only when an instance exists.
        if (SingletonMonoBehaviour<StageRock>.Instance != null) { SingletonMonoBehaviour<StageRock>.Instance.AllInit(); }

        yield return new WaitForSecondsRealtime(1f);

        SingletonMonoBehaviour<UIManager>.Instance.GameOverShow();//Timeの表示に変更

        yield return new WaitForSecondsRealtime(2.2f);

        SingletonMonoBehaviour<UIManager>.Instance.SetFade(false);//フェードインさせる

        yield return new WaitForSecondsRealtime(0.5f);

        SingletonMonoBehaviour<GM>.Instance.NowState = GM.StateGame.ResultGameOver;//ゲームの状態をResultGameOverに変更
        SingletonMonoBehaviour<UIManager>.Instance.ResultShow();//リザルトの表示
        SingletonMonoBehaviour<BuffManager>.Instance.ClearAllBuffs();//リザルトの後でバフをすべて削除
        SingletonMonoBehaviour<StageManager>.Instance.StageInit();//ステージの初期化
        SingletonMonoBehaviour<EnemyManager>.Instance.AllHide();//敵をすべて非表示
        SingletonMonoBehaviour<GM>.Instance.ChangeBgm();//BGMの変更

        yield return new WaitForSecondsRealtime(1f);

        SingletonMonoBehaviour<UIManager>.Instance.SetFade(true);//フェードアウトさせる

        yield return new WaitForSecondsRealtime(0.5f);
    }

    public void Clear()
    {
        SingletonMonoBehaviour<GameDataManager>.Instance.SetClearFlag(true);

        StartCoroutine(ClearEffect());
    }

    /// <summary>
    /// Follows the same steps as GameOverEffect but ends in the Result state and calls
    /// EnemyManager.GameClear instead of GameOver.
    /// </summary>
    IEnumerator ClearEffect()
    {
        StartCoroutine(cameraController.Shake());//カメラの振動

        SingletonMonoBehaviour<GM>.Instance.NowState = GM.StateGame.Clear;//ゲームの状態をClearに変更

        SingletonMonoBehaviour<SoundManager>.Instance.StopBgm();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("パッ");

        SingletonMonoBehaviour<GM>.Instance.player.Clear();//プレイヤーの演出
        SingletonMonoBehaviour<EnemyBulletManager>.Instance.AllInit();
        SingletonMonoBehaviour<ProjectileManager>.Instance.AllInit();
        if (SingletonMonoBehaviour<StageRock>.Instance != null) { SingletonMonoBehaviour<StageRock>.Instance.AllInit(); }
        SingletonMonoBehaviour<EnemyManager>.Instance.GameClear();

        yield return new WaitForSecondsRealtime(1f);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ラッパのファンファーレ");

        SingletonMonoBehaviour<UIManager>.Instance.ClearShow();//Timeの表示に変更

        yield return new WaitForSecondsRealtime(2.2f);

        SingletonMonoBehaviour<UIManager>.Instance.SetFade(false);//フェードインさせる

        yield return new WaitForSecondsRealtime(0.5f);

        SingletonMonoBehaviour<GM>.Instance.NowState = GM.StateGame.Result;//ゲームの状態をResultに変更
        SingletonMonoBehaviour<UIManager>.Instance.ResultShow();//リザルトの表示
        SingletonMonoBehaviour<BuffManager>.Instance.ClearAllBuffs();//リザルトの後でバフをすべて削除
        SingletonMonoBehaviour<StageManager>.Instance.StageInit();//ステージの初期化
        SingletonMonoBehaviour<GM>.Instance.ChangeBgm();//BGMの変更
        SingletonMonoBehaviour<EnemyManager>.Instance.AllHide();//敵をすべて非表示

        yield return new WaitForSecondsRealtime(1f);

        SingletonMonoBehaviour<UIManager>.Instance.SetFade(true);//フェードアウトさせる
    }

    public void StageEnd()
    {
        StartCoroutine(BackBase());
    }

    /// <summary>
    /// Restores base visuals: base skybox, profile 0 and distortion off; BackBase calls it after
    /// re-showing the base objects.
    /// </summary>
    void InitStage()
    {
        ChangeSkyBox(SkyBox.Base);
        SetProfile(0);
        distortionObj.SetActive(false);//歪ませ
        SingletonMonoBehaviour<CandyManager>.Instance.NoItemChange(false);
    }

    /// <summary>
    /// The state is Result during the fade-in. Then the base objects and player are restored,
    /// progress is saved, and item levels and support charge are reset. Only 1 s later is the state
    /// set to Base and the talk UI checked.
    /// </summary>
    IEnumerator BackBase()
    {
        SingletonMonoBehaviour<UIManager>.Instance.SetFade(false);//フェードインさせる
        SingletonMonoBehaviour<GM>.Instance.NowState = GM.StateGame.Result;
        yield return new WaitForSecondsRealtime(0.5f);

        foreach (var obj in baseObj)
        {
            obj.SetActive(true);
        }
        SingletonMonoBehaviour<GM>.Instance.player.PlayerInit();//プレイヤーの初期化
        InitStage();
        SingletonMonoBehaviour<SaveLoadManager>.Instance.SaveAll();
        SingletonMonoBehaviour<LevelUPItemManager>.Instance.ResetAllItemLevels();
        SingletonMonoBehaviour<GameDataManager>.Instance.StartStage();
        SingletonMonoBehaviour<SupportManager>.Instance.SupportInit();

        startExpMoka.SetActive(false);
        startMaido.SetActive(false);

        yield return new WaitForSecondsRealtime(1f);

        SingletonMonoBehaviour<NPCManager>.Instance.CheckInit(true);//テレビの会話内容初期化
        SingletonMonoBehaviour<UIManager>.Instance.SetFade(true);//フェードアウトさせる
        SingletonMonoBehaviour<GM>.Instance.NowState = GM.StateGame.Base;//ゲームの状態をBaseに変更
        SingletonMonoBehaviour<GM>.Instance.ChangeBgm();//BGMの変更

        yield return new WaitForSecondsRealtime(0.1f);

        SingletonMonoBehaviour<TalkUI>.Instance.TalkCheck();//会話UIの表示
        SingletonMonoBehaviour<GM>.Instance.SetStageTimeInit();//Time表示の初期化
    }

    public void BaseShow()
    {
        // talkObj is visible only in the Base state; in any other state the call hides it.
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Base)
        {
            talkObj.SetActive(true);
        }
        else
        {
            TalkHide();
        }
    }

    public void TalkHide()
    {
        talkObj.SetActive(false);
    }

    public void ExitGame()
    {
        SingletonMonoBehaviour<GameDataManager>.Instance.SetClearFlag(false);

        StartCoroutine(ExitCoro());
    }

    /// <summary>
    /// Ends the run like GameOverEffect, with shorter waits, no camera shake, no player effect, no
    /// explosion sound and no game-over time display; it also hides both start-reward indicators.
    /// </summary>
    IEnumerator ExitCoro()
    {
        SingletonMonoBehaviour<EnemyManager>.Instance.GameOver();

        SingletonMonoBehaviour<GM>.Instance.NowState = GM.StateGame.GameOver; // 先に GameOver に切り替える

        SingletonMonoBehaviour<SoundManager>.Instance.StopBgm();
        SingletonMonoBehaviour<EnemyBulletManager>.Instance.AllInit();
        SingletonMonoBehaviour<ProjectileManager>.Instance.AllInit();
        if (SingletonMonoBehaviour<StageRock>.Instance != null) { SingletonMonoBehaviour<StageRock>.Instance.AllInit(); }

        yield return new WaitForSecondsRealtime(0.2f);

        SingletonMonoBehaviour<UIManager>.Instance.SetFade(false);
        yield return new WaitForSecondsRealtime(0.5f);

        SingletonMonoBehaviour<GM>.Instance.NowState = GM.StateGame.ResultGameOver;
        SingletonMonoBehaviour<UIManager>.Instance.ResultShow();
        SingletonMonoBehaviour<BuffManager>.Instance.ClearAllBuffs();
        SingletonMonoBehaviour<StageManager>.Instance.StageInit();
        startExpMoka.SetActive(false);
        startMaido.SetActive(false);
        SingletonMonoBehaviour<EnemyManager>.Instance.AllHide();
        SingletonMonoBehaviour<GM>.Instance.ChangeBgm();

        yield return new WaitForSecondsRealtime(1f);
        SingletonMonoBehaviour<UIManager>.Instance.SetFade(true);
        yield return new WaitForSecondsRealtime(0.5f);
    }
}
