using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharaManager : SingletonMonoBehaviour<CharaManager>
{

    float percent = 0.01f;

    #region 他のマネージャー
    private float[] typeMultiplier = new float[]
     {
        0f,    // 0種類: 追加なし
        -2f,   // 1種類
        -3.5f, // 2種類
        -5f,   // 3種類
        -8f,   // 4種類
        -10f,  // 5種類
        -20f,  // 6種類
        -30f,  // 7種類
        -100f  // 8種類（＝1速攻に）
     };
    [Header("キャラの管理")]
    [SerializeField] CharacterData[] characterDatas;

    [Header("カラバリのボタン")]
    [SerializeField] NPC stickSlime;
    [SerializeField] SpeechData[] speechData;

    #endregion

    #region キャラ

    public StageAttribute stageAttribute;

    public CharaBase charaBase { get; set; }
    public PlusData plusData { get; set; }

    public PlusData baseData { get; set; }

    public OtherData otherData { get; set; }
    public OtherData charaSpecial { get; set; }
    public TitlePlusData titlePlusData { get; set; }
    public SlimePlusData slimePlusData { get; set; }

    public SaveData CharaManagerToSaveData()
    {
        var saveData = new SaveData
        {
            baseData = baseData,
            otherData = otherData,
            slimePlusData = slimePlusData,
            currentColorIndex = currentColorIndex
        };
        return saveData;
    }

    public void CharaManagerLoadFrom(SaveData data)
    {
        baseData = data.baseData;
        otherData = data.otherData;
        slimePlusData = data.slimePlusData;
        currentColorIndex = data.currentColorIndex;
        ApplyColor();
    }

    public float GetHPRecovery()
    {
        int nCushion = 0;
        if (BuffManager.Instance.HasEffect(EffectID.Zabuton))
        {//ざぶとん
            nCushion = 1;
        }
        return otherData.HPRecovery + charaSpecial.HPRecovery + titlePlusData.HPRecovery + nCushion;
    }
    public float GetCrystalDamage()
    {
        return otherData.CrystalDamage + charaSpecial.CrystalDamage;
    }
    public float GetChestPower()
    {
        return otherData.ChestPower + charaSpecial.ChestPower;
    }
    public int GetHP()
    {
        return CrystalManager.Instance.HPBonusPercent + otherData.hpPlus + charaSpecial.hpPlus + titlePlusData.hpPlus + slimePlusData.hpPlus;
    }

    public int GetCrystalHP()
    {
        int ret;
        ret = (int)(CrystalManager.Instance.CrystalHP() * (1 + (float)GetHP() * 0.01f));

        return ret;
    }
    public float GetCoinDrop()
    {
        float ret;
        ret = otherData.coinDrop + charaSpecial.coinDrop;
        if (BuffManager.Instance.HasEffect(EffectID.Gacchan))
        {
            ret += 0.99f;
        }
        return ret;
    }
    public int GetCoinX()
    {
        return otherData.GetCoinX + charaSpecial.GetCoinX;
    }
    public int GetCoinPlus()
    {
        return otherData.GetCoinPlus + charaSpecial.GetCoinPlus;
    }

    public bool GetBombCheck(float fPower, int myCount)
    {
        if (GM.Instance.GetDemo)
        {
            return false;
        }
        if (BuffManager.Instance.HasEffect(EffectID.Kei))
        {//けい
            return true;
        }
        // アクション装備がない場合は発動しない
        if (!LevelUPItemManager.Instance.HasItem(ActionShopManager.Instance.bombItem))
        {
            return false;
        }
        float power = fPower;
        if (power < 2f)
        {
            power = 1f;
        }
        float stageBonus = 0f;
        if (BuffManager.Instance.HasEffect(EffectID.CatTower))
        {
            stageBonus = 3f;
        }
        switch (stageAttribute)
        {
            case StageAttribute.Fire:
                stageBonus += 2f;
                break;
            case StageAttribute.Water:
                stageBonus += -5f;
                break;
            case StageAttribute.Ice:
                stageBonus += -4f;
                break;
            case StageAttribute.Wind:
                stageBonus += -3f;
                break;
            case StageAttribute.Rock:
                stageBonus += 1f;
                break;
            case StageAttribute.Fog:
                stageBonus += -2f;
                break;
            case StageAttribute.Boss:
                stageBonus += -5f;
                break;
        }
        float rate = otherData.Bomb + charaSpecial.Bomb + stageBonus + typeMultiplier[Mathf.Min(myCount, typeMultiplier.Length - 1)];
        if (rate <= 0.5f)
        {
            rate = 0.5f;
        }
        return UnityEngine.Random.value <= rate * percent * power;
    }

    public bool GetFireCheck(float fPower, int myCount)
    {
        if (GM.Instance.GetDemo)
        {
            return false;
        }
        // 炎キャラまたはアクション装備がない場合にチェック
        if (GM.Instance.charaName != CharaName.Fire && !LevelUPItemManager.Instance.HasItem(ActionShopManager.Instance.fireItem))
        {
            return false;
        }
        float power = fPower;
        if (power < 2f)
        {
            power = 1f;
        }
        float stageBonus = 0f;
        if (BuffManager.Instance.HasEffect(EffectID.CatTower))
        {
            stageBonus = 3f;
        }
        switch (stageAttribute)
        {
            case StageAttribute.Fire:
                stageBonus += 2f;
                break;
            case StageAttribute.Water:
                stageBonus += -5f;
                break;
            case StageAttribute.Ice:
                stageBonus += -4f;
                break;
            case StageAttribute.Wind:
                stageBonus += -3f;
                break;
            case StageAttribute.Rock:
                stageBonus += -2f;
                break;
            case StageAttribute.Fog:
                stageBonus += -1f;
                break;
            case StageAttribute.Boss:
                stageBonus += -5f;
                break;
        }
        float rate = otherData.Fire + charaSpecial.Fire + stageBonus + typeMultiplier[Mathf.Min(myCount, typeMultiplier.Length - 1)];
        if (rate <= 0.5f)
        {
            rate = 0.5f;
        }
        return UnityEngine.Random.value <= rate * percent * power;
    }

    public bool GetIceCheck(float fPower, int myCount)
    {
        if (GM.Instance.GetDemo)
        {
            return false;
        }
        // 氷キャラまたはアクション装備がない場合にチェック
        if (GM.Instance.charaName != CharaName.Ice && !LevelUPItemManager.Instance.HasItem(ActionShopManager.Instance.iceItem))
        {
            return false;
        }
        float power = fPower;
        if (power < 2f)
        {
            power = 1f;
        }
        float stageBonus = 0f;
        if (BuffManager.Instance.HasEffect(EffectID.CatTower))
        {
            stageBonus = 3f;
        }
        switch (stageAttribute)
        {
            case StageAttribute.Fire:
                stageBonus += 2f;
                break;
            case StageAttribute.Water:
                stageBonus += 3f;
                break;
            case StageAttribute.Ice:
                stageBonus += 4f;
                break;
            case StageAttribute.Wind:
                stageBonus += 1f;
                break;
            case StageAttribute.Rock:
                stageBonus += -4f;
                break;
            case StageAttribute.Fog:
                stageBonus += -5f;
                break;
            case StageAttribute.Boss:
                stageBonus += -6f;
                break;
        }
        float rate = otherData.Ice + charaSpecial.Ice + stageBonus + typeMultiplier[Mathf.Min(myCount, typeMultiplier.Length - 1)];
        if (rate <= 0.5f)
        {
            rate = 0.5f;
        }
        return UnityEngine.Random.value <= rate * percent * power;
    }

    public bool GetThunderCheck(float fPower, int myCount)
    {
        if (GM.Instance.GetDemo)
        {
            return false;
        }
        // 雷キャラまたはアクション装備がない場合にチェック
        if (GM.Instance.charaName != CharaName.Plug && !LevelUPItemManager.Instance.HasItem(ActionShopManager.Instance.thunderItem))
        {
            return false;
        }
        float power = fPower;
        if (power < 2f)
        {
            power = 1f;
        }
        float stageBonus = 0f;
        if (BuffManager.Instance.HasEffect(EffectID.CatTower))
        {
            stageBonus = 3f;
        }
        switch (stageAttribute)
        {
            case StageAttribute.Fire:
                stageBonus += 2f;
                break;
            case StageAttribute.Water:
                stageBonus += 4f;
                break;
            case StageAttribute.Ice:
                stageBonus += -2f;
                break;
            case StageAttribute.Wind:
                stageBonus += -3f;
                break;
            case StageAttribute.Rock:
                stageBonus += -5f;
                break;
            case StageAttribute.Fog:
                stageBonus += -3f;
                break;
            case StageAttribute.Boss:
                stageBonus += -5f;
                break;
        }
        float rate = otherData.Thunder + charaSpecial.Thunder + stageBonus + typeMultiplier[Mathf.Min(myCount, typeMultiplier.Length - 1)];
        if (rate <= 0.5f)
        {
            rate = 0.5f;
        }
        return UnityEngine.Random.value <= rate * percent * power;
    }

    //　基本アーマーを足す
    public void SpeedUp(float num)
    {
        baseData.moveSpeed += num;

    }
    public void AttackUp(int num)
    {
        baseData.attackPower += num;
    }
    public void ChargeUp(int num)
    {
        baseData.chargeSpeed += num;
    }
    public void IncreaseHitCount(int num)
    {
        baseData.hitCount += num;
    }
    public void AddExpDropRate(int num)
    {
        otherData.expPlus += num;
    }
    public float GetEnemyHP()
    {
        return (otherData.EnemyHP + charaSpecial.EnemyHP) * percent;
    }
    public float GetBossCriticalProbability()
    {
        return (otherData.BossCriticalProbability + charaSpecial.BossCriticalProbability) * percent;
    }

    public float GetEnemySpeed()
    {
        return Mathf.Clamp(otherData.EnemySpeed + charaSpecial.EnemySpeed, 0.2f, 1000000f);
    }
    public float GetResistFire()
    {
        return (otherData.ResistFire + charaSpecial.ResistFire) * percent;
    }

    public float GetResistIce()
    {
        return (otherData.ResistIce + charaSpecial.ResistIce) * percent;
    }

    public float GetResistThunder()
    {
        return (otherData.ResistThunder + charaSpecial.ResistThunder) * percent;
    }

    public float GetResistStun()
    {
        return (otherData.ResistStun + charaSpecial.ResistStun) * percent;
    }

    public float GetResistPanic()
    {
        return (otherData.ResistPanic + charaSpecial.ResistPanic) * percent;
    }

    public float GetResistDark()
    {
        return (otherData.ResistDark + charaSpecial.ResistDark) * percent;
    }

    public float GetResistPoison()
    {
        return (otherData.ResistPoison + charaSpecial.ResistPoison) * percent;
    }

    private void Start()
    {
        InitDataMake();
    }

    void InitDataMake()
    {
        if (plusData == null)
        {
            plusData = new PlusData();
        }
        if (baseData == null)
        {
            baseData = new PlusData();
        }
        if (otherData == null)
        {
            otherData = new OtherData();
        }
        if (charaSpecial == null)
        {
            charaSpecial = new OtherData();
        }
        if (titlePlusData == null)
        {
            titlePlusData = new TitlePlusData();
        }
        if (slimePlusData == null)
        {
            slimePlusData = new SlimePlusData();
        }

    }

    int currentColorIndex = 0; // 現在のカラーインデックス
    public int GetCurrentColorIndex => currentColorIndex;
    int speechCount = 0;

    /// <summary>
    ///  色を変える
    /// </summary>
    public void NextColor()
    {
        currentColorIndex++;
        var data = GetCharacterDataByName(GM.Instance.charaName);
        // インデックスが範囲を超えた場合は最初に戻す
        if (currentColorIndex >= data.dataInfoBase.colorVariations.Count)
        {
            currentColorIndex = 0;
        }
        stickSlime.SetSpeech(speechData[speechCount]);
        speechCount++;
        if (speechCount >= speechData.Length)
        {
            speechCount = 0;
        }
        SoundManager.Instance.PlaySe("パパッ");
        ApplyColor();
    }
    public void ApplyColor()
    {
        var data = GetCharacterDataByName(GM.Instance.charaName);
        Sprite[] color = data.dataInfoBase.GetColorSprites(currentColorIndex);
        GM.Instance.player.SpriteChange(color);
    }
    /// <summary>
    /// キャラ変わったとき、状態変わったとき
    /// </summary>
    public void ChangeChara()
    {
        currentColorIndex = 0;
    }
    public void CharaChange()
    {
        charaSpecial.OtherStatusInit();

        var data = GetCharacterDataByName(GM.Instance.charaName);
        foreach (var stat in data.stats)
        {
            float value = stat.value;
            

            // StatType に応じて対応する変数を加算
            ApplyStat(stat.statType, value);
        }
    }

    private void ApplyStat(StatType type, float value)
    {
        switch (type)
        {
            case StatType.MaxHP:
                charaSpecial.hpPlus += (int)value;
                break;
            case StatType.ExpRate:
                charaSpecial.expPlus += (int)value;
                break;
            case StatType.CoinDrop:
                charaSpecial.coinDrop += value;
                break;
            case StatType.RequiredExp:
                charaSpecial.requiredExp += value;
                break;
            case StatType.BossAttackPower:
                charaSpecial.BossAttackPower += value;
                break;
            case StatType.BossCriticalProbability:
                charaSpecial.BossCriticalProbability += value;
                break;
            case StatType.EnemyDef:
                charaSpecial.EnemyDef += value;
                break;

            case StatType.EnemySpeed:
                charaSpecial.EnemySpeed += value;
                break;
            case StatType.EnemyHP:
                charaSpecial.EnemyHP += value;
                break;

            case StatType.ChestPower:
                charaSpecial.ChestPower += value;
                break;
            case StatType.HPRecovery:
                charaSpecial.HPRecovery += value;
                break;
            case StatType.CrystalDamage:
                charaSpecial.CrystalDamage += value;
                break;
            case StatType.GetCoinX:
                charaSpecial.GetCoinX += (int)value;
                break;
            case StatType.GetCoinPlus:
                charaSpecial.GetCoinPlus += (int)value;
                break;
            case StatType.Bomb:
                charaSpecial.Bomb += (int)value;
                break;
            case StatType.Fire:
                charaSpecial.Fire += (int)value;
                break;
            case StatType.Ice:
                charaSpecial.Ice += (int)value;
                break;
            case StatType.Thunder:
                charaSpecial.Thunder += (int)value;
                break;

            //プラスで記載されているので記載しない
            case StatType.MoveSpeed:
                break;
            case StatType.AttackCount:
                break;
            case StatType.DefenseXXX:
                break;
            case StatType.AttackPower:
                break;
            case StatType.Attackinterval:
                break;
            case StatType.AttackScale:
                break;
            case StatType.AttackSpeed:
                break;
            case StatType.ChargeSpeed:
                break;
            case StatType.HitCount:
                break;
            case StatType.CriticalProbability:
                break;
            case StatType.CcriticalPower:
                break;
            case StatType.Luck:
                break;



        }
    }
    public CharacterData GetCharacterDataByName(CharaName name)
    {
        return characterDatas.FirstOrDefault(data => data.charaName == name);
    }

    /// <summary>
    /// 今の攻撃状態から、最終的なフルデータを出す。
    /// </summary>
    /// <returns></returns>
    public CharaBase GetFinalCharaStats()
    {
        InitDataMake();
        var data = GetCharacterDataByName(GM.Instance.charaName);

        if (data == null)
        {
            Debug.LogError($"キャラ名: {GM.Instance.charaName} のデータが見つかりません。");
            return new CharaBase();
        }

        var bace = data.charaBase;
        var bonus = GetBaseAndGame();

        CharaBase final = new CharaBase
        {
            charaSprite = bace.charaSprite,
            attackAttribute = bace.attackAttribute,
            attackCount = bace.attackCount + bonus.attackCount,
            moveSpeed = bace.moveSpeed * (1 + bonus.moveSpeed * percent),
            attackPower = bace.attackPower * (1 + bonus.attackPower * percent),    // %加算率を適用
            attackinterval = bace.attackinterval - (bace.attackinterval * bonus.attackinterval) * percent,         // -加算率を適用
            attackScale = bace.attackScale * (1 + bonus.attackScale * percent),
            attackSpeed = bace.attackSpeed * (1 + bonus.attackSpeed * percent),
            chargeSpeed = bace.chargeSpeed * (1 + bonus.chargeSpeed * percent),
            hitCount = bace.hitCount + bonus.hitCount,
            criticalProbability = bace.criticalProbability * (1 + bonus.criticalProbability) * percent,
            criticalPower = bace.criticalPower * (1 + bonus.criticalPower * percent),
            luck = (bace.luck + bonus.luck) * percent
        };
        final.moveSpeed = Mathf.Clamp(final.moveSpeed, 1f, 15f);
        final.attackinterval = Mathf.Clamp(final .attackinterval, 0.1f, 100f);
        final.attackSpeed = Mathf.Clamp(final.attackSpeed, 1f, 35f);
        if (BuffManager.Instance.HasEffect(EffectID.CandyRed))
        {//Sr：攻撃力+50% ｀₍ᐢ⸌⸍ᐢ'₎ 
            final.attackPower *= 1.5f;
        }
        if (BuffManager.Instance.HasEffect(EffectID.HeartStar))
        {
            final.attackPower *= 1.3f;
            final.attackinterval = Mathf.Clamp(final.attackinterval*0.85f, 0.1f, 100f);
            final.chargeSpeed*= 1.2f;
        }
        if (BuffManager.Instance.HasEffect(EffectID.Nekokan))
        {
            final.attackPower *= 1.3f;
        }
        if (BuffManager.Instance.HasEffect(EffectID.CandyBlue))
        {
            final.attackinterval = Mathf.Clamp(final.attackinterval * 0.95f, 0.1f, 100f);

        }
        if (BuffManager.Instance.HasEffect(EffectID.CandyGold))
        {
            final.chargeSpeed *= 1.2f;
        }
        if (BuffManager.Instance.HasEffect(EffectID.CatNail))
        {//N： 攻撃力+10% ฅ^ᐢ●ᐢ^ฅ﻿♡ 
            final.attackPower *= 1.1f;
        }

        if (GameDataManager.Instance.nowTitle == "Title015")
        {
            float percent = 1 + 0.05f * (5- LevelUPItemManager.Instance.CheckHasItemCount());
            final.attackPower *= percent;
        }
        return final;
    }

    public CharaBase GetBaseAndGame()
    {
        InitDataMake();
        var characterData = GetCharacterDataByName(GM.Instance.charaName);
        var baseData = characterData.charaBase;
        CharaBase base2 = new CharaBase
        {
            // 定数や非加算値はbaseDataからそのまま引き継ぐ
            charaSprite = baseData.charaSprite,
            attackAttribute = baseData.attackAttribute,
            attackPrefab = baseData.attackPrefab,
            attackCount = this.plusData.attackCount + this.baseData.attackCount // 直接の加算
        };

        float BlueBonus = 0f;
        if (CrystalManager.Instance.GetCurrentCrystal == CrystalType.Blue)
        {
            BlueBonus = 20f;
        }
        base2.moveSpeed = plusData.moveSpeed + this.baseData.moveSpeed + BlueBonus + titlePlusData.moveSpeed + slimePlusData.moveSpeed; // 加算値を適用
        float RedBonus = 0f;
        if (CrystalManager.Instance.GetCurrentCrystal == CrystalType.Red)
        {
            RedBonus = 10f;
        }
        base2.attackPower = this.plusData.attackPower + this.baseData.attackPower + RedBonus + titlePlusData.AttackPower + slimePlusData.AttackPower; // 加算値を適用
        float GreenBonus = 0f;
        if (CrystalManager.Instance.GetCurrentCrystal == CrystalType.Green)
        {
            GreenBonus = 5f;
        }
        base2.attackinterval = plusData.attackinterval + this.baseData.attackinterval + GreenBonus; // 加算値を適用
        base2.attackSpeed = plusData.attackSpeed + this.baseData.attackSpeed + slimePlusData.attackSpeed; // 加算値を適用
        base2.attackScale = plusData.attackScale + this.baseData.attackScale; // 加算値を適用
        base2.chargeSpeed = plusData.chargeSpeed + this.baseData.chargeSpeed + titlePlusData.chargeSpeed; // 加算値を適用
        base2.hitCount = plusData.hitCount + this.baseData.hitCount + slimePlusData.hitCount; // 加算値を適用
        base2.criticalProbability = plusData.criticalProbability;
        base2.criticalPower = plusData.criticalPower + this.baseData.criticalPower + titlePlusData.criticalPower + slimePlusData.criticalPower; // 加算値を適用
        base2.luck = plusData.luck + this.baseData.luck + slimePlusData.luck; // 加算値を適用

        return base2;
    }

    #endregion
}

