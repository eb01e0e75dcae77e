/*
 * Asset describing one slime-shop entry with id, type, price, value and two-language text. GetName
 * and GetDescription choose Japanese or English from GM's language flag at call time. itemId is
 * what SlimeShopItemUI passes to SlimeShopManager when buying.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "SlimeItem", menuName = "Game/SlimeShopData")]
public class SlimeShopData : ScriptableObject
{
    public string itemId;
    public SlimeShopItemType itemType;
    public int price;
    public int value;

    public string displayName;
    public string displayNameEng;

    [Multiline]
    public string description;
    [Multiline]
    public string descriptionEng;

    public Sprite icon;

    public string GetName()
    {
        if (SingletonMonoBehaviour<GM>.Instance.systemData.langJP)
        {
            return (displayName);
        }
        else
        {
            return (displayNameEng);
        }
    }

    public string GetDescription()
    {
        if (SingletonMonoBehaviour<GM>.Instance.systemData.langJP)
        {
            return (description);
        }
        else
        {
            return (descriptionEng);
        }
    }
}
