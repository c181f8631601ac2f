/*
 * A floating name and health bar above a battle unit. Setup fills the name, sets the bar maximum
 * from the unit's model HP and picks a three-colour palette by whether the unit is on the hero's
 * team. Update then follows the unit's screen position each frame and colours the bar by its
 * health fraction until health reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

internal class UnitOverHud : MonoBehaviour
{
    private Text   _name;
    private Slider _hp;
    private Image  _left;
    private Image  _fill;
    private Image  _right;
    private UnitController _unit;
    private bool   _isDead;
    private Color[] _colors = new Color[3];

    private void Awake()
    {
        // Guard so the child lookups run only once.
        if (_hp != null) return;
        _hp = Helper.GetChild<Slider>(gameObject, "hp");
        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _left = Helper.GetChild<Image>(_hp.gameObject, "left");
        _right = Helper.GetChild<Image>(_hp.gameObject, "right");
        _fill = Helper.GetChild<Image>(_hp.gameObject, "fill");
    }

    public void Setup(BattleController controller, UnitController unit)
    {
        _unit = unit;
        // In an arena the unit's arena name is shown; otherwise its localized model title.
        if (BattleScreensManager.Arena != null)
        {
            _name.text = _unit.ArenaName;
        }
        else
        {
            _name.text = StaticData.Language.Get(_unit.Model.Title);
        }
        _hp.maxValue = _unit.Model.HP;
        // Palette by health band, low to high: red, yellow, green for the hero's team; orange,
        // purple, blue for the rest.
        _colors[0] = _unit.Team == controller.Hero.Team ? Color.red : new Color(1, 0.3f, 0);
        _colors[1] = _unit.Team == controller.Hero.Team ? Color.yellow : new Color(0.5f, 0.3f, 1);
        _colors[2] = _unit.Team == controller.Hero.Team ? Color.green : new Color(0, 0.5f, 1);
    }

    private void Update()
    {
        if (_isDead) return;
        // Anchors the HUD one unit above the unit's height, in screen pixels.
        transform.position = Camera.main.WorldToScreenPoint (_unit.Position + Vector3.up*(_unit.Height + 1));
        // Once health reaches zero the HUD hides itself, and _isDead stops all later updates.
        if (_unit.Health <= 0)
        {
            gameObject.SetActive(false);
            _isDead = true;
        }
        else
        {
            _hp.value = _unit.Health;
            // Colour bands by fraction of max HP: e.g. 30 of 100 gives 0.3, so the middle colour;
            // below 0.25 uses the first.
            if (_hp.normalizedValue < 0.25f)
            {
                _left.color = _colors[0];
                _right.color = _colors[0];
                _fill.color = _colors[0];
            }
            else if (_hp.normalizedValue < 0.5f)
            {
                _left.color = _colors[1];
                _right.color = _colors[1];
                _fill.color = _colors[1];
            }
            else
            {
                _left.color = _colors[2];
                _right.color = _colors[2];
                _fill.color = _colors[2];
            }
        }
    }
}
