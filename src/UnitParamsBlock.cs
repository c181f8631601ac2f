/*
 * Fills a unit stats block with health, armor, attack distance, damage per second, size and
 * main-hand weapon type. Values come from the unit model and its default weapons; for an owned
 * unit, the upgrade of the equipped armor and main-hand items is added and shown in green.
 */
using UnityEngine;
using StaticData;
using UnityEngine.UI;

class UnitParamsBlock : MonoBehaviour
{
    private Text _desc;
    private Text _hp;
    private Text _damage;
    private Text _size;
    private Text _armor;
    private Text _weapon;
    private Text _dist;

    void Awake()
    {
        // Once the children are found, later calls return at once.
        if (_desc != null) return;
        _desc = Helper.GetChild<Text>(gameObject, "txt_desc");
        _hp = Helper.GetChild<Text>(gameObject, "txt_hp_val");
        _damage = Helper.GetChild<Text>(gameObject, "txt_damage_val");
        _size = Helper.GetChild<Text>(gameObject, "txt_size_val");
        _armor = Helper.GetChild<Text>(gameObject, "txt_type_val");
        _weapon = Helper.GetChild<Text>(gameObject, "txt_target_val");
        _dist = Helper.GetChild<Text>(gameObject, "txt_dist_val");
    }

    public void Setup(UnitModel unit, UserData.UserUnit userUnit)
    {
        _desc.text = Language.Get(unit.Description);
        _hp.text = unit.HP.ToString();

        // Without a default main hand, a default-constructed WeaponModel is used.
        WeaponModel weapon = unit.DefaultMainHand > 0 ? DataStorage.Weapons[unit.DefaultMainHand] : new WeaponModel();

        if (userUnit != null && userUnit.Cloth != 0)
        {
            EquipModel equipModel = DataStorage.Equip[DataStorage.UserInventory.Inventory.Find(x => x.ID == userUnit.Cloth).Equip];
            // Armor 5 with upgrade 2 shows "7 (+2)", the bracket in green.
            _armor.text = string.Format("{0}<color=green> (+{1})</color>", unit.Armor + equipModel.Upgrade, equipModel.Upgrade);
        }
        else
        {
            _armor.text = Language.Get(unit.Armor.ToString());
        }

        // A maximum distance above 1.5 counts as ranged.
        _dist.text = Language.Get(weapon.MaxDistance > 1.5f ? "range" : "melee");

        // урон в секунду
        // по срединной линии интервала считаем
        float burstDelay = (weapon.BurstDelayMin + weapon.BurstDelayMax) / 2;
        int maxDamage = weapon.Damage;
        // Expected damage per burst over the mean delay: delays 1 and 3 give 2; damage 10, crit
        // chance 0.2 and factor 2 give 8 + 4 = 12 per burst, so 6 per second.
        float dps = 1f / burstDelay * (maxDamage * (1.0f - unit.CritChance) + maxDamage * unit.CritFactor * unit.CritChance);
        
        // учитываем оффхенд - второй выстрел-прыжок
        if (unit.DefaultOffHand > 0)
        {
            WeaponModel offWeapon = DataStorage.Weapons[unit.DefaultOffHand];
            if (offWeapon.MaxDistance > weapon.MinDistance)
            {
                // считаем, что прыгает на расстояние стрельбы (максимально)
                burstDelay = (weapon.BurstDelayMin + weapon.BurstDelayMax) / 2;
                maxDamage = weapon.Damage;
                // Adds the main weapon's damage once more per mean delay, without crit.
                dps += 1f / burstDelay * maxDamage;
            }
        }

        if (userUnit != null && userUnit.MainHand != 0)
        {
            EquipModel equipModel = DataStorage.Equip[DataStorage.UserInventory.Inventory.Find(x => x.ID == userUnit.MainHand).Equip];
            int upgr = equipModel.Upgrade;

            // The upgrade is treated as extra damage per burst with the same crit model and delay;
            // base and upgrade are each rounded half up before summing.
            float equipDamage = 1f / burstDelay * (upgr * (1.0f - unit.CritChance) + upgr * unit.CritFactor * unit.CritChance);

            int baseD = (int) (dps + 0.5f);
            int equipD = (int) (equipDamage + 0.5f);

            _damage.text = string.Format("{0}<color=green> (+{1})</color>", baseD + equipD, equipD);
        }
        else
        {
            _damage.text = ((int)(dps + 0.5f)).ToString();
        }

        _size.text = Language.Get("size" + unit.Size);
        _weapon.text = Language.Get(unit.MainHandType.ToString());

    }
}
