/*
 * Keeps the list of live projectiles and drives their OnUpdate each frame while the game is in the
 * Game state. Projectiles add themselves in Init and remove themselves when hidden, and Register
 * ignores duplicates. AllInit hides every listed projectile and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileManager : SingletonMonoBehaviour<ProjectileManager>
{
    private List<Projectile> activeProjectile = new();

    private void Update()
    {
        if (GM.Instance.NowState != GM.StateGame.Game)
        {
            return;
        }

        // Loops backward so that removing entries deactivated elsewhere does not skip the next
        // one.
        for (int i = activeProjectile.Count - 1; i >= 0; i--)
        {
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

    public void RegisterProjectile(Projectile p)
    {
        if (!activeProjectile.Contains(p))
            activeProjectile.Add(p);
    }

    public void UnregisterProjectile(Projectile p)
    {
        if (activeProjectile.Contains(p))
            activeProjectile.Remove(p);
    }

    public void AllInit()
    {
        if (activeProjectile.Count == 0)
        {
            return;
        }

        for (int i = activeProjectile.Count - 1; i >= 0; i--)
        {
            var proj = activeProjectile[i];
            if (proj != null)
            {
                proj.gameObject.SetActive(false);
            }
        }

        activeProjectile.Clear();
    }
}
