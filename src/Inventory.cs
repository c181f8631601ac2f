/*
 * Inventory grid for equipment that is not worn by any user unit. OnShow reuses or clones cells
 * from a hidden sample cell, fills one cell per free item, pads with empty cells up to capacity
 * and an even count, hides the extra cells, and writes the capacity text and the enlarge price.
 * Tapping a cell opens an info popup with the item's price, texts, stat comparison, matching hero
 * and ability. Selling asks for confirmation, sends a request and removes the item when the reply
 * arrives. Resize and overflow panels lead to a paid enlarge command. Update fits the scroll
 * content to the last cell every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using utils;

class Inventory : GuiScreen
{
    // Цена в разобранном виде
    private Text _sellPrice;
    // Вместимость
    private Text _capacity;
    // Ячейка
    private readonly List<InventoryItem> _items = new List<InventoryItem>();
    // Пример ячейки
    private GameObject _sampleItem;
    // Последняя ячейка
    private GameObject _lastItem;

    // Попап информации
    private Image _popup;
    // Параметры предмета
    private VarParams _params;
    // Название предмета
    private Text _itemTitle;
    // Описание предмета
    private Text _itemDesc;
    // Герой в шмотках
    private CrewItem _itemHero;
    // Способнсть
    private AbilityItem _itemAbility;

    // выбранный предмет
    private InventoryItem _selItem;

    // Попап расширения инвентаря
    private Image _resizePanel;
    // Цена расширения
    private Text _resizePrice;
    // Заметка
    private Text _resizeVal;
    // Вместимость
    private Text _resizeCapacity;

    // Попап с овервместимостью
    private Image _overPanel;
    // Заметка
    private Text _overVal;
    // Вместимость
    private Text _overCapacity;

    // Продаваемый предмет
    private long _sellItemId;

    public Inventory()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();

        _sellPrice = this.GetChild<Text>("txt_price");
        _capacity = this.GetChild<Text>("txt_capacity");
        // The template cell stays hidden except during OnShow, which enables it while cloning and
        // hides it again at the end.
        _sampleItem = this.GetChild<InventoryItem>("item").gameObject;
        _sampleItem.SetActive(false);

        _itemTitle = this.GetChild<Text>("txt_name");
        _itemDesc = this.GetChild<Text>("txt_desc");
        _params = this.GetChild<VarParams>("params");
        _itemHero = this.GetChild<CrewItem>("avatar");
        _itemAbility = this.GetChild<AbilityItem>("btn_ability");

        _popup = this.GetChild<Image>("popup");
        _popup.gameObject.SetActive(false);

        _resizePrice = this.GetChild<Text>("txt_price_val");
        _resizeVal = this.GetChild<Text>("txt_buy");
        _resizeCapacity = this.GetChild<Text>("txt_capacity_resize");
        _resizePanel = this.GetChild<Image>("resize");
        _resizePanel.gameObject.SetActive(false);

        _overVal = this.GetChild<Text>("txt_buy_over");
        _overCapacity = this.GetChild<Text>("txt_capacity_overflow");
        _overPanel = this.GetChild<Image>("overflow");
        _overPanel.gameObject.SetActive(false);
    }

    public override void OnShow()
    {
        base.OnShow();

        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        // The selection is cleared on every show.
        _selItem = null;

        _sampleItem.SetActive(true);

        int cnt = 0;
        foreach (UserData.UserEquip item in DataStorage.UserInventory.Inventory)
        {
            // Items held in any unit's main hand, off hand or cloth slot are skipped and do not
            // count toward cnt.
            UserData.UserUnit use = DataStorage.UserUnits.Units.FirstOrDefault(x => x.MainHand == item.ID || x.OffHand == item.ID || x.Cloth == item.ID);
            if (use != null)
            {
                continue;
            }
            
            InventoryItem inv;
            // Cells are pooled: position cnt reuses an existing cell, otherwise a clone is
            // created. OnInfo is subscribed only when a cell is created, so reused cells are never
            // subscribed twice.
            if (cnt >= _items.Count)
            {
                inv = Helper.Clone<InventoryItem>(_sampleItem);
                inv.OnInfo += OnInfo;
                _items.Add(inv);
            }
            else
            {
                inv = _items[cnt];
            }
            _lastItem = inv.gameObject;
            inv.Setup(item);
            inv.gameObject.SetActive(true);
            cnt++;
        }
        _capacity.text = cnt + "/" + DataStorage.UserRes.Inventory;
        _resizeCapacity.text = cnt + "/" + DataStorage.UserRes.Inventory;
        _resizeVal.text = string.Format(Language.Get("inventory_resize"), DataStorage.Constants["InventoryEnlargeCount"]);
        // The price doubles for each enlargement already bought. For example, with start capacity
        // 20, step 10, current capacity 40 and base cost 50, needResize is 2, resizeMul is 4 and
        // the price is 200.
        int needResize = (DataStorage.UserRes.Inventory - Helper.Parse(DataStorage.Constants["InventoryStartCapacity"])) / Helper.Parse(DataStorage.Constants["InventoryEnlargeCount"]);
        int resizeMul = 1 << needResize;
        _resizePrice.text = (Helper.Parse(DataStorage.Constants["InventoryUpgradeCost"]) * resizeMul).ToString();

        _overVal.text = string.Format(Language.Get("resize_inventory_or_sell"), DataStorage.Constants["InventoryEnlargeCount"]);
        _overCapacity.text = cnt + "/" + DataStorage.UserRes.Inventory;
        // Both buy buttons are shown only while capacity is below the configured maximum.
        GetButton("btn_buy").Obj.gameObject.SetActive(DataStorage.UserRes.Inventory < Helper.Parse(DataStorage.Constants["InventoryMaxCapacity"]));
        GetButton("btn_over_yes").Obj.gameObject.SetActive(DataStorage.UserRes.Inventory < Helper.Parse(DataStorage.Constants["InventoryMaxCapacity"]));

        // The padding target is cnt rounded up to an even number, or capacity if that is larger.
        // For example, 7 items with capacity 6 give 8 cells, and 7 items with capacity 20 give 20
        // cells.
        int max = Math.Max(cnt + (cnt % 2), DataStorage.UserRes.Inventory);
        for (; cnt < max; cnt++)
        {
            InventoryItem inv;
            if (cnt >= _items.Count)
            {
                inv = Helper.Clone<InventoryItem>(_sampleItem);
                inv.OnInfo += OnInfo;
                _items.Add(inv);
            }
            else
            {
                inv = _items[cnt];
            }
            _lastItem = inv.gameObject;
            inv.gameObject.SetActive(true);
            inv.Setup(null);
        }
        // Pooled cells left over from an earlier, larger show are hidden.
        for (int i = cnt; i < _items.Count; i++)
        {
            _items[i].gameObject.SetActive(false);
        }
        _sampleItem.SetActive(false);
        // The overflow panel opens only when the screen was shown with the "overflow" tag.
        _overPanel.gameObject.SetActive(_showTag == "overflow");
    }

    /// <summary>
    /// Raised by a cell's OnInfo event. It stores that cell as the selection the sell button acts
    /// on.
    /// </summary>
    private void OnInfo(InventoryItem item)
    {
        _selItem = item;
        EquipModel equip = item.Model;
        _popup.gameObject.SetActive(true);
        _sellPrice.text = equip.SellPrice.ToString();
        _itemTitle.text = Language.Get(equip.Title);
        _itemDesc.text = Language.Get(equip.Description);

        // Armor is compared against nothing and hides the hero avatar. For weapons, the code finds
        // a main-hero shop unit using that weapon type, then the unit with the same avatar at the
        // item's minimum level, and compares against that unit's default main-hand or off-hand
        // weapon.
        if (equip.Type == EquipType.Armor)
        {
            _itemHero.gameObject.SetActive(false);
            _params.SetupEquip(equip, null);
        }
        else
        {
            UnitModel unit = DataStorage.Units.Values.FirstOrDefault(x => x.MainHandType == equip.WeaponType && x.ShopType == ShopType.MainHeroes);
            if (unit != null)
            {
                // If no unit with that avatar has exactly MinUnitLevel, unit becomes null. The
                // comparison weapon is then null and the avatar is set up with null.
                unit = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == unit.Avatar && x.Level == equip.MinUnitLevel);
            }
            if (equip.Type == EquipType.MainHand)
            {
                _params.SetupEquip(equip, unit != null ? DataStorage.Weapons[unit.DefaultMainHand] : null);
            }
            else
            {
                _params.SetupEquip(equip, unit != null ? DataStorage.Weapons[unit.DefaultOffHand] : null);
            }
            _itemHero.gameObject.SetActive(true);
            _itemHero.Setup(unit, 0, string.Empty);
        }
        // The ability button appears only when AbilityId is positive.
        _itemAbility.gameObject.SetActive(equip.AbilityId > 0);
        if (equip.AbilityId > 0)
        {
            _itemAbility.Setup(DataStorage.Abilities[equip.AbilityId]);
        }
    }

    /// <summary>
    /// По специальному клику, обрабатывается меню окон
    /// переопределяется этот метод, т.к. действия для кнопок внетри окна
    /// </summary>
    /// <param name="btn"></param>
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_armory_popup")
        {
            _selItem = null;
            _popup.gameObject.SetActive(false);
        }
        else if (btn.name == "btn_sell")
        {
            _popup.gameObject.SetActive(false);

            EquipModel eq = DataStorage.Equip[_selItem.UserEquip.Equip];
            string msg = string.Format(Language.Get("sell_equip_confirm"), Language.Get(eq.Title), eq.SellPrice);

            // The sell request runs only after the player confirms. The item ID is kept so that
            // OnComplete can remove the item.
            MessagesController.ShowConfirm(msg, () =>
            {
                _sellItemId = _selItem.UserEquip.ID;
                Helper.DoComplexRequest("equip/sell/" + _sellItemId, OnComplete);
            }, null);
        }
        else if (btn.name == "btn_close_resize" || btn.name == "btn_no")
        {
            // Closing the resize panel reruns OnShow to refresh the grid and prices.
            _resizePanel.gameObject.SetActive(false);
            OnShow(); // Обновить информацию
        }
        else if (btn.name == "btn_over_no")
        {
            _overPanel.gameObject.SetActive(false);
        }
        else if (btn.name == "btn_close_over")
        {
            _manager.MoveScreenBack();
        }
        else if (btn.name == "btn_buy" || btn.name == "btn_over_yes")
        {
            // Buying from the main grid clears the tag, so a successful enlarge refreshes this
            // screen instead of going back.
            if (btn.name == "btn_buy")
            {
                _showTag = string.Empty;
            }
            _overPanel.gameObject.SetActive(false);
            _resizePanel.gameObject.SetActive(true);
        }
        else if (btn.name == "btn_yes")
        {
            _resizePanel.gameObject.SetActive(false);

            // This uses the same doubling price as OnShow and checks it against Real currency. If
            // there is not enough, a message is shown and nothing is bought.
            int needResize = (DataStorage.UserRes.Inventory - Helper.Parse(DataStorage.Constants["InventoryStartCapacity"])) / Helper.Parse(DataStorage.Constants["InventoryEnlargeCount"]);
            int resizeMul = 1 << needResize;
            int need = Helper.Parse(DataStorage.Constants["InventoryUpgradeCost"]) * resizeMul;

            if (DataStorage.UserRes.Real < need)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, need);
                return;
            }

            CmdEnlargeInventory cmd = new CmdEnlargeInventory();
            cmd.DoIt();

            // If the screen was opened for overflow, a successful enlarge returns to the previous
            // screen. Otherwise the grid is rebuilt with the new capacity.
            if (_showTag == "overflow")
            {
                _manager.MoveScreenBack();
            }
            else
            {
                OnShow();
            }
        }
        else base.OnBtnClick(btn);
    }

    /// <summary>
    /// Завершить продажу
    /// </summary>
    /// <param name="answer"></param>
    private void OnComplete(JSONNode answer)
    {
        // UserRes is updated only when the reply contains it. The sold item is removed locally by
        // its ID either way, and the grid is rebuilt.
        if (answer["UserRes"] != null)
        {
            DataStorage.UserRes.Update(answer["UserRes"]);
        }
        DataStorage.UserInventory.Inventory.RemoveAll(x => x.ID == _sellItemId);
        _popup.gameObject.SetActive(false);
        OnShow();
    }

    private void Update()
    {
        // Runs every frame so the scroll content stays sized to the last cell placed by OnShow.
        Helper.ResizeScrollerContext(_lastItem, true);
    }
}
