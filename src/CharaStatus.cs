/*
 * Plain data holders for stat bonuses: PlusData per-stat additions, OtherData game-wide modifiers
 * with a reset, TitlePlusData title effects with a reset, and SlimePlusData. They hold values and
 * contain no logic beyond the two reset methods.
 */
using UnityEngine;
using static DataEnum;

//数値を加算したい場合はその前のクラスにいれておくと後々その都度アップデートするのが面倒じゃないよ
//カンストしてるステータスのみ記載してあるよ

//ス、数値
[System.Serializable]
public class PlusData {
	public float moveSpeed = 0;//移動過程
	public int attackCount = 0;//攻撃数
	public float attackPower = 0;//攻撃力
	public float attackinterval = 0;//攻撃間隔
	public float attackScale = 0;//攻撃サイズ
	public float attackSpeed = 0;//攻撃速度
	public float chargeSpeed = 0;//チャージ速度
	public int hitCount = 0;//ヒット数
	public float criticalProbability = 0;//クリティカル率
	public float criticalPower = 0;//クリティカル倍率
	public float luck = 0;//運気
}

[System.Serializable]
public class OtherData {

	public int expPlus = 0;//キャラや敵のレベルアップに必要な経験値の増加値

	public int hpPlus = 0;//プレイヤーの保有体力し、Inもげんてに影響
	public float coinDrop = 0f;//コインのドロップ確立を上げる

	public float requiredExp = 0f;//必要経験値減少

	public float BossAttackPower = 0f;//ボスダメージ
	public float BossCriticalProbability = 0f;//ボスへのクリティカル
	public float EnemyDef = 0f;//敵の防御力とボスの防御力
	public float EnemySpeed = 0f;//敵とボスの移動速度
	public float EnemyHP = 0f;//敵とボスのHP

	public float HPRecovery = 0f;//プレイヤーのHPの回復量 小数点は内部で処理

	public float ChestPower = 0f;//カプセルを開ける際のダメージ

	public float CrystalDamage = 0f;//水晶の修理中のダメージ

	public int GetCoinX = 0;//取得するコインの倍率
	public int GetCoinPlus = 0;//取得コイン+定額

	public float Bomb = 0;
	public float Fire = 0;
	public float Ice = 0;
	public float Thunder = 0;

    public float ResistFire = 0f;
    public float ResistIce = 0f;
    public float ResistThunder = 0f;
    public float ResistStun = 0f;
    public float ResistPanic = 0f;
    public float ResistDark = 0f;
    public float ResistPoison = 0f;

    /// <summary>
    /// Resets each field. BossCriticalProbability, EnemySpeed and GetCoinX go to 1, not 0, because
    /// they act as factors; a newly constructed instance has 0 in these three until this runs.
    /// </summary>
    public void OtherStatusInit() {
		EnemyHP = 0;
		CrystalDamage = 0;
		ChestPower = 0;
		HPRecovery = 0;
		expPlus = 0;
		hpPlus = 0;
		coinDrop = 0;
		requiredExp = 0;
		BossAttackPower = 0;
		BossCriticalProbability = 1f;
		EnemyDef = 0;
		EnemySpeed = 1f;
		GetCoinX = 1;
		GetCoinPlus = 0;
		Bomb = 0f;
		Fire = 0;
		Ice = 0;
		Thunder = 0;
		ResistFire = 0;
        ResistIce = 0;
        ResistThunder = 0;
        ResistStun = 0;
        ResistPanic = 0;
        ResistDark = 0;
        ResistPoison = 0;
    }
}

/// <summary>
/// Unlike PlusData and OtherData it has no Serializable attribute, so Unity does not serialize it
/// as a field.
/// </summary>
public class TitlePlusData {
	public float BossAttackPower = 0;//ボスダメージ
	public float AttackPower = 0;//通常攻撃ダメージ

	public bool hitMaker = false;//ヒットアクセルいらず
	public float criticalPower = 0f;//発動時のクリティカル倍率

	public bool SekiyuOu = false;//プレイヤーのレベルを常に10に
	public int hpPlus = 0;//Hpを20加算
	public int expPlus = 0;//経験値増
	public float moveSpeed = 0;//移動速度
	public bool supportCount = false;//サポートの効果時間延長
	public bool objCoin = false;//オブジェクト式コイン
	public float chargeSpeed = 0;//チャージ速さ
	public float HPRecovery = 0;//Hp回復増加
	public bool Minimalist = false;//レアチュウ
	public bool Reversal = false;//あるくん
	public bool Overdrive = false;//ビームシャッター

	/// <summary>
	/// Puts all fifteen fields back to the same values as their initializers.
	/// </summary>
	public void StatusInit() {
		BossAttackPower = 0;
		AttackPower = 0;
		hitMaker = false;
		criticalPower = 0f;
		SekiyuOu = false;
		hpPlus = 0;
		expPlus = 0;
		moveSpeed = 0;
		supportCount = false;
		objCoin = false;
		chargeSpeed = 0;
		HPRecovery = 0;
		Reversal = false;
		Minimalist = false;
		Overdrive = false;
	}
}

/// <summary>
/// Has no reset method, so cleared values come only from a new instance.
/// </summary>
public class SlimePlusData {
    public int hpPlus = 0;//Hpを20加算
	public float moveSpeed = 0;//移動速度
	public float AttackPower = 0;//通常攻撃ダメージ
	public float candyTime = 0;//あめはつほう
	public int luck = 0;//運よさ
	public float criticalPower = 0f;//クリティカル倍率
	public float supportTime = 0f;//サポートの効果時間延長
	public float attackSpeed = 0;    //あたっくすぴーど
	public int hitCount = 0;//貫通力
}
