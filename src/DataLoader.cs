/*
 * Loads the game's data at startup. On first start the component survives scene changes, loads
 * saved settings, and sends asynchronous requests for every static reference table. Once the
 * player is known, it sends requests for every user table, and each reply is stored in
 * DataStorage. Each counted reply decrements a shared static counter, and Update turns 0 into -1,
 * which makes IsLoaded true. Player identity comes from the game service login callback, which
 * sets Net.DeviceId before LoadUser. Later copies of the component destroy themselves and ask the
 * first one to refresh per-scene data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using utils;


using StaticData;

using UserData;

public class DataLoader : MonoBehaviour {
	/// <summary>
	/// The first instance to start. Later instances hand scene-load handling to it instead of
	/// loading again.
	/// </summary>
	private static DataLoader _loader;

	private Saver _saver;
	private Options _options;
	
	public ServerType SelectServerType = ServerType.Test;

    /// <summary>
    /// Counts outstanding counted requests. LoadStatics sends 19, and the user phase sends 19 (the
    /// user reply itself plus 18 follow-up tables), giving 38. It reaches 0 when all have replied,
    /// then Update sets it to -1. A callback that throws before its decrement leaves it above 0, so
    /// IsLoaded stays false.
    /// </summary>
    private static int _loadDataCounter = 38;

	// Для инициализации сохранений
	private void InitSaver(){
		// Creates the save and option objects and loads saved data. Start calls this before
		// LoadStatics, which reads Options.Instance.Lang for the language request.
		_saver = new Saver();
		_options = new Options();
		Saver.Instance.Load();
	}
	void Start() {
		// Runs in every scene that contains this component. Once loading has finished, the new
		// copy removes itself and the persistent instance refreshes scene-specific data. Before
		// that, IsLoaded is false and the else branch does the first-start work.
		if (IsLoaded) {
			DestroyObject(gameObject);
			_loader.OnSceneLoaded();
        } else {
			_loader = this;

			GoogleAnalytics.SetTrackingId("UA-00000000-0");
			InitSaver();
            // A positive value selects the game-service login path below. The else branch loads
            // the user keyed only by the device identifier, with no extra query parameters.
            Net.UsedServer = 1;

			Net.MonoObject = this;
			// Keeps this object, and so the static _loader, alive across scene loads so later
			// copies can reach it.
			DontDestroyOnLoad(this);
			LoadStatics();
            if (Net.UsedServer > 0)
            {
                // Login is asynchronous, so the user is not requested here. OnLoginGameCenter runs
                // on both connect and disconnect events and requests the user only once connected.
                SA_Singleton<UM_GameServiceManager>.Instance.Connect();
                UM_GameServiceManager.OnPlayerConnected += OnLoginGameCenter;
                UM_GameServiceManager.OnPlayerDisconnected += OnLoginGameCenter;
                SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
                UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += BankItem.OnPurchaseComplete;
            }
            else
            {
                Net.DeviceId = "?DeviceID=" + SystemInfo.deviceUniqueIdentifier;
                LoadUser(string.Empty);
            }
        }
	}

	/// <summary>
	/// While not connected it retries Connect and waits for the next event. Once connected it
	/// derives the device id from the player id and loads the user. Each connected event starts
	/// another LoadUser.
	/// </summary>
	private void OnLoginGameCenter()
	{
		if (!SA_Singleton<UM_GameServiceManager>.Instance.IsConnected) {
			SA_Singleton<UM_GameServiceManager>.Instance.Connect ();
			return;
		}

		var p = SA_Singleton<UM_GameServiceManager>.Instance.Player;

		var header = "&GoogleID=" + p.PlayerId;
		// The device id is Net.Md5Sum of a fixed prefix joined with the player id, so it depends
		// only on the account, not the device. The raw player id is sent separately as GoogleID.
		Net.DeviceId = "?DeviceID=" + Net.Md5Sum("BriveLio" + p.PlayerId);
		LoadUser(header);
	}
	// Загрузчик Статик данных при старте
	void LoadStatics()
        {
            #region Buildings

            // Each request in this method replaces its DataStorage table with a new dictionary
            // filled from the reply's children keyed by ID, then decrements the shared counter.
            // The callbacks never read each other's tables. Dictionary.Add throws on a repeated
            // key, which skips that table's decrement.
            Net.Request("static/buildings", r =>
            {
                DataStorage.Buildings = new Dictionary<int, BuildingModel>();
                foreach (var item in r.Childs)
                {
                    DataStorage.Buildings.Add(item.GetInt("ID"), BuildingModel.FromJson(item));
                }
                _loadDataCounter--;
            });

            #endregion

            #region Experience

            Net.Request("static/experience", r =>
            {
                DataStorage.Experience = new Dictionary<int, Exp>();
                foreach (var item in r.Childs)
                {
                    // Experience is keyed by the Level field rather than by ID.
                    DataStorage.Experience.Add(item.GetInt("Level"), Exp.FromJson(item));
                }
                _loadDataCounter--;
            });

            #endregion

            #region Weapons

            Net.Request("static/weapons", r =>
            {
                DataStorage.Weapons = new Dictionary<int, WeaponModel>();
                foreach (var item in r.Childs)
                {
                    DataStorage.Weapons.Add(item.GetInt("ID"), WeaponModel.FromJson(item));
                }
                _loadDataCounter--;
            });

            #endregion

            #region Equipment

            Net.Request("static/equip", r =>
            {
                // GetInt returns an int, which widens to the long key type of this table and the
                // ones below it.
                DataStorage.Equip = new Dictionary<long,EquipModel>();
                foreach (var item in r.Childs)
                {
                    DataStorage.Equip.Add(item.GetInt("ID"), EquipModel.FromJson(item));
                }
                _loadDataCounter--;
            });

            #endregion

            #region Units

            Net.Request("static/units", r =>
            {
                DataStorage.Units = new Dictionary<long,UnitModel>();
                foreach (var item in r.Childs)
                {
                    DataStorage.Units.Add(item.GetInt("ID"), UnitModel.FromJson(item));
                }
                _loadDataCounter--;
            });

            #endregion

            #region Supports

            Net.Request("static/support", r =>
            {
                DataStorage.Supports = new Dictionary<long,SupportModel>();
                foreach (var item in r.Childs)
                {
                    DataStorage.Supports.Add(item.GetInt("ID"), SupportModel.FromJson(item));
                }
                _loadDataCounter--;
            });

            #endregion

            #region Ships

            Net.Request("static/ships", r =>
            {
                DataStorage.Ships = new Dictionary<long,ShipModel>();
                foreach (JSONNode item in r.Childs) {
                    DataStorage.Ships.Add(item.GetInt("ID"), ShipModel.FromJson(item));
                }
                _loadDataCounter--;
            });
            #endregion

            #region Targeting

            Net.Request("static/targeting", r =>
            {
                DataStorage.Targetings = new Dictionary<long,TargetingModel>();
                foreach (var item in r.Childs)
                {
                    DataStorage.Targetings.Add(item.GetInt("ID"), TargetingModel.FromJson(item));
                }
                _loadDataCounter--;
            });
            #endregion

            #region Adventures

            Net.Request("static/adventures", r =>

            {
                DataStorage.Adventures = new Dictionary<long,AdventureModel>();
                foreach (JSONNode item in r.Childs)
                {
                    DataStorage.Adventures.Add(item.GetInt("ID"), AdventureModel.FromJson(item));
                }
                _loadDataCounter--;
            });
            #endregion

            #region AdventureCrew

            Net.Request("static/adventurescrew", r =>

            {
                DataStorage.AdventuresCrew = new Dictionary<long,AdventureCrewModel>();
                foreach (JSONNode item in r.Childs)
                {
                    DataStorage.AdventuresCrew.Add(item.GetInt("ID"), AdventureCrewModel.FromJson(item));
                }
                _loadDataCounter--;
            });
            #endregion

            #region AdventureReward

            Net.Request("static/adventuresreward", r =>

            {
                DataStorage.AdventuresReward = new Dictionary<long,AdventureRewardModel>();
                foreach (JSONNode item in r.Childs)
                {
                    DataStorage.AdventuresReward.Add(item.GetInt("ID"), AdventureRewardModel.FromJson(item));
                }
                _loadDataCounter--;
            });
            #endregion

            #region Ability

            Net.Request("static/abilities", r =>
            {
                DataStorage.Abilities = new Dictionary<long,AbilityModel>();
                foreach (JSONNode item in r.Childs)
                {
                    DataStorage.Abilities.Add(item.GetInt("ID"), AbilityModel.FromJson(item));
                }
                _loadDataCounter--;
            });
            #endregion

            #region Division

            Net.Request("static/divisions", r =>
            {
                DataStorage.Divisions = new Dictionary<int,DivisionModel>();
                foreach (JSONNode item in r.Childs)
                {
                    DataStorage.Divisions.Add(item.GetInt("ID"), DivisionModel.FromJson(item));
                }
                _loadDataCounter--;
            });

            #endregion

            #region Achievements

            Net.Request("static/achievements", r =>
            {
                DataStorage.Achievements = new Dictionary<int,AchievModel>();
                foreach (JSONNode item in r.Childs)
                {
                    DataStorage.Achievements.Add(item.GetInt("ID"), AchievModel.FromJson(item));
                }
                _loadDataCounter--;
            });

            #endregion

            #region UnitAbilities

            Net.Request("static/unitabilities", r =>
            {
                DataStorage.UnitAbilities = new UnitAbilitiesModelList();
                // Not a dictionary: the whole UnitAbilities node is handed to
                // UnitAbilitiesModelList.Update.
                DataStorage.UnitAbilities.Update(r["UnitAbilities"]);
                _loadDataCounter--;
            });

            #endregion

            #region Constants

            Net.Request("static/constants", r =>
            {
                // Constants are kept as raw strings keyed by name. DataStorage.GetConstant parses
                // them on each lookup.
                DataStorage.Constants = new Dictionary<string, string>();
                foreach (var item in r.PairChilds)
                {
                    DataStorage.Constants.Add(item.Key, item.Value);
                }
                _loadDataCounter--;
            });

            #endregion

            Net.Request("static/shipsexp", r =>
            {
                // Kept as a list in reply order rather than keyed by ID.
                // DataStorage.IsLastShipLevel searches it by ship and level.
                DataStorage.ShipExperience = new List<ShipExp>();
                var list = r.GetArray("ShipsExperience");
                for (int idx = 0; idx < list.Count; ++idx)
                {
                    DataStorage.ShipExperience.Add(ShipExp.FromJson(list[idx]));
                }
                _loadDataCounter--;
            });

            Net.Request("static/shipsskins", r =>
            {
                DataStorage.ShipsSkins = new Dictionary<int, ShipsSkins>();
                var list = r.GetArray("ShipsSkins");
                for (int idx = 0; idx < list.Count; ++idx)
                {
                    DataStorage.ShipsSkins.Add(list[idx].GetInt("ID"), ShipsSkins.FromJson(list[idx]));
                }
                _loadDataCounter--;
            });


            #region Localization

            // The language path comes from the saved options, so localization matches
            // Options.Instance.Lang at startup. Lang is read from the reply, and the Data node's
            // pairs fill the string table.
            Net.Request("lang/" + Options.Instance.Lang, r =>
            {
                DataStorage.Localization = new Localization();
                DataStorage.Localization.Lang = r.GetKey("Lang");
                DataStorage.Localization.Data = new Dictionary<string, string>();
                var node = r["Data"];
                foreach (var item in node.PairChilds)
                {
                    DataStorage.Localization.Data.Add(item.Key, item.Value);
                }
                _loadDataCounter--;
            });

            #endregion
        }
		// Загрузчик пользовательских данных
		void LoadUser(string add)
		{
			// Both callers set Net.DeviceId first. add is either empty or carries the GoogleID
			// parameter. The device model is URL-escaped so characters such as spaces do not break
			// the query.
			Net.Request("user", OnUserLoaded, add + 
			                  "&DeviceType=" + SystemInfo.deviceType + 
			                  "&DeviceModel=" + WWW.EscapeURL(SystemInfo.deviceModel));
		}

        // При окончании загрузки сцены
        void OnSceneLoaded()
        {
            // Only scene index 0 refreshes objectives and achievements. These callbacks update the
            // objects created in OnUserLoaded in place rather than replacing them, and they do not
            // touch the load counter.
            if (Application.loadedLevel == 0)
            {
                #region Objective

                Net.Request("user/objectives", r =>
                {
                    DataStorage.UserObjectives.Update(r["Objectives"]);
                });

                #endregion

                #region Achievements

                Net.Request("user/achievements", r =>
                {
                    var list = r.GetArray("Achievements");
                    for (int idx = 0; idx < list.Count; ++idx)
                    {
                        // Each reply entry updates the existing achievement with the same
                        // Achievement id and stops at the first match. Ids with no match are
                        // ignored; new achievements are not added here.
                        var id = list[idx].GetInt("Achievement");
                        for (int idx2 = 0; idx2 < DataStorage.UserAchievs.Achievs.Count; ++idx2)
                        {
                            if (DataStorage.UserAchievs.Achievs[idx2].Achievement == id)
                            {
                                DataStorage.UserAchievs.Achievs[idx2].Update(list[idx]);
                                break;
                            }
                        }
                    }
                });

                #endregion
            }
        }

        // По загрузке пользователя
        static void OnUserLoaded(JSONNode u)
		{
			// Static because it is passed to Net.Request as the callback. An existing UserInfo is
			// updated in place, while every other user table is created anew by its request below.
			print("continue loading");
            if (DataStorage.UserInfo == null) DataStorage.UserInfo = new UserInfo();
            DataStorage.UserInfo.Update(u);
            // This decrement counts the user reply itself. The 18 counted requests below account
            // for the rest of the user phase.
            _loadDataCounter--;


            #region Buildings

            // Each follow-up request replaces its DataStorage object with one built from the named
            // array or node, then decrements the counter.
            Net.Request("user/buildings", r =>
            {
                DataStorage.UserBuildings = new UserBuildingList();
                var list = r.GetArray("Buildings");
                for (int idx = 0; idx < list.Count; ++idx)
                {
                    var building = new UserBuilding();
                    building.Update(list[idx]);
                    DataStorage.UserBuildings.Buildings.Add(building);
                }
                _loadDataCounter--;
            });

            #endregion


            #region Units

            Net.Request("user/units", r =>
            {
                DataStorage.UserUnits = new UserUnitsList();
                // Unlike the array-based tables, the whole reply is passed to
                // UserUnitsList.FromJson.
                DataStorage.UserUnits.FromJson(r);
                _loadDataCounter--;
            });

            #endregion

            #region Support

            Net.Request("user/support", r =>
            {
                DataStorage.UserSupports = new UserSupportsList();
                var list = r.GetArray("Support");
                for (int idx = 0; idx < list.Count; ++idx)
                {
                    DataStorage.UserSupports.Support.Add(UserSupport.FromJson(list[idx]));
                }
                _loadDataCounter--;
            });

            #endregion

            #region Ship

            Net.Request("user/ships", r =>
            {
                DataStorage.UserShips = new UserShipsList();
                var list = r.GetArray("Ships");
                for (var idx = 0; idx < list.Count; idx++)
                {
                    DataStorage.UserShips.Ships.Add(UserShip.FromJson(list[idx]));
                }

                _loadDataCounter--;

            });


            #endregion

            #region Crews

            Net.Request("user/crew", r =>
            {
                DataStorage.UserCrew = new UserCrewList();
                var list = r.GetArray("Crew");
                for (int idx = 0; idx < list.Count; ++idx)
                {
                    DataStorage.UserCrew.Crew.Add(UserCrew.FromJson(list[idx]));
                }
                _loadDataCounter--;
            });
            #endregion

            #region Adventures

            Net.Request("user/adventures", r =>
            {
                DataStorage.UserAdventures = new UserAdventuesList();
                var list = r.GetArray("Adventures");
                for (int idx = 0; idx < list.Count; ++idx)
                {
                    DataStorage.UserAdventures.Adventures.Add(UserAdventure.FromJson(list[idx]));
                }
                _loadDataCounter--;
            });
            #endregion
		
			#region Inventory

			Net.Request("user/inventory", r =>
        {
                DataStorage.UserInventory = new UserInventory();
                var list = r.GetArray("Inventory");
				for (int idx = 0; idx < list.Count; ++idx)
				{
					DataStorage.UserInventory.Inventory.Add(UserEquip.FromJson(list[idx]));
				}
				_loadDataCounter--;
			});
			
			#endregion

            #region Res

            Net.Request("user/res", r =>
            {
                DataStorage.UserRes = new UserRes();
                DataStorage.UserRes.Update(r);
                _loadDataCounter--;
            });

            #endregion

            #region Progress

            Net.Request("user/progress", r =>
            {
                DataStorage.UserProgress = new UserProgress();
                DataStorage.UserProgress.Update(r);
                _loadDataCounter--;
            });

            #endregion

            #region Dailycs

            Net.Request("daily", r =>
            {
                DataStorage.UserDailycs = new UserDailyQuest();
                DataStorage.UserDailycs.Update(r);
                _loadDataCounter--;
            });

            #endregion

            #region Objective

            Net.Request("user/objectives", r =>
            {
                // OnSceneLoaded later updates this same object, so scene refreshes depend on this
                // request having completed.
                DataStorage.UserObjectives = new UserObjectives();
                DataStorage.UserObjectives.Update(r["Objectives"]);
                _loadDataCounter--;

            });

            #endregion

            #region Achievements

            Net.Request("user/achievements", r =>
            {
                // OnSceneLoaded later matches reply entries against this list by Achievement id.
                DataStorage.UserAchievs = new UserAchievs();
                var list = r.GetArray("Achievements");
                for (int idx = 0; idx < list.Count; ++idx)
                {
                    DataStorage.UserAchievs.Achievs.Add(UserAchiev.FromJson(list[idx]));
                }
                _loadDataCounter--;
            });

            #endregion

            #region Stats

            Net.Request("user/stats", r =>
            {
                DataStorage.UserStats = new UserStats();
                DataStorage.UserStats.Update(r);
                _loadDataCounter--;
            });

            #endregion

            #region HeroAbilities

            Net.Request("user/heroabilities", r =>
            {
                DataStorage.UserHeroAbilities = new UserHeroAbilities();
                var list = r.GetArray("HeroAbilities");
                for (int idx = 0; idx < list.Count; ++idx)
                {
                    DataStorage.UserHeroAbilities.HeroAbilities.Add(HeroAbility.FromJson(list[idx]));
                }
                _loadDataCounter--;
            });

            #endregion

            #region Potions

            Net.Request("user/potions", r =>
            {
                DataStorage.UserPotions = new UserPotions();
                DataStorage.UserPotions.Update(r["UserPotions"]);
                _loadDataCounter--;
            });

            Net.Request("port/tools", r =>
            {
                // Tools reuse the UserPotions type but come from the port/tools endpoint and the
                // UserTools node.
                DataStorage.UserTools = new UserPotions();
                DataStorage.UserTools.Update(r["UserTools"]);
                _loadDataCounter--;
            });

            #endregion

            #region Garbage

            Net.Request("garbage", r =>
            {
                DataStorage.UserGarbages = new UserGarbages();
                var list = r.GetArray("Garbage");
                    for(var idx1 = 0; idx1 < list.Count; idx1++)
                    {
                        DataStorage.UserGarbages.Garbages.Add(UserGarbage.FromJson(list[idx1]));
                    }
                _loadDataCounter--;
            });

            #endregion

            #region UserPrefs

            Net.Request("user/prefs", r =>
            {
                DataStorage.UserPrefs = new Dictionary<string, string>();
                var items = r.GetArray("UserPrefs");
                for (var idx = 0; idx < items.Count; idx++)
                {
                    // Preferences arrive as Key/Value pairs. A repeated Key throws in Add and
                    // stops this callback before its decrement.
                    DataStorage.UserPrefs.Add(items[idx].GetKey("Key"), items[idx].GetKey("Value"));
                }
                _loadDataCounter--;
            });

            #endregion

			// Not counted, so IsLoaded can become true before UnixTimeStamp has received the
			// server time delta.
			Net.Request("server/time", answer =>
			{
				UnixTimeStamp.SetServerDelta(answer.GetLong("Time"));
			});
		}
		
		// Нажатия кнопок Android
		void Update()
        {
			// Escape is the Android back button, so it quits the application from any scene.
			if (Input.GetKeyDown(KeyCode.Escape)) {
                Application.Quit();
			}

            // Only the exact value 0 ends loading. Setting -1 makes IsLoaded true and keeps the
            // message from printing again on later frames.
            if (_loadDataCounter == 0)
            {
				print("all data loaded");
				_loadDataCounter = -1;
			}
		}
		
        // Для проверки загрузки сохранений, статиков и пользовательских данных
		public static bool IsLoaded {
			// False while the counter is anywhere from 38 down to 0. It becomes true only after
			// Update has seen 0 and moved it to -1.
			get{ return _loadDataCounter<0; }
		}
}
