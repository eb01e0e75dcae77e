/*
 * Asset for one shop item: its effect, base price, icon, and Japanese and English name and
 * description. The getters choose the language from the current system setting each time they are
 * called.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MaidoShopData", menuName = "Game/MaidoShopData")]
public class MaidoShopData : ScriptableObject
{
    public string itemId;       // 必ずユニークな文字列
    public EffectID effectID;
    public int price;
    public string displayName;
    public string displayNameEng;
    [Multiline] public string description;
    [Multiline] public string descriptionEng;
    public Sprite icon;
    public string GetName()
    {
        if(GM.Instance.systemData.langJP)return displayName;
        else return displayNameEng;
    }
    public string GetDescription()
    {
        if(GM.Instance.systemData.langJP)return description;
        else return descriptionEng;
    }

}
