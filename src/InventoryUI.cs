/*
 * Draws one HUD item slot. RefreshState blanks it to a locked or empty look, SetItem and
 * UpdateExpUI fill in the icon, level and gauge, and SetSelect and PunchLevelText add the marker
 * and a brief enlargement of the level text.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One equipped-item slot on the HUD: icon, level, experience gauge and the selection marker.
/// </summary>
public class InventoryUI : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TMP_Text levelText;
    [SerializeField] private Image expGage;
    [SerializeField] private GameObject selectObj;

    // ロック中か空のスロットとして表示
    public void RefreshState(bool isLocked, Sprite locked, Sprite empty)
    {
        icon.sprite = isLocked ? locked : empty;
        levelText.text = "";
        expGage.fillAmount = 0f;
    }

    // アイテムのアイコンを表示
    public void SetItem(ItemData item)
    {
        // Only the first sprite of the item's icon array is shown.
        icon.sprite = item.dataInfoBase.icon[0];
    }

    // レベルと経験値ゲージを表示（reducedRequiredExp は軽減後の必要経験値）
    public void UpdateExpUI(ItemLevelData levelData, float reducedRequiredExp)
    {
        levelText.text = "Lv." + levelData.currentLevel;
        // Clamped to 0..1: 50 exp of 200 fills 0.25, and 250 of 200 still fills 1.
        expGage.fillAmount = Mathf.Clamp01(levelData.currentExp / reducedRequiredExp);
    }

    // 選択中の表示
    public void SetSelect(bool b)
    {
        selectObj.SetActive(b);
    }

    // レベルアップ時にレベルの文字を一瞬大きくする
    public void PunchLevelText()
    {
        StartCoroutine(Punch());
    }

    IEnumerator Punch()
    {
        levelText.transform.localScale = Vector3.one * 1.3f;
        // The realtime wait lets the text shrink back even while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(0.15f);
        levelText.transform.localScale = Vector3.one;
    }
}
