/*
 * Lists every crystal from CrystalManager as CrystalSelectButton rows and applies the one the
 * player picks. The panel opens only in the Base state, and enabling it rebuilds the rows. A row
 * click calls IconUpdate and then SelectItem, which refreshes every row and hides the panel.
 * Hiding then rebuilds both columns of the linked status panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

public class CrystalSelectUI : MonoBehaviour, IUI
{
    //フェードのCanvasGroup
    [Header("フェードさせるCanvasGroup")]
    [SerializeField] private CanvasGroup canvasGroup;
    //ステータスのUI
    [Header("キャラのステータス")]
    [SerializeField] private CharaStatusUI charaStatusUI;

    [Header("---")]
    //一覧
    [SerializeField] private Transform content;
    //プレハブ
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private Image icon;
    private List<CrystalSelectButton> itemUIs = new List<CrystalSelectButton>();

    //セット、入れ替え
    public void Open() => SingletonMonoBehaviour<UIManager>.Instance.Register(this);
    //セットしていた、入れ替えていた
    public void Close() => SingletonMonoBehaviour<UIManager>.Instance.Unregister(this);

    //UIを出現
    public void UIShow()
    {
        if(SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Base) return;
        if(gameObject.activeSelf) return;
        Open();
        canvasGroup.alpha = 0;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // Runs on unscaled time so the fade plays while the status panel holds Time.timeScale at
        // 0.
        canvasGroup.DOFade(1.0f, 0.2f).SetUpdate(true).OnComplete(()=>
        {

        });

        // Activation fires OnEnable, which rebuilds the list on every show.
        gameObject.SetActive(true);
    }
    //UI非表示
    public void UIHide()
    {
        if(!gameObject.activeSelf) return;
        Close();
        canvasGroup.alpha = 1;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        canvasGroup.DOFade(0.0f, 0.2f).SetUpdate(true).OnComplete(()=>
        {
            gameObject.SetActive(false);
        });
        // Both status columns are rebuilt so the new crystal's icon and HP appear.
        charaStatusUI.PlusDataUpdate();
        charaStatusUI.MakeData();
    }
    
    public void TapButton()
    {
        if(SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Base) return;
        UIShow();
    }

    private void OnEnable()
    {
        Refresh();
    }

    //再描画
    public void Refresh()
    {
        // 一覧の中身を削除
        foreach (Transform child in content)
        {
            // Destroy takes effect at the end of the frame; clearing itemUIs keeps
            // RefreshSelection on the new rows only.
            Destroy(child.gameObject);
        }

        itemUIs.Clear();

        // Creates one row per crystal, including locked ones, which hide themselves in
        // RefreshState.
        foreach (var crystal in SingletonMonoBehaviour<CrystalManager>.Instance.crystals)
        {
            var itemUI = Instantiate(itemPrefab, content).GetComponent<CrystalSelectButton>();
            itemUI.Setup(crystal, this);
            itemUIs.Add(itemUI);
        }

        RefreshSelection();
    }

    //状態更新
    public void RefreshSelection()
    {
        foreach(var item in itemUIs)
        {
            item.RefreshState();
        }
    }
    //アイテムが選択されたとき
    public void SelectItem()
    {
        RefreshSelection();
        UIHide();
    }

    //アイコンの更新
    public void IconUpdate(CrystalData crystal)
    {
        // Stores the new crystal type in CrystalManager, then runs the player's LevelUpdate after
        // the change.
        icon.sprite = crystal.icon;
        SingletonMonoBehaviour<CrystalManager>.Instance.SetCrystalType(crystal.crystalType);     
        SingletonMonoBehaviour<GM>.Instance.player.LevelUpdate();
    }

   
}
