/*
 * Shows the support button's icon and animation. ChangeSprite picks a sprite from the array of the
 * character currently set in SupportManager. SetCharge, SetIdle and SetShot play the matching
 * Animator states; SupportManager calls them as the charge fills, resets and is spent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupportButton : MonoBehaviour
{
    [Header("アニメ")]
    [SerializeField] Animator anime;
    [SerializeField] Image icon;
    [Header("表情のスプライト")]
    [SerializeField] Sprite[] kou;
    [SerializeField] Sprite[] sae;
    [SerializeField] Sprite[] gacchan;
    [SerializeField] Sprite[] kei;
    [SerializeField] Sprite[] shion;
    [SerializeField] Sprite[] shishyou;
    [SerializeField] Sprite[] moka;

    /// <summary>
    /// num indexes the current character's array, so each array needs an entry at that index; with
    /// SupportCharacter.None no branch matches and the icon is left unchanged.
    /// </summary>
    public void ChangeSprite(int num)
    {
        if (SingletonMonoBehaviour<SupportManager>.Instance.GetSupportCharacter == SupportCharacter.Kou)
        {
            icon.sprite = kou[num];
        }
        if (SingletonMonoBehaviour<SupportManager>.Instance.GetSupportCharacter == SupportCharacter.Sae)
        {
            icon.sprite = sae[num];
        }
        if (SingletonMonoBehaviour<SupportManager>.Instance.GetSupportCharacter == SupportCharacter.Gacchan)
        {
            icon.sprite = gacchan[num];
        }
        if (SingletonMonoBehaviour<SupportManager>.Instance.GetSupportCharacter == SupportCharacter.Kei)
        {
            icon.sprite = kei[num];
        }
        if (SingletonMonoBehaviour<SupportManager>.Instance.GetSupportCharacter == SupportCharacter.Shion)
        {
            icon.sprite = shion[num];
        }
        if (SingletonMonoBehaviour<SupportManager>.Instance.GetSupportCharacter == SupportCharacter.Shishyo)
        {
            icon.sprite = shishyou[num];
        }
        if (SingletonMonoBehaviour<SupportManager>.Instance.GetSupportCharacter == SupportCharacter.Moka)
        {
            icon.sprite = moka[num];
        }
    }

    public void SetCharge()
    {
        anime.Play("Charge");
    }

    public void SetIdle()
    {
        // Plays Idle only while the button object is active in the hierarchy; otherwise the call
        // does nothing.
        if (gameObject.activeInHierarchy)
        {
            anime.Play("Idle");
        }
    }

    public void SetShot()
    {
        anime.Play("Shot");
    }
}
