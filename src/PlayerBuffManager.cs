/*
 * Shows particle effects on the player for active buffs and debuffs. SetBuff starts an effect's
 * visual when it is applied during Game. Update polls BuffManager every frame and stops each
 * visual whose effect has ended. The fire, dark and ice visuals each serve both the debuff and the
 * stage version of that effect.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PlayerBuffManager : MonoBehaviour
{
    private BuffManager buffManager;

    [Header ("デバフ")]
    [SerializeField]
    private ParticleSystem deFire;
    [SerializeField] private ParticleSystem dePoison;
    [SerializeField] private ParticleSystem deSmoke;
    [SerializeField] private ParticleSystem deDark;
    [SerializeField] private ParticleSystem deThunder;
    [SerializeField] private GameObject deIce;
    [SerializeField] private ParticleSystem deStun;
    [SerializeField] private ParticleSystem dePanic;
    [Header("バフ")]
    [SerializeField] private ParticleSystem blue;
    [SerializeField] private ParticleSystem red;
    [SerializeField] private ParticleSystem gold;
    [SerializeField] private ParticleSystem heart;
    [Header ("暗闇ように画面を暗くする")]
    [SerializeField] private Animator darkAnime;

    void Start()
    {
        // Cached here; Update reads it every frame.
        buffManager = SingletonMonoBehaviour<BuffManager>.Instance;
    }

    /// <summary>
    /// Called from Player.SetBuffEffect. Outside Game nothing starts, though Update can still stop
    /// visuals. The debuff fields are used here without null checks, so they must be assigned; the
    /// four buff effects may be left empty.
    /// </summary>
    public void SetBuff(EffectID effectID)
    {
        //ゲーム中でないなら
        if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game) return;

        if (effectID == EffectID.De_Fire || effectID == EffectID.StageFire) deFire.Play();

        if (effectID == EffectID.De_Poison) dePoison.Play();

        if (effectID == EffectID.De_Smoke) deSmoke.Play();

        if (effectID == EffectID.De_Dark || effectID == EffectID.StageDark)
        {
            // Starts only if the dark particles aren't already emitting, so a second dark effect
            // restarts neither them nor the screen-darkening Start animation.
            if (!deDark.isEmitting)
            {
                deDark.Play();
                if (darkAnime != null)
                {
                    darkAnime.Play("Start");
                }
            }
        }

        if (effectID == EffectID.De_Thunder) deThunder.Play();
        // Ice uses an object that is switched on and off rather than particles.
        if(effectID == EffectID.De_Ice || effectID == EffectID.StageIce) deIce.SetActive(true);
        if (effectID == EffectID.De_Stun) deStun.Play();
        if (effectID == EffectID.De_Panic) dePanic.Play();

        if (effectID == EffectID.CandyBlue && blue != null) blue.Play();
        if (effectID == EffectID.CandyRed && red != null) red.Play();
        if (effectID == EffectID.CandyGold && gold != null) gold.Play();
        if (effectID == EffectID.HeartStar && heart != null) heart.Play();
    }

    /// <summary>
    /// Each visual stops only when none of its effects is active, and only while it is still
    /// emitting or shown, so Stop is not called every frame.
    /// </summary>
    void Update()
    {
        // 各バフの状態に応じて表示を更新
        if (buffManager.HasEffect(EffectID.De_Fire) == false && buffManager.HasEffect(EffectID.StageFire) == false && deFire != null && deFire.isEmitting == true) deFire.Stop();
        if (buffManager.HasEffect(EffectID.De_Poison) == false && dePoison != null && dePoison.isEmitting == true) dePoison.Stop();
        if (buffManager.HasEffect(EffectID.De_Smoke) == false && deSmoke != null && deSmoke.isEmitting == true) deSmoke.Stop();
        if (buffManager.HasEffect(EffectID.De_Dark) == false && buffManager.HasEffect(EffectID.StageDark) == false)
        {
            if (deDark != null && deDark.isEmitting == true) deDark.Stop();
            if (darkAnime != null)
            {
                // End plays only while the clip DarkMain is current, so it is not restarted after
                // the animator has left DarkMain.
                if (darkAnime.GetCurrentAnimatorClipInfo(0)[0].clip.name == "DarkMain")
                {
                    darkAnime.Play("End");
                }
            }
        }
        if (buffManager.HasEffect(EffectID.De_Thunder) == false && deThunder != null && deThunder.isEmitting == true) deThunder.Stop();
        if (buffManager.HasEffect(EffectID.De_Ice) == false && buffManager.HasEffect(EffectID.StageIce) == false && deIce != null && deIce.activeSelf == true) deIce.SetActive(false);
        if (buffManager.HasEffect(EffectID.De_Stun) == false && deStun != null && deStun.isEmitting == true) deStun.Stop();
        if (buffManager.HasEffect(EffectID.De_Panic) == false && dePanic != null && dePanic.isEmitting == true) dePanic.Stop();

        if (buffManager.HasEffect(EffectID.CandyBlue) == false && blue != null && blue.isEmitting == true) blue.Stop();
        if (buffManager.HasEffect(EffectID.CandyRed) == false && red != null && red.isEmitting == true) red.Stop();
        if (buffManager.HasEffect(EffectID.CandyGold) == false && gold != null && gold.isEmitting == true) gold.Stop();
        if (buffManager.HasEffect(EffectID.HeartStar) == false && heart != null && heart.isEmitting == true) heart.Stop();
    }
}
