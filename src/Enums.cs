/*
 * Declares many top-level enums for characters, shops, achievements, emotes, enemies, attacks,
 * stages and more, plus the flags enum ItemTag and the IUI open/close interface. Small
 * serializable structs pair an enum value with a Pool, a CutInData or an int drop amount.
 * AttackAttribute is nested inside the static class DataEnum. The global using static of DataEnum
 * lets every file in the project name that enum without the prefix.
 */
global using static DataEnum;

/// <summary>
/// キャラの種類を表します。
/// </summary>
public enum CharaName
{
    /// <summary>
    /// Implicit values count up from 0, so Cuel is 0 and King is 7. Unity serializes enums by
    /// number, so reordering or inserting entries remaps stored values.
    /// </summary>
    Cuel,
    Fire,
    Ice,
    Plug,
    Pocha,
    Pudding,
    Shoes,
    King
}

/// <summary>
/// ショップアイテムの種類
/// </summary>
public enum ShopItemType
{
    InventoryExpand,
    ExpPack,
    Candy,
    CrystalUnlock,
    CrystalUpgrade,
    ExpDropIncrease,
    PlayerSpeed,
    PlayerAttack,
    PlayerCharge,
    PlayerHitCount,
    SupportCharacter,
    SideMenu
}

/// <summary>
/// スライムショップアイテムの種類
/// </summary>
public enum SlimeShopItemType
{
    Green,
    Blue,
    Red,
    Orange,
    Yellow,
    Purple,
    White,
    Black,
    Pinky
}

/// <summary>
/// 実績の種類
/// </summary>
public enum AchievementStatType {
    /// <summary>
    /// Thirty-six entries, from PlayTime = 0 through OverDrive = 35.
    /// </summary>
    PlayTime,
    EnemyKill,
    LevelUPCount,
    ChargeCount,
    GetCoin,
    SupportCount,
    ChestCount,
    ObjCount,
    CriticalHitCount,
    GetCandyBlue,
    GetCandyRed,
    GetCandyGold,
    GetCandyHeart,
    TargetItemLevel,
    StageEdition,
    UnlockItemCount,
    ChargeLv,
    HitCount,
    AttackCount,
    HardStageEdition,
    ThreeTypeAttack,
    NoItemKing,
    CharaUnlockCount,
    AchiCount,
    CritRate,
    SecretCount,
    NoDamageKing,
    KingKillKing,
    BestEnemyKill,
    BestSupportCount,
    BestObjCount,
    BestChargeCount,
    Bakansu,
    Gekokuzyou,
    Minimalist,
    OverDrive
}

/// <summary>
/// 実績の状態
/// </summary>
public enum AchievementState {
    /// <summary>
    /// Locked is 0, so a default or newly created value starts locked.
    /// </summary>
    Locked,
    Unlocked,
    Claimed
}

/// <summary>
/// 実績の種類
/// </summary>
public enum AchievementType {
    Run,
    Total,
    Unlock,
    Challenge,
    Title
}

/// <summary>
/// タイトルの称号の種類
/// </summary>
public enum GameTitleStatType {
    /// <summary>
    /// None sits at 13 rather than first, so default(GameTitleStatType) is KingClear, not None.
    /// </summary>
    KingClear,
    Slime3000,
    Hit15,
    Cri100,
    Coin10000,
    Secret3,
    Aci20,
    Aci35,
    Aci50,
    NoDamageKing,
    NoItem,
    BrokenObj,
    GameClear,
    None,
    Vacation,
    Reversal,
    Minimalist,
    Overdrive
}

/// <summary>
/// スピーチまとめ
/// </summary>
public enum SpeechName {
    Idle,
    Hai,
    Hatena,
    Namida,
    Odoroki,
    Zito,
    ZZz
}

/// <summary>
/// スピーチの種類
/// </summary>
public enum SpeechStatType {
    TargetStageClear,
    TargetItemLevel
}

/// <summary>
/// フキダシまとめ
/// </summary>
public enum EmoteNum
{
    /// <summary>
    /// None = -1 leaves 0 for ZZz, so the 42 named emotes run from 0 to 41 (Guruguru).
    /// </summary>
    None = -1,
    ZZz,
    Bikkuri,
    BikkuriHatena,
    Hatena,
    Onpu,
    Hungry,
    Namida,
    Wai,
    Denkyuu,
    Maru,
    Batu,
    HQ,
    Santen,
    Good,
    Ziiii,
    Kansii,
    Ase,
    Piyo,
    Yubisai,
    Kongaragaru,
    Wai2,
    Oko,
    Sankaku,
    Wai3,
    Ho,
    Help,
    Tere,
    Me,
    Naki,
    Gu,
    Choki,
    Pa,
    Fire,
    Kyouhu,
    Piyo2,
    Poison,
    Ice,
    Spider,
    Thunder,
    MeToziru,
    Ghost,
    Guruguru,
}

