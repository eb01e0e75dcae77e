/*
 * Represents one row in the support character list. Setup fills the icon and texts from a
 * SupportData and wires clicks to OnSelect. RefreshState asks SupportManager whether the character
 * is the set one, a settable one, or hidden. A click passes the data to the parent SupportUI.
 */
using UnityEngine;
using TMPro;

public class SupportSelectButton : MonoBehaviour
{
    //ボタンに表示する情報
    [SerializeField] private UnityEngine.UI.Image icon;
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private TMP_Text info;
    [SerializeField] private TMP_Text stateText; 
    [SerializeField] private UnityEngine.UI.Button selectButton;

    //参照したサポートの情報
    private SupportData supportData;
    private SupportUI parent;

    /// <summary>
    /// Stores only the parent; supportData stays unset.
    /// </summary>
    public void InitButtonSet(SupportUI parentUI)
    {
        parent = parentUI;
    }
    
    public void Setup(SupportData data, SupportUI parentUI)
    {
        supportData = data;
        parent = parentUI;

        icon.sprite = data.icon;
        nameText.text = data.GetName();
        info.text = data.GetDescription();

        selectButton.onClick.AddListener(OnSelect);
        RefreshState();
    }

    //サポートキャラが所持済みかセット済みかを判別
    public void RefreshState()
    {
        // Reactivates the row first so one hidden earlier can show again once its character is
        // unlocked.
        gameObject.SetActive(true);
        //セット済みなら選べなくする
        if(SingletonMonoBehaviour<SupportManager>.Instance.GetSupportCharacter == supportData.supportCharacter)
        {
            stateText.text = SingletonMonoBehaviour<GM>.Instance.GetMessage("セット済み");
            selectButton.GetComponent<UnityEngine.UI.Image>().color = Color.yellow;
            selectButton.interactable = false;
            return;
        }
        //所持しているならセットできる
        if(SingletonMonoBehaviour<SupportManager>.Instance.GetUnlockChara(supportData.supportCharacter))
        {
            stateText.text = SingletonMonoBehaviour<GM>.Instance.GetMessage("セットする");
            // An unlocked character that is not current shows orange and stays clickable.
            selectButton.GetComponent<UnityEngine.UI.Image>().color = Color.orange;
            selectButton.interactable = true;
            return;
        }
        //所持していないなら見せない
        stateText.text = SingletonMonoBehaviour<GM>.Instance.GetMessage("購入していません");
        selectButton.GetComponent<UnityEngine.UI.Image>().color = Color.red;
        selectButton.interactable = true;
        // Locked characters end up inactive, so they are not listed.
        gameObject.SetActive(false);
    }
    
    //選択時に呼び出す
    private void OnSelect()
    {
        // The character is set before SelectItem runs, so a row refresh there would see it as
        // current.
        parent.IconUpdate(supportData);
        parent.SelectItem();       
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
    }
}
