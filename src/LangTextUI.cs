/*
 * Shows one of two serialized strings in a TextMeshPro component on the same object. It picks
 * Japanese or English from the system language flag and refreshes whenever GM raises its
 * language-changed event.
 */
using TMPro;
using UnityEngine;

public class LangTextUI : MonoBehaviour
{
    TMP_Text textMeshPro;
    [TextArea][SerializeField] string jpText;
    [TextArea][SerializeField] string engText;
    void Start()
    {
        if (TryGetComponent<TextMeshProUGUI>(out var tmp))
        {
            textMeshPro = tmp;
        }
        if (TryGetComponent<TextMeshPro>(out var tmp2))
        {
            textMeshPro = tmp2;
        }

        // 言語変更イベントに登録
        GM.OnLangChanged += ChangeLang;

        // 初期表示更新
        ChangeLang();
    }

    void OnDestroy()
    {
        // The event is static, so the handler must be removed here or it would still be called
        // after this object is destroyed.
        GM.OnLangChanged -= ChangeLang;
    }

    // 言語変更時に呼ばれるメソッド（自動 or UIボタンからも）
    public void ChangeLang()
    {
        string displayText = GM.Instance.systemData.langJP ? jpText : engText;

        if (textMeshPro != null)
        {
            textMeshPro.text = displayText;
        }
    }
}
