/*
 * Keeps the buffs on one unit and answers stat queries over them. AddBuff registers a buff with a
 * flattened push direction and an apply delay. Update counts both timers down by Time.deltaTime
 * and drops expired buffs. GetValForStat, GetVampiric and HasTypeActived count a buff only once
 * its ApplyDelay is negative, while the other lookups ignore the delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffList
{
	private readonly List<BattleBuff> _buffs = new List<BattleBuff>();

	public void AddBuff(BattleBuff buff, Vector3 dir, float delay = -1f, UnitController attacker = null)
	{
		_buffs.Add(buff);
		buff.ForceDir = dir;
		buff.ForceDir.y = 0f;
		buff.SetApplyDelay(delay);
		buff.Attacker = attacker;
	}

	public int Count
	{
		get
		{
			return _buffs.Count;
		}
	}

	public BattleBuff this[int i]
	{
		get
		{
			return _buffs[i];
		}
	}

	public void Update()
	{
		int i = 0;
		// The index only advances when nothing was removed, so RemoveAt does not skip the buff
		// that shifts into slot i.
		while (i < _buffs.Count)
		{
			BattleBuff battleBuff = _buffs[i];
			battleBuff.LifeTime -= Time.deltaTime;
			battleBuff.ApplyDelay -= Time.deltaTime;
			if (battleBuff.LifeTime < 0f)
			{
				_buffs.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}

	public float GetValForStat(StaticData.BuffStat stat)
	{
		float sum = 0f;
		foreach (BattleBuff buff in _buffs)
		{
			if (buff.Stat == stat && buff.ApplyDelay < 0f)
			{
				sum += buff.Value;
			}
		}
		return sum;
	}

	public int GetVampiric()
	{
		int heal = 0;
		foreach (BattleBuff buff in _buffs)
		{
			if (buff.Type == StaticData.BuffType.Vampirism && buff.ApplyDelay < 0f)
			{
				// Each buff's heal is rounded to the nearest integer, so 2.5 gives 3.
				heal += (int)(buff.Heal + 0.5f);
			}
		}
		return heal;
	}

	public bool HasImmun(StaticData.BuffStat stat)
	{
		foreach (BattleBuff buff in _buffs)
		{
			if (buff.Type == StaticData.BuffType.Immune && buff.Stat == stat)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasTypeActived(StaticData.BuffType type)
	{
		foreach (BattleBuff buff in _buffs)
		{
			if (buff.Type == type && buff.ApplyDelay < 0f)
			{
				return true;
			}
		}
		return false;
	}

	public BattleBuff GetBuffByType(StaticData.BuffType type)
	{
		foreach (BattleBuff buff in _buffs)
		{
			if (buff.Type == type)
			{
				return buff;
			}
		}
		return null;
	}

	public bool HaveBufFromSource(AbilityController source)
	{
		foreach (BattleBuff buff in _buffs)
		{
			if (buff.Source == source)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Absorbs damage with HP-stat buffs in list order and returns what is left. For example,
	/// damage 30 against buffs of 10 and 50 drains the first to 0 and leaves 20, then the second
	/// keeps 30 and the method returns 0.
	/// </summary>
	public int DecHealthBufs(int damage)
	{
		int left = damage;
		foreach (BattleBuff buff in _buffs)
		{
			if (buff.Stat == StaticData.BuffStat.HP)
			{
				if (buff.Value > left)
				{
					buff.Value -= left;
					return 0;
				}
				left -= (int)(buff.Value + 0.5f);
				buff.Value = 0f;
			}
		}
		return left;
	}

	public void Clear()
	{
		_buffs.Clear();
	}

	/// <summary>
	/// Turns an equipment model into one or two self-cast buffs lasting 99999 seconds. Nothing is
	/// added when BuffType is None, and the second buff is added only when BuffStat2 is set.
	/// </summary>
	public void AddBuffs(EquipModel model)
	{
		if (model.BuffType == StaticData.BuffType.None)
		{
			return;
		}
		BattleBuff buff = new BattleBuff();
		buff.Type = model.BuffType;
		buff.Stat = model.BafStat1;
		buff.Value = model.BuffValue1;
		buff.LifeTime = 99999f;
		buff.TargetType = StaticData.AbilityClass.SelfCast;
		buff.Stuck = 1;
		buff.DamageType = StaticData.DamageType.None;
		buff.Source = null;
		buff.Heal = 0f;
		buff.AoeRadius = 0f;
		buff.AuraTargetType = StaticData.TargetType.None;
		buff.AuraUnitType = StaticData.UnitType.None;
		// Vector3.up becomes zero once AddBuff clears y, and the default delay of -1 makes the
		// buff count as applied at once.
		AddBuff(buff, Vector3.up);
		if (model.BuffStat2 != StaticData.BuffStat.None)
		{
			buff = new BattleBuff();
			buff.Type = model.BuffType;
			buff.Stat = model.BuffStat2;
			buff.Value = model.BuffValue2;
			buff.LifeTime = 99999f;
			buff.TargetType = StaticData.AbilityClass.SelfCast;
			buff.Stuck = 1;
			buff.DamageType = StaticData.DamageType.None;
			buff.Source = null;
			buff.Heal = 0f;
			buff.AoeRadius = 0f;
			buff.AuraTargetType = StaticData.TargetType.None;
			buff.AuraUnitType = StaticData.UnitType.None;
			AddBuff(buff, Vector3.up);
		}
	}
}
