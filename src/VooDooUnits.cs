/*
 * Runs a screen that lists the player's units in pooled VooDooUpItem rows, next to stock counts
 * and a buy popup for three sizes of experience flask. OnStart caches the controls once. OnShow
 * rebuilds everything from DataStorage: it sorts the units, reuses or clones rows, and routes
 * their upgrade, info and drink callbacks back here. Button clicks pick a flask, adjust the
 * quantity and buy through a command, then call OnShow again. Update resizes the scroller to the
 * last row and counts down each flask's purchase timer, resetting that flask's purchase count and
 * redrawing when the timer expires.
 */
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;
using utils;

class VooDooUnits : GuiScreen
{
	/// <summary>
	/// Row pool: rows are only ever added, and OnShow hides the ones not needed.
	/// </summary>
	private readonly List<VooDooUpItem> _items = new List<VooDooUpItem>();
	private GameObject _sampleItem;
	
	private GameObject _lastItem;
	/// <summary>
	/// Indexed 0, 1, 2 for small, medium and big flasks, matching buttons expa0 to expa2.
	/// </summary>
	private readonly Text[] _bonus = new Text[3];
	private readonly Text[] _count = new Text[3];
	private readonly Text[] _timer = new Text[3];
	private readonly Image[] _lock = new Image[3];
	private readonly Image[] _plus = new Image[3];
	public GameObject PopupBuy;
	private GameObject _hidePopup;
	private Image _buyIcon;
	private Text _buyCaption;
	private Text _buyCounter;
	private Text _buyPrice;
	
	/// <summary>
	/// Flask chosen in the popup: 1 is small, 2 is medium and any other value is big; it is 0 until
	/// a flask button is clicked.
	/// </summary>
	private int _curFlask = 0;
	
	public VooDooUnits()
	{
		IsOver = true;
	}
	
	
	
	protected override void OnStart()
	{
		base.OnStart ();
		
		// The template row is hidden at once; OnShow turns it on only while cloning from it.
		_sampleItem = this.GetChild<VooDooUpItem>("item").gameObject;
		_sampleItem.SetActive(false);
		
		_hidePopup = GetButton("btn_hide_popup").Obj.gameObject;
		
		for (var i = 0; i < 3; i++)
		{
			var parent = GetButton("expa" + i).Obj.gameObject;
			_bonus[i] = Helper.GetChild<Text>(parent, "txt_bonus");
			_count[i] = Helper.GetChild<Text>(parent, "txt_col");
			_timer[i] = Helper.GetChild<Text>(parent, "txt_timer");
			_lock[i] = Helper.GetChild<Image>(parent, "shadow_timer");
			_plus[i] = Helper.GetChild<Image>(parent, "plus");
		}

		_buyIcon = Helper.GetChild<Image>(PopupBuy, "ico_expa");
		_buyCaption = Helper.GetChild<Text>(PopupBuy, "txt_caption");
		_buyCounter = Helper.GetChild<Text>(PopupBuy, "txt_counter");
		_buyPrice = Helper.GetChild<Text>(PopupBuy, "txt_skull");
	}
	
