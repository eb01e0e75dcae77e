/*
 * Pauses the game and shows a statistics panel whose category buttons open CharaInfoDataUI lists.
 * UIShow registers the panel with UIManager, sets Time.timeScale to 0, fills the text from
 * GameDataManager, and unlocks the item and enemy buttons according to achievement states. UIHide
 * unregisters the panel and restores time scale before fading out. Both methods check activeSelf,
 * so repeated calls are ignored.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DataUI : MonoBehaviour, IUI
{
    [Header("フェードさせるCanvasGroup")]
    [SerializeField] private CanvasGroup canvasGroup;

    [Header("データの表示")]
    [SerializeField] private TMP_Text tMP_Text;

    [Header("ボタン")]
    [SerializeField] private Button itemButton;
    [SerializeField] private Button[] enemyButton;

    [Header("データの表示")]
    [SerializeField] private CharaInfoDataUI charaInfoDataUI;

    public void Open()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Register(this);
    }

    public void Close()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Unregister(this);
    }
    
    public void UIShow()
    {
        if (gameObject.activeSelf == true) return;

        Open();
        canvasGroup.alpha = 0f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        Time.timeScale = 0f;
        canvasGroup.DOFade(1f, 0.2f).SetUpdate(true).OnComplete(() => { });
        gameObject.SetActive(true);

        tMP_Text.text = SingletonMonoBehaviour<GameDataManager>.Instance.GetAllData();
        
        // Buttons start locked on every open and are unlocked only by a Claimed state, so a change
        // in achievement state is picked up the next time the panel opens.
        itemButton.interactable = false;
        itemButton.GetComponent<Image>().color = Color.black;

        foreach (var item in enemyButton)
        {
            item.interactable = false;
            item.GetComponent<Image>().color = Color.black;
        }
        // Achievement "11" gates the item button, and "12" gates all enemy buttons together.
        if (SingletonMonoBehaviour<AchievementManager>.Instance.GetState("11") == AchievementState.Claimed)
        {
            itemButton.interactable = true;
            itemButton.GetComponent<Image>().color = Color.white;
        }
        if (SingletonMonoBehaviour<AchievementManager>.Instance.GetState("12") == AchievementState.Claimed)
        {
            foreach (var item in enemyButton)
            {
                item.interactable = true;
                item.GetComponent<Image>().color = Color.white;
            }
        }
    }

    public void UIHide()
    {
        if (gameObject.activeSelf == false) return;

        Close();
        canvasGroup.alpha = 1f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // Time resumes at once. The fade runs on unscaled time, and the panel is deactivated only
        // when it finishes.
        Time.timeScale = 1f;
        canvasGroup.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Each category handler plays a sound and hands its category to CharaInfoDataUI, which
    /// rebuilds its list.
    /// </summary>
    public void CharaButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        charaInfoDataUI.SetInfo(CharaInfo.Chara);
    }

    public void CuelButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        charaInfoDataUI.SetInfo(CharaInfo.Cuel);
    }
    public void CrystalButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        charaInfoDataUI.SetInfo(CharaInfo.Crystal);
    }
    public void ItemButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        charaInfoDataUI.SetInfo(CharaInfo.Item);
    }
    public void EnemyButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        charaInfoDataUI.SetInfo(CharaInfo.Enemy);
    }
    public void BossButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        charaInfoDataUI.SetInfo(CharaInfo.Boss);
    }
}
