/*
 * Counts down one applied buff, starting from its effect's duration; it counts as expired once at
 * or below zero.
 */
using UnityEngine;

public class ActiveBuff
{
    public BuffEffect BuffEffect { get; private set; }
    public float RemainingTime { get; set; }

    public ActiveBuff(BuffEffect effect)
    {
        BuffEffect = effect;
        RemainingTime = effect.duration;
    }

    public void UpdateTime(float deltaTime)
    {
        RemainingTime -= deltaTime;
    }

    public bool IsExpired => RemainingTime <= 0;
}
