/*
 * Serializable record holding only whether one slime-shop item was bought.
 */
using UnityEngine;

[System.Serializable]
public class SlimeShopPurchaseData
{
    public bool purchased;
}
