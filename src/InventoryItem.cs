/*
 * Shows one inventory cell with an equip icon and an info badge, both hidden when the cell is
 * empty, and reports clicks on filled cells through OnInfo.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


internal class InventoryItem : MonoBehaviour
{
	private UserData.UserEquip _equip;
	
	private Image     _icon;
	private Image     _info;
	
	/// <summary>
	/// Static, so the flag applies to every inventory cell at once; OnClick fires OnInfo only while
	/// it is true.
	/// </summary>
	public static bool InfoMode = true;
	
	public Action<InventoryItem> OnInfo;

	public EquipModel Model
	{
		get { return DataStorage.Equip[_equip.Equip]; }
	}
	
	public UserData.UserEquip UserEquip
	{
		get { return _equip; }
	}
	
	private void Awake()
	{
		if (_icon != null)
			return;
		
		_icon    = Helper.GetChild<Image>(gameObject, "icon");
		_info    = Helper.GetChild<Image>(gameObject, "info");
	}
	
	public void Setup(UserData.UserEquip equip)
	{
		_equip = equip;
		
		_info.enabled    = _equip != null;
		_icon.enabled    = _equip != null;
		
		if (_equip != null)
		{
			_icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + Model.Icon);
		}
	}
	
	public void OnClick()
	{
		if (_equip == null)
		{
			return;
		}

		if (InfoMode && OnInfo != null)
		{
			OnInfo(this);
		}
	}
}
