/*
 * Drives one row of the achievement list. BindData stores the achievement and its owning list,
 * fills the type label, sprite, description and reward text, and wires the claim button. UIUpdate
 * and UpdateStateDisplay then work out the row's look and visibility from AchievementManager's
 * state for that ID. Clicking claim goes through AchievementManager.ClaimReward and then asks the
 * owning AchievementListUI to refresh every row. BindData must run before any other member,
 * because they all read the stored achievement data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// 実績リストアイテムの表示ロジック
/// </summary>
public class AchievementItemUI : MonoBehaviour
{
    [Header("UI要素への参照")]
    public Image bg;
    public TMP_Text ItemCountText; // 報酬量
    public TMP_Text InfoText; // 実績説明文
    public GameObject CheckMark; // 報酬受け取り済みチェック
    public Button ClaimButton; // 報酬受け取りボタン
    public GameObject lockObj; // ロック中のアイコン
    public Image typeTex;
    public TMP_Text typeText;
    /// <summary>
    /// Indexed by the AchievementType value cast to int, so the array must hold one sprite per enum
    /// value, in enum order.
    /// </summary>
    [SerializeField] private Sprite[] typeTextures;

    private AchievementData achievementData;
    private AchievementListUI achievementListUI;



    /// <summary>
    /// DBから取得したデータをUIに表示する
    /// </summary>
    public void BindData(AchievementData data, bool allShow, AchievementListUI achiListUI)
    {
        // Kept so the claim handler can refresh the whole list, not just this row.
        achievementListUI = achiListUI;
        achievementData = data;
        bg.color = data.color;

        if (data.achievementType == AchievementType.Run)
        {
            typeText.text = GM.Instance.systemData.langJP ? "1ラン" : "Run";
        }
        if (data.achievementType == AchievementType.Total)
        {
            typeText.text = GM.Instance.systemData.langJP ? "累計" : "Total";
        }
        if (data.achievementType == AchievementType.Unlock)
        {
            typeText.text = GM.Instance.systemData.langJP ? "新要素!" : "New!";
        }
        if (data.achievementType == AchievementType.Challenge)
        {
            typeText.text = GM.Instance.systemData.langJP ? "チャレンジ!" : "Challenge!";
        }
        if (data.achievementType == AchievementType.Title)
        {
            typeText.text = GM.Instance.systemData.langJP ? "称号" : "Title";
        }

        // For example, a type whose enum value is 3 uses typeTextures[3], and an array shorter
        // than that throws here.
        typeTex.sprite = typeTextures[(int)data.achievementType];

        InfoText.text = data.dataInfoBase.GetDescription();
        ItemCountText.text = data.RewardAmount.ToString();

        // ボタンクリックイベントの設定
        ClaimButton.onClick.RemoveAllListeners();
        // The listeners are cleared first so rebinding this row does not stack handlers; otherwise
        // one click would claim and refresh several times.
        ClaimButton.onClick.AddListener(OnClaimButtonClicked);

        UIUpdate(allShow);
    }

    public AchievementType GetAchievementType()
    {
        return achievementData.achievementType;
    }
    public void UIUpdate(bool allShow, bool typeMatch = true)
    {
        // State visuals are refreshed first, so even a row that ends up hidden is correct when it
        // is shown again.
        UpdateStateDisplay();
        if (typeMatch == false)
        {
            gameObject.SetActive(false);
        }
        else if (allShow == false && AchievementManager.Instance.GetState(achievementData.AchievementID) == AchievementState.Claimed)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        // Whichever SetActive call runs last decides visibility, so this block and the next repeat
        // the filter and claimed checks after their own gate rather than relying on the result
        // above. Title rows stay hidden until story stage 11 has a clear count above zero.
        if (achievementData.achievementType == AchievementType.Title)
        {
            if (GameDataManager.Instance.GetStageClearCount(StageEdition.Story, 11) <= 0)
            {
                gameObject.SetActive(false);
            }
            else if (typeMatch == false)
            {
                gameObject.SetActive(false);
            }
            else if (allShow == false && AchievementManager.Instance.GetState(achievementData.AchievementID) == AchievementState.Claimed)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        // This one achievement ID is also gated on CheckKingUnlock; if a row were both a Title and
        // this ID, this block would have the final say.
        if (achievementData.AchievementID == "100005")
        {
            if (GameDataManager.Instance.CheckKingUnlock == false)
            {
                gameObject.SetActive(false);
            }
            else if (typeMatch == false)
            {
                gameObject.SetActive(false);
            }
            else if (allShow == false && AchievementManager.Instance.GetState(achievementData.AchievementID) == AchievementState.Claimed)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// 解除状態とクリア状態に応じてUIを表示/非表示にする
    /// </summary>
    public void UpdateStateDisplay()
    {
        // Claimed shows the check mark, Unlocked enables claiming, and any other state is drawn as
        // locked.
        if (AchievementManager.Instance.GetState(achievementData.AchievementID) == AchievementState.Claimed)
        {
            // 報酬受け取り済みの表示
            ClaimButton.interactable = false;
            CheckMark.SetActive(true);
            lockObj.SetActive(false);
        }
        else if (AchievementManager.Instance.GetState(achievementData.AchievementID) == AchievementState.Unlocked)
        {
            // 解除済みだが、未受取
            ClaimButton.interactable = true; // ボタンを押せるようにする
            CheckMark.SetActive(false);
            lockObj.SetActive(false);
        }
        else
        {
            // 未達成（ロック中）
            ClaimButton.interactable = false;
            CheckMark.SetActive(false);
            lockObj.SetActive(true);
        }
    }

    /// <summary>
    /// 報酬ボタンが押されたときの処理
    /// </summary>
    private void OnClaimButtonClicked()
    {

        // ClaimReward only pays out when the state is Unlocked; the list refresh then re-runs
        // UIUpdate on every row, which applies the new check mark and the hide-claimed filter.
        AchievementManager.Instance.ClaimReward(achievementData.AchievementID);
        achievementListUI.UPdateUI();
    }
}