/// <summary>
/// NPCの名前
/// </summary>
public enum NPCName {
    /// <summary>
    /// None is 0 here, unlike EffectID and EmoteNum, where it is -1.
    /// </summary>
    None,
    Kou,
    Sae,
    ShiShyou,
    Moka,
    Kei,
    Shion,
    Gacchan
}

/// <summary>
/// バフの種類
/// </summary>
public enum BuffType
{
    None,
    Suppot,
    Candy
}

/// <summary>
/// キャンディの種類
/// </summary>
public enum CandyType
{
    Blue,
    Red,
    Gold,
    HeartStar,
    Onigiri,
    Banana,
    GoldApple
}

/// <summary>
/// スキン効果時のステージ効果まとめ
/// </summary>
public enum EffectType
{
    Hit,
    PlayerDamage,
    BossDes,
    ItemGet,
    MapItemDes,
    AfterEffect,
    Chest,
    Emote,
    AttackEffect,
    AreaBroken,
    LevelUP,
    CrystalRecovery,
    AttributeBomb,
    AttributeFire,
    AttributeIce,
    AttributeThunder,
    BossIns,
    Damage,
    DamageCritical,
    LevelCountText,
    MapBigItemDes
}

/// <summary>
/// スキン効果の発動条件
/// </summary>
public enum ConditionType
{
    None,
    StageClear,
    ItemHave,
    CharacterCount,
    TotalItemLevel,
    TargetItemLevel,
    HardStageClear,
    AchiClaimed,
    TotalKillEnemy,
    SecretColor,
    SecretKing
}

/// <summary>
/// 隠し報酬の場所
/// </summary>
public enum SecretReward {
    Coin,
    King,
    Color
}

/// <summary>
/// ステージ上の行動パターン
/// </summary>
public enum EnemyBehaviorType
{
    Idle,
    Move,
    Charge,
    RangeAttack,
}

/// <summary>
/// ドロップする便利アイテムの種類
/// </summary>
public enum ItemType
{
    /// <summary>
    /// None is not first; it takes 7, after CoinPlus. default(ItemType) is therefore Exp, so a
    /// default DroppedItem means Exp with value 0 rather than no item.
    /// </summary>
    Exp,
    ExpPlus,
    HP,
    HPPlus,
    Magnet,
    Coin,
    CoinPlus,
    None,
    CandyBlue,
    CandyRed,
    CandyGold,
    HeartStar,
    Vacation
}

/// <summary>
/// 便利アイテムのタグ
/// </summary>
[System.Flags]
public enum ItemTag
{
    /// <summary>
    /// Each tag has its own bit, so tags combine with |. For example, Attack | Cristal is 1 + 4 =
    /// 5, and (tags &amp; ItemTag.Speed) != 0 tests one bit. None, 0, is the empty set and cannot
    /// be tested that way.
    /// </summary>
    None = 0,
    Attack = 1 << 0,
    Speed = 1 << 1,
    Cristal = 1 << 2,
    EnemyDebuff = 1 << 3,
    Effect = 1 << 4,
    Economy = 1 << 5,
    Special = 1 << 6
}

/// <summary>
/// ドロップデータ
/// </summary>
[System.Serializable]
public struct DroppedItem
{
    public ItemType itemType;
    public int value;
}

/// <summary>
/// 特定のNPCは特定の武器を持ちます
/// </summary>
public enum PlayerAttack
{
    /// <summary>
    /// Normal, 0, is the only named value, so PlayerAttackPoolSetting.type has just this one named
    /// choice.
    /// </summary>
    Normal,
}

/// <summary>
/// 武器ごとに弾プールを格納します
/// </summary>
[System.Serializable]
public struct PlayerAttackPoolSetting
{
    public PlayerAttack type;
    public Pool pool;
}

/// <summary>
/// エネミーの種類
/// </summary>
public enum EnemyType
{
    Normal,
    Big,
    Capsule,
    Chest,
    Boss,
    CapsuleRed,
    CapsuleGreen,
    CapsuleGold,
    CapsuleOrange,
    ChestGold,
    ChestDiamond
}

/// <summary>
/// マップ上のSpecial行動の種類
/// </summary>
public enum EnemySpecialMove
{
    None,
    Mole
}

