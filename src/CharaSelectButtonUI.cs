/*
 * Drives one character button in the selection grid. Initialize binds it to a character and the
 * owning CharacterSelectUI. UpdateUI redraws the lock overlay, the selection highlight and the
 * King button's visibility from the unlock manager, GM and GameDataManager. A click hands the
 * character back to the owner's SelectCharacter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CharaSelectButtonUI : MonoBehaviour
{
    [Header("UIコンポーネント")]
    public Image charaImage;

    public GameObject lockOverlay;

    public GameObject nowSelect;


    private CharacterData charaData;
    private CharacterSelectUI parentUI;

    public Button selectButton;

    // 初期化メソッド
    public void Initialize(CharacterData data, CharacterSelectUI ui)
    {
        charaData = data;
        parentUI = ui;


        if (data.charaBase.charaSprite != null && data.charaBase.charaSprite.Length > 0)
        {
            charaImage.sprite = data.charaBase.charaSprite[0];
        }

        // Clearing first keeps a repeated Initialize from stacking click handlers.
        selectButton.onClick.RemoveAllListeners();
        selectButton.onClick.AddListener(OnCharaButtonClicked);

        UpdateUI();
    }

    public void UpdateUI()
    {
        // Before Initialize, or while no unlock manager exists, the button is left as it is.
        if (charaData == null || SingletonMonoBehaviour<CharaUnlockManager>.Instance == null) return;

        bool isUnlocked = SingletonMonoBehaviour<CharaUnlockManager>.Instance.IsCharaUnlocked(charaData.charaName);

        // アンロック時にロックオーバーレイを非表示
        if (lockOverlay != null)
        {
            lockOverlay.SetActive(!isUnlocked);
        }

        // 現在選択しているら、ハイライト
        bool isSelected = charaData.charaName == SingletonMonoBehaviour<GM>.Instance.charaName;
        nowSelect.SetActive(isSelected);

        // The King button stays hidden unless GameDataManager's CheckKingUnlock is true.
        if (charaData.charaName == CharaName.King)
        {
            gameObject.SetActive(false);
            if (SingletonMonoBehaviour<GameDataManager>.Instance.CheckKingUnlock)
            {
                gameObject.SetActive(true);
            }
        }
    }

    private void OnCharaButtonClicked()
    {
        parentUI.SelectCharacter(charaData);
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
    }
}
