/*
 * Builds the base's four shops from code, on scene components that already exist. The item shop,
 * main shop, Maido's shop and slime shop are each set up the same way. A CanvasGroup panel is
 * wired to the shop's UI component. ShopWindow adds the title, the row holder and the close
 * button. A row prefab is made under Prefabs, and a BaseHUD button is bound to the UI's UIShow.
 * Except for the item shop, the data assets are built by a local Entry function and stored on a
 * separate manager's shopItems. The item shop differs in two ways: its panel sits under
 * ActionShopManager's own transform, and its items are appended to the manager's existing itemList
 * instead of going into a fresh list.
 */
using UnityEngine;
using UnityEngine.UI;
using static DataEnum;

// The base's four shops: the item shop (ActionShopManager), the main shop (ShopUIManager), Maido's shop and the slime shop;
// each has its screen, its row prefab, its data and the base button that opens it.
public static partial class SceneBuilder
{
    /// <summary>
    /// Runs the four builders in a fixed order; each adds its own button to BaseHUD, so the base
    /// buttons are created in this order too.
    /// </summary>
    static partial void BuildShops()
    {
        BuildItemShop();
        BuildMainShop();
        BuildMaidoShop();
        BuildSlimeShop();
    }

    // ---- J11 item shop: the window is a child of the manager, which stays active for the save and the loadout ----
    static void BuildItemShop()
    {
        // the other items the shop rows match by name
        var list = Get<ActionShopManager>().itemList;
        // List.Add appends, so anything itemList already held stays ahead of these seven entries,
        // in the order written here.
        list.Add(Item("champion_belt", "Champion Belt", 4, ItemTag.Cristal, StatType.MaxHP, 20));
        list.Add(Item("castanets", "Castanets", 1, ItemTag.Speed, StatType.MoveSpeed, 1));
        list.Add(Item("diamond_spike_punch", "Diamond Spike Punch", 3, ItemTag.Attack, StatType.AttackPower, 3));
        list.Add(Item("glow_stick", "Glow Stick", 2, ItemTag.Special, StatType.Luck, 1));
        list.Add(Item("trumpet", "Trumpet", 2, ItemTag.EnemyDebuff, StatType.AttackPower, 1));
        list.Add(Item("spike_punch", "Spike Punch", 2, ItemTag.Attack, StatType.AttackPower, 2));
        list.Add(Item("paw_shoes", "Paw Shoes", 1, ItemTag.Speed, StatType.MoveSpeed, 1));

        var shop = Get<ActionShopManager>();
        // Unlike the other three shops, this panel is parented to the manager's transform, which
        // is what the section heading's "child of the manager" means.
        var window = Panel("ItemShop", shop.transform);
        Set(shop, "canvasGroup", window);
        // ShopWindow returns the new "Content" transform, so the rows will be laid out under the
        // window built here.
        Set(shop, "content", ShopWindow(window, "アイテムショップ", "Item Shop", shop.UIHide));
        Set(shop, "allShow", true); // bought rows stay, showing "購入済"

        // The row is a prefab under Prefabs, not part of the window; itemPrefab at the end of this
        // method points at it.
        var row = Obj("ItemRow", Prefabs);
        var ui = Add<ActionShopItemUI>(row);
        Set(ui, "bg", Add<Image>(row));
        Set(ui, "icon", Image("Icon", row.transform));
        Set(ui, "nameText", Text("Name", row.transform));
        Set(ui, "infoText", Text("Info", row.transform));
        Set(ui, "priceText", Text("Price", row.transform));
        Set(ui, "buyButton", ShopBuyButton(row));
        // Four colours are stored on each row; which entry is used for what is left to
        // ActionShopItemUI.
        Set(ui, "colors", new[] { Color.white, new Color(0.5f, 1f, 0.5f, 1f), Color.blue, Color.yellow });
        Set(ui, "gage", Image("Gage", row.transform));
        Set(shop, "itemPrefab", row);
        // The base button is bound to the manager's UIShow, while the window's close button set up
        // above calls UIHide.
        LangButton("ItemShopButton", BaseHUD, shop.UIShow, "アイテムショップ", "Item Shop");
    }