[Serializable]
public class ColorVariation
{
    public Sprite[] icons;
}
[Serializable]
public class DataInfoBase
{
    public string Name;
    public string NameJP; // キャラ名
    public Sprite[] icon;
    [TextArea]
    public string descriptionJP;
    [TextArea]
    public string descriptionEng;
    [Header("カラーバリーション --- メインも入れる")]
    public List<ColorVariation> colorVariations;

    public string GetName()
    {
        if (!GM.Instance.systemData.langJP)
        {
            return Name;
        }
        else
        {
            return NameJP;
        }
    }
    public string GetDescription()
    {
        if (!GM.Instance.systemData.langJP)
        {
            return descriptionEng;
        }
        else
        {
            return descriptionJP;
        }
    }


    public Sprite[] GetColorSprites(int index)
    {
        if (index < 0 || index >= colorVariations.Count)
        {
            return null;
        }
        return colorVariations[index].icons;
    }
}

[Serializable]
public class CharaBase
{
    // 基本情報
    public AttackAttribute attackAttribute;
    [Header("キャラのスプライト")]
    public Sprite[] charaSprite;     // キャラのスプライト
    [Header("攻撃")]
    public PlayerAttack attackPrefab; // 定数値
    [Header("攻撃のテクスチャ、ノーマル、チャージ、チャージx10")]
    public Sprite[] attackSprites;      // 攻撃のスプライト

