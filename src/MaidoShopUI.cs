/*
 * Shop panel that pauses the game while open, fades in and out on unscaled time, and shows one
 * MaidoShopItemUI row per catalog item. Rows are created only on the first open, and later opens
 * just refresh them. Closing saves all data and resumes time.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MaidoShopUI : MonoBehaviour, IUI
{
    [Header("フェードさせるCanvasGroup")]
    [SerializeField] private CanvasGroup canvasGroup;

    [Header("Saleテクスチャ")]
    [SerializeField] private GameObject saleObj;
    [SerializeField] private Image bgObj;
    [SerializeField] private Color[] bgColor;
    private bool setInit;
    [SerializeField] Transform content;
    [SerializeField] GameObject itemPrefab;


    List<MaidoShopItemUI> uiList = new List<MaidoShopItemUI>();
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
        if (gameObject.activeSelf)
        {
            return;
        }
        Open();
        canvasGroup.alpha = 0;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        Time.timeScale = 0f;//時間を止める

        // SetUpdate(true) lets the fade run while timeScale is 0.
        canvasGroup.DOFade(1f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            return;
        });
        gameObject.SetActive(true);
        // When goldMaido is set, the sale marker shows and bgColor index 1 is used, otherwise
        // index 0, so bgColor needs at least two entries.
        saleObj.SetActive(MaidoShopManager.Instance.goldMaido);
        bgObj.color = bgColor[MaidoShopManager.Instance.goldMaido ? 1 : 0];
        // setInit makes row creation happen only once, so later opens never create duplicate rows.
        if (!setInit)
        {
            setInit = true;
            GenerateShopList();
            //上記関数内でRefresh処理が入ってる
        }
        else
        {
            RefreshAllItems();
        }
    }

    public void UIHide()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        Close();
        // Saving happens as soon as the close is requested, before the fade starts.
        SaveLoadManager.Instance.SaveAll();

        canvasGroup.alpha = 1;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        Time.timeScale = 1f;//時間を止める解除


        // The object is deactivated only after the 0.2 second fade-out completes.
        canvasGroup.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
    private void Start()
    {

    }
    private void GenerateShopList()
    {
        foreach (var item in MaidoShopManager.Instance.GetItemList())
        {
            var ui = Instantiate(itemPrefab, content).GetComponent<MaidoShopItemUI>();
            ui.Setup(item,this);
            uiList.Add(ui);
        }
        
    }
    public void RefreshAllItems()
    {
        foreach (var ui in uiList)
        {
            ui.RefreshUI();
        }
    }


}