/// <summary>
/// エネミーの種類ごとのプールを格納します
/// </summary>
[System.Serializable]
public struct EnemySetting
{
    /// <summary>
    /// Pairs an EnemyType with a Pool. Nothing here keeps types unique across entries.
    /// </summary>
    public EnemyType type;
    public Pool pool;
}

/// <summary>
/// ギミックの出現パターン
/// </summary>
public enum EnemyInsPattern
{
    Center,
    Normal,
    Vertical,
    Straight,
    X,
    Diagonal,
    DiagonalReversed,
    MuchLessThan,
    MuchLessThanReversed,
    Circle,
    Start,
    Start2,
    Left,
    Right,
    LeftLine,
    RightLine,
    AllLine
}

/// <summary>
/// プレイヤーの攻撃の型
/// </summary>
public enum AttackType
{
    Burst,
    MultiShot,
    Random,
}

/// <summary>
/// 攻撃属性を表します
/// </summary>
public static class DataEnum
{
/// <summary>
/// Implicit values put None at 7, between DeBuffDamage and Big, so default(AttackAttribute) is
/// Normal. Bom, the last entry, is 22.
/// </summary>
public enum AttackAttribute
{
    Normal,
    Fire,
    Ice,
    Thunder,
    Rock,
    Wall,
    DeBuffDamage,
    None,
    Big,
    Small,
    Spider,
    Metal,
    Dark,
    Panic,
    Smoke,
    Poison,
    Fog,
    Star,
    FireRock,
    Thorn,
    Beam,
    BossBullet,
    Bom
}
}

/// <summary>
/// 攻撃の属性ごとのプールを格納します
/// </summary>
[System.Serializable]
public struct EnemyAttackPoolSetting
{
    public AttackAttribute type;
    public Pool pool;
}

/// <summary>
/// エフェクトのプールを格納します
/// </summary>
[System.Serializable]
public struct PoolSetting
{
    /// <summary>
    /// Keyed by EffectType, whose members run from Hit = 0 to MapBigItemDes = 20.
    /// </summary>
    public EffectType type;
    public Pool pool;
}

/// <summary>
/// ゲームのモード
/// </summary>
public enum GameMode
{
    Normal,
    Hard,
    Endless
}

/// <summary>
/// 背景の種類
/// </summary>
public enum SkyBox
{
    /// <summary>
    /// None is 0, so an unset SkyBox field reads as None.
    /// </summary>
    None,
    Base,
    Main,
    Black,
    Red
}

/// <summary>
/// RGB背景の種類
/// </summary>
public enum RGBPowerUP
{
    None,
    /// <summary>
    /// Several members share a line but still number in order: Speed is 1, SpeedFast is 6 and
    /// DogRun2 is 9.
    /// </summary>
    Speed, Scale, Attack, ScaleMini, ScaleBig, SpeedFast,
    DogRun, BossSpeed10, DogRun2
}

/// <summary>
/// ギミックの種類
/// </summary>
public enum CharaInfo
{
    Cuel,
    Chara,
    Enemy,
    Boss,
    Item,
    Crystal
}

/// <summary>
/// データ保持にて使用するキャラの種類
/// </summary>
public enum CharaType
{
    Normal,
    Boss,
    Metal,
    Big
}

/// <summary>
/// ステージのエディション
/// </summary>
public enum StageEdition
{
    Story,
    Cosmos,
}

/// <summary>
/// ステージ属性を表すEnum
/// </summary>
public enum StageAttribute {
    Normal,
    Fire,
    Water,
    Ice,
    Wind,
    Rock,
    Fog,
    Boss,
    Bomb,
    Thunder
}

/// <summary>
/// ステージ毎にカットイン時エフェクトを格納します
/// </summary>
[System.Serializable]
public struct StageCutINData {
    /// <summary>
    /// Links an EffectID to a CutInData. Unity stores effectID as its integer, so None is saved as
    /// -1.
    /// </summary>
    public EffectID effectID;
    public CutInData cutInData;
}

/// <summary>
/// クリスタルの種類を表します。
/// </summary>
public enum CrystalType
{
    /// <summary>
    /// Gold is 0 and so is the default crystal type.
    /// </summary>
    Gold,
    Blue,
    Green,
    Red,
    Orange,
    Black
}

/// <summary>
/// Open and Close take no arguments and return nothing. The public modifier is allowed on interface
/// members from C# 8 on and has no effect, since they are public by default.
/// </summary>
public interface IUI
{
    public void Open();
    public void Close();
}
