/*
 * Shows one active buff's icon and its remaining seconds rounded up (2.1 shows 3, 0.4 shows 1);
 * Setup must run before EffectID is read.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuffIconController : MonoBehaviour
{
    [SerializeField] private Image iconImage;
    [SerializeField] private TextMeshProUGUI timeText;

    private ActiveBuff _activeBuff;

    public EffectID EffectID => _activeBuff.BuffEffect.effectID;
    public void Setup(ActiveBuff buff)
    {
        _activeBuff = buff;
        iconImage.sprite = buff.BuffEffect.icon;
        UpdateUI();
    }

    public void UpdateUI()
    {
        if (_activeBuff != null)
        {
            // 残り秒数を整数で表示
            timeText.text = Mathf.CeilToInt(_activeBuff.RemainingTime).ToString();
        }
    }
}
