/*
 * Shows one arena crew row. SetupName fills the crew id, name and captain portrait from a JSON
 * node. DoUpdate then refreshes the health slider and greys the portrait once health is zero or
 * less.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ArenaPlayerItem : MonoBehaviour
{
    public Material Grayscale;

    public int CrewId { get; private set; }

    private Image _icon;
    private Text _name;
    private Slider _hp;

    private void Awake()
    {
        // Lookups are skipped once _icon is set, so a row that already has its children cached
        // keeps them.
        if (_icon != null) return;
        _icon = Helper.GetChild<Image>(gameObject, "icon");
        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _hp = Helper.GetChild<Slider>(gameObject, "hp");
    }

    public void SetupName(utils.JSONNode data)
    {
        CrewId = data.GetInt("ID");
        _name.text = data.GetKey("Name");

        var model = DataStorage.Units[data.GetInt("Captain")];
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + model.Prefub);
    }

    public void DoUpdate(UnitController unit)
    {
        // A null unit leaves the row as it was, with no slider or material change.
        if (unit == null) return;
        _hp.maxValue = unit.Model.HP;
        _hp.value = unit.Health;
        _icon.material = unit.Health > 0 ? null : Grayscale;
    }
}
