/*
 * A data asset, created from the GameData/EnemyData menu, that holds one enemy type's ID, sprites,
 * attribute, movement, health, attack settings and drops.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyData", menuName = "GameData/EnemyData")]
public class EnemyData : ScriptableObject
{
    [HeaderAttribute("IDを")]
    public int enemyId;

    [HeaderAttribute("基本データ")]
    //データ情報(名前と説明)
    public DataInfoBase dataInfoBase;

    [HeaderAttribute("生成時のプールのタイプ")]
    public EnemyType enemyType;

    [HeaderAttribute("左右に動く --- メタル、ボスも少し？")]
    public float amplitude;
    public float frequency;

    [HeaderAttribute("スプライト")]
    public Sprite[] sprites;

    [HeaderAttribute("レインボー用のスプライト")]
    public Sprite[] rainbowSprites;

    /// <summary>
    /// This field uses the same AttackAttribute type that keys the pools in EnemyAttackPool and
    /// selects a debuff in EnemyManager.GetEffectID.
    /// </summary>
    [HeaderAttribute("属性")]
    public AttackAttribute attribute;

    [HeaderAttribute("キャラのタイプ")]
    public CharaType charaType;

    [HeaderAttribute("モグラなど特殊な動きをする時")]
    public EnemySpecialMove enemySpecialMove;

    [HeaderAttribute("基本パラメーター")]
    public int maxHP = 1; 
    public float moveSpeed = 2f;
    public int crystalDamage = 1; //クリスタに与えるダメージ
    public float scale = 1f;

    [HeaderAttribute("攻撃")]
    public float attackInterval; //攻撃開始時間
    public float attackPower = 10f;
    public float attackSpeed = 5f;
    public float attackScale = 1f;
    /// <summary>
    /// Both attack fields are attributes rather than objects, the same type EnemyAttackPool uses as
    /// keys for its pools.
    /// </summary>
    public AttackAttribute enemyAttack; //通常攻撃
    public AttackAttribute specialAttack; //特殊攻撃
    public float attackWait = 2f; //攻撃の間隔
    public int specialInterval; //何回に一回、特殊攻撃をするか
    public int  attckCount;//何　回攻撃したか
    public AttackType attackType; //拡散、ランダム、通常

    [HeaderAttribute("報酬・経験値")]
    [SerializeField] public DroppedItem[] droppedItems;
}