	public override void OnShow()
	{
		base.OnShow();
		
		Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
		
		// Creates an empty potion record when none exists, since the counts below and Update both
		// read it.
		if (DataStorage.UserPotions == null)
			DataStorage.UserPotions = new UserPotions();

		_sampleItem.gameObject.SetActive(true);
		
		var list = DataStorage.UserUnits.Units.ToList();
		// Sorts heroes first, then by descending level. Hero levels are scaled by 1,000,000, so a
		// level-1 hero (1,000,000) ranks above a level-40 unit (40); the scaled value fits an int
		// only for levels up to 2147.
		list.Sort(delegate(UserUnit x, UserUnit y)
		{
			var yl = DataStorage.Units[y.Unit].Level;
			if (DataStorage.Units[y.Unit].UnitType == UnitType.Hero) yl *= 1000000;

			var xl = DataStorage.Units[x.Unit].Level;
			if (DataStorage.Units[x.Unit].UnitType == UnitType.Hero) xl *= 1000000;

			return yl - xl;
		}
		);

		var n = 0;
		foreach (var userUnit in list)
		{
			VooDooUpItem item;
			// Rows beyond the pool size are cloned from the template and subscribed once; existing
			// rows are reused, so no handler is added twice.
			if (n >= _items.Count)
			{
				item = Helper.Clone<VooDooUpItem>(_sampleItem, null);
				item.OnUpgrade += OnUpgrade;
				item.OnInfo += OnInfo;
				item.OnDrink += OnDrink;
				_items.Add(item);
			}
			else
			{
				item = _items[n];
			}
			
			item.gameObject.SetActive(true);
			n++;
			item.Setup(userUnit);
			// Update passes the last shown row to the scroller resize; with no units, it keeps its
			// earlier value.
			_lastItem = item.gameObject;
		}

		_sampleItem.gameObject.SetActive(false);
		// Hides pooled rows beyond the current unit count.
		while (n < _items.Count)
		{
			var x = _items[n++];
			x.gameObject.SetActive(false);
		}

		int smallMax = DataStorage.GetConstant("PotionsSmallMaxBuy", 0),
			medMax = DataStorage.GetConstant("PotionsMediumMaxBuy", 0),
			bigMax = DataStorage.GetConstant("PotionsBigMaxBuy", 0);
		
		// A flask's lock overlay shows only when its purchase limit is used up and its reset timer
		// is running.
		_lock[0].gameObject.SetActive(DataStorage.UserPotions.SmallBuy == smallMax && DataStorage.UserPotions.SmallTimer > 0);
		_lock[1].gameObject.SetActive(DataStorage.UserPotions.MediumBuy == medMax && DataStorage.UserPotions.MediumTimer > 0);
		_lock[2].gameObject.SetActive(DataStorage.UserPotions.BigBuy == bigMax && DataStorage.UserPotions.BigTimer > 0);
		
		// The plus sign shows while more of that flask can still be bought.
		_plus[0].enabled = DataStorage.UserPotions.SmallBuy < smallMax;
		_plus[1].enabled = DataStorage.UserPotions.MediumBuy < medMax;
		_plus[2].enabled = DataStorage.UserPotions.BigBuy < bigMax;
		
		int smallExp = DataStorage.GetConstant("PotionsSmallExp", 0),
			medExp = DataStorage.GetConstant("PotionsMediumExp", 0),
			bigExp = DataStorage.GetConstant("PotionsBigExp", 0);
		
		_bonus[0].text = Helper.Signed(smallExp);
		_bonus[1].text = Helper.Signed(medExp);
		_bonus[2].text = Helper.Signed(bigExp);
		_count[0].text = DataStorage.UserPotions.SmallCount.ToString();
		_count[1].text = DataStorage.UserPotions.MediumCount.ToString();
		_count[2].text = DataStorage.UserPotions.BigCount.ToString();

		HidePopups();
	}
	
	private void OnDrink()
	{
		foreach (var item in _items)
		{
			item.Refresh();
		}
		
		_count[0].text = DataStorage.UserPotions.SmallCount.ToString();
		_count[1].text = DataStorage.UserPotions.MediumCount.ToString();
		_count[2].text = DataStorage.UserPotions.BigCount.ToString();
	}

	private void HidePopups()
	{
		_hidePopup.SetActive(false);
		PopupBuy.SetActive(false);
	}


	private void OnUpgrade(UserUnit userUnit)
	{
		var ms = DataStorage.Units[userUnit.Unit];
		if (ms.Level % 10 != 0)
		{
			// Level 23 gives 23 / 10 * 10 + 10 = 30, the next multiple of ten. At a multiple of
			// ten, the island-level message is shown instead.
			MessagesController.ShowMessage(Language.Get("params_min_unit_level") + " " + ((ms.Level / 10 * 10) + 10), 3);
			return;
		}
		
		MessagesController.ShowMessage(Language.Get("clans_island_level_restriction"), 3);	
	}

	private void OnInfo(UserUnit unit)
	{		
		MessagesController.Hide();
		// The target screen is one string holding the screen name, the word user and the unit ID.
		_manager.SwitchScreen("unit_info user " + unit.ID, null, null);
	}


