/// <summary>
/// ステータスの定義
/// </summary>
public enum StatType
{
	/// <summary>
	/// Values follow declaration order, so inserting or reordering members shifts every later
	/// stat's number and breaks any saved or serialized data.
	/// </summary>
	MaxHP,	//最大HP
	MoveSpeed,	//移動速度
	AttackCount,	//攻撃回数
	DefenseXXX,	//防御力
	AttackPower,	//攻撃力
	Attackinterval,	//攻撃間隔
	AttackScale,	//攻撃発生時間
	AttackSpeed,	//攻撃判定速度
	ChargeSpeed,	//チャージ速度
	HitCount,	//攻撃ヒット回数
	CriticalProbability,	//クリティカル確率
	CcriticalPower,	//クリティカル威力
	Luck,	//運
	ExpRate,	//経験値獲得倍率
	CoinDrop,	//敵がコインを落とす確率
	BossAttackPower,	//ボス攻撃力
	BossCriticalProbability,	//ボスクリ率
	EnemyDef,	//敵防御力減少
	EnemySpeed,	//敵移動速度減少
	RequiredExp,	//次のレベルに必要な経験値の減少
	HPRecovery, //クリア後にキャラHP回復
	ChestPower,
	CrystalDamage, //水晶に与えることができるダメージ量
	EnemyHP, //敵の体力
	/// <summary>
	/// GetCoinX and GetCoinPlus are separate stats, both noted as feeding getCoin.
	/// </summary>
	GetCoinX, //getCoin関数
	GetCoinPlus, //getCoin関数
	Bomb,
	Fire,
	Ice,
	Thunder,
	ResistFire,
	ResistIce,
	ResistThunder,
	ResistStun,
	ResistPanic,
	ResistDark,
	ResistPoison,

}
