/*
 * Runs the player's automatic shots and the right-button charge shot. Each frame Update counts
 * attackTimer down, slower under debuffs, and calls TryAttack when it reaches zero. While the
 * right button is held it builds chargeTime, which slows the player and raises a stepped power
 * multiplier. Releasing the button goes through ReleaseChargeAttack. Both paths end in
 * SpawnProjectile, which fans pooled projectiles out around the rotPos aim direction.
 * LevelUpdateAtMane refreshes normalAttack from the character's final stats, and Stop, StopEnd and
 * GameOverInit reset the charge and timer state.
 */
using UnityEngine;
using static DataEnum;
using UnityEngine.UI;
using CartoonFX;
using TMPro;

public class AttackManager : SingletonMonoBehaviour<AttackManager> {
	[Header("攻撃")]
	[SerializeField] private AttackPattern normalAttack;

	[Header("チャージ設定")]
	public float minChargeTime = 0.5f;
	/// <summary>
	/// Together with chargeMoveMaxRate and chargeCurveSharpness, sets how the move-speed multiplier
	/// falls from the max rate toward the min rate as charge builds.
	/// </summary>
	public float chargeMoveMinRate = 0.1f;
	public float chargeMoveMaxRate = 1f;
	public float chargeCurveSharpness = 0.5f;

	[Header("攻撃方向")]
	[SerializeField] private Transform rotPos;

	[Header("エフェクト")]
	[SerializeField] private ParticleSystem chargeEffect;
	[SerializeField] private Image chargeGage;

	//チャージによるクールタイム増加の初期値 (1で変化なし、2で2倍)
	[SerializeField] private float chargingCooldownMultiplier = 1.0f;
	//チャージ時間によるクールタイム増加率
	[SerializeField] private float chargeCooldownGrowth = 0.2f;

	/// <summary>
	/// The last whole multiplier already announced. Update compares it with the floor of the
	/// current charge multiplier so each step plays its sound and text only once.
	/// </summary>
	private float lastPowerStep = 1f;

	/// <summary>
	/// Indexed by the projectile's position in a volley and clamped to the last entry. The first
	/// shot gets full power, and the eighth and later shots (i &gt;= 7) get 0.25.
	/// </summary>
	private float[] powerMultiplier = new float[]{ 1f, 0.85f, 0.7f, 0.6f, 0.5f, 0.42f, 0.33f, 0.25f};

	/// <summary>
	/// Same clamped indexing. Shots at i &gt;= 8 all get -5.
	/// </summary>
	private int[] hitReduce = new int[]{ 0, -1, -1, -2, -2, -3, -3, -4, -5};//9以上５で

	/// <summary>
	/// Size factor per projectile index. Shots at i &gt;= 5 all get 0.5.
	/// </summary>
	private float[] scaleMultiplier = new float[]{1f, 0.95f, 0.85f, 0.75f, 0.65f, 0.5f};//ら、大きさの補正値

	private Player player;
	private float attackTimer;
	private bool isCharging = false;
	private float chargeTime;

	/// <summary>
	/// Taken from UIManager in LevelUpdateAtMane. While it is null, Update skips the cooldown fill.
	/// </summary>
	private Image attackCoolTimeTex;

	/// <summary>
	/// Set by Stop and cleared by StopEnd. While true, ChecKAttack makes Update do nothing.
	/// </summary>
	private bool noMove = false;	//時を止めるよ！

	void Start() {
		player = GetComponent<Player>();
		if(chargeEffect != null) {
			chargeEffect.Stop();
		}

		if(chargeGage != null) {
			chargeGage.fillAmount = 0;
			chargeGage.transform.parent.gameObject.SetActive(false);
		}
		// Short delay before the first automatic shot. Stop, StopEnd and GameOverInit reuse the
		// same value.
		attackTimer = 0.2f;
	}
	/// <summary>
	/// Copies stats only when CharaManager and its charaBase exist; otherwise normalAttack keeps
	/// its current values. The cooldown image is fetched separately, so it can be set even when the
	/// stats are not.
	/// </summary>
	public void LevelUpdateAtMane() {
		if (SingletonMonoBehaviour<CharaManager>.Instance != null && SingletonMonoBehaviour<CharaManager>.Instance.charaBase != null) {
			var ch = SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats();
			normalAttack.projectilePrefab = ch.attackPrefab;
			normalAttack.power = ch.attackPower;
			normalAttack.cooldown = ch.attackinterval;
			normalAttack.speed = ch.attackSpeed;
			normalAttack.attackCount= ch.attackCount;
			normalAttack.hitCount = ch.hitCount;
			normalAttack.attribute = ch.attackAttribute;
			normalAttack.attackScale = ch.attackScale;
			normalAttack.chargeSpeed = ch.chargeSpeed;
			normalAttack.criticalProbability = ch.criticalProbability;
			normalAttack.criticalPower = ch.criticalPower;
		}
		if(SingletonMonoBehaviour<UIManager>.Instance != null) {
			attackCoolTimeTex = SingletonMonoBehaviour<UIManager>.Instance.AttackCoolTimeTex;
		}
	}