	public override void OnBtnClick(Button btn)
	{
		MessagesController.Hide();
		
		if (btn.name == "btn_hide_popup")
		{
			HidePopups();
			return;
		}
		else if (btn.name.StartsWith("expa"))
		{
			// Adding one maps the button number onto the 1-to-3 numbering that the price, limit,
			// caption and sprite lookups use.
			_curFlask = Helper.Parse(btn.name) + 1;
			
			// A flask with no purchases left opens no popup.
			if (GetCurFlaskBuyLimit() <= 0)
				return;
			
			_hidePopup.SetActive(true);
			PopupBuy.SetActive(true);
			
			_buyIcon.sprite = ResourcesStorage.GetSprite("GUI/Flask/flask" + _curFlask);
			var cap = _curFlask == 1 ? "small_exp_potion" :
				_curFlask == 2 ? "medium_exp_potion" : "big_exp_potion";
			_buyCaption.text = Language.Get(cap);
			// Quantity starts at 1; minus stops at 1 and plus stops at the remaining limit.
			_buyCounter.text = "1";
			UpdateCurPrice();
			return;
		}
		else if (btn.name == "btn_minus")
		{
			int c = Helper.Parse(_buyCounter.text);
			if (c <= 1)
				return;
			
			_buyCounter.text = (c - 1).ToString();
			UpdateCurPrice();
			return;
		}
		else if (btn.name == "btn_plus")
		{
			int c = Helper.Parse(_buyCounter.text);
			if (c >= GetCurFlaskBuyLimit())
				return;
			
			_buyCounter.text = (c + 1).ToString();
			UpdateCurPrice();
			return;
		}
		else if (btn.name == "btn_max")
		{
			// Fills in the whole remaining limit; for example, a maximum of 10 with 3 already
			// bought gives 7.
			_buyCounter.text = GetCurFlaskBuyLimit().ToString();
			UpdateCurPrice();
			return;
		}
		else if (btn.name == "btn_buy")
		{
			// Cost is quantity times unit price (4 flasks at 5 cost 20), checked against the
			// player's Real balance before the command is sent.
			int c = Helper.Parse(_buyCounter.text);
			int p;
			if (_curFlask == 1)
			{
				p = c * DataStorage.GetConstant("PotionsSmallPrice", 1);	
			}
			else
			if (_curFlask == 2)
			{
				p = c * DataStorage.GetConstant("PotionsMediumPrice", 1);	
			}
			else
			{
				p = c * DataStorage.GetConstant("PotionsBigPrice", 1);	
			}
			
			if (p > DataStorage.UserRes.Real)
			{
				MessagesController.ShowNotEnoughtForPrice(0, 0, 0, p);
				return;
			}
			
			new CmdBuyExpPotions(_curFlask, c).DoIt();
			HidePopups();
			// Redraws rows, counts, locks and plus signs after the purchase.
			OnShow();
			
			return;
		}

		// Buttons not handled above go to the base screen handler.
		base.OnBtnClick(btn);
	}
	
	private void UpdateCurPrice()
	{
		int price;
		if (_curFlask == 1)
		{
			price = DataStorage.GetConstant("PotionsSmallPrice", 1);	
		}
		else
		if (_curFlask == 2)
		{
			price = DataStorage.GetConstant("PotionsMediumPrice", 2);	
		}
		else
		{
			price = DataStorage.GetConstant("PotionsBigPrice", 3);	
		}
		// Quantity is read back from the counter text and multiplied by the unit price.
		_buyPrice.text = "" + (Helper.Parse(_buyCounter.text) * price);
	}
	
	private void Update()
	{
		Helper.ResizeScrollerContext(_lastItem, true);
		
		// For each flask, a positive timer that has passed clears both the timer and the purchase
		// count and redraws through OnShow; a running timer shows its countdown instead.
		if (DataStorage.UserPotions.SmallTimer > 0)
		{
			if (DataStorage.UserPotions.SmallTimer < UnixTimeStamp.TimeStamp)
			{
				DataStorage.UserPotions.SmallTimer = 0;
				DataStorage.UserPotions.SmallBuy = 0;
				OnShow();
			}
			else
				_timer[0].text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserPotions.SmallTimer);
		}
		
		if (DataStorage.UserPotions.MediumTimer > 0)
		{
			if (DataStorage.UserPotions.MediumTimer < UnixTimeStamp.TimeStamp)
			{
				DataStorage.UserPotions.MediumTimer = 0;
				DataStorage.UserPotions.MediumBuy = 0;
				OnShow();
			}
			else
				_timer[1].text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserPotions.MediumTimer);
		}
		
		if (DataStorage.UserPotions.BigTimer > 0)
		{
			if (DataStorage.UserPotions.BigTimer < UnixTimeStamp.TimeStamp)
			{
				DataStorage.UserPotions.BigTimer = 0;
				DataStorage.UserPotions.BigBuy = 0;
				OnShow();
			}
			else
				_timer[2].text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserPotions.BigTimer);
		}
	}
	
	private int GetCurFlaskBuyLimit()
	{
		// Remaining purchases for the chosen flask: the configured maximum, or 0 when the constant
		// is absent, minus what was already bought.
		if (_curFlask == 1)
		{
			return DataStorage.GetConstant("PotionsSmallMaxBuy", 0) - DataStorage.UserPotions.SmallBuy;
		}
		if (_curFlask == 2)
		{
			return DataStorage.GetConstant("PotionsMediumMaxBuy", 0) - DataStorage.UserPotions.MediumBuy;
		}
		// Covers flask 3 and any other value, 0 included.
		return DataStorage.GetConstant("PotionsBigMaxBuy", 0) - DataStorage.UserPotions.BigBuy;
	}
}
