/*
 * Holds a cut-in's sprite with Japanese and English text; CutInUI picks text or textEng by the
 * language setting.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CutInData", menuName = "Game/CutIn Data")]
public class CutInData : ScriptableObject
{
    [Header("カットインの画像")] public Sprite sprite;
    [Header("テキスト")] [TextArea] public string text;
    [TextArea] public string textEng;
}