    // ---- J12 main shop ----
    static void BuildMainShop()
    {
        // No parent is passed here, and the ShopUIManager goes onto the panel's own GameObject,
        // unlike the item shop's manager.
        var window = Panel("Shop");
        var ui = Add<ShopUIManager>(window.gameObject);
        Set(ui, "canvasGroup", window);
        Set(ui, "content", ShopWindow(window, "ショップ", "Shop", ui.UIHide));
        // ShopRow fills the five fields that the main, Maido and slime rows share; this row type
        // gets no bg, colours or gage.
        Set(ui, "itemPrefab", ShopRow<ShopItemUI>("ShopRow"));
        LangButton("ShopButton", BaseHUD, ui.UIShow, "ショップ", "Shop");

        var items = new System.Collections.Generic.List<ShopItem>();
        // Each call creates an asset named by the id, fills it and appends it to items, so list
        // order is call order. For example, "Blue Candy" gets descriptionEng "About Blue Candy".
        // Entries that pass no candy keep CandyType.Blue.
        void Entry(string id, ShopItemType type, int price, int value, string jp, string eng, CandyType candy = CandyType.Blue)
        {
            var item = Asset<ShopItem>(id);
            item.itemId = id;
            item.itemType = type;
            item.price = price;
            item.value = value;
            item.candyType = candy;
            item.displayName = jp;
            item.displayNameEng = eng;
            item.description = jp + "の説明";
            item.descriptionEng = "About " + eng;
            // The icon is looked up by the item id, so each sprite must share its entry's id, such
            // as "candy_red".
            item.icon = Sprite(id);
            items.Add(item);
        }
        // The three slot expansions each add 1 slot and double in price: 500, 1000 and 2000.
        Entry("inv_1", ShopItemType.InventoryExpand, 500, 1, "スロット拡張1", "Slot Expansion 1");
        Entry("inv_2", ShopItemType.InventoryExpand, 1000, 1, "スロット拡張2", "Slot Expansion 2");
        Entry("inv_3", ShopItemType.InventoryExpand, 2000, 1, "スロット拡張3", "Slot Expansion 3");
        Entry("candy_blue", ShopItemType.Candy, 100, 1, "青いキャンディ", "Blue Candy", CandyType.Blue);
        Entry("candy_red", ShopItemType.Candy, 100, 1, "赤いキャンディ", "Red Candy", CandyType.Red);
        Entry("candy_gold", ShopItemType.Candy, 150, 1, "金のキャンディ", "Gold Candy", CandyType.Gold);
        Entry("candy_heart", ShopItemType.Candy, 150, 1, "ハートスター", "Heart Star", CandyType.HeartStar);
        Entry("banana", ShopItemType.Candy, 80, 1, "バナナ", "Banana", CandyType.Banana);
        Entry("GoldApple", ShopItemType.Candy, 300, 1, "金のリンゴ", "Gold Apple", CandyType.GoldApple);
        // Price and value are the same number. For 500 this gives id "exp_pack_500", price 500,
        // value 500 and the name "Exp Pack 500".
        foreach (int exp in new[] { 200, 300, 500, 1000 })
        {
            Entry("exp_pack_" + exp, ShopItemType.ExpPack, exp, exp, "経験値パック" + exp, "Exp Pack " + exp);
        }
        // Seven support entries, each at 500. The raw key goes into the id and both names, for
        // example "support_kou" and "Support: kou".
        foreach (var s in new[] { "kou", "sae", "gacchan", "kei", "shion", "shishyo", "moka" })
        {
            Entry("support_" + s, ShopItemType.SupportCharacter, 500, 1, s + "の支援", "Support: " + s);
        }
        // Here value holds the percentage, 30, whereas most other entries use value 1.
        Entry("crystal_hp_30", ShopItemType.CrystalUpgrade, 800, 30, "本体ハート強化", "Crystal HP +30%");
        Entry("exp_drop_30", ShopItemType.ExpDropIncrease, 600, 30, "経験値ドロップ率アップ", "Exp Drop +30%");
        Entry("player_speed_10", ShopItemType.PlayerSpeed, 500, 1, "スピードアップ", "Speed Up");
        Entry("player_atk_10", ShopItemType.PlayerAttack, 500, 1, "攻撃力アップ", "Attack Up");
        Entry("player_charge_10", ShopItemType.PlayerCharge, 500, 1, "チャージアップ", "Charge Up");
        Entry("player_hit_1", ShopItemType.PlayerHitCount, 1500, 1, "弾数アップ", "Hit Count +1");
        Entry("crystal_blue", ShopItemType.CrystalUnlock, 1000, 1, "青クリスタル解放", "Blue Crystal");
        Entry("side_menu", ShopItemType.SideMenu, 1200, 1, "サイドメニュー", "Side Menu");
        // The 28 entries go to ShopManager, a separate component from the ShopUIManager built
        // above.
        Set(Get<ShopManager>(), "shopItems", items);
    }

