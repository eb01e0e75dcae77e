/*
 * Holds the title definitions, looks them up by titleID, and turns the equipped title in
 * GameDataManager.Instance.nowTitle into an icon and a set of stat bonuses on CharaManager.
 * TitleUpdate rebuilds the bonus record from scratch and then has the status panel redraw, so it
 * should run after nowTitle changes. An empty string or "-1" means no title is equipped.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class GameTitleManager : SingletonMonoBehaviour<GameTitleManager>
{
    [SerializeField] private List<GameTitleData> allTitleDataList;
    public List<GameTitleData> GetAllData => allTitleDataList;

    [Header("UI参照")]
    [SerializeField] private Image titleImage;
    [SerializeField] private CharaStatusUI charaStatusUI;

    private void Start()
    {
    }

    /// <summary>
    /// GameTitleDataのIDから探す
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public GameTitleData GetBaseData(string id)
    {
        // Searches in list order and returns the first title whose titleID matches, or null when
        // none does, so duplicate IDs resolve to the earliest entry.
        return allTitleDataList.FirstOrDefault(t => t.titleID == id);
    }

    public void SetTitle(string titleID)
    {
        // Empty or "-1" means nothing is equipped, so the icon is hidden without a lookup.
        if (titleID == "" || titleID == "-1")
        {
            titleImage.gameObject.SetActive(false);
            return;
        }
        var data = GetBaseData(titleID);
        // The icon is hidden when titleID has no definition, or when the equipped title's statType
        // is None; the second check reads nowTitle, not titleID.
        if (data == null || GetBaseData(GameDataManager.Instance.nowTitle).statType == GameTitleStatType.None)
        {
            titleImage.gameObject.SetActive(false);
            return;
        }
        titleImage.gameObject.SetActive(true);


        // Only the first sprite of the title's icon array is shown.
        titleImage.sprite = data.dataInfoBase.icon[0];
    }

    public void TitleUpdate()
    {
        var chara = CharaManager.Instance;

        // A fresh TitlePlusData replaces the old one before the switch, so a previously equipped
        // title's bonus never carries over: switching from Aci20 to Aci35 gives the initialised
        // expPlus plus 12, not plus 17.
        chara.titlePlusData = new TitlePlusData();
        chara.titlePlusData.StatusInit();

        bool moveOn = true;
        // null, empty and "-1" all mean no title, which leaves only the initialised defaults.
        if (GameDataManager.Instance.nowTitle == "") moveOn = false;
        if (GameDataManager.Instance.nowTitle == null) moveOn = false;
        if (GameDataManager.Instance.nowTitle == "-1") moveOn = false;


        //称号があれば参照
        if (moveOn)
        {
            // Each stat type maps to one field: numeric fields are added to and flags are set
            // true, and a type with no case, such as None, adds nothing.
            switch (GetBaseData(GameDataManager.Instance.nowTitle).statType)
            {
                case GameTitleStatType.KingClear:
                    chara.titlePlusData.BossAttackPower += 10f;
                    break;
                case GameTitleStatType.Slime3000:
                    chara.titlePlusData.AttackPower += 5f;
                    break;
                case GameTitleStatType.Hit15:
                    chara.titlePlusData.hitMaker = true;
                    break;
                case GameTitleStatType.Cri100:
                    chara.titlePlusData.criticalPower += 8f;
                    break;
                case GameTitleStatType.Coin10000:
                    chara.titlePlusData.SekiyuOu = true;
                    break;
                case GameTitleStatType.Secret3:
                    chara.titlePlusData.hpPlus += 5;
                    break;
                case GameTitleStatType.Aci20:
                    chara.titlePlusData.expPlus += 5;
                    break;
                case GameTitleStatType.Aci35:
                    chara.titlePlusData.expPlus += 12;
                    break;
                case GameTitleStatType.Aci50:
                    chara.titlePlusData.expPlus += 25;
                    break;
                case GameTitleStatType.NoDamageKing:
                    chara.titlePlusData.moveSpeed += 5f;
                    break;
                case GameTitleStatType.NoItem:
                    chara.titlePlusData.supportCount = true;
                    break;
                case GameTitleStatType.BrokenObj:
                    chara.titlePlusData.objCoin = true;
                    break;
                case GameTitleStatType.GameClear:
                    chara.titlePlusData.chargeSpeed += 10f;
                    break;
                case GameTitleStatType.Vacation:
                    chara.titlePlusData.HPRecovery += 1;
                    break;
                case GameTitleStatType.Reversal:
                    chara.titlePlusData.Reversal = true;
                    break;
                case GameTitleStatType.Minimalist:
                    chara.titlePlusData.Minimalist = true;
                    break;
                case GameTitleStatType.Overdrive:
                    chara.titlePlusData.Overdrive = true;
                    break;
            }
        }

        // The panel is redrawn even when no title applies, so removed bonuses also disappear from
        // the display.
        charaStatusUI.MakeData();
    }
}
