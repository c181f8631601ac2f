/*
 * Shows one unit row on the potion screen and turns its button clicks into actions. Setup stores
 * the unit, and Refresh redraws portrait, level, experience bar and button states from the unit's
 * static model and the shared potion counts. Upgrade and info clicks go to the owner through
 * OnUpgrade and OnInfo. Resurrection checks the player's balance before asking the unit to
 * resurrect, and flask clicks send a drink command and report through OnDrink. Update keeps the
 * flask counters current and revives the unit locally once its resurrection timer has passed.
 */
using System;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;
using utils;

class VooDooUpItem : MonoBehaviour
{
	/// <summary>
	/// Set as the portrait material while the unit is dead; null restores the default.
	/// </summary>
	public Material Grayscale;
	UserUnit _unit;
	UnitModel _model;
	Image _icon;
	Text _level;
	Image _cadaver;
	Image _crown;
	Image _greyUpgrade;
	ButtonAnims _btnUpgrade;
	ButtonAnims _btnResGold;
	ButtonAnims _btnResReal;
	ButtonAnims _btnFlask0;
	ButtonAnims _btnFlask1;
	ButtonAnims _btnFlask2;
	Image _icoFlask0;
	Image _icoFlask1;
	Image _icoFlask2;
	Slider _expa;
	Text _resGoldPrice;
	Text _resRealPrice;
	Text _expaVal;
	Text _count0;
	Text _count1;
	Text _count2;
	
	public Action<UserUnit> OnUpgrade;
	public Action<UserUnit> OnInfo;
	public Action OnDrink;
	
	
	private void Awake()
	{
		// A cached icon marks the row as already set up.
		if (_icon != null)
			return;
		
		_icon = Helper.GetChild<Image>(gameObject, "icon");
		_level = Helper.GetChild<Text>(gameObject, "txt_level");
		_crown = Helper.GetChild<Image>(gameObject, "crown");
		_cadaver = Helper.GetChild<Image>(gameObject, "sign_death");
		_greyUpgrade = Helper.GetChild<Image>(gameObject, "btn_improve_grey");
		_btnUpgrade = Helper.GetChild<ButtonAnims>(gameObject, "btn_improve");
		_btnResGold = Helper.GetChild<ButtonAnims>(gameObject, "btn_resurrect_gold");
		_btnResReal = Helper.GetChild<ButtonAnims>(gameObject, "btn_resurrect_scull");
		_btnFlask0 = Helper.GetChild<ButtonAnims>(gameObject, "btn_flask0");
		_btnFlask1 = Helper.GetChild<ButtonAnims>(gameObject, "btn_flask1");
		_btnFlask2 = Helper.GetChild<ButtonAnims>(gameObject, "btn_flask2");
		// The counters are looked up inside the flask buttons, so those buttons must be found
		// first.
		_count0 = Helper.GetChild<Text>(_btnFlask0.gameObject, "txt_col");
		_count1 = Helper.GetChild<Text>(_btnFlask1.gameObject, "txt_col");
		_count2 = Helper.GetChild<Text>(_btnFlask2.gameObject, "txt_col");
		_icoFlask0 = Helper.GetChild<Image>(gameObject, "ico_flask0");
		_icoFlask1 = Helper.GetChild<Image>(gameObject, "ico_flask1");
		_icoFlask2 = Helper.GetChild<Image>(gameObject, "ico_flask2");
		_resGoldPrice = Helper.GetChild<Text>(gameObject, "txt_gold");
		_resRealPrice = Helper.GetChild<Text>(gameObject, "txt_real");
		_expa = Helper.GetChild<Slider>(gameObject, "expa");
		_expaVal = Helper.GetChild<Text>(gameObject, "txt_expa_val");
	}

	public void Setup(UserUnit unit)
	{
		_unit = unit;
		Refresh();
	}
	
	public void Refresh()
	{
		// The model is looked up again on each refresh, so a change of unit in the record shows
		// here.
		_model = DataStorage.Units[_unit.Unit];

		_level.text = _model.Level.ToString();

		_icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _model.Prefub + "_info");
		