	/// <summary>
	/// Turns charge time into a multiplier that starts at 1 and needs longer per step: going from n
	/// to n+1 takes 1.25 + (n-1)*0.25. Example: time 2.0 uses 1.25 for the first step, leaving
	/// 0.75; the next step needs 1.5, so the result is 2 + 0.75/1.5 = 2.5. Time 0 gives 1.
	/// </summary>
	float GetChargeMultiplier(float time) {
		float multiplier = 1f;
    	float remaining = time;

    	float baseTime = 1.25f;
    	float increaseRate = 0.25f;

    	while (true) {
        	float unitTime = baseTime + (multiplier - 1f) * increaseRate;
        	if (remaining < unitTime) {
            	return multiplier + (remaining / unitTime);
        	}
        	remaining -= unitTime;
        	multiplier++;
    	}
	}

	/// <summary>
	/// Returns true when attacking must be skipped this frame. Outside the Game state, or while
	/// stopped, a charge in progress is kept. During a boss wait, a talk or an open UI, a charge in
	/// progress is fired first.
	/// </summary>
	bool ChecKAttack() {
		if (SingletonMonoBehaviour<GM>.Instance.NowState != GM.StateGame.Game) {
			return true;
		}

		if(noMove) {
			return true;
		}

		if (SingletonMonoBehaviour<UIManager>.Instance.bossWait
			|| SingletonMonoBehaviour<TalkUI>.Instance.CheckTalk || SingletonMonoBehaviour<UIManager>.Instance.HasOpenedUI) {
			if (isCharging) {
				ReleaseChargeAttack();
			}
			return true;
		}
		return false;
	}

