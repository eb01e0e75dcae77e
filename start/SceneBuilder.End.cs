using UnityEngine;

// The end of a run: the clear and game-over screens and the result screen (the status part wires giving up).
public static partial class SceneBuilder
{
    static partial void BuildEnd()
    {
        // the clear and game-over screens play their clip, sound, and hide at its end
        var ui = Get<UIManager>();
        EndScreen((GameObject)Get(ui, "clearUI"), "ClearText", "ステージクリア！", "Stage clear!");
        EndScreen((GameObject)Get(ui, "gameOverUI"), "GameOverText", "クリスタルがこわれた…", "The crystal broke...");
        EndScreen((GameObject)Get(ui, "startUI"), "StartText", "スタート！", "Go!");

        // the result: the run's lines, the score and the coins, the clear mark and the way back
        var result = Get<ResultUI>();
        Set(result, "canvasGroup", Add<CanvasGroup>(result.gameObject));
        Lang(Text("ResultLabels", result.transform), string.Join("\n", ResultLabelsJP), string.Join("\n", ResultLabelsEng));
        Set(result, "tMP_Text", Text("ResultText", result.transform));
        Lang(Text("ScoreLabels", result.transform), "スコア\nコイン", "Score\nCoins");
        Set(result, "scoreText", Text("ScoreText", result.transform));
        var clear = Obj("ClearMark", result.transform, false);
        Lang(Text("Label", clear.transform), "クリア！", "Clear!");
        Set(result, "clearObj", clear);
        Set(result, "charaImage", Image("ResultChara", result.transform));
        Set(result, "anime", Anime(Obj("ResultAnime", result.transform), "CharaGameOver", "CharaClear"));
        LangButton("BackButton", result.transform, result.BackTitle, "拠点へ", "Back to base").onClick.AddListener(Get<TalkUI>().AchiCheck);

        // a stage start resets the support gauge: give it its button if the support part did not
        var support = Get<SupportManager>();
        if (Get(support, "supportButton") == null)
        {
            var b = Add<SupportButton>(Obj("SupportButton", GameHUD, false));
            Set(b, "anime", Anime(b.gameObject, "Idle", "Charge", "Shot"));
            Set(support, "supportButton", b);
        }
    }

    static readonly string[] ResultLabelsJP =
    {
        "プレイ時間", "レベルアップ", "経験値", "コイン", "宝箱", "オブジェクト", "最大チャージ", "チャージ攻撃", "サポート",
        "クリスタル被弾", "クリスタルダメージ", "撃破数", "ヒット数", "総ダメージ", "クリティカル", "クリティカル率", "DPS", "最大DPS",
    };
    static readonly string[] ResultLabelsEng =
    {
        "Time", "Level ups", "Exp", "Coins", "Chests", "Objects", "Best charge", "Charged shots", "Supports",
        "Crystal hits", "Crystal damage", "Kills", "Hits", "Damage", "Critical hits", "Critical rate", "DPS", "Best DPS",
    };

    /// <summary>A screen that shows its text and hides when its clip ends (ClearUI's animation events).</summary>
    static void EndScreen(GameObject go, string textName, string jp, string eng)
    {
        Lang(Text(textName, go.transform), jp, eng);
        Add<ClearUI>(go);
        Add<Animator>(go).AddState("Show", 2.5f, new AnimationEvent { time = 2.5f, functionName = "AnimeEnd" });
    }
}
