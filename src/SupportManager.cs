using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SupportManager : SingletonMonoBehaviour<SupportManager>
{
    /// <summary>
    /// Both are floats, so levelCount / levelCountMax in UIUpdate gives a fractional fill rather
    /// than integer division.
    /// </summary>
    float levelCount = 0;
    float levelCountMax = 15;
    [Header("サポートの管理")]
    public SupportData[] supportDatas;//サポートのデータ
    [SerializeField] GameObject supportObj;
    [SerializeField] Image progress;
    [Header("セットしているキャラ")]
    [SerializeField] SupportCharacter nowChara;
    [Header("サポートのボタンのアニメ")]
    [SerializeField] SupportButton supportButton;
    [Header("サポート開始時の演出")]
    [SerializeField] GameObject[] supportEffect;

    [Header("サポートのメッセージ。チャージ完了の")]
    [SerializeField] private SideMessageData sideMessageData;

    /// <summary>
    /// Counts Orange-crystal level-ups, and every second one adds a bonus point of charge;
    /// SupportInit does not reset it.
    /// </summary>
    int crystalPlus = 0;
    /// <summary>
    /// Set when the charge first fills, so later UIUpdate calls while it is true do not show the
    /// side message again.
    /// </summary>
    bool supportRady = false;

    void Start()
    {

    }

    //キャラのアンロック状況
    Dictionary<SupportCharacter, bool> unlocked = new Dictionary<SupportCharacter, bool>();

    public SaveData SupportSaveData()
    {
        return new SaveData
        {
            supportUnlockedKeys = unlocked.Keys.ToList(),
            supportUnlockedValues = unlocked.Values.ToList(),
            nowChara = nowChara
        };
    }

    public void SupportLoadFrom(SaveData data)
    {
        // unlocked復元
        unlocked = new Dictionary<SupportCharacter, bool>();
        // Pairs the lists by index, like the start data; characters absent from them count as
        // locked in GetUnlockChara.
        for (int i = 0; i < data.supportUnlockedKeys.Count; i++)
        {
            unlocked[data.supportUnlockedKeys[i]] = data.supportUnlockedValues[i];
        }

        nowChara = data.nowChara;
        SetSupportCharacter(nowChara); // ⇐ ロード後にサポート切り替えを反映
    }

    public SupportCharacter GetSupportCharacter => nowChara;

    //TeleManagerから呼ばれて、現在のセットキャラの設定を行う
    public void SetSupportCharacter(SupportCharacter supportCharacter)
    {
        nowChara = supportCharacter;
        SetSupportChara();
    }

    //このキャラが解放されているか
    public bool GetUnlockChara(SupportCharacter sType)
    {
        if (unlocked.TryGetValue(sType, out bool isUnlock))
        {
            return isUnlock;
        }
        return false;
    }

    //左下のボタンのスプライトを設定（NONEなら null）
    public Sprite GetCharaSprite()
    {
        if (nowChara == SupportCharacter.None)
        {
            return null;   // ←呼び出し側で None: なら変えない
        }
        return GetSpriteData(nowChara);
    }

    //とりあえずキャラのアイコンのみ実装（character を引数にする）
    public Sprite GetSpriteData(SupportCharacter type)
    {
        if (supportDatas == null) return null;

        // Returns the icon of the first entry for the character, or null when supportDatas is null
        // or has no entry for it.
        foreach (var data in supportDatas)
        {
            if (data.supportCharacter == type)
            {
                return data.icon;
            }
        }
        // 対応するデータが無い
        return null;
    }

    //ステージ開始時の初期化
    public void SupportInit()
    {
        // Charge needed per character: 15 by default and for Shion and None, 12 for Gacchan, 13
        // for Shishyo, 16 for Kou and Kei, 17 for Sae and Moka. Any increase from earlier taps is
        // discarded here.
        levelCountMax = 15;
        if (nowChara == SupportCharacter.Kou)
        {
            levelCountMax = 16;
        }
        if (nowChara == SupportCharacter.Sae)
        {
            levelCountMax = 17;
        }
        if (nowChara == SupportCharacter.Gacchan)
        {
            levelCountMax = 12;
        }
        if (nowChara == SupportCharacter.Kei)
        {
            levelCountMax = 16;
        }
        if (nowChara == SupportCharacter.Shion)
        {
            levelCountMax = 15;
        }
        if (nowChara == SupportCharacter.Shishyo)
        {
            levelCountMax = 13;
        }
        if (nowChara == SupportCharacter.Moka)
        {
            levelCountMax = 17;
        }

        // UIUpdate only ever switches the button to Charge, so after emptying the bar the button
        // is set back to Idle explicitly.
        levelCount = 0;
        UIUpdate();
        supportButton.SetIdle();
    }

    //キャラの解放
    public void UnlockCharacter(SupportCharacter type)
    {
        unlocked[type] = true;
    }

    //キャラの設定
    public void SetSupportChara()
    {
        // The support object is shown only when a character is set; the charge is then reset for
        // the new character.
        supportObj.SetActive(false);
        if (nowChara != SupportCharacter.None)
        {
            supportObj.SetActive(true);
        }
        SupportInit();
    }

    //キャラレベルUP時に呼ばれる
    public void LevelUP()
    {
        // No charge is gained when CharaName is King, with no support character, or while any
        // support buff is active.
        if (SingletonMonoBehaviour<GM>.Instance.charaName == CharaName.King)
        {
            return;
        }
        if (nowChara == SupportCharacter.None)
        {
            return;
        }
        if (CheckSupport())
        {
            return;//バフ中ならチャージ無し
        }
        levelCount++;
        // With the Orange crystal, two level-ups give 3 charge: the first adds 1 and sets
        // crystalPlus to 1, the second adds 1 plus a bonus 1 and resets crystalPlus to 0.
        if (SingletonMonoBehaviour<CrystalManager>.Instance.GetCurrentCrystal == CrystalType.Orange)
        {
            crystalPlus += 1;
            if (crystalPlus >= 2)
            {
                crystalPlus = 0;
                levelCount++;
            }
        }
        UIUpdate();
    }

    void UIUpdate()
    {
        progress.fillAmount = levelCount / levelCountMax;
        if (levelCount >= levelCountMax)
        {
            supportButton.SetCharge();
            if (!supportRady)
            {
                SingletonMonoBehaviour<SideMessageUI>.Instance.Show(sideMessageData);
            }
            supportRady = true;
        }
    }

    /// <summary>
    /// True while any of the seven support buffs is active, whichever character is set now.
    /// </summary>
    bool CheckSupport()
    {
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Kou))
        {
            return true;
        }
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Sae))
        {
            return true;
        }
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Gacchan))
        {
            return true;
        }
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Kei))
        {
            return true;
        }
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Shion))
        {
            return true;
        }
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Shishyo))
        {
            return true;
        }
        if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Moka))
        {
            return true;
        }
        return false;
    }

    //ボタンを押す
    public void ButtonTap()
    {
        // Use needs the Game state, a full charge, no boss wait and no active support buff; the
        // sound and charge reset happen only once all four pass.
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            return;
        }

        if (levelCount < levelCountMax)
        {
            return;
        }

        if (SingletonMonoBehaviour<UIManager>.Instance.bossWait)
        {
            return;
        }

        if (CheckSupport())
        {
            return;//バフ中はボタン押せません
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定ボタンを押す2");
        levelCount = 0;

        // Each character applies its own buff and shows supportEffect at a fixed index, 0 for Kou
        // through 6 for Moka, so that array needs seven entries in this order; Shion also calls
        // LevelUPRecovery(120) on the crystal.
        if (nowChara == SupportCharacter.Kou)
        {
            SingletonMonoBehaviour<BuffManager>.Instance.ApplyBuff(EffectID.Kou);
            supportEffect[0].SetActive(true);
        }
        if (nowChara == SupportCharacter.Sae)
        {
            SingletonMonoBehaviour<BuffManager>.Instance.ApplyBuff(EffectID.Sae);
            supportEffect[1].SetActive(true);
        }
        if (nowChara == SupportCharacter.Gacchan)
        {
            SingletonMonoBehaviour<BuffManager>.Instance.ApplyBuff(EffectID.Gacchan);
            supportEffect[2].SetActive(true);
        }
        if (nowChara == SupportCharacter.Kei)
        {
            SingletonMonoBehaviour<BuffManager>.Instance.ApplyBuff(EffectID.Kei);
            supportEffect[3].SetActive(true);
        }
        if (nowChara == SupportCharacter.Shion)
        {
            SingletonMonoBehaviour<BuffManager>.Instance.ApplyBuff(EffectID.Shion);
            supportEffect[4].SetActive(true);
            SingletonMonoBehaviour<GM>.Instance.crystal.GetComponent<Crystal>().LevelUPRecovery(120);
        }
        if (nowChara == SupportCharacter.Shishyo)
        {
            SingletonMonoBehaviour<BuffManager>.Instance.ApplyBuff(EffectID.Shishyo);
            supportEffect[5].SetActive(true);
        }
        if (nowChara == SupportCharacter.Moka)
        {
            SingletonMonoBehaviour<BuffManager>.Instance.ApplyBuff(EffectID.Moka);
            supportEffect[6].SetActive(true);
        }

        SingletonMonoBehaviour<GameDataManager>.Instance.SetSupport(nowChara);
        supportButton.SetShot();

        // A running effect coroutine is stopped first, so only one of them restores
        // Time.timeScale.
        if (effectCor != null)
        {
            StopCoroutine(effectCor);
        }

        effectCor = StartCoroutine(EffectWait());

        // SupportSkipButton reads these counts; they are raised after the effect has started.
        SingletonMonoBehaviour<GameDataManager>.Instance.AddSupportCount();

        // Each use raises the next requirement by 3, or by 2 with the Orange crystal, clamped to
        // 15..35: Gacchan goes 12, 15, 18 and Kou goes 16, 19, 22.
        int plus = 3;
        if (SingletonMonoBehaviour<CrystalManager>.Instance.GetCurrentCrystal == CrystalType.Orange)
        {
            plus = 2;
        }
        levelCountMax = Mathf.Clamp(levelCountMax + plus, 15, 35);

        UIUpdate();
    }

    Coroutine effectCor;

    /// <summary>
    /// Freezes the game for 2.8 s of real time, which is why the waits are real-time, then hides
    /// every support effect and sets Time.timeScale back to 1.
    /// </summary>
    IEnumerator EffectWait()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ビーム砲チャージ");
        Time.timeScale = 0f;
        yield return new WaitForSecondsRealtime(2.5f);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ビーム砲2");
        yield return new WaitForSecondsRealtime(0.3f);
        foreach (GameObject obj in supportEffect)
        {
            obj.SetActive(false);
        }
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Cuts the effect short with the same cleanup EffectWait ends with; with no effect running it
    /// still sets Time.timeScale to 1.
    /// </summary>
    public void Skip()
    {
        if (effectCor != null)
        {
            StopCoroutine(effectCor);
        }
        foreach (GameObject obj in supportEffect)
        {
            obj.SetActive(false);
        }
        Time.timeScale = 1f;
    }
}
