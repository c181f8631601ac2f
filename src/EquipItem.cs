/*
 * Displays one equipment slot. Setup fills the icon, charge counter, shadow, quality frame and
 * upgrade arrow from a user equip, or from the slot's placeholder when there is none. Clicks are
 * forwarded to OnSelect along with the item itself. Child references are resolved in Awake before
 * the base DoAwake, so Setup relies on Awake having run.
 */
using UnityEngine;
using UnityEngine.UI;

using System;


internal class EquipItem : ItemWithQuality
{
	private UserData.UserEquip _equip;
	
	private Image     _icon;
	private Image     _arrowUp;
	private Image     _arrowDown;
	private Text      _charges;
	private Image     _shadow;
	private Image     _checkmark;
	
	public Action<EquipItem> OnSelect;

	public UserData.UserEquip Equip
	{
		get { return _equip; }
	}

	public EquipModel Model
	{
		// Dereferences _equip, so it is only usable after Setup was given a non-null equip.
		get { return DataStorage.Equip[_equip.Equip]; }
	}
	
	public bool IsOn
	{
		// Setup clears this, so the selection must be reapplied after each Setup.
		set { _checkmark.enabled = value; }
		get { return _checkmark.enabled; }
	}
	
	private void Awake()
	{
		if (_icon != null)
			return;
		
		_icon      = Helper.GetChild<Image>(gameObject, "icon");
		_arrowUp   = Helper.GetChild<Image>(gameObject, "arrow_up");
		_arrowDown = Helper.GetChild<Image>(gameObject, "arrow_down");
		_charges   = Helper.GetChild<Text> (gameObject, "txt_charges");
		_shadow    = Helper.GetChild<Image>(gameObject, "shadow");
		_checkmark = Helper.GetChild<Image>(gameObject, "checkmark");

		DoAwake();
	}

	public void Setup(UserData.UserUnit unit, UserData.UserEquip current, UserData.UserEquip equip, StaticData.EquipType slot)
	{
		_equip = equip;

		if (_equip != null)
		{
			var model = DataStorage.Equip[_equip.Equip];

			_icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + model.Icon);

			if (_charges != null)
			{
				// Shows remaining charges over total charges, e.g. 3 charges of 5 gives "3/5".
				_charges.text = _equip.Charges + "/" + model.ChargeAmount;
			}

			if (_shadow != null)
			{
				_shadow.enabled = true;
			}
			
			SetupQuality(model.Quality);
		}
		else
		{
			if (_shadow != null)
			{
				_shadow.enabled = false;
			}

			if (_charges != null)
			{
				_charges.text = string.Empty;
			}
			
			// An empty slot shows a placeholder named after the slot type, and quality -1 marks
			// that there is no quality.
			_icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + slot);
			
			SetupQuality(-1);
		}

		if (_arrowUp != null)
		{
			int equipped = 0;
			// The up arrow appears only when nothing is currently equipped in the slot.
			if (current == null)
			    equipped = 1;
			
			_arrowUp.enabled = equipped > 0;
			_arrowDown.enabled = equipped < 0;
		}

		if (_checkmark != null)
		{
			_checkmark.enabled = false;
		}
	}
	
	public void OnClick()
	{
		if (OnSelect != null)
		{
			OnSelect(this);
		}
	}
}
