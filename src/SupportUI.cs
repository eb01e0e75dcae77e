using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel for choosing the support companion; one button per entry in SupportManager.supportDatas is
/// rebuilt every time the panel becomes active.
/// </summary>
public class SupportUI : MonoBehaviour, IUI
{
    //---フェード---
    [Header("フェードさせるCanvasGroup")]
    [SerializeField]
    CanvasGroup canvasGroup;

    [Header("キャラのステータス")]
    [SerializeField]
    CharaStatusUI charaStatusUI;

    [Header("---")]
    [SerializeField]
    Transform content;          //ボタンの親オブジェクト

    [SerializeField]
    GameObject itemPrefab;      //ボタンのプレハブ

    [SerializeField]
    Image icon;

    private List<SupportSelectButton> itemUIs = new List<SupportSelectButton>();
    private bool hiding; // true while the fade-out runs

    public void Open()
    {
        UIManager.Instance.Register(this);
    }

    public void Close()
    {
        UIManager.Instance.Unregister(this);
    }

    public void UIShow()
    {
        // Opens only in the Base game state, and a second call while already visible is ignored so
        // it is not registered twice with UIManager. A call during the fade-out stops it and opens
        // the panel again.
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Base) return;
        if (gameObject.activeSelf && !hiding) return;
        canvasGroup.DOKill();
        hiding = false;

        Open();
        canvasGroup.alpha = 0;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        // SetUpdate(true) runs the fade on unscaled time, so it still plays when Time.timeScale is
        // 0.
        canvasGroup.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() =>
        {

        });

        //表示する
        gameObject.SetActive(true);
    }

    public void UIHide()
    {
        if (!gameObject.activeSelf || hiding) return;

        // The panel deactivates only when the fade completes, so activeSelf stays true for those
        // 0.2 seconds; hiding blocks a repeated hide call meanwhile.
        hiding = true;
        Close();
        canvasGroup.alpha = 1;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        canvasGroup.DOFade(0, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            //非表示にする
            hiding = false;
            gameObject.SetActive(false);
        });
        charaStatusUI.PlusDataUpdate();
    }

    public void TapButton()
    {
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Base) return;

        UIShow();
    }


    /// <summary>
    /// OnEnable runs when UIShow activates the object, so the buttons always reflect the current
    /// support data.
    /// </summary>
    private void OnEnable()
    {
        Refresh();

    }


    public void Refresh()
    {
        // Destroy is deferred to the end of the frame, so the old children still exist while the
        // new buttons are added.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        itemUIs.Clear();

        foreach (var sData in SingletonMonoBehaviour<SupportManager>.Instance.supportDatas)
        {
            CreateSelectButton(sData);
        }

        RefreshSelection();
    }

    private void CreateSelectButton(SupportData data)
    {
        var buttonObj = Instantiate(itemPrefab, content);
        var button = buttonObj.GetComponent<SupportSelectButton>();

        button.Setup(data, this);
        itemUIs.Add(button);
    }

    public void RefreshSelection()
    {
        foreach (var item in itemUIs)
        {
            item.RefreshState();
        }
    }

    /// <summary>
    /// Closing after a selection also refreshes the character status via UIHide.
    /// </summary>
    public void SelectItem()
    {
        RefreshSelection();

        UIHide();
    }

    public void IconUpdate(SupportData supportData)
    {
        icon.sprite = supportData.icon;
        SingletonMonoBehaviour<SupportManager>.Instance.SetSupportCharacter(supportData.supportCharacter);
    }
}
