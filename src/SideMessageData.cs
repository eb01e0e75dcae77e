/*
 * Asset holding an icon, a two-language message and a sound name for SideMessageUI.Show;
 * GetMessage picks the text from GM's language flag on each read.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "SideMessageData/SideMessageData")]
public class SideMessageData : ScriptableObject
{
    public Sprite icon;
    [Multiline]
    public string message;
    [Multiline]
    public string messageEng;

    public string seName;

    public string GetMessage
    {
        get
        {
            if (SingletonMonoBehaviour<GM>.Instance.systemData.langJP)
            {
                return (message);
            }
            else
            {
                return (messageEng);
            }
        }
    }
}