    // キャラステータス
    public float moveSpeed = 5f;           // 移動速度（加算タイプ）
    public int attackCount = 1;            // 攻撃本数（加算タイプ）
    public float attackPower = 1f;         // 攻撃力（加算タイプ）
    public float attackinterval = 1.2f;        // 攻撃間隔（減算タイプ）
    public float attackScale = 1f;         // 攻撃サイズ（加算タイプ）
    public float attackSpeed = 10f;         // 攻撃速度（加算タイプ）
    public float chargeSpeed = 1f;         // 確率タイプ
    public int hitCount = 1;               // ヒット数（加算タイプ）
    public float criticalProbability = 1f; // クリティカル率（確率タイプ）
    public float criticalPower = 2f;       // クリティカル威力（加算タイプ）
    public float luck = 1f;                // 運（確率タイプ）

}

[CreateAssetMenu(fileName = "CharacterData", menuName = "Game/Character Data")]
public class CharacterData : ScriptableObject
{
    [Header("キャラ名")]
    public DataInfoBase dataInfoBase;
    public CharaName charaName;
    [Header("サポートキャラのとき")]
    public SupportCharacter supportCharacter;
    [Header("基本ステータス")]
    public CharaBase charaBase;
    [Header("攻撃力+10% や HP+50% ")]
    public List<StatModifier> stats;    
    [Header("サポート")]
    public int supportCount;
    public float supportTime;
    [Header("アンロックに必要なコイン")]
    public int unlockCoun = 100;
}
