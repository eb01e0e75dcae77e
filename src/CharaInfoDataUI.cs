/*
 * Shows a browsable list of entries for one category and a detail pane for the selected entry.
 * SetInfo stores the category and fades the panel in. CreateButtons then rebuilds one button per
 * entry from GetList and greys out each entry that its manager reports as not bought, not killed
 * or not unlocked. A button click, or the automatic pick of the first entry, calls UpdateDisplay
 * to fill the name, description and a category-specific stats line; a locked first entry gets
 * HideDisplay's silhouette instead. The category in selectCharaInfo drives all three switches, and
 * charaSprite holds the frames that ChangeAnime swaps between.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharaInfoDataUI : MonoBehaviour
{
    [Header("フェードさせるCanvasGroup")]
    [SerializeField] private CanvasGroup canvasGroup;

    [Header("データの表示")]
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private TMP_Text infoText;
    [SerializeField] private TMP_Text dataText;

    [Header("ボタンの生成")]
    [SerializeField] private Transform parObj;
    [SerializeField] private GameObject insButton;
    /// <summary>
    /// Category chosen by the last SetInfo call. GetList, CreateButtons and UpdateDisplay all
    /// branch on it, so it must be set before the list is built.
    /// </summary>
    private CharaInfo selectCharaInfo;
    /// <summary>
    /// Instances made by the last CreateButtons call, kept so the next call can destroy them before
    /// it builds a new list.
    /// </summary>
    private List<GameObject> generatedButtons = new List<GameObject>();
    /// <summary>
    /// The rainbow sprite replaces the list icon of the entry whose Name is exactly "Rainbow
    /// Slime".
    /// </summary>
    [Header("レインボー")]
    [SerializeField] private Sprite rainbow;

    [SerializeField] private Image charaImage;
    [SerializeField] private Image rainbowBG;
    /// <summary>
    /// Animation frames of the entry now shown. It stays null until the first UpdateDisplay or
    /// HideDisplay, which is why ChangeAnime checks it.
    /// </summary>
    private Sprite[] charaSprite;
    /// <summary>
    /// ChangeAnime indexes this in step with charaSprite, so it needs at least as many frames as
    /// any icon array that is shown.
    /// </summary>
    [SerializeField] private Sprite[] rainbowSprite;

    /// <summary>
    /// Does nothing if already active with no fade running, so a repeated open never restarts the
    /// fade from zero. An open during the fade-out stops it, so its callback no longer hides the panel.
    /// </summary>
    public void UIShow()
    {
        // The && short-circuits, so DOKill runs only while the panel is already active. If it
        // killed a tween, the code falls through and restarts the fade-in from alpha 0.
        if (gameObject.activeSelf == true && canvasGroup.DOKill() == 0) return;

        canvasGroup.alpha = 0f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // SetUpdate(true) runs the tween on unscaled time, so it still completes while DataUI
        // holds Time.timeScale at 0.
        canvasGroup.DOFade(1f, 0.2f).SetUpdate(true).OnComplete(() => { });
        gameObject.SetActive(true);
    }

    public void UIHide()
    {
        // An already inactive panel is skipped, so no fade ever starts on a hidden object.
        if (gameObject.activeSelf == false) return;

        canvasGroup.alpha = 1f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // The panel is deactivated only in the completion callback, after 0.2 seconds of unscaled
        // time.
        canvasGroup.DOFade(0f, 0.2f).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void TapChara()
    {

    }

    /// <summary>
    /// Stores the category before anything else, because GetList and the per-entry checks in
    /// CreateButtons read it. Calling this again with another category replaces the whole list.
    /// </summary>
    public void SetInfo(CharaInfo num)
    {
        selectCharaInfo = num;
        UIShow();

        CreateButtons(GetList());
    }

    /// <summary>
    /// Destroys the previous buttons, then makes one button per entry in list order. An entry whose
    /// manager match is locked is painted black and disabled; an entry with no match stays enabled.
    /// The once flag records only whether the first entry (count 0) is visible. Example: for
    /// [locked, unlocked, unlocked], once stays false, so the pane shows the first entry as a
    /// silhouette even though later entries are open.
    /// </summary>
    void CreateButtons(List<DataInfoBase> dataList)
    {
        foreach (var item in generatedButtons)
        {
            Destroy(item);
        }
        // Clearing the list right away means later calls only touch buttons from the newest build,
        // even though Unity's Destroy takes effect at the end of the frame.
        generatedButtons.Clear();
        // A null or empty list leaves no buttons and returns before dataList[0] is read below, so
        // the detail pane keeps its previous text.
        if (dataList == null || dataList.Count == 0) return;
        bool once = false;
        int count = 0;
        foreach (var data in dataList)
        {
            GameObject newButton = Instantiate(insButton, parObj);
            generatedButtons.Add(newButton);
            Image charImage = newButton.GetComponent<Image>();
            // Every entry's icon array must hold at least one sprite.
            charImage.sprite = data.icon[0];
            if (data.Name == "Rainbow Slime") charImage.sprite = rainbow;

            Button btn = newButton.GetComponent<Button>();

            // Each foreach iteration has its own data variable, so each listener captures its own
            // entry.
            btn.onClick.AddListener(() => UpdateDisplay(data));

            bool hide = false;
            // Each case finds the entry by dataInfoBase reference. hide is set only when a match
            // exists and its manager reports it as not bought, not killed or not unlocked; Enemy
            // and Boss use the same kill-count test.
            switch (selectCharaInfo)
            {
                case CharaInfo.Item:
                    ItemData item = SingletonMonoBehaviour<ActionShopManager>.Instance.itemList.FirstOrDefault(x => x.dataInfoBase == data);
                    if (item != null && SingletonMonoBehaviour<ActionShopManager>.Instance.IsBought(item) == false)
                    {
                        hide = true;
                    }
                    else if (count == 0) once = true;
                    break;
                case CharaInfo.Enemy:
                    EnemyData enemy =  SingletonMonoBehaviour<EnemyManager>.Instance.enemies.FirstOrDefault(x => x.dataInfoBase == data);
                    if (enemy != null && SingletonMonoBehaviour<GameDataManager>.Instance.GetKillCount(enemy.enemyId) == 0)
                    {
                        hide = true;
                    }
                    else if (count == 0) once = true;
                    break;
                case CharaInfo.Boss:
                    EnemyData boss = SingletonMonoBehaviour<EnemyManager>.Instance.enemies.FirstOrDefault(x => x.dataInfoBase == data);
                    if (boss != null && SingletonMonoBehaviour<GameDataManager>.Instance.GetKillCount(boss.enemyId) == 0)
                    {
                        hide = true;
                    }
                    else if (count == 0) once = true;
                    break;
                case CharaInfo.Cuel:
                    CharacterData chara = SingletonMonoBehaviour<CharaUnlockManager>.Instance.allCharacters.FirstOrDefault(x => x.dataInfoBase == data);
                    if (chara != null && SingletonMonoBehaviour<CharaUnlockManager>.Instance.IsCharaUnlocked(chara.charaName) == false)
                    {
                        hide = true;
                    }
                    else if (count == 0) once = true;
                    break;
                case CharaInfo.Crystal:
                    CrystalData crystal = SingletonMonoBehaviour<CrystalManager>.Instance.crystals.FirstOrDefault(x => x.dataInfoBase == data);
                    if (crystal != null && SingletonMonoBehaviour<CrystalManager>.Instance.GetUnlockCrystal(crystal.crystalType) == false)
                    {
                        hide = true;
                    }
                    else if (count == 0) once = true;
                    break;
                case CharaInfo.Chara:
                    CharacterData npcData = SingletonMonoBehaviour<NPCManager>.Instance.npc.FirstOrDefault(x => x.dataInfoBase == data);
                    if (npcData != null && SingletonMonoBehaviour<NPCManager>.Instance.GetUnlockNPC(npcData) == false)
                    {
                        hide = true;
                    }
                    else if (count == 0) once = true;
                    break;
            }
            if (hide)
            {
                // The black tint turns the icon into a silhouette, and interactable false blocks
                // the click listener added above.
                charImage.color = Color.black;
                btn.interactable = false;
            }
            count++;
        }
        // The first entry is shown automatically: its details if it is visible, otherwise its
        // silhouette.
        if (once)
        {
            UpdateDisplay(dataList[0]);
        }
        else
        {
            HideDisplay(dataList[0]);
        }
    }
    /// <summary>
    /// Fills the detail pane for one entry. Each button and CreateButtons call it. rainbowBG is
    /// hidden first so only the Boss case can turn it back on, and the closing white tint undoes
    /// the black set by HideDisplay.
    /// </summary>
    void UpdateDisplay(DataInfoBase data)
    {
        nameText.text = data.GetName();
        infoText.text = data.GetDescription();
        charaSprite = data.icon;
        rainbowBG.gameObject.SetActive(false);

        switch (selectCharaInfo)
        {
            case CharaInfo.Cuel:
                CharacterData chara = SingletonMonoBehaviour<CharaUnlockManager>.Instance.allCharacters.FirstOrDefault(x => x.dataInfoBase == data);
                // GetCharacterData looks the stats up by the character's charaName.
                CharacterPlayData playData = SingletonMonoBehaviour<GameDataManager>.Instance.GetCharacterData(chara.charaName);
                string con = "";
                if (SingletonMonoBehaviour<GM>.Instance.systemData.langJP)
                {
                    con = "ステージのプレイ回数 : " + playData.useCount.ToString();
                    // Splits the seconds into mm:ss. For totalPlayTime 125, minutes = 2 and
                    // seconds = 5, shown as 02:05.
                    int minutes = playData.totalPlayTime / 60;
                    int seconds = playData.totalPlayTime % 60;
                    con += "\nゲームのプレイ時間 : " + $"{minutes:00}:{seconds:00}";
                    con += "\nステージのクリア回数 : " + playData.clearCount.ToString();
                    con += "\nチャージの最大レベル : " + playData.maxChargeLv.ToString();
                    con += "\n倒した敵の数 : " + playData.totalKillEnemy.ToString();
                    con += "\nキングを撃破 : " + (playData.storyBoss ? "★ 撃破！" : "---");
                }
                else
                {
                    con = "Stage Plays : " + playData.useCount.ToString();
                    // This branch prints totalPlayTime as a plain number, without the mm:ss split.
                    con += "\nPlay Time : " + playData.totalPlayTime.ToString();
                    con += "\nStage Clears : " + playData.clearCount.ToString();
                    con += "\nMax Charge Level : " + playData.maxChargeLv.ToString();
                    con += "\nEnemies Defeated : " + playData.totalKillEnemy.ToString();
                    con += "\nKing Defeated : " + (playData.storyBoss ? "★ Done!" : "---");
                }
                dataText.text = con;
                break;
            case CharaInfo.Chara:
                CharacterData charaData = SingletonMonoBehaviour<NPCManager>.Instance.npc.FirstOrDefault(x => x.dataInfoBase == data);
                string num = SingletonMonoBehaviour<GameDataManager>.Instance.GetSupportCount(charaData.supportCharacter).ToString();
                dataText.text = SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? "サポート回数 : " + num : "Uses : " + num;
                // An entry whose NameJP equals this literal shows --- instead of its support
                // count, overwriting the text set just above.
                if (data.NameJP == "まいどねこ") dataText.text = SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? "サポート回数 : ---" : "Uses : ---";
                break;
            case CharaInfo.Enemy:
                EnemyData enemy = SingletonMonoBehaviour<EnemyManager>.Instance.enemies.FirstOrDefault(x => x.dataInfoBase == data);
                // A missing enemy and a zero kill count both print 0.
                if (enemy != null && SingletonMonoBehaviour<GameDataManager>.Instance.GetKillCount(enemy.enemyId) != 0)
                {
                    string num2 = SingletonMonoBehaviour<GameDataManager>.Instance.GetKillCount(enemy.enemyId).ToString();
                    dataText.text = SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? "倒した数 : " + num2 : "Kills : " + num2;
                }
                else
                {
                    dataText.text = SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? "倒した数 : 0" : "Kills : 0";
                }
                break;
            case CharaInfo.Boss:
                EnemyData bos = SingletonMonoBehaviour<EnemyManager>.Instance.enemies.FirstOrDefault(x => x.dataInfoBase == data);
                if (bos != null && SingletonMonoBehaviour<GameDataManager>.Instance.GetKillCount(bos.enemyId) != 0)
                {
                    string num2 = SingletonMonoBehaviour<GameDataManager>.Instance.GetKillCount(bos.enemyId).ToString();
                    dataText.text = SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? "倒した数 : " + num2 : "Kills : " + num2;
                }
                else
                {
                    dataText.text = SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? "倒した数 : 0" : "Kills : 0";
                }
                // The rainbow background is turned on only for the boss whose enemyId is 10019.
                if (bos.enemyId == 10019) rainbowBG.gameObject.SetActive(true);
                break;
            case CharaInfo.Item:
                ItemData item = SingletonMonoBehaviour<ActionShopManager>.Instance.itemList.FirstOrDefault(x => x.dataInfoBase == data);
                // The item's level from GameDataManager is shown as its max level.
                string itemNum = SingletonMonoBehaviour<GameDataManager>.Instance.GetItemLevel(item).ToString();
                dataText.text = SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? "Max レベル : " + itemNum : "Max Lv. : " + itemNum;
                break;
            case CharaInfo.Crystal:
                CrystalData crystal = SingletonMonoBehaviour<CrystalManager>.Instance.crystals.FirstOrDefault(x => x.dataInfoBase == data);
                string crystalNum = SingletonMonoBehaviour<GameDataManager>.Instance.GetCrystalCount(crystal.crystalType).ToString();
                dataText.text = SingletonMonoBehaviour<GM>.Instance.systemData.langJP ? "使用回数 : " + crystalNum : "Uses : " + crystalNum;
                break;
        }
        // A sound plays on every display, including the automatic one from CreateButtons.
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        // Resets to frame 0 of the newly assigned charaSprite.
        ChangeAnime(0);
        charaImage.color = Color.white;
    }
    /// <summary>
    /// Placeholder pane for a locked first entry. It sets generic text, hides the rainbow
    /// background, and tints the entry's own frames black as a silhouette.
    /// </summary>
    void HideDisplay(DataInfoBase data)
    {
        nameText.text = "Name";
        infoText.text = "・・・";
        charaSprite = data.icon;
        dataText.text = "---";
        rainbowBG.gameObject.SetActive(false);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        ChangeAnime(0);
        charaImage.color = Color.black;
    }
    /// <summary>
    /// Maps the selected category to its manager's entries as DataInfoBase, in the manager's order.
    /// Enemy and Boss split the same enemies list by charaType. Any other value returns an empty
    /// list, which CreateButtons treats as nothing to show.
    /// </summary>
    public List<DataInfoBase> GetList()
    {
        switch (selectCharaInfo)
        {
            case CharaInfo.Cuel:
                return SingletonMonoBehaviour<CharaUnlockManager>.Instance.allCharacters.Select(x => x.dataInfoBase).ToList();
            case CharaInfo.Chara:
                return SingletonMonoBehaviour<NPCManager>.Instance.npc.Select(x => x.dataInfoBase).ToList();
            case CharaInfo.Enemy:
                return SingletonMonoBehaviour<EnemyManager>.Instance.enemies.Where(x => x.charaType != CharaType.Boss).Select(x => x.dataInfoBase).ToList();
            case CharaInfo.Boss:
                return SingletonMonoBehaviour<EnemyManager>.Instance.enemies.Where(x => x.charaType == CharaType.Boss).Select(x => x.dataInfoBase).ToList();
            case CharaInfo.Item:
                return SingletonMonoBehaviour<ActionShopManager>.Instance.itemList.Select(x => x.dataInfoBase).ToList();
            case CharaInfo.Crystal:
                return SingletonMonoBehaviour<CrystalManager>.Instance.crystals.Select(x => x.dataInfoBase).ToList();
        }
        return new List<DataInfoBase>();
    }

    /// <summary>
    /// Shows frame num of the current entry along with the matching rainbow frame, and does nothing
    /// before any entry has been displayed. num must be a valid index in both charaSprite and
    /// rainbowSprite.
    /// </summary>
    public void ChangeAnime(int num)
    {
        if (charaSprite == null) return;
        charaImage.sprite = charaSprite[num];
        rainbowBG.sprite = rainbowSprite[num];
    }
}
