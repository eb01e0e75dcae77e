/*
 * Keeps the active buff timers. ApplyBuff resolves an EffectID through a dictionary built from the
 * inspector list and adds a new ActiveBuff, with its time adjusted by character, item and buff
 * bonuses. Update counts every timer down by scaled frame time and removes the expired ones. Each
 * change raises OnBuffsChanged, which Start wires to BuffUIListManager so the icon row is rebuilt
 * from the live list. ApplyBuff relies on Start having built _buffDictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuffManager : SingletonMonoBehaviour<BuffManager>
{
    [SerializeField]
    private BuffUIListManager uiManager;
    private List<ActiveBuff> activeBuffs = new List<ActiveBuff>();

    // バフを一意に管理するためのディクショナリ（EffectID -> Asset）
    private Dictionary<EffectID, BuffEffect> _buffDictionary;

    [SerializeField] private List<BuffSetting> buffSettings;

    public event Action OnBuffsChanged; // 変更通知用イベント

    private void Start()
    {
        OnBuffsChanged += () => uiManager.UpdateBuffListUI(activeBuffs);
        // InspectorのリストからDictionaryを構築
        _buffDictionary = buffSettings.ToDictionary(setting => setting.effectID, setting => setting.effect);
    }

    public void ApplyBuff(EffectID effectID)
    {
        // IDs with no configured asset are ignored without notifying.
        if (!_buffDictionary.TryGetValue(effectID, out BuffEffect effect))
        {
            return;
        }

        // 既に同じバフが存在するか確認
        var existing = activeBuffs.FirstOrDefault(b => b.BuffEffect.effectID == effectID);

        // A buff that is already active is neither stacked nor has its timer reset, but the change
        // event below still fires.
        if (existing == null)
        {
            // 新規適用
            var newBuff = new ActiveBuff(effect);

            // Bonuses add up; for example, a 10 s support buff with supportTime 2, OshiCat active
            // and Overdrive set lasts 10 + 2 + 3 + 5 = 20 s.
            if (effect.buffType == BuffType.Suppot)
            {
                newBuff.RemainingTime += CharaManager.Instance.slimePlusData.supportTime;

                if (HasEffect(EffectID.OshiCat))
                {
                    newBuff.RemainingTime += 3;
                }

                if (CharaManager.Instance.titlePlusData.Overdrive)
                {
                    newBuff.RemainingTime += 5;
                }
            }
            if (effect.buffType == BuffType.Candy)
            {
                newBuff.RemainingTime += CharaManager.Instance.slimePlusData.candyTime;

                if (HasEffect(EffectID.YoungMasterCat))
                {
                    newBuff.RemainingTime += 3;
                }
            }

            // This runs after the type bonuses, so it shortens the already lengthened time. For
            // example, 10 s at AngelRing level 3 becomes 7 s, level 12 becomes 1 s, and any result
            // above 999 is cut to 999.
            if (effect.isDebuff && LevelUPItemManager.Instance.HasItem(ActionShopManager.Instance.AngelRing))
            {
                int level = LevelUPItemManager.Instance.GetItemLevel(ActionShopManager.Instance.AngelRing);

                // Each AngelRing level takes a second off the debuff, down to at least 1 second.
                newBuff.RemainingTime = Mathf.Clamp(newBuff.RemainingTime - level, 1, 999);
            }

            activeBuffs.Add(newBuff);
            effect.ApplyEffect(gameObject);
        }
        OnBuffsChanged?.Invoke();
    }

    private void Update()
    {
        bool removedAny = false;
        // 経過時間の減算と期限切れのチェック
        for (int i = activeBuffs.Count - 1; i >= 0; i--)
        {
            activeBuffs[i].UpdateTime(Time.deltaTime);

            if (activeBuffs[i].IsExpired)
            {
                RemoveBuffInternal(activeBuffs[i]);
                removedAny = true; // 1つでも消えたらフラグを立てる
            }
        }

        // リストから一つでも消えたなら、通知を一回だけ送る
        if (removedAny)
        {
            OnBuffsChanged?.Invoke();
        }
    }

    private void RemoveBuffInternal(ActiveBuff activeBuff)
    {
        // The effect is removed before the list entry, so RemoveEffect runs while the buff is
        // still listed.
        activeBuff.BuffEffect.RemoveEffect(gameObject); // 効果の解除処理
        activeBuffs.Remove(activeBuff);
    }
    public bool HasEffect(EffectID id) => activeBuffs.Exists(b => b.BuffEffect.effectID == id);
    public bool IsAnyDebuffActive() => activeBuffs.Exists(b => b.BuffEffect.isDebuff);
    public bool IsSupportBuffActive() => activeBuffs.Exists(b => b.BuffEffect.buffType == BuffType.Suppot);
    public void ClearAllBuffs()
    {
        // 1. リストが空なら何もしない
        if (activeBuffs.Count == 0) return;

        // 2. 全てのバフ効果を解除
        // 逆順ループで安全に解除
        for (int i = activeBuffs.Count - 1; i >= 0; i--)
        {
            // RemoveBuffInternal already takes each entry out of the list; the Clear below leaves
            // it empty whatever happens.
            RemoveBuffInternal(activeBuffs[i]);
        }

        // 3. リストを完全にクリア
        activeBuffs.Clear();

        // 4. 一度だけ通知を飛ばす
        OnBuffsChanged?.Invoke();
    }
}