    // ---- J13 Maido's shop: one buff for the next stage ----
    static void BuildMaidoShop()
    {
        var window = Panel("MaidoShop");
        var ui = Add<MaidoShopUI>(window.gameObject);
        Set(ui, "canvasGroup", window);
        Set(ui, "content", ShopWindow(window, "まいどねこの店", "Maido's Shop", ui.UIHide));
        // The sale object's label has a fixed "20%OFF" text; nothing in this method changes any
        // price.
        var sale = Obj("Sale", window.transform, false);
        Lang(Text("SaleLabel", sale.transform), "セール中 20%OFF", "Sale 20% off");
        Set(ui, "saleObj", sale);
        Set(ui, "bgObj", Image("BG", window.transform));
        // Two background colours are paired with the BG image above; choosing between them is left
        // to MaidoShopUI.
        Set(ui, "bgColor", new[] { Color.white, Color.yellow });
        Set(ui, "itemPrefab", ShopRow<MaidoShopItemUI>("MaidoRow"));
        LangButton("MaidoShopButton", BaseHUD, ui.UIShow, "まいどねこの店", "Maido's Shop");

        var items = new System.Collections.Generic.List<MaidoShopData>();
        // Each Maido entry ties an asset to one EffectID. For example, "Cushion" gets
        // descriptionEng "Cushion for the next stage".
        void Entry(string id, EffectID effect, int price, string jp, string eng)
        {
            var item = Asset<MaidoShopData>(id);
            item.itemId = id;
            item.effectID = effect;
            item.price = price;
            item.displayName = jp;
            item.displayNameEng = eng;
            item.description = "次のステージで" + jp + "の効果";
            item.descriptionEng = eng + " for the next stage";
            item.icon = Sprite(id);
            items.Add(item);
        }
        // The six buffs rise in price from 100 to 300 in the order they are listed.
        Entry("zabuton", EffectID.Zabuton, 100, "ざぶとん", "Cushion");
        Entry("nekokan", EffectID.Nekokan, 125, "ねこ缶", "Cat Food");
        Entry("catnail", EffectID.CatNail, 150, "ねこのツメ", "Cat Claw");
        Entry("cattower", EffectID.CatTower, 200, "キャットタワー", "Cat Tower");
        Entry("oshicat", EffectID.OshiCat, 250, "推しねこ", "Favourite Cat");
        Entry("youngmastercat", EffectID.YoungMasterCat, 300, "若旦那ねこ", "Young Master Cat");
        Set(Get<MaidoShopManager>(), "shopItems", items);
    }

