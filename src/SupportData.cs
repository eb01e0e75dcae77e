/*
 * ScriptableObject asset, made from the Game/Support Data menu, holding one support character's
 * icon and its Japanese and English name and description; the getters pick the language by GM's
 * systemData.langJP.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SupportData", menuName = "Game/Support Data")]
public class SupportData : ScriptableObject
{
    [Header("基本情報")]
    public string supportName;
    public string supportNameEng;
    public SupportCharacter supportCharacter;
    [TextArea] public string description;
    [TextArea] public string descriptionEng;
    public Sprite icon;

    public string GetName()
    {
        if (SingletonMonoBehaviour<GM>.Instance.systemData.langJP)
        {
            return supportName;

        }
        return supportNameEng;

    }

    public string GetDescription()
    {
        if (SingletonMonoBehaviour<GM>.Instance.systemData.langJP)
        {
            return description;

        }
        return descriptionEng;

    }
}
