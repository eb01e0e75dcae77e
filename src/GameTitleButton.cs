/*
 * One row of a title-selection list. BindData ties the row to a GameTitleData and wires its button
 * to equip that title. InitButtonSetUP instead wires the button to clear the equipped title.
 * UIUpdate shows the row only when the title's achievement is claimed, and turns on selectObj when
 * GameDataManager.nowTitle resolves to this title.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameTitleButton : MonoBehaviour
{
    [Header("UI要素への参照")]
    [SerializeField] private Image icon;
    public TMP_Text titleText;
    public TMP_Text InfoText;
    public Button ClaimButton;
    [SerializeField] private GameObject selectObj;
    private GameTitleData gameTitleData;
    private GameTitleUI gameTitleUI;

    public void BindData(GameTitleData data, GameTitleUI gTitle)
    {
        gameTitleUI = gTitle;
        gameTitleData = data;
        titleText.text = data.dataInfoBase.GetName();
        InfoText.text = data.dataInfoBase.GetDescription();
        icon.sprite = data.dataInfoBase.icon[0];

        // Listeners are removed first so rebinding a reused row leaves a single click handler.
        ClaimButton.onClick.RemoveAllListeners();
        ClaimButton.onClick.AddListener(OnClaimButtonClicked);
        UIUpdate();
    }
    public void InitButtonSetUP(GameTitleUI gTitle)
    {
        gameTitleUI = gTitle;
        ClaimButton.onClick.RemoveAllListeners();
        ClaimButton.onClick.AddListener(InitButton);
    }

    public void UIUpdate()
    {
        // Rows set up by InitButtonSetUP have no data and stop here.
        if (gameTitleData == null) return;
        bool claimed = SingletonMonoBehaviour<AchievementManager>.Instance.GeIsClaimedUnlock(gameTitleData.achievementData.AchievementID);
        gameObject.SetActive(claimed);
        selectObj.SetActive(false);

        // An empty, null or "-1" nowTitle means no title is selected, so no row is marked.
        if (SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle == "") return;
        if (SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle == null) return;
        if (SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle == "-1") return;
        GameTitleData temp = SingletonMonoBehaviour<GameTitleManager>.Instance.GetBaseData(SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle);
        if (temp == null) return;
        if (temp.titleID == gameTitleData.titleID)
        {
            selectObj.SetActive(true);
        }
    }
    private void OnClaimButtonClicked()
    {
        // nowTitle is written before SetTitle and TitleUpdate run.
        SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle = gameTitleData.titleID;
        SingletonMonoBehaviour<GameTitleManager>.Instance.SetTitle(gameTitleData.titleID);
        SingletonMonoBehaviour<GameTitleManager>.Instance.TitleUpdate();
        gameTitleUI.SetIcon(gameTitleData);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
    }
    private void InitButton()
    {
        // The cleared value is stored first, and SetTitle then receives that empty string.
        SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle = "";
        SingletonMonoBehaviour<GameTitleManager>.Instance.TitleUpdate();
        SingletonMonoBehaviour<GameTitleManager>.Instance.SetTitle(SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle);
        gameTitleUI.SetInitIcon();
        gameTitleUI.UPdateUI();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
    }
}
