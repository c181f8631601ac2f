/*
 * Lists the equipment a unit can put into one slot: first the item it already wears there, then
 * each free inventory item of that slot type that suits the unit's level and, for hands, its
 * weapon type. Rows are clones of a template child found in Awake and are kept in a pool that
 * Setup reuses by position, growing it when needed and hiding leftovers. Choosing a row passes
 * that row's equipment to OnEquip. Update keeps the scroll content sized to the last filled row.
 */
using StaticData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class InventoryPopup : MonoBehaviour
{
    /// <summary>
    /// Pooled rows; the index in this list is the row's position in the popup, and rows are reused
    /// rather than recreated.
    /// </summary>
    private readonly List<EquipItem> _items = new List<EquipItem>();
    /// <summary>
    /// Template row that new rows are cloned from.
    /// </summary>
    private GameObject _sampleItem;
    private GameObject _lastItem;
    public Action<UserData.UserEquip> OnEquip;

    private void Awake()
    {
        // Keeps an already found template instead of looking it up again.
        if (_sampleItem != null)
        {
            return;
        }

        _sampleItem = Helper.GetChild<EquipItem>(gameObject, "item").gameObject;
    }

    public void Setup(UserData.UserUnit unit, EquipType type)
    {
        var inventory = DataStorage.UserInventory.Inventory;

        // Stays null when the slot is empty (ID 0) or when no inventory entry has the stored ID;
        // Armor reads the unit's Cloth field.
        UserData.UserEquip currentWeapon = null;

        if (type == EquipType.MainHand && unit.MainHand != 0)
        {
            currentWeapon = DataStorage.UserInventory.Inventory.Find(x => x.ID == unit.MainHand);
        }

        if (type == EquipType.OffHand && unit.OffHand != 0)
        {
            currentWeapon = DataStorage.UserInventory.Inventory.Find(x => x.ID == unit.OffHand);
        }

        if (type == EquipType.Armor && unit.Cloth != 0)
        {
            currentWeapon = DataStorage.UserInventory.Inventory.Find(x => x.ID == unit.Cloth);
        }

        // The template is enabled only while rows are built and is turned off again at the end of
        // Setup.
        _sampleItem.SetActive(true);
        int cell = 0;

        // The worn item takes the first row, passed as the current item with no candidate.
        if (currentWeapon != null)
        {
            EquipItem item;
            if (cell >= _items.Count)
            {
                item = Helper.Clone<EquipItem>(_sampleItem);
                // The handler is attached only when a row is created, so a reused row does not get
                // it twice.
                item.OnSelect += OnSelect;
                _items.Add(item);
            }
            else
            {
                item = _items[cell];
            }

            _lastItem = item.gameObject;

            item.Setup(unit, currentWeapon, null, type);
            item.gameObject.SetActive(true);
            cell++;
        }

        var unitModel = DataStorage.Units[unit.Unit];
        foreach (var userEquip in inventory)
        {
            var model = DataStorage.Equip[userEquip.Equip];
            if (model.Type != type)
            {
                continue;
            }

            //если надетое - скипаем
            if (DataStorage.UserUnits.Units.FirstOrDefault(x => x.MainHand == userEquip.ID || x.OffHand == userEquip.ID || x.Cloth == userEquip.ID) != null)
            {
                continue;
            }

            //если шмот левельнее - скипаем
            if (model.MinUnitLevel > unitModel.Level)
            {
                continue;
            }

            //если конкретно главная рука - то проверяем по типу героя
            if (type == EquipType.MainHand && model.WeaponType != unitModel.MainHandType)
            {
                continue;
            }

            //если конкретно левая рука - то проверяем по типу героя
            if (type == EquipType.OffHand && model.WeaponType != unitModel.OffHandType)
            {
                continue;
            }

            EquipItem item;
            if (cell >= _items.Count)
            {
                item = Helper.Clone<EquipItem>(_sampleItem);
                item.OnSelect += OnSelect;
                _items.Add(item);
            }
            else
            {
                item = _items[cell];
            }

            _lastItem = item.gameObject;
            // Each candidate row also receives the worn item, which may be null.
            item.Setup(unit, currentWeapon, userEquip, type);
            item.gameObject.SetActive(true);
            cell++;
        }

        _sampleItem.SetActive(false);

        // Rows left from a longer earlier list are hidden, not destroyed, so the pool only grows.
        for (int i = cell; i < _items.Count; i++)
        {
            _items[i].gameObject.SetActive(false);
        }
    }

    private void OnSelect(EquipItem item)
    {
        if (OnEquip != null)
        {
            OnEquip(item.Equip);
        }
    }

    /// <summary>
    /// Runs every frame with the most recently filled row.
    /// </summary>
    private void Update()
    {
        Helper.ResizeScrollerContext(_lastItem, true);
    }
}