		// An alive unit shows one upgrade button: the active one at a level divisible by 10 with
		// Exp at least ExpLevel (level 20 with 500 of 500), otherwise the grey one. A dead unit
		// shows neither and gets the resurrection buttons instead.
		_greyUpgrade.gameObject.SetActive(!_unit.Cadaver && (_model.Level % 10 != 0 || _unit.Exp < _model.ExpLevel));
		_btnUpgrade.gameObject.SetActive(!_unit.Cadaver && _model.Level % 10 == 0 && _unit.Exp >= _model.ExpLevel);
		_btnResGold.gameObject.SetActive(_unit.Cadaver);
		_btnResReal.gameObject.SetActive(_unit.Cadaver);
		_btnFlask0.gameObject.SetActive(!_unit.Cadaver);
		_btnFlask1.gameObject.SetActive(!_unit.Cadaver);
		_btnFlask2.gameObject.SetActive(!_unit.Cadaver);
		
		_expa.maxValue = _model.ExpLevel;
		_expa.value = _unit.Exp;
		_expaVal.text = _unit.Exp + "/" + _model.ExpLevel;
		_resGoldPrice.text = _model.ResPriceGold.ToString();
		_resRealPrice.text = _model.ResPriceCrystals.ToString();
		_cadaver.gameObject.SetActive(_unit.Cadaver);
		_icon.material = _unit.Cadaver ? Grayscale : null;
		_crown.gameObject.SetActive(_model.UnitType == UnitType.Hero);
		
		// Flask buttons stay visible but respond only while that flask is in stock.
		_btnFlask0.interactable = DataStorage.UserPotions.SmallCount > 0;
		_icoFlask0.enabled = DataStorage.UserPotions.SmallCount > 0;
		_btnFlask1.interactable = DataStorage.UserPotions.MediumCount > 0;
		_icoFlask1.enabled = DataStorage.UserPotions.MediumCount > 0;
		_btnFlask2.interactable = DataStorage.UserPotions.BigCount > 0;
		_icoFlask2.enabled = DataStorage.UserPotions.BigCount > 0;
	}

	public void OnUpgradeClick()
	{
		if (OnUpgrade != null)
			OnUpgrade(_unit);
	}
	
	public void OnInfoClick()
	{
		if (OnInfo != null)
			OnInfo(_unit);
	}
	
	public void OnGoldResClick()
	{
		// Balance is checked locally before the call, and Refresh is passed as its callback.
		if (DataStorage.UserRes.Gold < _model.ResPriceGold)
		{
			MessagesController.ShowNotEnoughtForPrice(0, 0, _model.ResPriceGold, 0);
			return;
		}

		_unit.CallResurect(true, Refresh);	
	}
	
	public void OnRealResClick()
	{
		if (DataStorage.UserRes.Real < _model.ResPriceCrystals)
		{
			MessagesController.ShowNotEnoughtForPrice(0, 0, 0, _model.ResPriceCrystals);
			return;
		}

		_unit.CallResurect(false, Refresh);	
	}
	
	public void OnFlask0Click()
	{
		// The row and its owner are refreshed right away and again from the command's completion
		// callback.
		new CmdDrinkExpPotion(_unit, 1, () =>
		{
			Refresh();
			if (OnDrink != null) OnDrink();
		}).DoIt();
		
		Refresh();
		if (OnDrink != null) OnDrink();	
	}
	
	public void OnFlask1Click()
	{
		new CmdDrinkExpPotion(_unit, 2, () =>
		{
			Refresh();
			if (OnDrink != null) OnDrink();
		}).DoIt();

		Refresh();
		if (OnDrink != null) OnDrink();	
	}
	
	public void OnFlask2Click()
	{
		new CmdDrinkExpPotion(_unit, 3, () =>
		{
			Refresh();
			if (OnDrink != null) OnDrink();
		}).DoIt();
		
		Refresh();
		if (OnDrink != null) OnDrink();
	}
	
	private void Update()
	{
		_count0.text = "x" + DataStorage.UserPotions.SmallCount;
		_count1.text = "x" + DataStorage.UserPotions.MediumCount;
		_count2.text = "x" + DataStorage.UserPotions.BigCount;
		
		// Once a positive resurrection timer passes, the unit is marked alive locally and the row
		// redrawn; zeroing the timer stops this from repeating.
		if (_unit.Cadaver && _unit.ResTimer > 0 && _unit.ResTimer < UnixTimeStamp.TimeStamp)
		{
			_unit.Cadaver = false;
			_unit.ResTimer = 0;
			Refresh();
		}
	}
}
