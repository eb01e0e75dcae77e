/*
 * Central game controller. It holds the player settings, the current game state and references to
 * the player and camera, wraps Input System actions in per-key query methods, tracks play time,
 * and runs the title, opening and return-to-title sequences. Start caches the actions, picks the
 * language from the OS, sets the frame rate to 60, and shows only the title objects. It then
 * starts Load, which waits a frame, loads saves, notifies language listeners, preloads effects and
 * calls GameInit. StartButton and BackTitle each fade out, swap which object groups are active,
 * set NowState and fade back in, with startButtonTap blocking re-entry until the sequence ends.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Player settings carried whole into SaveData by SystemDataToSaveData and replaced whole on load.
/// </summary>
[System.Serializable]
public class SystemData
{
    public bool langJP; // 言語の管理

    public float bgmVolume = 0.25f;  // 0(下限) ～ 1.5(上限)
    public float seVolume = 0.3f;

    public bool damageText = true; //  ダメージ数値表示:on
}


public class GM : SingletonMonoBehaviour<GM>
{
    [Header("各種システムのデータ")]
    public SystemData systemData;

    public enum StateGame
    {
        Title, // 最初のタイトル画面
        Ready, // OP
        Game, // 通常時 拠点 + ゲーム部分
        Clear, // ステージクリア
        GameOver, // ゲームオーバー
        Result, // リザルト
        ResultGameOver, // ゲームオーバー後のリザルト
        Story, // ストーリー
        OP,    // OPの箱サッカー
        Base    // ゲームシーンsceneには入ってるけど実質タイトル画面みたいなとこ　
    }

    /// <summary>
    /// demo starts true, and nothing in this class changes it.
    /// </summary>
    public bool GetDemo => demo;

    private bool demo = true;

    /// <summary>
    /// NowState selects the track in ChangeBgm, and Update advances stageTime only while it is
    /// Game.
    /// </summary>
    [Header("現在のステート")]
    public StateGame NowState = StateGame.Game;

    [Header("プレイヤーの名前")]
    public CharaName charaName;

    public Player player;

    public CameraController cameraController;
    public Transform crystal;

    [Header("アクション")]
    public InputActionAsset actions;
    protected InputAction m_esc;
    protected InputAction m_LeftCtrl;
    protected InputAction m_MouseY;
    protected InputAction m_Ekey;
    protected InputAction m_alt;
    protected InputAction m_tab;
    protected InputAction m_r;
    protected InputAction m_t;
    protected InputAction m_MouseLeft;
    protected InputAction m_MouseCenter;
    protected InputAction m_MouseRight;
    protected InputAction m_KeyQ;
    protected InputAction m_run;
    protected InputAction m_jump;
    protected InputAction m_0;
    protected InputAction m_1;
    protected InputAction m_2;
    protected InputAction m_3;
    protected InputAction m_4;
    protected InputAction m_5;
    protected InputAction m_6;
    protected InputAction m_7;
    protected InputAction m_8;
    protected InputAction m_9;

    protected InputAction m_move;
    /// <summary>
    /// Compared with the name of the device behind the Look action's active control to tell mouse
    /// look from other look input.
    /// </summary>
    protected const string k_mouseDeviceName = "Mouse";

    protected InputAction m_look;


    /// <summary>
    /// Only systemData is filled; every other SaveData field keeps its default in this object.
    /// </summary>
    public SaveData SystemDataToSaveData()
    {
        return new SaveData
        {
            systemData = this.systemData
        };
    }

    public void SystemDataLoadFrom(SaveData data)
    {
        // Replaces the whole settings object, including the langJP value that Start set from the
        // system language.
        systemData = data.systemData;
    }

    // 言語切り替えイベント
    public static event System.Action OnLangChanged;
    /// <summary>
    /// The null-conditional call makes this a no-op when nobody has subscribed.
    /// </summary>
    public void NotifyLangChanged() => OnLangChanged?.Invoke();


    /// <summary>
    /// Each state is tested on its own; Ready, Clear, GameOver, Story and OP match none, so the
    /// current track keeps playing.
    /// </summary>
    public void ChangeBgm() // シーンにあったBGMに自動でかえるようにした
    {
        if (NowState == StateGame.Title)
        {
            SoundManager.Instance.PlayBgm("キネマティック_01");
        }

        if (NowState == StateGame.Base)
        {
            SoundManager.Instance.PlayBgm("キネマティック_01");
        }

        if (NowState == StateGame.Game)
        {
            SoundManager.Instance.PlayBgm("キネマティック_02");
        }

        if (NowState == StateGame.Result)
        {
            SoundManager.Instance.PlayBgm("Pops_05");
        }

        if (NowState == StateGame.ResultGameOver)
        {
            SoundManager.Instance.PlayBgm("キネマティック_01");
        }
    }

    /// <summary>
    /// Button helpers follow three patterns: WasPressedThisFrame is true only on the press frame,
    /// IsPressed is true on every frame while held (Ctrl, Alt, R, Run), and WasReleasedThisFrame is
    /// true only on the release frame.
    /// </summary>
    public virtual bool GetEsc()
    {
        return m_esc.WasPressedThisFrame();
    }
    public virtual bool GetLeftCtrl()
    {
        return m_LeftCtrl.IsPressed();
    }
    public virtual bool GetAlt()
    {
        return m_alt.IsPressed();
    }


    public virtual bool GetR()
    {
        return m_r.IsPressed();
    }
    public virtual bool GetT()
    {
        return m_t.WasPressedThisFrame();
    }
    public virtual bool GetEkey()
    {
        return m_Ekey.WasPressedThisFrame();
    }
    public virtual bool GetMouseLeft()
    {
        return m_MouseLeft.WasPressedThisFrame();
    }

    public virtual bool GetMouseLeftUP()
    {
        return m_MouseLeft.WasReleasedThisFrame();
    }

    public virtual bool GetMouseCenter()
    {
        return m_MouseCenter.WasPressedThisFrame();
    }

    public virtual bool GetMouseCenterUP()
    {
        return m_MouseCenter.WasReleasedThisFrame();
    }

    public virtual bool GetMouseRight()
    {
        return m_MouseRight.WasPressedThisFrame();
    }

    public virtual bool GetMouseRightUP()
    {
        return m_MouseRight.WasReleasedThisFrame();
    }

    public virtual bool GetTab()
    {
        return m_tab.WasPressedThisFrame();
    }

    public virtual bool GetKeyQ()
    {
        return m_KeyQ.WasPressedThisFrame();
    }

    public virtual bool GetKeyQUP()
    {
        return m_KeyQ.WasReleasedThisFrame();
    }

    public virtual bool Getkey0()
    {
        return m_0.WasPressedThisFrame();
    }
    public virtual bool Getkey1()
    {
        return m_1.WasPressedThisFrame();
    }
    public virtual bool Getkey2()
    {
        return m_2.WasPressedThisFrame();
    }
    public virtual bool Getkey3()
    {
        return m_3.WasPressedThisFrame();
    }
    public virtual bool Getkey4()
    {
        return m_4.WasPressedThisFrame();
    }
    public virtual bool Getkey5()
    {
        return m_5.WasPressedThisFrame();
    }
    public virtual bool Getkey6()
    {
        return m_6.WasPressedThisFrame();
    }
    public virtual bool Getkey7()
    {
        return m_7.WasPressedThisFrame();
    }
    public virtual bool Getkey8()
    {
        return m_8.WasPressedThisFrame();
    }
    public virtual bool Getkey9()
    {
        return m_9.WasPressedThisFrame();
    }

    /// <summary>
    /// The stick or keys' 2D value is copied with y kept as y and z zero; mapping it onto world
    /// axes is left to the caller.
    /// </summary>
    public virtual Vector3 GetMoveDirection()
    {
        Vector2 dir = m_move.ReadValue<Vector2>();
        return new Vector3(dir.x, dir.y, 0.0f);
    }

    public virtual bool IsLookingWithMouse()
    {
        // activeControl is null when no control is driving Look, which is no mouse look.
        return m_look.activeControl != null && m_look.activeControl.device.name.Equals(k_mouseDeviceName);
    }

    public virtual Vector3 GetLookDirection()
    {
        Vector2 dir = m_look.ReadValue<Vector2>();
        return new Vector3(dir.x, dir.y, 0.0f);
    }

    public virtual bool GetRun()
    {
        return m_run.IsPressed();
    }

    public virtual bool GetJumpDown()
    {
        return m_jump.WasPressedThisFrame();
    }

    public virtual bool GetJumpUp()
    {
        return m_jump.WasReleasedThisFrame();
    }

    /// <summary>
    /// Reads the MouseWheel action; the x and y scroll values pass through unchanged.
    /// </summary>
    public virtual Vector2 GetMouseY()
    {
        Vector2 dir = m_MouseY.ReadValue<Vector2>();
        return new Vector2(dir.x, dir.y);
    }

    /// <summary>
    /// Actions are looked up by name, so every one of these names must exist in the asset, since
    /// the InputActionAsset indexer throws for an unknown name. This must also run before any Get
    /// method is used, or the fields are still null.
    /// </summary>
    protected virtual void CacheActions()
    {
        m_esc = actions["Esc"];
        m_move = actions["Movement"];
        m_look = actions["Look"];
        m_LeftCtrl = actions["LeftCtrl"];
        m_MouseY = actions["MouseWheel"];
        m_Ekey = actions["E"];
        m_alt = actions["Alt"];
        m_r = actions["R"];
        m_t = actions["T"];
        m_MouseLeft = actions["MouseLeft"];
        m_MouseCenter = actions["MouseCenter"];
        m_MouseRight = actions["MouseRight"];
        m_run = actions["Run"];
        m_jump = actions["Jump"];
        m_tab = actions["Tab"];
        m_KeyQ = actions["Q"];

        m_0 = actions["0"];
        m_1 = actions["1"];
        m_2 = actions["2"];
        m_3 = actions["3"];
        m_4 = actions["4"];
        m_5 = actions["5"];
        m_6 = actions["6"];
        m_7 = actions["7"];
        m_8 = actions["8"];
        m_9 = actions["9"];
    }

    // 時間を取得するよ 5/21
    private float gameTime;
    private float stageTime;

    public float GetGameTime => gameTime; // 経過時間
    public float GetStageTime => stageTime; // ステージの経過時間

    // ゲームデータ初期化
    public void SetGameTimeInit() => gameTime = 0;
    /// <summary>
    /// Both timers keep growing until these resets are called; Update never clears them.
    /// </summary>
    public void SetStageTimeInit() => stageTime = 0;

    // 二つデータが合わさって初期化
    public void GameInit()
    {
        // Plays the track for the state current at that moment.
        ChangeBgm();

        // デスクトップ版のみ終了ボタンを表示
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
        Application.platform == RuntimePlatform.OSXPlayer ||
        Application.platform == RuntimePlatform.LinuxPlayer)
        {
            // The quit button shows only in standalone Windows, macOS and Linux players, and it is
            // hidden in the editor and on every other platform.
            quitButton.SetActive(true);
        }
        else
        {
            quitButton.SetActive(false);
        }
    }

    // ゲームスタート時の処理
    void Start()
    {
        // Runs first so the input fields are set before the first Update can poll them.
        CacheActions();

        // 日本語プレイヤーにも考慮した
        if (Application.systemLanguage is SystemLanguage.Japanese)
        {
            // Overwritten later if a save load replaces systemData.
            systemData.langJP = true;
        }
        else { systemData.langJP = false; }

        // fps 固定
        Application.targetFrameRate = 60;

        UIManager.Instance.StartFade();

        // Initial layout: title objects shown; the opening, normal and opening-UI groups hidden.
        foreach (var n in title)
        {
            n.SetActive(true);
        }

        op.SetActive(false);

        // OPシーンだからオフ
        foreach (var n in normal)
        {
            n.SetActive(false);
        }
        foreach (var n in opUI)
        {
            n.SetActive(false);
        }


        StartCoroutine(Load());
    }

    [Header("エフェクトのロード")]
    [SerializeField] GameObject[] loadEffect;

    [Header("OP、通常のシーン")]
    [SerializeField] GameObject op; // ゲームシーンにOPシーンを描くから、非表示用
    [SerializeField] GameObject[] normal;
    [SerializeField] GameObject[] opUI;
    [SerializeField] GameObject[] title;

    [SerializeField] GameObject quitButton;

    [Header("デバッグ")] // あんまいらないやつ
    [SerializeField] bool testGame;
    private bool debug;

    IEnumerator Load()
    {
        // Resuming on the next frame means the Start methods of objects active at scene load have
        // already run, so tables they build, such as candy amounts and crystal unlocks, exist
        // before LoadAll fills them.
        yield return null;

        SaveLoadManager.Instance.LoadAll();

        yield return new WaitForSeconds(0.1f);

        NotifyLangChanged();

        // Runs after the load and language notification, and one second before GameInit.
        PreloadEffects();

        yield return new WaitForSeconds(1f);

        GameInit();

        yield return new WaitForSeconds(1.7f);
    }

    // スタートボタンを押して、OPパートかゲーム部分かに分岐させる
    bool startButtonTap;
    /// <summary>
    /// startButtonTap drops repeat presses until OPStart clears it at the very end.
    /// </summary>
    public void StartButton() // ボタンに最初に入るメソッド
    {
        if (startButtonTap)
        {
            return;
        }

        startButtonTap = true;

        SoundManager.Instance.PlaySe("決定ボタンを押す2");

        StartCoroutine(OPStart());
    }
    IEnumerator OPStart()
    {
        UIManager.Instance.SetFade(false);

        // Realtime waits ignore timeScale, so the sequence completes even while the game is
        // paused.
        yield return new WaitForSecondsRealtime(0.5f);

        foreach (var n in title)
        {
            n.SetActive(false);
        }

        op.SetActive(false);

        foreach (var n in normal)
        {
            n.SetActive(false);
        }

        foreach (var n in opUI)
        {
            n.SetActive(true);
        }


        yield return new WaitForSecondsRealtime(0.5f);

        // When the opening check is set, the player goes straight to the Base area with the normal
        // objects active; otherwise the opening scene is shown and the opening UI hidden.
        if (GameDataManager.Instance.CheckOPning) // チェックをしてstartを通したか
        {
            foreach (var n in normal)
            {
                n.SetActive(true);
            }

            yield return new WaitForSecondsRealtime(0.5f);

            // Only the state is recorded here; no ChangeBgm call follows in this sequence.
            NowState = StateGame.Base; // BGM切り替え時につかう

        }
        else // メッセージ終わってスタートを押した時
        {
            op.SetActive(true);

            NowState = StateGame.OP; // BGM切り替え時につかう

            foreach (var n in opUI)
            {
                n.SetActive(false);
            }

            StartManager.Instance.TalkHide();

            StartManager.Instance.ChangeSkyBox(SkyBox.Main);
        }


        yield return new WaitForSecondsRealtime(0.15f);

        // Cleared only after every step and wait, so taps during the whole sequence are ignored.
        startButtonTap = false;

        UIManager.Instance.SetFade(true);

    }
    // OPのメッセージが終わった時に呼び出したい
    // OPメッセージシーンの終了を知らせるメソッド
    // だって終わったらUIマネージャから呼び出すから
    public void OPEnd()
    {
        // Runs as a coroutine so the opening UI reappears 0.4 seconds after the call, in real
        // time.
        StartCoroutine(OPEndWait());
    }

    IEnumerator OPEndWait()
    {
        yield return new WaitForSecondsRealtime(0.4f);

        foreach (var n in opUI)
        {
            n.SetActive(true);
        }
    }


    private void PreloadEffects()
    {
        foreach (var effect in loadEffect)
        {
            if (effect == null) continue;

            // Each effect is spawned 1000 units above the origin and destroyed after 0.8 seconds;
            // null slots are skipped.
            var obj = Instantiate(effect, Vector3.up * 1000, Quaternion.identity);
            Destroy(obj, 0.8f);
        }
    }

    public void QuitButton()
    {
        Application.Quit();
    }

    public void BackTitle()
    {
        SoundManager.Instance.PlaySe("決定ボタンを押す2");

        // Saving happens before the fade coroutine, so the save holds the state from before NPCs
        // and the player are reset.
        SaveLoadManager.Instance.SaveAll();

        StartCoroutine(BackTitleWait());
    }


    IEnumerator BackTitleWait()
    {
        UIManager.Instance.SetFade(false);

        yield return new WaitForSecondsRealtime(0.5f);

        // Only active objects tagged NPC that also carry an NPC component get Init.
        var npcs = GameObject.FindGameObjectsWithTag("NPC");
        foreach (var obj in npcs)
        {
            if (obj.TryGetComponent<NPC>(out NPC npc))
            {
                npc.Init();
            }
        }

        player.PlayerInit();

        foreach (var n in title)
        {
            n.SetActive(true);
        }
        NowState = StateGame.Title;

        foreach (var n in normal)
        {
            n.SetActive(false);
        }

        foreach (var n in opUI)
        {
            n.SetActive(false);
        }


        yield return new WaitForSecondsRealtime(0.5f);

        // Clearing the flag lets StartButton start a new run from the title.
        startButtonTap = false;

        UIManager.Instance.SetFade(true);

    }


    void Update()
    {
        // Unscaled time keeps gameTime counting through pauses and in every state.
        gameTime += Time.unscaledDeltaTime;

        // 一時停止中に呼ばれる
        UIManager.Instance.UIUpdate();

        // 時間測定
        if (NowState != StateGame.Game) // ストーリーモード中は止める
        {
            return;
        }
        // stageTime advances only in the Game state; in Base, Story or any other state it holds
        // its value.
        stageTime += Time.unscaledDeltaTime;
    }


    /// <summary>
    /// With langJP set, the input is returned unchanged. Otherwise six known Japanese labels are
    /// mapped to English, and any other string comes back untouched.
    /// </summary>
    public string GetMessage(string st)
    {
        if (systemData.langJP)
        {
            // 日本語なら input のままを返す
            return st;
        }

        switch (st)
        {
            case "購入済":
                return "Purchased";

            case "所持中":
                return "Owned";

            case "セット済み":
                return "Active";

            case "入れ替える":
                return "Swap";

            case "セットする":
                return "Equip";

            case "購入していません":
                return "Not purchased";

            default:
                // マッチしない場合は元の文字列を返しておく（安全第一）
                return st;
        }

    }
}
