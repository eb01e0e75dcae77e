/*
 * An asset holding one conversation as an ordered list of lines; TalkUI plays the lines from index
 * 0 upward, one line per advance.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Talk/TalkData",fileName = "TalkData")]
public class TalkData : ScriptableObject
{
    public List<TalkDataInfo> talks = new();
}

[System.Serializable]
public class TalkDataInfo
{
    [Header("キャラの名前")]
    public string charaName;
    [TextArea]
    [Header("会話")]
    public string sentences;
    [TextArea]
    public string sentencesEng;
    /// <summary>
    /// Decides which portrait takes charaImage and plays the animation; the other side is dimmed.
    /// </summary>
    [Header("左側に表示するか")]
    public bool left;
    [Header("反対側を消すか")]
    public bool hideChara;
    [Header("アニメ")]
    public TalkAnimeName talkAnimeName;
    [Header("キャラの画像")]
    public Sprite charaImage;
    [Header("なにか表示する画像")]
    public Sprite showImage;
    [Header("音を鳴らす")]
    public string seName;
    [Header("OP、EDなどのシーンでアニメを再生するなど")]
    public TalkSceneData talkSceneDatas;
}
