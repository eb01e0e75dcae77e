using UnityEngine;

// 会話で再生するアニメーションの名前の種類

public enum TalkAnimeName
{
    None,       // なし
    NoAnime = None,
    Jump,       // ジャンプ
    Jump2,      // ジャンプ2
    Rot,        // 回転
    Ninja,      // 忍者
    Metal,      // 鉄の棒
    AppleDog,   // 林檎犬
    Fly,        // 椅子に座る
    FlyStar,    // 星になる
}

/// <summary>
/// None is zero, so a TalkSceneData left at its default belongs to no scene.
/// </summary>
public enum TalkScene
{
    None,
    OP,
    ED,
}

// 会話時にアニメーションを再生するキャラクター（シーン移行時残す処理はAudioSourceをコピーしAudioManager参照）
[System.Serializable]
public struct TalkSceneData
{
    public TalkScene talkScene;         // OPとかED
    public Animator anime;              // アニメーター（キャラ側で設定したアニメーターをセット）
    /// <summary>
    /// Must match an animation name used by the Animator in anime, or nothing plays.
    /// </summary>
    public string animeName;            // アニメーションの名前（animeで使われるやつ）
}
