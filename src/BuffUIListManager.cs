/*
 * Shows one icon per active buff, keyed by EffectID. UpdateBuffListUI syncs the icons to
 * BuffManager's list: it destroys icons whose buff is gone, then refreshes or creates one for each
 * buff still active. Update redraws the countdown text every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffUIListManager : MonoBehaviour
{
    [SerializeField] private Transform contentParent; // ここにアイコンを並べる
    [SerializeField] private BuffIconController buffIconPrefab;

    // 現在表示しているバフを管理
    private Dictionary<EffectID, BuffIconController> activeIcons = new Dictionary<EffectID, BuffIconController>();

    private void Update()
    {
        // 各アイコンの時間表示を更新
        foreach (var icon in activeIcons.Values)
        {
            icon.UpdateUI();
        }
    }

    public void UpdateBuffListUI(List<ActiveBuff> currentBuffs)
    {
        // 1. 不要になったアイコン（消滅したバフ）を削除
        List<EffectID> toRemove = new List<EffectID>();
        // Stale IDs are collected first because removing from activeIcons while enumerating its
        // Keys would throw.
        foreach (var id in activeIcons.Keys)
        {
            if (!currentBuffs.Exists(b => b.BuffEffect.effectID == id))
            {
                toRemove.Add(id);
            }
        }

        foreach (var id in toRemove)
        {
            Destroy(activeIcons[id].gameObject);
            activeIcons.Remove(id);
        }

        // 2. 新規バフの追加、または既存バフの更新
        foreach (var buff in currentBuffs)
        {
            // An existing icon keeps its original ActiveBuff reference, which is valid because
            // BuffManager never replaces an active buff's object.
            if (activeIcons.ContainsKey(buff.BuffEffect.effectID))
            {
                // 既にあるものは時間などを更新
                activeIcons[buff.BuffEffect.effectID].UpdateUI();
            }
            else
            {
                // 新規生成
                var newIcon = Instantiate(buffIconPrefab, contentParent);
                newIcon.Setup(buff);
                activeIcons.Add(buff.BuffEffect.effectID, newIcon);
            }
        }
    }
}
