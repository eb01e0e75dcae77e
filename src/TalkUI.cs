/*
 * Plays scripted conversations: it finds unread talk entries whose conditions are met, queues them
 * by priority and plays them one after another, pausing the game while they show. TalkCheck fills
 * the queue. Each queued entry goes through PlayNextScenario, StoryShow's fade, SetTalk and
 * SetDialogue, then NextButton steps through the lines until TalkEnd and End reset the view with
 * DataInit and call PlayNextScenario again. talkNow and storyFade together block a new check while
 * a talk is fading in or showing. Once the queue is empty, a pending achievement reminder may run
 * and the start screen's base view is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TalkUI : SingletonMonoBehaviour<TalkUI>
{
    [SerializeField] private GameObject ShowHideObj;


    public TMPro.TextMeshProUGUI nameText;
    public TMPro.TextMeshProUGUI dialogueText;
    private List<TalkDataInfo> dialogue;
    private int index;

    private bool talkNow;
    private float wait = 0.3f;

    public bool CheckTalk => talkNow;

    private Coroutine typingCoroutine;

    [SerializeField] private Image left;
    [SerializeField] private Image right;
    [SerializeField] private Sprite noCharaSprite;

    [SerializeField] private Animator leftAnime;
    [SerializeField] private Animator rightAnime;
    [SerializeField] private Animator leftEmoteAnime;
    [SerializeField] private Animator rightEmoteAnime;

    [SerializeField] private Image imegeShow;
    [SerializeField] private Image imegeShowBG;

    [Header("会話のデータ")]
    [SerializeField] private List<TalkDataSO> talkEntry;
    public List<TalkDataSO> GetTalkEntries => talkEntry;

    public List<TalkSceneData> talkSceneDatas;

    /// <summary>
    /// Built in Start from talkSceneDatas and keyed by talkScene; ToDictionary throws if two
    /// settings share a talkScene, so each scene may appear only once.
    /// </summary>
    private Dictionary<TalkScene, Animator> _talkSceneDatas;

    private List<TalkDataSO> scenarioQueue = new List<TalkDataSO>();
    private bool storyFade;

    [Header("エンドロール")]
    [SerializeField] private CreditScroller creditScroller;
    private bool endRoll;
    private bool achiCheck;

    private Action endAction;

    private void Start()
    {
        _talkSceneDatas = talkSceneDatas.ToDictionary(
            setting => setting.talkScene,
            setting => setting.anime
        );
    }

    private void EnqueueScenario(TalkDataSO data)
    {
        // Contains keeps an entry from being queued twice when TalkCheck runs again before it
        // plays; List.Sort is not stable, so entries with equal Priority may play in either order.
        if (!scenarioQueue.Contains(data))
        {
            scenarioQueue.Add(data);
            // 優先度順に並び替え
            scenarioQueue.Sort((a, b) => a.Priority.CompareTo(b.Priority));
        }
    }

    private void PlayNextScenario()
    {
        if (scenarioQueue.Count > 0)
        {
            TalkDataSO next = scenarioQueue[0];
            endRoll = scenarioQueue[0].endRoll;
            scenarioQueue.RemoveAt(0);
            // storyFade both blocks TalkCheck during the fade-in and makes End take the longer
            // fade-out path.
            storyFade = true;
            StartCoroutine(StoryShow(next));
        }
        else
        {
            // achiCheck is consumed here, so the reminder is shown at most once per AchiCheck
            // call.
            if (achiCheck)
            {
                achiCheck = false;
                StartCoroutine(SystemMessage());
            }
            StartManager.Instance.BaseShow();
        }
    }

    private IEnumerator SystemMessage()
    {
        // There is no reminder until Story stage 1 has been cleared at least once; the one-second
        // delay uses real time so it still runs while the game is paused.
        if (GameDataManager.Instance.GetStageClearCount(StageEdition.Story, 1) == 0)
        {
            yield break;
        }
        yield return new WaitForSecondsRealtime(1);
        if (AchievementManager.Instance.CheckAchi())
        {
            MessageManager.Instance.SetMessage(GM.Instance.systemData.langJP? "報酬を受け取っていない実績があるよ！" : "You have unclaimed achievements!");
            SoundManager.Instance.PlaySe("パパッ");
        }
    }
    public void AchiCheck()
    {
        achiCheck = true;
    }

    private IEnumerator StoryShow(TalkDataSO next)
    {
        // The game is paused before fading to black, which is why the 1.5 s wait is real time;
        // SetTalk's default t keeps DataInit restoring the time scale when the talk ends.
        Time.timeScale = 0f;
        SoundManager.Instance.PlaySe("パパッ");
        UIManager.Instance.SetFade(false);
        yield return new WaitForSecondsRealtime(1.5f);
        UIManager.Instance.SetFade();
        SetTalk(next.dataInfoBase.Name);
    }


    // -------------------------------
    // 再生可能か確認して再生
    // -------------------------------
    public void TalkCheck()
    {
        // A talk that is fading in or playing is left alone; the queue is checked again later.
        if (talkNow || storyFade) return;
        // DataInit here resets the view, and the time scale when noTimer is set, before anything
        // new is queued.
        DataInit();

        foreach (var entry in talkEntry)
        {
            // まだ読んでいない & 条件を満たすなら
            if (!GameDataManager.Instance.IsRead(entry.dataInfoBase.Name) &&
                IsConditionMet(entry))
            {
                EnqueueScenario(entry);
            }
        }

        // 条件を満たしたものを順番に再生
        PlayNextScenario();
    }


    private bool IsConditionMet(TalkDataSO so)
    {
        switch (so.conditionType)
        {
            case ConditionType.StageClear:
                // For stage conditions conditionValue is the stage number: with 3, stage 3 of
                // stageEdition must have been cleared at least once.
                return GameDataManager.Instance.GetStageClearCount(so.stageEdition, so.conditionValue) > 0;
            case ConditionType.ItemHave:
                if (!ActionShopManager.Instance.IsBought(so.targetItem))
                {
                    return false;
                }
                return true;
            case ConditionType.TargetItemLevel:
                if (!(GameDataManager.Instance.GetItemLevel(so.targetItem) >= so.conditionValue))
                {
                    return false;
                }
                return true;
            case ConditionType.TotalItemLevel:
                return GameDataManager.Instance.allData.totalLevelUPCount >= so.conditionValue;
            case ConditionType.HardStageClear:
                return GameDataManager.Instance.GetHardStageClearCount(so.stageEdition, so.conditionValue) > 0;
            case ConditionType.AchiClaimed:
                // conditionValue is used as the achievement id in text form, so 5 looks up "5".
                if(AchievementManager.Instance.GetState(so.conditionValue.ToString()) != AchievementState.Claimed)
                {
                    return false;
                }
                return true;
            case ConditionType.TotalKillEnemy:
                // Kill talks need Story stage 19 cleared and a kill count strictly above
                // conditionValue: with 1000, 1000 kills fails and 1001 passes.
                if (GameDataManager.Instance.GetStageClearCount(StageEdition.Story,19) > 0)
                {
                    if (GameDataManager.Instance.allData.totalKillEnemy <= so.conditionValue)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            case ConditionType.SecretColor:
                return GameDataManager.Instance.CheckColorVariations;
            case ConditionType.SecretKing:
                return GameDataManager.Instance.CheckKingUnlock;
            default:
                return false;
        }
    }

    // -------------------------------
    // 毎フレーム
    // -------------------------------
    void Update()
    {
        if (!talkNow)
        {
            return;
        }
        if (wait > 0f)
        {
            wait -= Time.deltaTime;
            return;
        }
    }

    private bool noTimer;

    // -------------------------------
    // 外部から再生
    // -------------------------------
    public void SetTalk(string talkName, Action ac = null, bool t = true)
    {
        // noTimer decides whether DataInit sets Time.timeScale back to 1; with t false, the caller
        // has to unpause the game.
        noTimer = t;
        endAction = ac;
        // If no entry has this name, nothing starts and this call never runs ac, though noTimer
        // and endAction are still replaced.
        var foundEntry = talkEntry.FirstOrDefault(entry => entry.dataInfoBase.Name == talkName);

        if (foundEntry != null &&
            foundEntry.dataInfoBase.Name != null &&
            foundEntry.dataInfoBase.Name.Equals(talkName))
        {
            // Pausing and marking as read happen together at the start, so a talk that is skipped
            // is never queued again.
            Time.timeScale = 0f;
            // 読み履歴に追加
            GameDataManager.Instance.MarkAsRead(talkName);
            StartCoroutine(StartWait(foundEntry));
        }
    }
    private IEnumerator StartWait(TalkDataSO foundEntry)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        SetDialogue(foundEntry.talkData);
    }

    // -------------------------------
    // 会話表示
    // -------------------------------
    public void NextButton()
    {
        ShowNextDialogue();
    }

    private void SetDialogue(TalkData d)
    {
        left.sprite = noCharaSprite;
        right.sprite = noCharaSprite;
        // An empty talks list goes straight to TalkEnd from the first ShowNextDialogue.
        dialogue = d.talks;
        index = 0;
        talkNow = true;
        ShowHideObj.SetActive(true);
        ShowNextDialogue();
    }

    /// <summary>
    /// An extra y shift keyed by a portrait sprite's pixel width; widths not listed get no shift.
    /// </summary>
    private Dictionary<int, float> yOffsets = new()
    {
        { 192, -30f },
        { 128, -50f }
    };

    private void ChangeSpriteSize(Image uiImage)
    {
        var rect = uiImage.GetComponent<RectTransform>();

        // AnchoredPosition.y を0にする
        Vector2 pos = rect.anchoredPosition;
        pos.y = 0;
        rect.anchoredPosition = pos;

        // サイズを変更
        uiImage.SetNativeSize();

        // For example, a 128-wide sprite is reset to y 0, sized natively, then moved to y -50; a
        // 256-wide one stays at 0.
        int size = Mathf.RoundToInt(uiImage.sprite.rect.width);
        int height = Mathf.RoundToInt(uiImage.sprite.rect.height);

        float offset;
        if (yOffsets.TryGetValue(size, out offset))
        {
            pos = rect.anchoredPosition;
            pos.y += offset;
            rect.anchoredPosition = pos;
        }
    }

    private void ShowNextDialogue()
    {
        if (index < dialogue.Count)
        {
            // Stopping the old typing first keeps two coroutines from appending into the same
            // text, so advancing mid-line drops the rest of that line.
            if (typingCoroutine != null)
            {
                StopCoroutine(typingCoroutine);
            }

            nameText.text = dialogue[index].charaName;

            // The shown image is hidden on every line and reappears only for lines that set
            // showImage.
            imegeShow.gameObject.SetActive(false);
            imegeShowBG.gameObject.SetActive(false);
            if (dialogue[index].showImage != null)
            {
                imegeShow.gameObject.SetActive(true);
                imegeShowBG.gameObject.SetActive(true);
                imegeShow.sprite = dialogue[index].showImage;
            }

            // 音再生（SE指定がなければ標準音）
            if (dialogue[index].seName != "")
            {
                SoundManager.Instance.PlaySe(dialogue[index].seName);
            }
            else
            {
                SoundManager.Instance.PlaySe("決定ボタンを押す2");
            }



            // The speaking side is drawn white and the other dimmed to 70% grey; the animation
            // restarts from time 0 on layer 0, with the enum's name used as the state name.
            if (dialogue[index].left)
            {
                left.sprite = dialogue[index].charaImage;
                left.color = Color.white;
                right.color = new Color(0.7f, 0.7f, 0.7f, 1f);
                if (dialogue[index].talkAnimeName != TalkAnimeName.NoAnime)
                {
                    leftAnime.Play(dialogue[index].talkAnimeName.ToString(), 0, 0f);
                }
                if (dialogue[index].hideChara)
                {
                    right.sprite = noCharaSprite;
                }
                ChangeSpriteSize(left);
            }
            else
            {
                right.sprite = dialogue[index].charaImage;
                right.color = Color.white;
                left.color = new Color(0.7f, 0.7f, 0.7f, 1f);
                if (dialogue[index].talkAnimeName != TalkAnimeName.NoAnime)
                {
                    rightAnime.Play(dialogue[index].talkAnimeName.ToString(), 0, 0f);
                }
                if (dialogue[index].hideChara)
                {
                    left.sprite = noCharaSprite;
                }
                ChangeSpriteSize(right);
            }

            // Scene animations play only when talkScene has an animator registered and that
            // animator's object is active.
            if (_talkSceneDatas.TryGetValue(dialogue[index].talkSceneDatas.talkScene, out Animator anim))
            {
                if (anim != null && anim.gameObject.activeSelf)
                {
                    anim.Play(dialogue[index].talkSceneDatas.animeName);
                }
            }



            string message = GM.Instance.systemData.langJP ? dialogue[index].sentences : dialogue[index].sentencesEng;
            typingCoroutine = StartCoroutine(TypeSentence(message));

            // index already points at the next line while this one types, so the next call either
            // advances or ends the talk.
            index++;
            wait = 0.3f;
        }
        else
        {
            TalkEnd();
        }
    }

    private IEnumerator TypeSentence(string sentence)
    {
        dialogueText.text = "";
        // Types one character per 0.01 s of real time, at most one per frame, so typing continues
        // while the game is paused.
        foreach (char letter in sentence)
        {
            dialogueText.text += letter;
            yield return new WaitForSecondsRealtime(0.01f);
        }
    }

    public void TalkEnd()
    {
        // The guard makes repeated Next and Skip presses end a talk only once.
        if (!talkNow)
        {
            return;
        }

        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
        }
        talkNow = false;
        // endAction runs at once, before the fade-out, DataInit and the next queued talk.
        endAction?.Invoke();
        StartCoroutine(End());
    }

    private IEnumerator End()
    {
        // A queued story fades to black for 1s. With credits, nothing more is played until they
        // close.
        if (storyFade)
        {
            UIManager.Instance.SetFade(false);
            yield return new WaitForSecondsRealtime(1f);
            // credits is copied because DataInit below clears endRoll while the loop still needs
            // the value.
            bool credits = endRoll;
            if (credits)
            {
                creditScroller.Show();
            }
            DataInit();
            while (credits && creditScroller.gameObject.activeSelf)
            {
                yield return null;
            }
            UIManager.Instance.SetFade();
            PlayNextScenario();
        }
        else
        {
            yield return new WaitForSecondsRealtime(0.2f);
            DataInit();
            // Every talk end, including one started directly through SetTalk, moves the queue on;
            // when the queue is empty, the base view is shown again.
            PlayNextScenario();
        }
    }

    private void DataInit()
    {
        endRoll = false;
        storyFade = false;
        dialogueText.text = "";
        left.sprite = noCharaSprite;
        right.sprite = noCharaSprite;
        // Only talks started with noTimer true unpause the game here; the flag is then cleared so
        // a later call does not unpause again.
        if (noTimer)
        {
            Time.timeScale = 1f;
        }
        noTimer = false;
        leftEmoteAnime.gameObject.SetActive(false);
        rightEmoteAnime.gameObject.SetActive(false);

        imegeShow.gameObject.SetActive(false);
        imegeShowBG.gameObject.SetActive(false);

        ShowHideObj.SetActive(false);
    }
    public void SkipButton()
    {
        SoundManager.Instance.PlaySe("決定ボタンを押す2");
        // Skip ends the whole talk, not just the current line.
        TalkEnd();
    }
}
