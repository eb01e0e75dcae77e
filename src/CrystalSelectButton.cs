/*
 * Represents one row in the crystal list. Setup fills the icon and texts from a CrystalData and
 * wires clicks to OnSelect. RefreshState then asks CrystalManager whether the row is the set
 * crystal, a settable one, or hidden.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CrystalSelectButton : MonoBehaviour
{
    //ボタンに表示する情報
    [SerializeField] private Image icon;
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private TMP_Text info;
    [SerializeField] private TMP_Text stateText; 
    [SerializeField] private Button selectButton;

    //参照したクリスタルの情報
    private CrystalData crystalData;
    private CrystalSelectUI parent;

    /// <summary>
    /// Stores only the parent; crystalData stays unset.
    /// </summary>
    public void InitButtonSet(CrystalSelectUI parentUI)
    {
        parent = parentUI;
    }
    
    public void Setup(CrystalData data, CrystalSelectUI parentUI)
    {
        crystalData = data;
        parent = parentUI;

        icon.sprite = data.icon;
        nameText.text = data.dataInfoBase.GetName();
        info.text = data.dataInfoBase.GetDescription();

        selectButton.onClick.AddListener(OnSelect);
        RefreshState();
    }

    //クリスタルが所持済みかセット済みかを判別
    public void RefreshState()
    {
        // Reactivates the row first so one hidden earlier can show again once its crystal is
        // unlocked.
        gameObject.SetActive(true);
        //セット済みなら選べなくする
        if(SingletonMonoBehaviour<CrystalManager>.Instance.GetCurrentCrystal == crystalData.crystalType)
        {
            stateText.text = SingletonMonoBehaviour<GM>.Instance.GetMessage("セット済み");
            selectButton.GetComponent<Image>().color = Color.yellow;
            selectButton.interactable = false;
            return;
        }
        //所持しているならセットできる
        if(SingletonMonoBehaviour<CrystalManager>.Instance.GetUnlockCrystal(crystalData.crystalType))
        {
            stateText.text = SingletonMonoBehaviour<GM>.Instance.GetMessage("セットする");
            // An unlocked crystal that is not current shows orange and stays clickable.
            selectButton.GetComponent<Image>().color = Color.orange;
            selectButton.interactable = true;
            return;
        }
        //所持していないなら見せない
        stateText.text = SingletonMonoBehaviour<GM>.Instance.GetMessage("購入していません");
        selectButton.GetComponent<Image>().color = Color.red;
        selectButton.interactable = true;
        // Locked crystals end up inactive, so they are not listed.
        gameObject.SetActive(false);
    }
    
    //選択時に呼び出す
    private void OnSelect()
    {
        // The crystal is set before SelectItem refreshes all rows, so this row then reads as
        // already set.
        parent.IconUpdate(crystalData);
        parent.SelectItem();       
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
    }
}
