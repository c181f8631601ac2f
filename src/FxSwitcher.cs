/*
 * Drives a unit's visual effects by name. Init registers each assigned effect object under a
 * lowercase key. Play switches an effect and its _pair partner on for a lifetime, optionally after
 * a delay. DoUpdate, run once per frame, counts down delays and lifetimes and switches expired
 * effects off. Init must run once before Play, because Dictionary.Add throws on a repeated key and
 * names that were never registered are ignored. The static NumSfxes is shared by every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FxSwitcher : MonoBehaviour
{
	public GameObject Stun;

	public GameObject Buff;

	public GameObject Bleed;

	public GameObject Curse;

	public GameObject Poison;

	public GameObject Attack;

	public GameObject AttackPair;

	public GameObject Attack1;

	public GameObject Attack1Pair;

	public GameObject Crit;

	public GameObject CritPair;

	public GameObject Onhit1;

	public GameObject Onhit2;

	public GameObject Onhit3;

	public GameObject Berserc;

	public GameObject BersercPair;

	public GameObject Vampiric;

	public GameObject VampiricPair;

	public GameObject Slow;

	public GameObject Aura;

	public GameObject Ability1;

	public GameObject Ability1Pair;

	public GameObject Ability2;

	public GameObject Ability2Pair;

	public GameObject Ability3;

	public GameObject Ability3Pair;

	public GameObject Special1;

	public GameObject Special2;

	public GameObject Special3;

	public GameObject Heal;

	public GameObject Dead;

	public GameObject Friend;

	public GameObject Enemy;

	/// <summary>
	/// Process-wide count of active effects, raised and lowered through SetActive and
	/// PlayParticles; once it reaches 15, PlayParticles refuses every name except those starting
	/// with ability or special.
	/// </summary>
	public static int NumSfxes;

	private float _lifeTimeMaterial = -1f;

	private readonly List<DelayedFx> _delays = new List<DelayedFx>();

	/// <summary>
	/// _particles and _lifeTimes are parallel lists: the effect at index i in one has its remaining
	/// seconds at index i in the other, and every add or remove changes both.
	/// </summary>
	private readonly List<string> _particles = new List<string>();

	private readonly List<float> _lifeTimes = new List<float>();

	private readonly Dictionary<string, GameObject> _effects = new Dictionary<string, GameObject>();

	private Material[] _materials;

	private string _curMaterialFx;

	public FxSwitcher()
	{
	}

	private void Awake()
	{
	}

	public void Init()
	{
		if (this.Stun != null)
		{
			this._effects.Add("stun", this.Stun);
		}
		if (this.Buff != null)
		{
			this._effects.Add("buff", this.Buff);
		}
		if (this.Bleed != null)
		{
			this._effects.Add("bleed", this.Bleed);
		}
		if (this.Curse != null)
		{
			this._effects.Add("curse", this.Curse);
		}
		if (this.Poison != null)
		{
			this._effects.Add("poison", this.Poison);
		}
		if (this.Attack != null)
		{
			this._effects.Add("attack", this.Attack);
		}
		if (this.AttackPair != null)
		{
			this._effects.Add("attack_pair", this.AttackPair);
		}
		if (this.Attack1 != null)
		{
			this._effects.Add("attack1", this.Attack1);
		}
		if (this.Attack1Pair != null)
		{
			this._effects.Add("attack1_pair", this.Attack1Pair);
		}
		if (this.Crit != null)
		{
			this._effects.Add("crit", this.Crit);
		}
		if (this.CritPair != null)
		{
			this._effects.Add("crit_pair", this.CritPair);
		}
		if (this.Berserc != null)
		{
			this._effects.Add("berserc", this.Berserc);
		}
		if (this.BersercPair != null)
		{
			this._effects.Add("berserc_pair", this.BersercPair);
		}
		if (this.Vampiric != null)
		{
			this._effects.Add("vampiric", this.Vampiric);
		}
		if (this.VampiricPair != null)
		{
			this._effects.Add("vampiric_pair", this.VampiricPair);
		}
		if (this.Onhit1 != null)
		{
			this._effects.Add("onhit1", this.Onhit1);
		}
		if (this.Onhit2 != null)
		{
			this._effects.Add("onhit2", this.Onhit2);
		}
		if (this.Onhit3 != null)
		{
			this._effects.Add("onhit3", this.Onhit3);
		}
		if (this.Slow != null)
		{
			this._effects.Add("slow", this.Slow);
		}
		if (this.Aura != null)
		{
			this._effects.Add("aura", this.Aura);
		}
		if (this.Ability1 != null)
		{
			this._effects.Add("ability1", this.Ability1);
		}
		if (this.Ability1Pair != null)
		{
			this._effects.Add("ability1_pair", this.Ability1Pair);
		}
		if (this.Ability2 != null)
		{
			this._effects.Add("ability2", this.Ability2);
		}
		if (this.Ability2Pair != null)
		{
			this._effects.Add("ability2_pair", this.Ability2Pair);
		}
		if (this.Ability3 != null)
		{
			this._effects.Add("ability3", this.Ability3);
		}
		if (this.Ability3Pair != null)
		{
			this._effects.Add("ability3_pair", this.Ability3Pair);
		}
		if (this.Special1 != null)
		{
			this._effects.Add("special1", this.Special1);
		}
		if (this.Special2 != null)
		{
			this._effects.Add("special2", this.Special2);
		}
		if (this.Special3 != null)
		{
			this._effects.Add("special3", this.Special3);
		}
		if (this.Heal != null)
		{
			this._effects.Add("heal", this.Heal);
		}
		if (this.Dead != null)
		{
			this._effects.Add("dead", this.Dead);
		}
		if (this.Friend != null)
		{
			this._effects.Add("friend", this.Friend);
		}
		if (this.Enemy != null)
		{
			this._effects.Add("enemy", this.Enemy);
		}
	}

	public void PlayRandomOnhit(float delay)
	{
		// Range with int arguments excludes the upper bound, giving 0..98, so the remainders 0, 1
		// and 2 each come up 33 times; a slot whose object is unassigned falls back to onhit1.
		int slot = UnityEngine.Random.Range(0, 99) % 3;
		string fxName = "onhit1";
		if (slot == 1 && this.Onhit2 != null)
		{
			fxName = "onhit2";
		}
		if (slot == 2 && this.Onhit3 != null)
		{
			fxName = "onhit3";
		}
		this.Play(fxName, 1f, delay);
	}

	public void Play(string fxName, float lifeTime, float delay)
	{
		// The name is queued as given; it is lowercased only when DoUpdate replays it with a
		// negative delay, which takes the immediate path below.
		if (delay > 0f)
		{
			this._delays.Add(new DelayedFx()
			{
				FxName = fxName,
				Delay = delay,
				Lifetime = lifeTime
			});
			return;
		}
		fxName = fxName.ToLower();
		if (this._effects.ContainsKey(fxName))
		{
			this.PlayParticles(fxName, lifeTime);
		}
		// The partner gets the same lifetime, so Play("Crit", 1f, 0f) starts both crit and
		// crit_pair when both are registered.
		if (this._effects.ContainsKey(string.Concat(fxName, "_pair")))
		{
			this.PlayParticles(string.Concat(fxName, "_pair"), lifeTime);
		}
	}

	public void SetFxPos(string fxName, Vector3 pos)
	{
		fxName = fxName.ToLower();
		if (this._effects.ContainsKey(fxName))
		{
			this._effects[fxName].transform.position = pos;
			// Passing worldPositionStays keeps the effect where it was placed, so later movement
			// of the old parent no longer carries it.
			this._effects[fxName].transform.SetParent(null, true);
		}
	}

	private void PlayParticles(string fxName, float lifeTime)
	{
		if ((FxSwitcher.NumSfxes < 15 || fxName.StartsWith("ability"))
			|| fxName.StartsWith("special"))
		{
			// An effect that is already tracked keeps its slot; playing it again resets its
			// remaining time to the new lifetime instead of adding to it.
			int index = this._particles.IndexOf(fxName);
			if (index < 0)
			{
				index = this._particles.Count;
				this._particles.Add(fxName);
				this._lifeTimes.Add(0f);
				// An effect already active when first tracked is counted here, as its stop will
				// take it off the count.
				if (this._effects[fxName].activeSelf)
				{
					FxSwitcher.NumSfxes++;
				}
			}
			this._lifeTimes[index] = lifeTime;
			this.SetActive(fxName, true);
		}
	}

	/// <summary>
	/// The shared count rises only when an effect goes from inactive to active (or, in
	/// PlayParticles, when an effect already active is first tracked), so replaying a running
	/// effect does not count it twice.
	/// </summary>
	private void SetActive(string fxName, bool val)
	{
		if (this._effects.ContainsKey(fxName))
		{
			if (!val)
			{
				FxSwitcher.NumSfxes--;
			}
			else if (!this._effects[fxName].activeSelf)
			{
				FxSwitcher.NumSfxes++;
			}
			this._effects[fxName].SetActive(val);
		}
	}

	private void PlayMaterial(string fxName, float lifeTime)
	{
	}

	private void StopMaterial()
	{
	}

	private void UpdateParticlesLifeTime()
	{
		// An expired entry is switched off and removed from both lists, and i steps back so the
		// element shifted into slot i is checked. With lifetimes [0.01, 2] and a 0.02 s frame, the
		// first entry is removed and the second becomes 1.98.
		for (int i = 0; i < this._lifeTimes.Count; i++)
		{
			float lifeTime = this._lifeTimes[i] - Time.deltaTime;
			if (lifeTime < 0f)
			{
				this.SetActive(this._particles[i], false);
				this._lifeTimes.RemoveAt(i);
				this._particles.RemoveAt(i);
				i--;
			}
			else
			{
				this._lifeTimes[i] = lifeTime;
			}
		}
	}

	/// <summary>
	/// Each tracked effect is switched off before the lists are cleared, so the shared count drops
	/// once per entry; active objects that were never tracked are left as they are.
	/// </summary>
	public void StopAll()
	{
		this._delays.Clear();
		for (int i = 0; i < this._particles.Count; i++)
		{
			this.SetActive(this._particles[i], false);
		}
		this._lifeTimes.Clear();
		this._particles.Clear();
	}

	public void DoUpdate()
	{
		// Lifetime shrinks while the entry waits, so it runs from the Play call: Play(name, 1f,
		// 0.3f) stays visible for about 0.7 s.
		foreach (DelayedFx delayed in this._delays)
		{
			delayed.Delay -= Time.deltaTime;
			delayed.Lifetime -= Time.deltaTime;
			if (delayed.Delay < 0f)
			{
				this.Play(delayed.FxName, delayed.Lifetime, -1f);
			}
		}
		// Removal happens after the loop because changing a list inside foreach throws; replaying
		// with delay -1 never queues an entry again.
		this._delays.RemoveAll((DelayedFx x) => x.Delay < 0f);
		this.UpdateParticlesLifeTime();
	}
}