	void Update() {
		if (ChecKAttack()) { return; }
		// The debuff factors multiply, so Thunder and Stun together run the timer at 0.15 speed.
		float timerSpeed = 1f;
		if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.De_Thunder)) {
			timerSpeed *= 0.5f;
		}
		if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.De_Stun)) {
			timerSpeed *= 0.3f;
		}
		attackTimer -= Time.deltaTime * timerSpeed;
		if (attackCoolTimeTex != null && normalAttack != null) {
			// While charging, the fill is measured against the stretched cooldown so the bar
			// matches the longer wait.
			float totalTime = isCharging ? normalAttack.cooldown * chargingCooldownMultiplier : normalAttack.cooldown;
			attackCoolTimeTex.fillAmount = Mathf.Clamp01((totalTime - attackTimer) / totalTime);
		}
		// Automatic fire continues during a charge. TryAttack then lengthens the next cooldown by
		// the charge time held so far.
		if (attackTimer <= 0) {
			TryAttack(normalAttack);
		}
		// A new charge starts only when none is running, and it resets chargeTime and the
		// announced step.
		if (SingletonMonoBehaviour<GM>.Instance.GetMouseRight() && !isCharging) {
			isCharging = true;
			chargeTime = 0f;
			lastPowerStep = 1f;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ビーム砲チャージ");
			if (chargeGage != null) {
				chargeGage.fillAmount = 0;
				chargeGage.transform.parent.gameObject.SetActive(true);
			}
			if (chargeEffect != null) {
				chargeEffect.Play();
			}

		}

		if (isCharging) {
			var chargeMulti = 1f;
			// The charge builds twice as fast while a support buff is active under title
			// "Title016".
			if(SingletonMonoBehaviour<BuffManager>.Instance.IsSupportBuffActive() && SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle == "Title016") {
				chargeMulti = 2;
			}
			chargeTime += Time.deltaTime * normalAttack.chargeSpeed * chargeMulti;
			float chargeFill = GetChargeMultiplier(chargeTime);
			if (chargeGage != null) {
				// The gauge shows progress toward the next whole multiplier. For example,
				// chargeFill 2.5 with lastPowerStep 2 gives 0.5.
				chargeGage.fillAmount = Mathf.Clamp01(chargeFill - lastPowerStep);
			}

			// The movement factor starts at chargeMoveMaxRate and approaches chargeMoveMinRate
			// exponentially. With the defaults at chargeTime 2: 1 - e^-1 ≈ 0.632, and Lerp(1, 0.1,
			// 0.632) ≈ 0.43.
			float moveTime = Mathf.Lerp(chargeMoveMaxRate, chargeMoveMinRate, 1f - Mathf.Exp(-chargeTime * chargeCurveSharpness));
			player.SetMoveSpeedMultiplier(moveTime);

			float currentPowerStep = Mathf.Floor(chargeFill);// エフェクト＆音：倍率が1上がったら
			if (currentPowerStep > lastPowerStep) {
				lastPowerStep = currentPowerStep;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ビーム砲チャージ");
				var e = SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.LevelCountText, transform.position + Vector3.up, Quaternion.identity);
				if(e.TryGetComponent<CFXR_ParticleText>(out var p)) {
					p.UpdateText("x" + currentPowerStep.ToString());
				}
			}
		}

		if (SingletonMonoBehaviour<GM>.Instance.GetMouseRightUP() && isCharging) {
			ReleaseChargeAttack();
		}
	}

	/// <summary>
	/// Does nothing until the timer has run out. The next cooldown is pattern.cooldown, times
	/// (chargingCooldownMultiplier + chargeTime*chargeCooldownGrowth) while charging. Example:
	/// cooldown 0.5 and chargeTime 2 with the defaults gives 0.5*1.4 = 0.7.
	/// </summary>
	void TryAttack(AttackPattern pattern) {
		if (attackTimer > 0 || pattern == null) { return; }

		var atkTime = pattern.cooldown;

		if (isCharging) {
			float multiplier = chargingCooldownMultiplier + chargeTime * chargeCooldownGrowth;
			atkTime *= multiplier;
		}

		var addTime = 1f;
		if(SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle == "Title015") {
			// Under title "Title015" the cooldown shrinks by 5% for each of the 5 item slots not
			// filled. With 3 items: 1 - 0.05*2 = 0.9.
			addTime = 1 - (0.05f * (5 - SingletonMonoBehaviour<LevelUPItemManager>.Instance.CheckHasItemCount()));
		}

		attackTimer = atkTime * addTime;
		// Keeps the cooldown between 0.3 and 100 seconds. The Sae effect below then overrides it
		// to the 0.3 floor.
		attackTimer = Mathf.Clamp(attackTimer, 0.3f, 100f);

		if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Sae)) {
			attackTimer = 0.3f;
		}

		SpawnProjectile(pattern);
	}

	/// <summary>
	/// Always ends the charge, restores full move speed and hides the gauge before deciding what to
	/// fire. isCharging is cleared first, so a short-charge TryAttack does not get the charge
	/// cooldown growth.
	/// </summary>
	void ReleaseChargeAttack() {
		isCharging = false;
		player.SetMoveSpeedMultiplier(1f);
		if (chargeGage != null) {
			chargeGage.fillAmount = 0;
			chargeGage.transform.parent.gameObject.SetActive(false);
		}

		// A too-short charge falls back to TryAttack. TryAttack fires nothing if the cooldown is
		// still running, yet player.ChargeAttack is still called.
		if (chargeTime < minChargeTime) {
			if (chargeEffect != null) {
				chargeEffect.Stop();
			}
			TryAttack(normalAttack);
			player.ChargeAttack();
			return;
		}

		var addTime = 1f;
		if (SingletonMonoBehaviour<GameDataManager>.Instance.nowTitle == "Title015") {
			addTime = 1 - (0.05f * (5 - SingletonMonoBehaviour<LevelUPItemManager>.Instance.CheckHasItemCount()));
		}

		// A real charge shot fires whatever the current timer, then sets 1.2 times the base
		// cooldown with the same Title015 factor, clamp and Sae override as TryAttack.
		attackTimer = normalAttack.cooldown * addTime * 1.2f;
		attackTimer = Mathf.Clamp(attackTimer, 0.3f, 100f);

		if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Sae)) {
			attackTimer = 0.3f;
		}

		// At least 1. It is passed on as finalPower and sets the shot's strength and single-shot
		// mode.
		var chargeMulti = GetChargeMultiplier(chargeTime);

		SpawnProjectile(normalAttack, chargeMulti);
		if (chargeEffect != null) {
			chargeEffect.Stop();
		}

		player.ChargeAttack();
	}

	/// <summary>
	/// The aim direction runs from rotPos's parent to rotPos. A finalPower above 1.05 (a real
	/// charge) fires one projectile; otherwise pattern.attackCount is used, raised to at least 1.
	/// </summary>
	void SpawnProjectile(AttackPattern pattern, float finalPower = 1f) {
		Vector3 spawnPos = rotPos.position;

		Vector3 originPos = rotPos.transform.parent.transform.position;
		Vector3 baseDir = (rotPos.position - originPos).normalized;

		int num = finalPower > 1.05f ? 1 : pattern.attackCount;

		if (num < 1) {
			num = 1;
		}

		// The recorded count is taken before the Moka override and the 30 cap.
		SingletonMonoBehaviour<GameDataManager>.Instance.AddAttackCount(num);

		if (SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.Moka)) {
			num = 30;
		}

		if (num > 30) {
			num = 30;
		}

        int maxCount = 30;
        float minAngle = 12f; // 1発のときの広がり
        float maxAngle = 7.25f;  // 30発のときの広がり

		// Spacing narrows with the volley size: t = (num-1)/29. One shot uses 12°, 30 shots use
		// 7.25°, and 3 shots get about 11.67°.
		float t = Mathf.InverseLerp(1f, maxCount, num);

        float angleStep = Mathf.Lerp(minAngle, maxAngle, t);

		for (int i = 0; i < num; i++) {
			float angle = 0;
			// Shots alternate sides around the centre: i=1 at -step, i=2 at +step, i=3 at -2*step,
			// i=4 at +2*step. The rotation is about Y, so the fan lies in the horizontal plane.
			if (i > 0) {
				float sinrency = Mathf.Ceil(i / 2f);
				float sign = (i % 2 != 0) ? -1f : 1f;
				angle = sinrency * angleStep * sign;
			}

			Vector3 dir = Quaternion.Euler(0f, angle, 0f) * baseDir;

            // Smoke adds up to ±0.4 of random horizontal jitter to each direction, then
            // renormalizes it.
            if (SingletonMonoBehaviour<BuffManager>.Instance != null && SingletonMonoBehaviour<BuffManager>.Instance.HasEffect(EffectID.De_Smoke)) {
                Vector3 shake = new Vector3(Random.Range(-0.4f, 0.4f), 0, Random.Range(-0.4f, 0.4f));
                dir = (dir + shake).normalized; 
            }

			// Init runs only when the pooled object has a Projectile. Each shot's index picks its
			// power, hit and scale entries from the tables.
			Projectile proj = SingletonMonoBehaviour<PlayerAttackPool>.Instance.GetAttack(pattern.projectilePrefab, spawnPos, Quaternion.LookRotation(dir)).GetComponent<Projectile>();

			var finalmulti = powerMultiplier[Mathf.Min(i, powerMultiplier.Length - 1)];

			var finalHitReduce = hitReduce[Mathf.Min(i, hitReduce.Length - 1)];

			var finalScale = scaleMultiplier[Mathf.Min(i, scaleMultiplier.Length - 1)];

			if (proj) {
				proj.Init(dir, pattern, finalPower, finalmulti, finalHitReduce, finalScale, i);
			}
		}

		// Only charges of multiplier 2 or more play the blast effect and sound and are recorded.
		// The level is truncated, so 2.7 counts as 2.
		if (finalPower >= 2f) {
			var back = SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.AttackEffect, spawnPos, Quaternion.identity);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ビーム砲2");
			back.transform.localScale = Vector3.one;
			SingletonMonoBehaviour<GameDataManager>.Instance.AddChargeAttackCount();
			SingletonMonoBehaviour<GameDataManager>.Instance.AddCharageLebel((int)finalPower); ;
		}
	}

	/// <summary>
	/// Freezes attacking until StopEnd. Any charge is dropped without firing, and the gauge, effect
	/// and move speed are reset.
	/// </summary>
	public void Stop() {
		noMove = true;
		isCharging = false;
		chargeTime = 0;
		player.SetMoveSpeedMultiplier(1f);
		if (chargeGage != null) {
			chargeGage.fillAmount = 0;
			chargeGage.transform.parent.gameObject.SetActive(false);
		}

		if (chargeEffect != null) {
			chargeEffect.Stop();
		}

		attackTimer = 0.2f;
	}

	/// <summary>
	/// Resumes attacks after a 0.2 s delay.
	/// </summary>
	public void StopEnd() {
		noMove = false;
		attackTimer = 0.2f;
	}

	/// <summary>
	/// Performs the same charge reset as Stop but leaves noMove unchanged.
	/// </summary>
	public void GameOverInit() {
		isCharging = false;
		chargeTime = 0;
		attackTimer = 0.2f;
		player.SetMoveSpeedMultiplier(1f);
		if (chargeGage != null) {
			chargeGage.fillAmount = 0;
			chargeGage.transform.parent.gameObject.SetActive(false);
		}

		if (chargeEffect != null) {
			chargeEffect.Stop();
		}
	}
}
