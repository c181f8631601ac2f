/*
 * Drives one building on the map from the player's stored building record. Init finds the record
 * and its level model, and UpdateView swaps the mesh between a level-0 prefab and a built prefab.
 * Update runs every frame: it shows the construction clock, finishes an elapsed build by raising
 * the level, toggles the gather button and fades the title with camera distance. Gathering sends a
 * request and applies the resources in the answer. SetOutline switches the shader on the renderers
 * that Awake and UpdateView collect into _meshes from the parent object's subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;
using utils;

public class BuildingView : MonoBehaviour
{
	private BuildingUpgradeClock _upgradeClock;
	private GameObject _gather;
	private BuildingModel _model;
	private Text _title;
	private GameObject _mesh;
	public BuildingType BuildingType;
	public AudioClip EnterSound;
	public AudioClip BuildSound;
	public GameObject BuildMesh;
	public GameObject GatherFx;
	public UserBuilding Building { get; private set; }
	public GameObject Mesh;
	public Action<BuildingView> OnSelect;
	/// <summary>
	/// Path of the prefab now instantiated in _mesh; UpdateView compares the new path with it and
	/// skips reloading when they match.
	/// </summary>
	private string _loadedPrefab;
	
	/// <summary>
	/// Renderers whose shader SetOutline switches; a renderer is added only if it carried the
	/// Mobile/DiffuseGain shader when collected.
	/// </summary>
	private readonly List<MeshRenderer> _meshes = new List<MeshRenderer>();
	
	private void Awake()
	{
		// A cached clock marks the component as already set up, so the rest is skipped.
		if (_upgradeClock != null)
			return;

		_upgradeClock = GetComponentInChildren<BuildingUpgradeClock>();
		if (_upgradeClock != null)
			_upgradeClock.Visible = false;

		var gather = Helper.GetChild<Image>(gameObject, "btn_gather");
		if (gather != null)
			_gather = gather.gameObject;

		// Searches the parent object's whole subtree, so sibling renderers are included as well as
		// this object's children.
		MeshRenderer[] components = gameObject.transform.parent.gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer item in components)
		{
			if (item.material.shader.name == "Mobile/DiffuseGain")
			{
				_meshes.Add(item);
			}
		}

		_title = Helper.GetChild<Text>(gameObject, "txt_title");
	}

	public void Init()
	{
		// With no record of this type, Building stays null, UpdateView is skipped and Update
		// returns at once.
		Building = DataStorage.UserBuildings.Buildings.FirstOrDefault(x => x.Type == BuildingType);
		if (Building != null)
		{
			_model = DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == BuildingType && x.Level == Building.Level);
			UpdateView();
		}

		// Runs even without a record, putting every collected renderer on the plain shader at
		// start.
		SetOutline(false);
	}
	
	void UpdateView()
	{
		String prefab;
		// There are two models per type: level 0 loads the _t0 prefab and any higher level loads
		// _t1, so levels 1 and 5 both load _t1.
		if (Building.Level == 0)
			prefab = "Buildings/" + BuildingType + "_t0";
		else
			prefab = "Buildings/" + BuildingType + "_t1";
		
		// When the path is unchanged nothing below runs, the title text included, so a change
		// between two built levels keeps the current mesh.
		if (_loadedPrefab == prefab) 
			return;
		
		// The renderers of the model destroyed just below leave the list; the siblings' stay, whatever
		// shader SetOutline left them with.
		if (_mesh != null)
			_meshes.RemoveAll(_mesh.GetComponentsInChildren<MeshRenderer>().Contains);
		
		if (_mesh != null)
			DestroyImmediate (_mesh);
		
		_loadedPrefab = prefab;	
		_mesh = GameObject.Instantiate (ResourcesStorage.GetPrefab(_loadedPrefab));
		if (_mesh != null) 
		{
			// Parenting with worldPositionStays false lets the resets below place the model at the
			// parent object's origin.
			_mesh.transform.SetParent(transform.parent, false);
			_mesh.transform.localPosition = Vector3.zero;
			_mesh.transform.localRotation = Quaternion.identity;
			_mesh.transform.localScale = Vector3.one;
			_mesh.name = "mesh2";
			_mesh.SetActive (true);

			// When Mesh is assigned, the model moves under it and keeps its zeroed local position,
			// rotation and scale relative to Mesh.
			if (Mesh != null)
			{
				_mesh.transform.SetParent(Mesh.transform, false);
			}
		}
		
		// Rescans the parent subtree for the new model's renderers; the Contains check keeps a
		// surviving renderer from being added twice.
		MeshRenderer[] components = gameObject.transform.parent.gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer item in components) 
		{
			if (item.material.shader.name == "Mobile/DiffuseGain" && !_meshes.Contains(item)) {
				_meshes.Add (item);
			}
		}

		_title.text = Language.Get(_model.Title);
	}
	
	
	public bool IsGained
	{
		get { return _gained; }
	}
	
	private void Update()
	{
		// Types whose enum values lie between PortalGate and CastleGate inclusive get no per-frame
		// handling, and neither does a view without a building record.
		if (BuildingType >= BuildingType.PortalGate && BuildingType <= BuildingType.CastleGate || Building == null)
			return;

		// A level raised elsewhere, or by the build completion below, reloads the model for the
		// new level on the next frame.
		if (Building.Level != _model.Level)
		{
			_model = DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == BuildingType && x.Level == Building.Level);
			UpdateView();
		}

		_upgradeClock.Visible = Building.Timer > UnixTimeStamp.TimeStamp;

		if (BuildMesh != null)
		{
			var enable = Building.Timer > UnixTimeStamp.TimeStamp;
			if (!enable && BuildMesh.activeSelf)
			{
				BuildMesh.SetActive(false);
			}
			else if (enable && !BuildMesh.activeSelf)
			{
				BuildMesh.SetActive(true);
			}
		}

		// A timer in the future means construction is running; a non-zero timer that has passed
		// means it has just finished.
		if (Building.Timer > UnixTimeStamp.TimeStamp)
		{
			_upgradeClock.ShowTimer(Building.Timer);
		}
		else if (Building.Timer > 0)
		{
			// Completion is applied locally by clearing the timer and raising the level before
			// refreshing from the server. The zeroed timer keeps this from repeating on later
			// frames.
			Building.Timer = 0;
			Building.Level++;

			new CmdUserRefreshBuildings().DoIt();
			if (OnSelect != null) OnSelect(this);
			
			if (BuildingType == BuildingType.Armory)
                new CmdUserRefreshSupport().DoIt();	
		}

		if (_gather != null)
		{
			if (Building.Level == 0)
			{
				_gather.SetActive(false);
			}
			else
			{
				var ur = DataStorage.UserRes;
				if (BuildingType == BuildingType.Sawmill)
				{
					// Shown once a production period has passed since the last wood timestamp, or
					// while mined wood is waiting. For example, WoodTimer 1000 with period 600
					// shows it from time 1601 on.
					_gather.SetActive(ur.WoodTimer + _model.ProductionPeriod < UnixTimeStamp.TimeStamp || ur.MineWood > 0);
				}
				else if (BuildingType == BuildingType.Quarry)
				{
					_gather.SetActive(ur.StoneTimer + _model.ProductionPeriod < UnixTimeStamp.TimeStamp || ur.MineStone > 0);
				}
				else if (BuildingType == BuildingType.Diggings)
				{
					_gather.SetActive(ur.GoldTimer + _model.ProductionPeriod < UnixTimeStamp.TimeStamp || ur.MineGold > 0);
				}
			}
		}

		// Distance along z between camera and title. Under 19 the title is opaque, from 19 to 22
		// alpha falls linearly (20.5 gives 1 - 1.5/3 = 0.5), and at 22 or more it is hidden.
		float z = Mathf.Abs(Camera.main.transform.position.z - _title.transform.position.z);
		_title.enabled = z < 22;
		if (_title.enabled)
		{
			Color col = _title.color;
			col.a = z < 19 ? 1 : 1 - (z - 19) / 3;
			_title.color = col;
		}
	}
	

	
	public void OnCollectClick()
	{
		if (_gather != null && _gather.activeSelf)
		{
			// The request path ends with the enum name of the type; the effect plays at once
			// rather than after the answer.
			Helper.DoComplexRequest("user/res/gather/" + BuildingType, OnCompleteGather);	
			PlayGatherFx();
		}
	}

	private void OnCompleteGather(JSONNode answer)
	{
		var ur = answer["UserRes"];
		if (ur != null)
			DataStorage.UserRes.Update(ur);

		var a = _gather.GetComponent<AudioSource>();
		if (a != null && a.enabled)
			a.Play();
		
		// A positive mined amount after the update counts as a full warehouse: the button is
		// tinted red and the overflow message is shown.
		if (BuildingType == BuildingType.Sawmill)
		{
			_gather.GetComponent<Image>().color = DataStorage.UserRes.MineWood > 0 ? new Color (1f, 0.6f, 0.6f) : Color.white;
			
			if (DataStorage.UserRes.MineWood > 0)
				MessagesController.ShowMessage(string.Format(Language.Get("warehouse_overflow_message")), 3);
		}
		else if (BuildingType == BuildingType.Quarry)
		{
			_gather.GetComponent<Image>().color = DataStorage.UserRes.MineStone > 0 ? new Color (1f, 0.6f, 0.6f) : Color.white;
			
			if (DataStorage.UserRes.MineStone > 0)
				MessagesController.ShowMessage(string.Format(Language.Get("warehouse_overflow_message")), 3);
		}
		else if (BuildingType == BuildingType.Diggings)
		{
			_gather.GetComponent<Image>().color = DataStorage.UserRes.MineGold > 0 ? new Color (1f, 0.6f, 0.6f) : Color.white;
			
			if (DataStorage.UserRes.MineGold > 0)
				MessagesController.ShowMessage(string.Format(Language.Get("warehouse_overflow_message")), 3);
		}
	}

	private void PlayGatherFx()
	{
		if (GatherFx != null)
		{
			GatherFx.SetActive(true);
			var ps = GatherFx.GetComponent<ParticleSystem>();
			ps.Play();
		}
	}

	/// <summary>
	/// Set by SetOutline and read through IsGained.
	/// </summary>
	private bool _gained;
	public void SetOutline(bool val)
	{
		_gained = val;
		
		// True puts Mobile/DiffuseGain on each collected renderer with _Gainer set to 2; false
		// restores Mobile/Diffuse.
		Shader s = val ? Shader.Find("Mobile/DiffuseGain") : Shader.Find("Mobile/Diffuse");
		foreach (MeshRenderer mesh in _meshes)
		{
			mesh.material.shader = s;
			if (val)
			{
				mesh.material.SetFloat("_Gainer", 2);
			}
		}
	}
	
}