    // ---- J14 slime shop: one permanent bonus a colour ----
    static void BuildSlimeShop()
    {
        var window = Panel("SlimeShop");
        var ui = Add<SlimeShop>(window.gameObject);
        Set(ui, "canvasGroup", window);
        Set(ui, "content", ShopWindow(window, "スライムショップ", "Slime Shop", ui.UIHide));
        Set(ui, "itemPrefab", ShopRow<SlimeShopItemUI>("SlimeRow"));
        LangButton("SlimeShopButton", BaseHUD, ui.UIShow, "スライムショップ", "Slime Shop");

        var items = new System.Collections.Generic.List<SlimeShopData>();
        void Entry(SlimeShopItemType type, int price, string jp, string eng)
        {
            // The asset name keeps the enum's case, as in "slime_Green", but itemId is lowercased
            // to "slime_green". The icon below uses the lowercased id.
            var item = Asset<SlimeShopData>("slime_" + type);
            item.itemId = "slime_" + type.ToString().ToLower();
            item.itemType = type;
            item.price = price;
            // The name comes from the enum, so Green gives "Green Slime's Blessing"; the jp and
            // eng arguments only fill the descriptions.
            item.displayName = type + "スライムの加護";
            item.displayNameEng = type + " Slime's Blessing";
            item.description = jp;
            item.descriptionEng = eng;
            item.icon = Sprite(item.itemId);
            items.Add(item);
        }
        // Nine colours, priced from 300 to 800, one entry per SlimeShopItemType listed.
        Entry(SlimeShopItemType.Green, 300, "HP +10%", "HP +10%");
        Entry(SlimeShopItemType.Blue, 300, "移動速度 +5", "Move speed +5");
        Entry(SlimeShopItemType.Red, 400, "攻撃力 +3", "Attack +3");
        Entry(SlimeShopItemType.Orange, 400, "キャンディ効果時間 +3秒", "Candy time +3 s");
        Entry(SlimeShopItemType.Yellow, 500, "運 +3", "Luck +3");
        Entry(SlimeShopItemType.Purple, 500, "クリティカル威力 +4", "Critical power +4");
        Entry(SlimeShopItemType.White, 600, "サポート時間 +3秒", "Support time +3 s");
        Entry(SlimeShopItemType.Black, 600, "攻撃速度 +5", "Attack speed +5");
        Entry(SlimeShopItemType.Pinky, 800, "弾数 +1", "Hit count +1");
        Set(Get<SlimeShopManager>(), "shopItems", items);
    }

    /// <summary>A shop window's title, its row holder ("Content", returned) and its close button.</summary>
    static Transform ShopWindow(CanvasGroup window, string jp, string eng, UnityEngine.Events.UnityAction close)
    {
        // The children are made in this order: title, Content, then the close button, so the
        // returned Content sits between them.
        Lang(Text("Title", window.transform), jp, eng);
        var content = Obj("Content", window.transform).transform;
        LangButton("CloseButton", window.transform, close, "閉じる", "Close");
        return content;
    }

    /// <summary>A row prefab of the main, Maido and slime shops (the same five fields).</summary>
    static GameObject ShopRow<T>(string name) where T : MonoBehaviour
    {
        // The row is made under Prefabs. The "Info" text child is what fills descriptionText.
        var row = Obj(name, Prefabs);
        var ui = Add<T>(row);
        Set(ui, "iconImage", Image("Icon", row.transform));
        Set(ui, "nameText", Text("Name", row.transform));
        Set(ui, "descriptionText", Text("Info", row.transform));
        Set(ui, "priceText", Text("Price", row.transform));
        Set(ui, "buyButton", ShopBuyButton(row));
        return row;
    }

    /// <summary>
    /// Shared by the item shop row and ShopRow, so every shop's buy button is a "BuyButton" child
    /// of its row with a "Label" text.
    /// </summary>
    static Button ShopBuyButton(GameObject row)
    {
        var b = Button("BuyButton", row.transform);
        Lang(Text("Label", b.transform), "購入", "Buy");
        return b;
    }
}
