/*
 * Keeps the list of active enemies and drives them. Update calls OnUpdate on each enemy while the
 * game state is Game or Ready, and GameOver, AllHide and GameClear pass the matching call to every
 * enemy that is still active. Each sweep walks backwards and drops deactivated enemies, so
 * GetEnemyCount can include enemies hidden since the last sweep. GetEffectID maps an attack
 * attribute to the debuff a hit applies.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
{
    [HeaderAttribute("全ての敵")]
    public List<EnemyData> enemies = new List<EnemyData>();
    List<Enemy> activeEnemies = new List<Enemy>();
    public int GetEnemyCount => activeEnemies.Count;

    //ほぼすべての更新をここで行う
    bool CheckMove()
    {
        // Returns true, meaning the update is skipped, in any state other than Game or Ready.
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game&&
            SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Ready)
        {
            return true;
        }
        return false;
    }

    void Update()
    {
        if (CheckMove())
        {
            return;
        }

        // 後ろから抜けて非表示になってたら减らす
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            // Walking from the end keeps unvisited indices valid when RemoveAt drops an entry.
            if (activeEnemies[i].gameObject.activeSelf)
            {
                activeEnemies[i].OnUpdate();
            }
            else
            {
                activeEnemies.RemoveAt(i);
            }
        }
    }

    public void RegisterEnemy(Enemy enemy)
    {
        // The Contains check keeps an enemy that registers again from being listed twice.
        if (!activeEnemies.Contains(enemy))
            activeEnemies.Add(enemy);
    }

    public void UnregisterEnemy(Enemy enemy)
    {
        if (activeEnemies.Contains(enemy))
            activeEnemies.Remove(enemy);
    }

    /// <summary>
    /// ゲームオーバー時の表示に移行するためにアニメーションを再生
    /// </summary>
    public void GameOver()
    {
        // 後ろから抜けて非表示になってたら减らす
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            if (activeEnemies[i].gameObject.activeSelf)
            {
                activeEnemies[i].GameOver();
            }
            else
            {
                activeEnemies.RemoveAt(i);
            }
        }
    }

    public void AllHide()
    {
        // 後ろから抜けて非表示になってたら减らす
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            if (activeEnemies[i].gameObject.activeSelf)
            {
                activeEnemies[i].AllHide();
            }
            else
            {
                activeEnemies.RemoveAt(i);
            }
        }
    }

    //クリアしたので逃げる
    public void GameClear()
    {
        //後ろから抜けて非表示になってたら减らす
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            if (activeEnemies[i].gameObject.activeSelf)
            {
                activeEnemies[i].GameClear();
            }
            else
            {
                activeEnemies.RemoveAt(i);
            }
        }
    }

    public EffectID GetEffectID(AttackAttribute attribute)
    {
        switch (attribute)
        {
            //炎
            case AttackAttribute.Fire:
                return EffectID.De_Fire;

            //氷
            case AttackAttribute.Ice:
                return EffectID.De_Ice;

            //雷
            case AttackAttribute.Thunder:
                return EffectID.De_Thunder;

            //石
            case AttackAttribute.Rock:
                // Rock is the one attribute whose debuff is a stun rather than an effect named
                // after the attribute.
                return EffectID.De_Stun;
            
            //パニック
            case AttackAttribute.Panic:
                return EffectID.De_Panic;

            //ヤミ
            case AttackAttribute.Dark:
                return EffectID.De_Dark;

            //睡眠
            case AttackAttribute.Smoke:
                return EffectID.De_Smoke;

            //毒
            case AttackAttribute.Poison:
                return EffectID.De_Poison;

                // Any attribute not listed, such as BossBullet, yields None.
                default: return EffectID.None;
        }
    }
}
