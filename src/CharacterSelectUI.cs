/*
 * Runs the character selection panel. On first use it builds one CharaSelectButtonUI per entry in
 * CharaUnlockManager.allCharacters, then shows the selected character's sprite, name, description,
 * raw stats and unlock cost. Selecting an unlocked character also makes it GM's current character,
 * while a locked one only shows its price or unmet requirement. The unlock button goes through
 * CharaUnlockManager.TryUnlockChara and redraws the view. Showing sets Time.timeScale to 0; hiding
 * restores it, saves all data and requests an achievement update.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;

public class CharacterSelectUI : MonoBehaviour, IUI
{
    //---フェード---
    [Header("フェードさせるCanvasGroup")]
    [SerializeField]
    CanvasGroup canvasGroup;

    [Header("ボタンの作成")]
    [SerializeField]
    private GameObject unlockCharaButtonPrefab;

    [SerializeField]
    private Transform buttonPar;
    /// <summary>
    /// Filled by CreateCharaButtons and redrawn together by RefreshAllButtonsUI.
    /// </summary>
    private List<CharaSelectButtonUI> createdButtons = new List<CharaSelectButtonUI>();

    [Header("詳細ステータス・アンロックUI")]
    // キャラの詳細ステータスを表示する
    [SerializeField]
    private TextMeshProUGUI detailedStatusText;

    [SerializeField]
    private Image charaImage;

    [SerializeField]
    private TextMeshProUGUI charaNameText;

    [SerializeField]
    private TextMeshProUGUI charaInfoText;

    private Sprite[] charaSprite;

    public Button unlockButton;
    public TextMeshProUGUI costText;



    private CharacterData selectedCharaData;
    /// <summary>
    /// Set by StartInit so the buttons and the unlock listener are created only once.
    /// </summary>
    private bool init = false;

    public void Open()
    {
        UIManager.Instance.Register(this);
    }

    public void Close()
    {
        UIManager.Instance.Unregister(this);
    }

    public CharacterData GetCharaData
    {
        get { return selectedCharaData; }
    }


    public void CharaStatusUIShow()
    {
        // Already visible means already registered with UIManager, so a second call does nothing.
        if (gameObject.activeSelf) return;

        Open();
        canvasGroup.alpha = 0;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        Time.timeScale = 0f;
        // SetUpdate(true) runs the fade on unscaled time; with timeScale at 0 a scaled tween would
        // not advance.
        canvasGroup.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() =>
        {

        });

        //表示する
        gameObject.SetActive(true);

        // On the first open the buttons are built, then the selection jumps to the character
        // stored in GM rather than the first one. It is read first, as StartInit's selection of
        // the first character overwrites it.
        CharaName current = SingletonMonoBehaviour<GM>.Instance.charaName;
        if(!init)
        {
            StartInit();
        }
        SelectCharacter(SingletonMonoBehaviour<CharaManager>.Instance.GetCharacterDataByName(current));
        if(init)
        {
            RefreshAllButtonsUI();
        }

    }

    public void CharaStatusUIHide()
    {
        if (!gameObject.activeSelf) return;

        Close();
        // Saving on close keeps any unlock and the character chosen in the panel.
        SingletonMonoBehaviour<SaveLoadManager>.Instance.SaveAll();
        SingletonMonoBehaviour<AchievementManager>.Instance.OnQueryAchievementUpdate();
        canvasGroup.alpha = 1;
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        Time.timeScale = 1f;

        // The object is deactivated only when the fade ends, so activeSelf stays true during the
        // 0.2 second fade.
        canvasGroup.DOFade(0, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            //非表示にする
            gameObject.SetActive(false);
        });
    }


    void Start()
    {

    }

    /// <summary>
    /// Also called from CharaUnlockManager's save and load, so the panel may be built before it is
    /// first shown; the init flag makes later calls return at once.
    /// </summary>
    public void StartInit()
    {
        if(init)
        {
            return;
        }

        CreateCharaButtons();

        unlockButton.onClick.AddListener(OnUnlockButtonClicked);

        if (SingletonMonoBehaviour<CharaUnlockManager>.Instance.allCharacters.Count > 0)
        {
            SelectCharacter(SingletonMonoBehaviour<CharaUnlockManager>.Instance.allCharacters[0]);
        }
        init = true;
    }



    //キャラクター選択ボタン生成
    void CreateCharaButtons()
    {
        // Without the manager no buttons are made and the list stays empty.
        if (SingletonMonoBehaviour<CharaUnlockManager>.Instance == null)
        {
            Debug.LogError("CharaUnlockManagerがロードされていません。");
            return;
        }

        foreach (var charData in SingletonMonoBehaviour<CharaUnlockManager>.Instance.allCharacters)
        {
            GameObject buttonGO = Instantiate(unlockCharaButtonPrefab, buttonPar);
            CharaSelectButtonUI buttonUI = buttonGO.GetComponent<CharaSelectButtonUI>();

            // A prefab instance without the component is still created under buttonPar but is
            // neither initialised nor tracked.
            if (buttonUI != null)
            {
                buttonUI.Initialize(charData, this);
                createdButtons.Add(buttonUI);
            }
        }
    }


    /// <summary>
    /// ChangeChara is called while GM still holds the previous character. CharaChange runs after
    /// UpdateDetailUI, which may have replaced it.
    /// </summary>
    public void SelectCharacter(CharacterData charaData)
    {
        SingletonMonoBehaviour<CharaManager>.Instance.ChangeChara();
        this.selectedCharaData = charaData;

        // Cached for ChangeAnime; UpdateDetailUI shows index 0.
        this.charaSprite = charaData.charaBase.charaSprite;

        UpdateDetailUI();
        SingletonMonoBehaviour<CharaManager>.Instance.CharaChange();
    }

    //キャラの詳細情報の更新
    void UpdateDetailUI()
    {
        if (selectedCharaData == null) return;

        CharaName chara = selectedCharaData.charaName;
        bool isUnlocked = SingletonMonoBehaviour<CharaUnlockManager>.Instance.IsCharaUnlocked(chara);
        // For an unlocked character the cost is 0 and is not displayed.
        int cost = SingletonMonoBehaviour<CharaUnlockManager>.Instance.GetUnlockCost(chara);
        int currentCoins = SingletonMonoBehaviour<CoinManager>.Instance.GetCoinCount;

        ChangeAnime(0);


        // 詳細情報テキストの生成
        charaNameText.text = selectedCharaData.dataInfoBase.GetName();
        charaInfoText.text = selectedCharaData.dataInfoBase.GetDescription();

        //---数値系UIの更新---
        string detailedInfo = $"{selectedCharaData.charaBase.moveSpeed}\n" +
                              $"{selectedCharaData.charaBase.attackCount}\n" +
                              $"{selectedCharaData.charaBase.attackPower}\n" +
                              $"{selectedCharaData.charaBase.attackinterval}\n" +
                              $"{selectedCharaData.charaBase.attackScale}\n" +
                              $"{selectedCharaData.charaBase.attackSpeed}\n" +
                              $"{selectedCharaData.charaBase.chargeSpeed}\n" +
                              $"{selectedCharaData.charaBase.hitCount}\n" +
                              $"{selectedCharaData.charaBase.criticalProbability}\n" +
                              $"{selectedCharaData.charaBase.criticalPower}\n" +
                              $"{selectedCharaData.charaBase.luck}\n" +
                              $"{selectedCharaData.charaBase.attackAttribute}";

        detailedStatusText.text = detailedInfo;

        if (isUnlocked)
        {
            costText.text = "---";
            unlockButton.interactable = false;

            // Viewing an unlocked character makes it the active one: GM.charaName is set and the
            // player's LevelUpdate is called.
            SingletonMonoBehaviour<GM>.Instance.charaName = chara;
            SingletonMonoBehaviour<GM>.Instance.player.LevelUpdate();
        }
        else
        {
            costText.text = $"{cost}";

            if(SingletonMonoBehaviour<CharaUnlockManager>.Instance.Check(chara))
            {
                // For example, a cost of 200 with 150 coins leaves the button disabled; it becomes
                // interactable once coins reach 200.
                unlockButton.interactable = (currentCoins >= cost);
            }
            else
            {
                // The requirement text replaces the cost and follows the langJP setting.
                costText.text = SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? "条件未達成" : "Requirements not met";
                unlockButton.interactable = false;
            }
        }

        // Redraws the button highlights, since GM.charaName may have changed above.
        RefreshAllButtonsUI();
    }

    ///解放ボタンが押された時
    void OnUnlockButtonClicked()
    {
        if (selectedCharaData == null || SingletonMonoBehaviour<CharaUnlockManager>.Instance == null) return;

        // An already unlocked character also returns true here, though the unlock button is
        // disabled for it.
        bool success = SingletonMonoBehaviour<CharaUnlockManager>.Instance.TryUnlockChara(selectedCharaData.charaName);

        if (success)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("金額表示");
            SingletonMonoBehaviour<MessageManager>.Instance.SetMessage("アンロックしました！");

            // 全てのボタンのUIを更新
            RefreshAllButtonsUI();

            // 解放したキャラの詳細UIも更新（ボタンが非アクティブになる）
            UpdateDetailUI();
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("クイズ不正解2");
            SingletonMonoBehaviour<MessageManager>.Instance.SetMessage("コインが足りない、または条件を満たしていません");
        }
    }

    // 全てのキャラ選択ボタンのUIを更新するヘルパーメソッド
    public void RefreshAllButtonsUI()
    {
        foreach (var buttonUI in createdButtons)
        {
            buttonUI.UpdateUI();
        }
    }


    public void ChangeAnime(int num)
    {
        if(charaSprite == null){return;}
        // num must be a valid index into the selected character's sprite array; only a missing
        // array is skipped.
        charaImage.sprite = charaSprite[num];
    }
}
