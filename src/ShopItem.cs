/*
 * Asset describing one coin-shop entry; GetName and GetDescription choose Japanese or English from
 * GM's language flag each time they are called.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "ShopItem", menuName = "Game/ShopItem Data")]
public class ShopItem : ScriptableObject
{
    /// <summary>
    /// Keys purchase records in ShopManager and drives the per-item visibility gates in ShopItemUI;
    /// for crystal_ and support_ items it is also parsed into an enum name.
    /// </summary>
    public string itemId;
    public ShopItemType itemType;
    public int price;
    public int value;

    public CandyType candyType;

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
