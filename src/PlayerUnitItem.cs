/*
 * A list item that shows one unit's portrait, level, type shield and dead state, and passes that
 * unit to OnDrag when a drag begins. Awake finds the child widgets that Setup fills, so Setup
 * relies on Awake having run.
 */
using System;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

class PlayerUnitItem : MonoBehaviour
{
	public Material Grayscale;

	private Image _icon;
	private Text _level;
	private Image _spec;
	private Image _cadaver;
	private UnitController _unit;

	public Action<UnitController> OnDrag;


	private void Awake()
	{
		if (_icon != null) return;

		_icon = Helper.GetChild<Image>(gameObject, "icon");
		_level = Helper.GetChild<Text>(gameObject, "txt_level");
		_cadaver = Helper.GetChild<Image>(gameObject, "cadaver");
		_spec = Helper.GetChild<Image>(gameObject, "spec");
	}

	public UnitController Unit { get { return _unit; } }

	public void Setup(UnitController unit)
	{
		_unit = unit;
		_icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _unit.Model.Prefub);
		_level.text = _unit.Model.Level.ToString();
		_cadaver.enabled = _unit.IsDead;
		// Dead units get the Grayscale material; null returns the Image to its default.
		_icon.material = _unit.IsDead ? Grayscale : null;
		_spec.sprite = ResourcesStorage.GetSprite(string.Format("GUI/Shields/{0}1", _unit.Model.UnitType));
	}

	public void OnBeginDrag()
	{
		if (OnDrag != null)
		{
			OnDrag(_unit);
		}
	}
}
