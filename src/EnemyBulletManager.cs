/*
 * Keeps the list of live enemy bullets. Only while the game state is Game, it calls OnUpdate on
 * each bullet that is still active and drops deactivated ones as it goes. Bullets add and remove
 * themselves, and AllInit deactivates every listed bullet and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyBulletManager : SingletonMonoBehaviour<EnemyBulletManager>
{
    List<EnemyBullet> activeProjectile = new List<EnemyBullet>();
    
    void Update()
    {
        //ゲーム中以外は実行しない
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game)
        {
            return;
        }

        // 後ろから抜けて非表示になってたら减らす
        for (int i = activeProjectile.Count - 1; i >= 0; i--)
        {
            // The loop runs backwards, so RemoveAt never shifts an unvisited entry into the
            // current index.
            if (activeProjectile[i].gameObject.activeSelf)
            {
                activeProjectile[i].OnUpdate();
            }
            else
            {
                activeProjectile.RemoveAt(i);
            }
        }
    }

    public void RegisterProjectile(EnemyBullet p)
    {
        if (!activeProjectile.Contains(p)) 
        {
            activeProjectile.Add(p);
        }
    }

    public void UnregisterProjectile(EnemyBullet p)
    {
        if (activeProjectile.Contains(p))
        {
            activeProjectile.Remove(p);
        }
    }

    /// <summary>
    /// ゲーム開始時にも呼んでる
    /// </summary>
    public void AllInit()
    {
        //もし弾がリストになければ実行しない
        if (activeProjectile.Count == 0)
        {
            return;
        }

        //全ての弾を非表示にしてリストをクリア
        for (int i = activeProjectile.Count - 1; i >= 0; i--)
        {
            EnemyBullet b = activeProjectile[i];

            // Destroyed objects compare equal to null in Unity, so they are skipped rather than
            // deactivated.
            if (b != null)
            {
                b.gameObject.SetActive(false);
            }
        }
        activeProjectile.Clear();
    }
}
