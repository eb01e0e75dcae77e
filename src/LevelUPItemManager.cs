/*
 * Manages five equipped item slots, of which only the first inventoryMax are unlocked, along with
 * three presets of item ID strings and a level table for each item. Equipping, removing, loading
 * or switching presets writes inventorySlots and the active preset together.
 * UpdateStatsToCharaManager then rebuilds CharaManager's bonus data from zero, summing each
 * unlocked item's stats multiplied by its level. Experience enters through DistributeExp, which
 * splits it between the selected slot and the other filled slots; AddExp then levels items up.
 * Each item level, plus a counter advanced by DistributeExp calls and elapsed time, grants
 * SupportManager.LevelUP, and each frame the mouse wheel and number keys move the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Shared state: inventoryMax counts unlocked slots from index 0, and locked slots show the locked
/// sprite, add no stats and refuse SetItem. The preset array matching presetNum mirrors
/// inventorySlots as item ID strings, and itemLevels holds level and experience per item asset.
/// itemCount rises toward itemCountMax and itemCountWait toward itemCountWaitMax, and each resets
/// to zero when it reaches its limit.
/// </summary>
public class LevelUPItemManager : SingletonMonoBehaviour<LevelUPItemManager>
{
    // 解放済みスロット数
    private int inventoryMax = 2;

    // アイテムの所持数
    public ItemData[] inventorySlots = new ItemData[5];

    // プリセットのデータ
    public string[] preset0 = new string[5];

    /// <summary>
    /// preset1 and preset2 use preset0's layout of one item ID per slot, where null or empty marks
    /// an empty slot; ChangePreset resolves the IDs back into items through ActionShopManager.
    /// </summary>
    public string[] preset1 = new string[5];

    public string[] preset2 = new string[5];

    // アイテムレベルのデータ
    public Dictionary<ItemData, ItemLevelData> itemLevels = new Dictionary<ItemData, ItemLevelData>();

    // 警戒度のMaxとその数
    private int itemCountMax = 12;

    // 警戒度の時間
    private float itemCountWaitMax = 30;

    // セレクトの獲得経験値の割合
    private const float SELECT_ITEM_RATIO = 0.7f;           // 70% to Select item

    // 他のアイテムの獲得経験値の割合
    private const float OTHER_ITEMS_RATIO = 0.3f;           // 30% divided among others

    // 現在のセレクトの番号
    private int selectNum = 0;

    /// <summary>
    /// Slot UIs are matched to inventorySlots by index; SetItem, RemoveItem and AddExp index this
    /// array directly with a slot number.
    /// </summary>
    [Header("インベントリのUI管理")]
    [SerializeField] private InventoryUI[] inventoryUIs;

    /// <summary>
    /// These sprites are handed to every InventoryUI.RefreshState call to draw locked and empty
    /// slots.
    /// </summary>
    [Header("設定")]
    [SerializeField] private Sprite locked;

    [SerializeField] private Sprite emptySprite;

    /// <summary>
    /// The status UI is refreshed after every stat rebuild, and ChangePreset also rebuilds it with
    /// MakeData.
    /// </summary>
    [Header("キャラのステータス")]
    [SerializeField] private CharaStatusUI charaStatusUI;

    // アイテムの最大数の取得
    public int GetInbentoryCount { get { return inventoryMax; } }

    // プリセットの番号  0 → 1 → 2
    public int presetNum
    { get; private set; }

    /// <summary>
    /// Builds a SaveData snapshot of the three presets, the active preset number and inventoryMax.
    /// Each preset array is copied entry by entry into a new list with nulls kept in place, so slot
    /// positions survive the round trip through InventoryLoadFrom. inventorySlots is not stored,
    /// because loading rebuilds it from the active preset.
    /// </summary>
    public SaveData InventoryToSaveData()
    {
        var data = new SaveData
        {
            preset0 = new List<string>(),
            preset1 = new List<string>(),
            preset2 = new List<string>(),
            presetNum = presetNum
        };

        foreach (var value in preset0)
        {
            if (value != null)
            {
                data.preset0.Add(value);
            }
            else
            {
                data.preset0.Add(null);
            }
        }

        foreach (var value in preset1)
        {
            if (value != null)
            {
                data.preset1.Add(value);
            }
            else
            {
                data.preset1.Add(null);
            }
        }

        foreach (var value in preset2)
        {
            if (value != null)
            {
                data.preset2.Add(value);
            }
            else
            {
                data.preset2.Add(null);
            }
        }

        data.inventoryMax = inventoryMax;

        return data;
    }

    /// <summary>
    /// presetNum is assigned first, because each loop writes inventorySlots only for the preset
    /// matching it and resolves IDs with ActionShopManager.GetItemByID. The other two presets stay
    /// as ID strings until ChangePreset. inventoryMax is restored before the UI refresh so lock
    /// states are drawn with the loaded count, and stats are rebuilt last.
    /// </summary>
    public void InventoryLoadFrom(SaveData data)
    {
        presetNum = data.presetNum;

        // Each loop runs over the saved list's count, so a list shorter than five leaves the
        // remaining entries unchanged, and null or empty IDs both clear the entry.
        for (int i = 0; i < data.preset0.Count; i++)
        {
            var itemId = data.preset0[i];
            if (string.IsNullOrEmpty(itemId))
            {
                preset0[i] = null;
                if (presetNum == 0)
                {
                    inventorySlots[i] = null;
                }
            }
            else
            {
                preset0[i] = itemId;
                if (presetNum == 0)
                {
                    inventorySlots[i] = SingletonMonoBehaviour<ActionShopManager>.Instance.GetItemByID(itemId);
                }
            }
        }

        for (int i = 0; i < data.preset1.Count; i++)
        {
            var itemId = data.preset1[i];
            if (string.IsNullOrEmpty(itemId))
            {
                preset1[i] = null;
                if (presetNum == 1)
                {
                    inventorySlots[i] = null;
                }
            }
            else
            {
                preset1[i] = itemId;
                if (presetNum == 1)
                {
                    inventorySlots[i] = SingletonMonoBehaviour<ActionShopManager>.Instance.GetItemByID(itemId);
                }
            }
        }

        for (int i = 0; i < data.preset2.Count; i++)
        {
            var itemId = data.preset2[i];
            if (string.IsNullOrEmpty(itemId))
            {
                preset2[i] = null;
                if (presetNum == 2)
                {
                    inventorySlots[i] = null;
                }
            }
            else
            {
                preset2[i] = itemId;
                if (presetNum == 2)
                {
                    inventorySlots[i] = SingletonMonoBehaviour<ActionShopManager>.Instance.GetItemByID(itemId);
                }
            }
        }

        inventoryMax = data.inventoryMax;

        UpdateInventoryUISlots();
        UpdateStatsToCharaManager();
    }

    /// <summary>
    /// プリセットの変更
    /// </summary>
    /// <param name="num"></param>
    public void ChangePreset(int num)
    {
        // Any num other than 1 or 2 reads preset0, while presetNum still stores num as given.
        // Every slot is overwritten from the chosen preset, locked ones included, and then the UI,
        // stats and status panel are refreshed in that order.
        presetNum = num;
        var value = preset0;
        if (presetNum == 1)
        {
            value = preset1;
        }

        if (presetNum == 2)
        {
            value = preset2;
        }

        for (int i = 0; i < value.Length; i++)
        {
            var itemId = value[i];
            if (string.IsNullOrEmpty(itemId))
            {
                inventorySlots[i] = null;
            }
            else
            {
                inventorySlots[i] = SingletonMonoBehaviour<ActionShopManager>.Instance.GetItemByID(itemId);
            }
        }

        UpdateInventoryUISlots();
        UpdateStatsToCharaManager();
        charaStatusUI.MakeData();
    }

    /// <summary>
    /// Draws the slots and applies item stats once at startup, so the initial slot contents take
    /// effect before any change call.
    /// </summary>
    private void Start()
    {
        UpdateInventoryUISlots();
        UpdateStatsToCharaManager();
    }

    /// <summary>
    /// アイテムを取っていたらステータスを変えます
    /// </summary>
    public void UpdateStatsToCharaManager()
    {
        // Bonuses are rebuilt from zero rather than adjusted: plusData is replaced and otherData
        // reset, then each unlocked, filled slot adds stat.value times the item's level, or times
        // 1 when the item has no level entry. Example: a MoveSpeed stat of 0.5 on a level 3 item
        // adds 1.5. Nothing happens while CharaManager does not exist.
        if (SingletonMonoBehaviour<CharaManager>.Instance == null) return;

        // 現在のステータスに加算していくため、一旦ベース値にリセット（ベースキャラクターの値を毎回取得）
        SingletonMonoBehaviour<CharaManager>.Instance.plusData = new PlusData();
        SingletonMonoBehaviour<CharaManager>.Instance.otherData.OtherStatusInit();

        for (int i = 0; i < inventorySlots.Length; i++)
        {
            if (i >= inventoryMax)
            {
                continue; // ロックされているスロットはスキップ
            }

            var item = inventorySlots[i];
            if (item == null)
            {
                continue;
            }

            // レベル補正（レベルが1上がるごとに値が増えるなどの処理を想定）
            int level = 1;
            if (itemLevels.ContainsKey(item))
            {
                level = itemLevels[item].currentLevel;
            }

            foreach (var stat in item.stats)
            {
                float value = stat.value * level; // 例：レベルに応じて増加
                ApplyStat(stat.statType, value);
            }
        }
        // スライダーを見た目の変化と一緒にセットします
        charaStatusUI.PlusDataUpdate();
        // 体力
        SingletonMonoBehaviour<GM>.Instance.player.LevelUpdate();
    }

    // ステータスを追加するための処理
    private void ApplyStat(StatType type, float value)
    {
        // Routes one stat value into CharaManager: combat stats go to plusData and the rest to
        // otherData. Fields cast with (int) drop the fraction, so a value of 2.5 adds 2, and stat
        // types with no case here are ignored.
        var charaManager = SingletonMonoBehaviour<CharaManager>.Instance;
        var plus = charaManager.plusData;

        var baseStats = charaManager.GetFinalCharaStats();

        switch (type)
        {
            case StatType.MaxHP:
                charaManager.otherData.hpPlus += (int)value;
                break;

            case StatType.ExpRate:
                charaManager.otherData.expPlus += (int)value;
                break;

            case StatType.CoinDrop:
                charaManager.otherData.coinDrop += value;
                break;

            case StatType.MoveSpeed:
                plus.moveSpeed += value;
                break;

            case StatType.AttackCount:
                plus.attackCount += (int)value;
                break;

            case StatType.AttackPower:
                plus.attackPower += (int)value;
                break;

            case StatType.Attackinterval:
                plus.attackinterval += value;
                break;

            case StatType.AttackScale:
                plus.attackScale += value;
                break;

            case StatType.AttackSpeed:
                plus.attackSpeed += value;
                break;

            case StatType.ChargeSpeed:
                plus.chargeSpeed += value;
                break;

            case StatType.HitCount:
                plus.hitCount += (int)value;
                break;

            case StatType.CriticalProbability:
                plus.criticalProbability += value;
                break;

            case StatType.CcriticalPower:
                plus.criticalPower += (int)value;
                break;

            case StatType.Luck:
                plus.luck += value;
                break;

            case StatType.RequiredExp:
                charaManager.otherData.requiredExp += value;

                // RequiredExp sums over all items but is capped at 80, and GetReducedRequiredExp
                // reads it as a percentage. Example: two items giving 50 each sum to 100, which is
                // cut to 80.
                if (charaManager.otherData.requiredExp > 80f)
                {
                    charaManager.otherData.requiredExp = 80f;
                }

                break;

            case StatType.BossAttackPower:
                charaManager.otherData.BossAttackPower += value;
                break;

            case StatType.BossCriticalProbability:
                charaManager.otherData.BossCriticalProbability += value;
                break;

            case StatType.EnemyDef:
                charaManager.otherData.EnemyDef += value;
                break;

            case StatType.EnemySpeed:
                charaManager.otherData.EnemySpeed += value;
                break;

            case StatType.EnemyHP:
                charaManager.otherData.EnemyHP += value;
                break;

            case StatType.ChestPower:
                charaManager.otherData.ChestPower += value;
                break;

            case StatType.HPRecovery:
                charaManager.otherData.HPRecovery += value;
                break;

            case StatType.CrystalDamage:
                charaManager.otherData.CrystalDamage += value;
                break;

            case StatType.GetCoinX:
                charaManager.otherData.GetCoinX += (int)value;
                break;

            case StatType.GetCoinPlus:
                charaManager.otherData.GetCoinPlus += (int)value;
                break;

            case StatType.Bomb:
                charaManager.otherData.Bomb += (int)value;
                break;

            case StatType.Fire:
                charaManager.otherData.Fire += (int)value;
                break;

            case StatType.Ice:
                charaManager.otherData.Ice += (int)value;
                break;

            case StatType.Thunder:
                charaManager.otherData.Thunder += (int)value;
                break;

            case StatType.ResistFire:
                charaManager.otherData.ResistFire += (int)value;
                break;

            case StatType.ResistIce:
                charaManager.otherData.ResistIce += (int)value;
                break;

            case StatType.ResistThunder:
                charaManager.otherData.ResistThunder += (int)value;
                break;

            case StatType.ResistStun:
                charaManager.otherData.ResistStun += (int)value;
                break;

            case StatType.ResistPanic:
                charaManager.otherData.ResistPanic += (int)value;
                break;

            case StatType.ResistDark:
                charaManager.otherData.ResistDark += (int)value;
                break;

            case StatType.ResistPoison:
                charaManager.otherData.ResistPoison += (int)value;
                break;
        }
    }

    private void Update()
    {
        // These checks come first, so neither the selection nor the support timer advances while a
        // UI is open or time is stopped.
        if (SingletonMonoBehaviour<UIManager>.Instance.HasOpenedUI) return;

        if (Time.timeScale == 0)
        {
            return;
        }

        // 上下入力を取得 (マウスホイール)
        if (SingletonMonoBehaviour<GM>.Instance.GetMouseY().y < 0f)
        {
            // Wheel down moves to the next slot and wheel up to the previous one, and
            // ChangeSelection wraps both within the unlocked slots.
            ChangeSelection(selectNum + 1);
        }

        if (SingletonMonoBehaviour<GM>.Instance.GetMouseY().y > 0f)
        {
            ChangeSelection(selectNum - 1);
        }

        // タイムカウント　時間単位で警戒度を増やしていく
        itemCountWait += Time.deltaTime;
        // itemCountWait also grows through DamagePlusSupport, so damage shortens the wait. On
        // reaching itemCountWaitMax it restarts from zero, dropping any overflow, and adds one to
        // itemCount, which only DistributeExp compares with itemCountMax.
        if (itemCountWait >= itemCountWaitMax)
        {
            itemCountWait = 0;
            PlusSupportPower();
        }

        // 1キーでSelect0を選択
        if (SingletonMonoBehaviour<GM>.Instance.Getkey1())
        {
            // Number keys select slots directly. SelectUpdate ignores locked indices, but it still
            // records the key as secret input while in the base.
            SelectUpdate(0);
        }

        // 2キーでSelect1を選択
        if (SingletonMonoBehaviour<GM>.Instance.Getkey2())
        {
            SelectUpdate(1);
        }

        // 3キーでSelect2を選択
        if (SingletonMonoBehaviour<GM>.Instance.Getkey3())
        {
            SelectUpdate(2);
        }

        // 4キーでSelect3を選択
        if (SingletonMonoBehaviour<GM>.Instance.Getkey4())
        {
            SelectUpdate(3);
        }

        // 5キーでSelect4を選択
        if (SingletonMonoBehaviour<GM>.Instance.Getkey5())
        {
            SelectUpdate(4);
        }
    }

    // スロット拡張
    public void Expand(int num)
    {
        // Unlocks num more slots, capped at the five-slot array: with inventoryMax 4, Expand(3)
        // gives 7, which is cut to 5. Only the UI is refreshed here, so items in newly unlocked
        // slots add stats at the next UpdateStatsToCharaManager call.
        inventoryMax += num;

        if (inventoryMax > inventorySlots.Length)
        {
            inventoryMax = inventorySlots.Length;
        }

        UpdateInventoryUISlots();
    }

    private float GetReducedRequiredExp(float baseExp)
    {
        // Returns the experience actually needed for the next level, not a percentage; callers
        // store it in variables named reductionPercent. The requiredExp bonus is clamped to 0–90
        // and taken off baseExp, so baseExp 200 with a bonus of 25 gives 200 × 0.75 = 150. Without
        // CharaManager the base value comes back unchanged.
        float reductionPercent = 0f;

        if (SingletonMonoBehaviour<CharaManager>.Instance != null)
        {
            reductionPercent = SingletonMonoBehaviour<CharaManager>.Instance.otherData.requiredExp;
        }

        // 軽減率はマイナスに行かないよう制限（0～90%）
        reductionPercent = Mathf.Clamp(reductionPercent, 0f, 90f);
        float multiplier = 1f - (reductionPercent / 100f);

        return baseExp * multiplier;
    }

    // Uiの更新
    public void UpdateInventoryUISlots()
    {
        // Redraws each slot UI. The lock state and sprite are set first; then filled, unlocked
        // slots get their item icon and experience bar, and a level entry is created if the item
        // has none. The loop stops at the shorter of the two arrays, and SelectUpdate(selectNum)
        // at the end sets the highlight again after the redraw.
        for (int i = 0; i < inventoryUIs.Length; i++)
        {
            // スロットが slots配列のサイズ以内であれば処理
            if (i >= inventorySlots.Length)
            {
                break;
            }

            bool isLocked = i >= inventoryMax;

            inventoryUIs[i].RefreshState(isLocked, locked, emptySprite);

            if (!isLocked && inventorySlots[i] != null)
            {
                ItemData item = inventorySlots[i];
                inventoryUIs[i].SetItem(item);

                ItemLevelData levelData = null;

                // アイテムレベルデータが存在するか確認
                if (itemLevels.ContainsKey(item))
                {
                    levelData = itemLevels[item];
                }
                else
                {
                    // なければ新規作成
                    levelData = new ItemLevelData(item);
                    itemLevels[item] = levelData;
                }

                float reductionPercent = GetReducedRequiredExp(levelData.requiredExp);
                inventoryUIs[i].UpdateExpUI(levelData, reductionPercent);
            }
        }

        SelectUpdate(selectNum);
    }

    /// <summary>
    /// 指定されたインデックスにアイテムをセット
    /// </summary>
    public void SetItem(int slotIndex, ItemData item)
    {
        // Locked or out-of-range indices are rejected with a warning. On success the item's ID is
        // also written into the active preset, and an item that already has a level entry keeps
        // its level. Only this slot's UI is redrawn before stats are rebuilt.
        if (slotIndex < 0 || slotIndex >= inventorySlots.Length || slotIndex >= inventoryMax)
        {
            Debug.LogWarning("指定されたスロットは範囲外またはロックされています: " + slotIndex);
            return;
        }

        inventorySlots[slotIndex] = item;

        if (presetNum == 0)
        {
            preset0[slotIndex] = item.itemID;
        }

        if (presetNum == 1)
        {
            preset1[slotIndex] = item.itemID;
        }

        if (presetNum == 2)
        {
            preset2[slotIndex] = item.itemID;
        }

        if (!itemLevels.ContainsKey(item))
        {
            itemLevels.Add(item, new ItemLevelData(item));
        }

        InventoryUI slot = inventoryUIs[slotIndex];
        slot.SetItem(item);
        float reductionPercent = GetReducedRequiredExp(itemLevels[item].requiredExp);
        slot.UpdateExpUI(itemLevels[item], reductionPercent);

        UpdateStatsToCharaManager();
    }

    /// <summary>
    /// 指定されたインデックスのアイテムを削除
    /// </summary>
    public void RemoveItem(int slotIndex)
    {
        // Unlike SetItem, this also clears locked slots. The slot is nulled before HasItem runs,
        // so the level entry is removed only when no other slot still holds the same item; its
        // level and experience are then lost.
        if (slotIndex < 0 || slotIndex >= inventorySlots.Length)
        {
            return;
        }

        ItemData removedItem = inventorySlots[slotIndex];
        inventorySlots[slotIndex] = null;

        if (presetNum == 0)
        {
            preset0[slotIndex] = null;
        }

        if (presetNum == 1)
        {
            preset1[slotIndex] = null;
        }

        if (presetNum == 2)
        {
            preset2[slotIndex] = null;
        }

        bool isLocked = slotIndex >= inventoryMax;
        inventoryUIs[slotIndex].RefreshState(isLocked, locked, emptySprite);
        if (removedItem != null && itemLevels.ContainsKey(removedItem) && !HasItem(removedItem))
        {
            itemLevels.Remove(removedItem);
        }

        UpdateStatsToCharaManager();
    }

    /// <summary>
    /// 指定したアイテムが存在するか
    /// </summary>
    public bool HasItem(ItemData item)
    {
        // Scans all five slots, locked ones included.
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            if (inventorySlots[i] == item)
            {
                return true;
            }
        }

        return false;
    }

    public int HasItemNumber(ItemData item)
    {
        // Returns the first slot index holding item, or -1 when no slot does; locked slots are
        // scanned too.
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            if (inventorySlots[i] == item)
            {
                return i;
            }
        }

        return -1;
    }

    public ItemData GetInventoryData(int num)
    {
        // Out-of-range indices return null instead of throwing.
        if (num < 0 || num >= inventorySlots.Length)
        {
            return null;
        }

        return inventorySlots[num];
    }

    private void ChangeSelection(int nextNum)
    {
        // Wraps within the unlocked slots. With inventoryMax 3, moving forward from 2 gives 3,
        // which becomes 0, and moving back from 0 gives -1, which becomes 2.
        if (nextNum >= inventoryMax)
        {
            nextNum = 0;
        }

        if (nextNum < 0)
        {
            nextNum = inventoryMax - 1;
        }

        SelectUpdate(nextNum);
    }

    public void SelectUpdate(int num)
    {
        // 拠点の場合は、シークレット入力として登録
        if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Base)
        {
            SingletonMonoBehaviour<SecretInputManager>.Instance.RegisterInput(num);
        }

        // The secret input above is registered before this range check, so in the base even locked
        // or out-of-range numbers are recorded. A rejected num leaves selectNum and the highlight
        // unchanged.
        if (num >= inventoryMax || num < 0 || num >= inventoryUIs.Length)
        {
            return;
        }

        for (int i = 0; i < inventoryUIs.Length; i++)
        {
            // InventoryUI が null でないことを確認
            if (inventoryUIs[i] != null)
            {
                bool isSelected = (i == num);
                inventoryUIs[i].SetSelect(isSelected); // 選択状態を設定
            }
        }

        selectNum = num;
    }

    public int GetItemLevel(ItemData item)
    {
        // アイテムが null でないことを確認
        if (item == null)
        {
            // A null item reports level 1, while a non-null item with no level entry reports -1.
            return 1;
        }

        // アイテムがある場合
        if (itemLevels.TryGetValue(item, out ItemLevelData itemLevelData))
        {
            return itemLevelData.currentLevel; // アイテムのレベルを取得
        }

        return -1;
    }

    /// <summary>
    /// パネルのアイテムレベルを取っていきます
    /// </summary>
    /// <returns></returns>
    public int GetSelectedLevel()
    {
        // Reports the level of the highlighted slot's item: 1 for an empty slot and -1 for an item
        // without level data.
        var itemData = GetInventoryData(selectNum);
        int level = GetItemLevel(itemData);
        return level;
    }

    /// <summary>
    /// アイテムが入っているかを確認します
    /// </summary>
    /// <returns></returns>
    public bool CheckHasItem()
    {
        // Returns true if any of the five slots holds an item, locked slots included.
        bool b = false;

        foreach (var item in inventorySlots)
        {
            if (item != null)
            {
                b = true;
            }
        }

        return b;
    }

    /// <summary>
    /// ダメージを与えたことで警戒度が上がる
    /// </summary>
    public void DamagePlusSupport(float num = 1f)
    {
        // Adds num, 1 by default, to the timer that Update advances, so each call brings the next
        // timed itemCount increase closer.
        itemCountWait += num;
    }

    /// <summary>
    /// 現在の装着アイテムの必要なクリエイトした数を取得
    /// </summary>
    /// <returns></returns>
    public int CheckHasItemCount()
    {
        // Counts filled slots, locked ones included; ItemCountInit uses the count to lengthen the
        // wait.
        int b = 0;

        foreach (var item in inventorySlots)
        {
            if (item != null)
            {
                b++;
            }
        }

        return b;
    }

    /// <summary>
    /// 装着アイテムクリエイト必要数に、アイテムのティア補正が入った値を取得
    /// </summary>
    /// <returns></returns>
    public int CheckHasItemTierCount()
    {
        // Sums each equipped item's itemLevelUPSupportData.itemCount; ItemCountInit adds the total
        // to itemCountMax.
        int b = 0;

        foreach (var item in inventorySlots)
        {
            if (item != null)
            {
                b += item.itemLevelUPSupportData.itemCount;
            }
        }

        return b;
    }

    /// <summary>
    /// 装着アイテムクリエイトの必要時間に、アイテムのティア補正が入った値を取得
    /// </summary>
    /// <returns></returns>
    public float CheckHasItemTimeCount()
    {
        // Sums each equipped item's itemLevelUPSupportData.itemCountTime; ItemCountInit adds the
        // total to itemCountWaitMax.
        float b = 0;

        foreach (var item in inventorySlots)
        {
            if (item != null)
            {
                b += item.itemLevelUPSupportData.itemCountTime;
            }
        }

        return b;
    }

    /// <summary>
    /// 必要なアイテム取得数の初期化処理
    /// </summary>
    public void ItemCountInit()
    {
        // 最大値
        itemCountMax = 6;

        // アイテムが何か入っていたら12に変更する
        if (CheckHasItem())
        {
            // With any item equipped, the base count doubles from 6 to 12. From three equipped
            // items on, each extra item adds 5 seconds to the 30-second base wait.
            itemCountMax = 12;
        }

        // 現在の作成数
        int result = CheckHasItemCount();
        // 作成数が3以上なら待ち時間を増やす
        itemCountWaitMax = 30 + (result >= 3 ? (result - 2) * 5 : 0);

        // Worked example: four items, each with itemCount 1 and itemCountTime 2, a character with
        // supportCount 0 and supportTime 0, and no Orange crystal give itemCountMax 12 + 4 = 16
        // and itemCountWaitMax 30 + (4 − 2) × 5 + 8 = 48. With no items the values are 6 and 30.
        itemCountMax += CheckHasItemTierCount();

        itemCountWaitMax += CheckHasItemTimeCount();

        // キャラリストに書いてあるダメージ警戒度
        itemCountMax += SingletonMonoBehaviour<CharaManager>.Instance.GetCharacterDataByName(SingletonMonoBehaviour<GM>.Instance.charaName).supportCount;

        // Character values from GetCharacterDataByName(GM.charaName) are added after the item
        // values and before the crystal adjustment.
        itemCountWaitMax += SingletonMonoBehaviour<CharaManager>.Instance.GetCharacterDataByName(SingletonMonoBehaviour<GM>.Instance.charaName).supportTime;

        // 目標石の補正
        if (SingletonMonoBehaviour<CrystalManager>.Instance.GetCurrentCrystal == CrystalType.Orange)
        {
            // The Orange crystal lowers both values, taking one off the count and four seconds off
            // the wait.
            itemCountMax--;
            itemCountWaitMax -= 4;
        }

        // The clamps hold the count between 5 and 60 and the wait between 5 and 120 seconds,
        // whatever the sums above produce.
        itemCountMax = Mathf.Clamp(itemCountMax, 5, 60);
        itemCountWaitMax = Mathf.Clamp(itemCountWaitMax, 5, 120);
    }

    /// <summary>
    /// Adds to itemCount without checking itemCountMax; the comparison and reset happen on the next
    /// DistributeExp call.
    /// </summary>
    public void PlusSupportPower(int num = 1)
    {
        itemCount += num;
    }

    /// <summary>
    /// itemCount counts toward itemCountMax, and itemCountWait is the timer that Update and
    /// DamagePlusSupport advance.
    /// </summary>
    private int itemCount = 0;
    private float itemCountWait = 0;

    public void DistributeExp(float totalExp)
    {
        // The full amount is recorded, with its fraction dropped, and the support counter advances
        // before the item checks. Both therefore happen even when no item is equipped or totalExp
        // is zero or negative.
        SingletonMonoBehaviour<GameDataManager>.Instance.AddGetExp((int)totalExp);

        var hasItem = CheckHasItem();

        // itemCount grows by one per call whatever the amount; reaching itemCountMax resets it and
        // grants one support level-up.
        itemCount++;
        if (itemCount >= itemCountMax)
        {
            itemCount = 0;
            SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
        }

        if (!hasItem)
        {
            return;
        }

        if (totalExp <= 0) return;

        // セレクトには 70%
        float selectShare = totalExp * SELECT_ITEM_RATIO;
        // 残りは 30% 他アイテム
        float otherShare = totalExp * OTHER_ITEMS_RATIO;

        // --------------------
        // 1) NOW にレベル
        // --------------------
        var item = GetInventoryData(selectNum);
        // 70% goes to the selected slot, and when that slot is empty the share moves to the
        // others. Example: totalExp 100 with the selected slot and two others filled gives 70 to
        // the selected item and 15 to each other; with the selected slot empty, the two others get
        // 50 each.
        if (item != null)
        {
            // NOW分を NowIndex 側に実体化させる
            AddExp(item, selectShare, selectNum);
        }
        else
        {
            // NOWに本当にアイテムが無いなら、その70%は余らせて他アイテムに回す
            otherShare += selectShare;
        }

        // --------------------
        // 2) 他アイテムの個数を数える
        // --------------------
        // NOWアイテム以外（selectNum 以外）のうち、null でないものを探す
        // それでも見つからないなら何もしない。
        var otherIndices = new List<int>();
        // Every filled slot except the selected one is collected, locked slots included. When
        // there are none, the other share is not handed out.
        for (int j = 0; j < inventorySlots.Length; j++)
        {
            if (j != selectNum && inventorySlots[j] != null)
            {
                otherIndices.Add(j);
            }
        }

        // --------------------
        // 3) 他アイテムを等分
        // --------------------
        if (otherIndices.Count > 0)
        {
            float eachOtherExp = otherShare / otherIndices.Count;

            foreach (int idx in otherIndices)
            {
                ItemData itemObj = inventorySlots[idx];
                AddExp(itemObj, eachOtherExp, idx);
            }
        }
    }

    private void AddExp(ItemData item, float amount, int slotIndex)
    {
        // Adds amount and levels the item up as often as the experience covers. The threshold is
        // the reduced requirement and is recomputed after each level, because requiredExp is
        // multiplied by the item's multiplier. Example: currentExp 90 + 30 against threshold 100
        // with multiplier 1.5 gives one level, 20 left over and a new requirement of 150.
        // slotIndex only picks which UI to redraw.
        if (item == null)
        {
            return;
        }

        if (!itemLevels.ContainsKey(item))
        {
            itemLevels[item] = new ItemLevelData(item);
        }

        ItemLevelData levelData = itemLevels[item];
        levelData.currentExp += amount;

        bool levelChanged = false;

        float reductionPercent = GetReducedRequiredExp(levelData.requiredExp);

        // レベルアップ
        while (levelData.currentExp >= reductionPercent)
        {
            levelChanged = true;
            levelData.currentExp -= reductionPercent;
            levelData.currentLevel++;

            levelData.requiredExp *= item.itemLevelUPData.multiplier;

            reductionPercent = GetReducedRequiredExp(levelData.requiredExp);

            // Each level gained grants a support level-up, is counted in GameDataManager and runs
            // DataUP for every item stat at the new level.
            SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();

            SingletonMonoBehaviour<GameDataManager>.Instance.AddLevelUP();

            SingletonMonoBehaviour<GameDataManager>.Instance.OnItemLevelUp(item, levelData.currentLevel);

            foreach (var stat in item.stats)
            {
                float value = stat.value * levelData.currentLevel;
                DataUP(stat.statType, value);
            }

            if (SingletonMonoBehaviour<GM>.Instance.NowState == GM.StateGame.Game)
            {
                // During gameplay only, each level also rolls for a bonus support level-up with
                // chance luck × 0.1 clamped to 0–0.35, so luck 2 gives 20% and luck 5 or more
                // gives 35%. A title bonus adds a separate 5% roll.
                float luck = SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().luck;
                // calcLuck を 0 ～ 0.35 (最大35%確率)にクランプ
                float calcLuck = Mathf.Clamp(luck * 0.1f, 0f, 0.35f);

                if (Random.value <= calcLuck)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }

                if (SingletonMonoBehaviour<CharaManager>.Instance.titlePlusData.supportCount)
                {
                    if (Random.value <= 0.05)
                    {
                        SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                    }
                }
            }
        }

        // Stats are rebuilt once after the loop, so the DataUP checks inside it read the character
        // stats as they were before this call's level gains.
        if (levelChanged)
        {
            UpdateStatsToCharaManager();
        }

        // The bar is redrawn with the final threshold, so it shows progress toward the next level.
        if (slotIndex >= 0 && slotIndex < inventoryUIs.Length)
        {
            inventoryUIs[slotIndex].UpdateExpUI(
                levelData,
                reductionPercent
            );

            if (levelChanged)
            {
                // The text punch, effect and sound play once per call however many levels were
                // gained, and the effect and sound are skipped when there is no player.
                inventoryUIs[slotIndex].PunchLevelText();
                if (SingletonMonoBehaviour<GM>.Instance != null && SingletonMonoBehaviour<GM>.Instance.player != null)
                {
                    SingletonMonoBehaviour<PoolManager>.Instance.PlayEffect(EffectType.LevelUP, SingletonMonoBehaviour<GM>.Instance.player.transform.position + Vector3.up, Quaternion.identity);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("食べ物をパクッ");
                }
            }
        }
    }

    private void DataUP(StatType type, float value)
    {
        // Runs for each stat on each level gained. MaxHP heals the current crystal by value
        // percent of CrystalHP, so a value of 5 heals 5%. The other cases grant an extra support
        // level-up when the stat has already reached a limit, such as move speed 15, attack
        // interval 0.3 or 100 for the element and resistance values; other types do nothing.
        var charaManager = SingletonMonoBehaviour<CharaManager>.Instance;
        var charaStatus = charaManager.GetFinalCharaStats();

        switch (type)
        {
            case StatType.MaxHP:
                if (SingletonMonoBehaviour<CrystalManager>.Instance.nowCrystal != null)
                {
                    float charaHP = SingletonMonoBehaviour<CrystalManager>.Instance.CrystalHP() * value * 0.01f;

                    SingletonMonoBehaviour<CrystalManager>.Instance.nowCrystal.LevelUPRecovery(charaHP);
                }
                break;

            case StatType.MoveSpeed:
                if (charaStatus.moveSpeed >= 15f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.Attackinterval:
                if (charaStatus.attackinterval <= 0.3)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.AttackSpeed:
                if (charaStatus.attackSpeed >= 35f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.Luck:
                if (SingletonMonoBehaviour<CharaManager>.Instance.GetFinalCharaStats().luck >= 1f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            // Clamps the same 80 cap as ApplyStat and grants a support level-up when it is already
            // reached.
            case StatType.RequiredExp:
                if (charaManager.otherData.requiredExp >= 80f)
                {
                    charaManager.otherData.requiredExp = 80f;
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.Bomb:
                if (charaManager.otherData.Bomb >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.Fire:
                if (charaManager.otherData.Fire >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.Ice:
                if (charaManager.otherData.Ice >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.Thunder:
                if (charaManager.otherData.Thunder >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.ResistFire:
                if (charaManager.otherData.ResistFire >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.ResistIce:
                if (charaManager.otherData.ResistIce >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.ResistThunder:
                if (charaManager.otherData.ResistThunder >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.ResistStun:
                if (charaManager.otherData.ResistStun >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.ResistPanic:
                if (charaManager.otherData.ResistPanic >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.ResistDark:
                if (charaManager.otherData.ResistDark >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;

            case StatType.ResistPoison:
                if (charaManager.otherData.ResistPoison >= 100f)
                {
                    SingletonMonoBehaviour<SupportManager>.Instance.LevelUP();
                }
                break;
        }
    }

    /// <summary>
    /// すべてのアイテムのレベル情報を初期化
    /// </summary>
    public void ResetAllItemLevels()
    {
        // Keys are copied to a list first, because the loop writes back into the dictionary it
        // would otherwise be enumerating. Every tracked item returns to a new ItemLevelData, and
        // then the slots and stats are redrawn from those levels.
        List<ItemData> keys = new List<ItemData>(itemLevels.Keys);
        foreach (ItemData item in keys)
        {
            itemLevels[item] = new ItemLevelData(item);
        }

        UpdateInventoryUISlots();
        UpdateStatsToCharaManager();
    }
}
