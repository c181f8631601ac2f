/*
 * Drives the 3D island scene: on the first frame with loaded data it gathers the BuildingView
 * objects under it, initialises them and routes their OnSelect events, plus those of the three
 * ship places, into the OnSelectBuilding event. Each frame, while the island camera allows
 * dragging, a tap is resolved by one raycast on press and another on release. Selecting a
 * building, cancelling and picking up a barrel happen only when both hits resolve to the same
 * target, so a drag that ends somewhere else does nothing. The selected building is held in one
 * field and outlined through SetCurrentSelectBuilding, and the ship slots and floating barrels are
 * refreshed from DataStorage every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Отрисовка замка и построек, обработка нажатий на них.
/// </summary>
public class IslandCanvas : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Fetched lazily from the main camera in Update; the main camera must carry a CameraIsland
    /// component.
    /// </summary>
    private CameraIsland _camera;
    /// <summary>
    /// Besides holding the buttons, a non-null value marks that Awake has already run.
    /// </summary>
    private UnityEngine.UI.Button[] _buttons;
    private BuildingView[] _buildings;
    /// <summary>
    /// Returned by RayCastBuilding for hits on the "unselect" or "water" colliders, so a cancel tap
    /// can be matched between press and release like a building.
    /// </summary>
    private BuildingView _unselect;
    private AudioSource _sound;
    /// <summary>
    /// The only outlined building; null when nothing is selected.
    /// </summary>
    private BuildingView _curSelBuilding;
    /// <summary>
    /// Press-time targets recorded by ProcessTouch and compared with the release hit; at most one
    /// of the two is non-null after a press.
    /// </summary>
    private BuildingView _touchDownBuilding;
    private GarbageView _touchDownGarbage;
    /// <summary>
    /// Filled in Awake in the order ship0, ship1, ship2; UpdateShipsView indexes slots 0 to 2, so
    /// all three children must exist.
    /// </summary>
    private readonly List<ShipPlace> _ships = new List<ShipPlace>();
    private readonly List<GarbageView> _garbage = new List<GarbageView>();
    private ShipStorage _shipStorage;
    /// <summary>
    /// Raised with (null, None) to tell subscribers the selection was cleared.
    /// </summary>
    public Action<UserData.UserBuilding, StaticData.BuildingType> OnSelectBuilding;

    #endregion
    #region MonoBehaviour methods

    private void Awake()
    {
        // Makes a repeated call a no-op, so _ships and _garbage never collect duplicates.
        if (_buttons != null)
        {
            return;
        }

        _buttons = GetComponentsInChildren<UnityEngine.UI.Button>();
        _shipStorage = GetComponent<ShipStorage>();

        _ships.Add(Helper.GetChild<ShipPlace>(gameObject, "ship0"));
        _ships.Add(Helper.GetChild<ShipPlace>(gameObject, "ship1"));
        _ships.Add(Helper.GetChild<ShipPlace>(gameObject, "ship2"));

        _unselect = Helper.GetChild<BuildingView>(gameObject, "unselect");
        _sound = GetComponent<AudioSource>();

        // This overload of GetComponentsInChildren skips inactive objects, so barrels that are
        // inactive at this point are never added and never shown by UpdateShipsView.
        foreach (var garbage in GetComponentsInChildren<GarbageView>())
        {
            _garbage.Add(garbage);
        }
    }

    private void Update()
    {
        // After this block _buildings is non-null, so the wiring runs only on the first frame with
        // loaded data.
        if (DataLoader.IsLoaded && _buildings == null)
        {
            // The ship places are activated only after this lookup, so if they are inactive now
            // their BuildingViews are left out of _buildings and not passed to Init; their
            // OnSelect is wired in the next loop.
            _buildings = GetComponentsInChildren<BuildingView>();
            foreach (var b in _buildings)
            {
                b.Init();
                b.OnSelect += OnBuildingSelect;
            }

            foreach (var ship in _ships)
            {
                ship.gameObject.SetActive(true);
                // Each ship place must contain a BuildingView, or this line throws.
                ship.GetComponentInChildren<BuildingView>().OnSelect += OnBuildingSelect;
            }

            UpdateUserShips();
        }

        if (_camera == null)
        {
            _camera = Camera.main.GetComponent<CameraIsland>();
        }

        // IslandScreen.OnShow turns drag on; while it is off, taps on the island are ignored.
        if (_camera.DragEnabled)
        {
            ProcessTouch();
        }

        // Runs every frame; it returns at once until the data is loaded.
        UpdateShipsView();
    }

    /// <summary>
    /// Обработка нажатия на строение.
    /// </summary>
    /// <param name="view">Выбранное строение.</param>
    private void OnBuildingSelect(BuildingView view)
    {
        // Forwards the view's user building and type to the OnSelectBuilding subscribers.
        OnSelectBuilding(view.Building, view.BuildingType);
    }

    #endregion
    #region Public methods

    /// <summary>
    /// Обновление информации об кораблях - строительство\апгрейд\готов к бою.
    /// </summary>
    public void UpdateUserShips()
    {
        // если выбран корабль, а мы только что построили/улучшили - нужно убрать подсветку и сделать дизейбл информации/апгрейда
        if (_curSelBuilding != null && _curSelBuilding.BuildingType >= StaticData.BuildingType.ShipPlace1 && _curSelBuilding.BuildingType <= StaticData.BuildingType.ShipPlace3)
        {
            // ShipPlace1 to ShipPlace3 are compared as an enum range, so any type whose value lies
            // between them counts as a ship place.
            OnSelectBuilding(null, StaticData.BuildingType.None);
        }

        UpdateShipsView();
    }

    /// <summary>
    /// Поиск выбраного строения.
    /// </summary>
    /// <param name="building">То строение, которое ищем.</param>
    /// <returns>Найденое строение.</returns>
    public BuildingView GetBuilding(UserData.UserBuilding building)
    {
        // Matches on type alone, so with several views of one type the first wins; returns null
        // when none matches.
        return _buildings.FirstOrDefault(build =>
        {
            return build.BuildingType == building.Type;
        });
    }

    /// <summary>
    /// Установка активного строения.
    /// </summary>
    /// <param name="building">Выбранное строение.</param>
    public void SetCurrentSelectBuilding(BuildingView building)
    {
        // Removing the old outline first keeps at most one building outlined; passing null only
        // clears it.
        if (_curSelBuilding != null)
        {
            _curSelBuilding.SetOutline(false);
        }

        _curSelBuilding = building;

        if (_curSelBuilding != null)
        {
            _curSelBuilding.SetOutline(true);
        }
    }

    /// <summary>
    /// Поиск тех строений, на которых есть нективность.
    /// </summary>
    /// <returns>Строение с активностью.</returns>
    public BuildingView GetGainedBuilding()
    {
        // Returns the first view with IsGained set, or null.
        return _buildings.FirstOrDefault(build =>
        {
            return build.IsGained;
        });
    }

    #endregion
    #region Private methods

    /// <summary>
    /// Обработка движения/кликов по строениям. Здесь не только выбор строения, но и нажатие на свет/кораблик.
    /// </summary>
    private void ProcessTouch()
    {
        if (ScreenManager.Instance == null)
        {
            return;
        }

        // With no current screen the name is empty, so neither the press nor the release branch
        // below runs.
        var sceenName = ScreenManager.Instance.GetCurScreen() != null ? ScreenManager.Instance.GetCurScreen().name : string.Empty;

        // нажатие ткнули/нажали впервые
        if (Input.GetMouseButtonDown(0) && !ButtonAnims.IsTouched)
        {
            // Presses count only on the island and adventure screens, and not when ButtonAnims
            // reports that a UI button took the touch.
            if (sceenName == "island" || sceenName == "adventure")
            {
                // Each as-cast yields null for the other type, so a barrel press clears
                // _touchDownBuilding and a building press clears _touchDownGarbage.
                var obj = RayCastBuilding();
                _touchDownBuilding = obj as BuildingView;
                _touchDownGarbage = obj as GarbageView;
            }
        }

        // нажатие закончили/отпустили палец
        if (Input.GetMouseButtonUp(0) && !ButtonAnims.IsTouched)
        {
            if (sceenName == "island" || sceenName == "adventure")
            {
                RaycastHit hit;
                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // The release ray reaches 30000 units, while the press ray in RayCastBuilding
                // reaches 3000.
                if (Physics.Raycast(ray, out hit, 30000))
                {
                    // выбрали пустое место (нажали ОТМЕНА)
                    if (hit.collider.name == "unselect" || hit.collider.name == "water")
                    {
                        // If the press landed elsewhere, the hit is not returned here and falls
                        // through to the parent search below.
                        if (_touchDownBuilding == _unselect)
                        {
                            SetCurrentSelectBuilding(null);
                            OnSelectBuilding(null, StaticData.BuildingType.None);
                            return;
                        }
                    }

                    // собираем деньги
                    if (hit.collider.name == "btn_gather")
                    {
                        // Collecting needs no matching press: the BuildingView must sit directly
                        // on the gather button's parent, and the method returns whether or not one
                        // is found.
                        var buildObj = hit.collider.transform.parent;
                        if (buildObj != null)
                        {
                            var buildView = buildObj.GetComponent<BuildingView>();
                            if (buildView != null)
                            {
                                buildView.OnCollectClick();
                            }
                        }

                        return;
                    }

                    // собираем мусор
                    if (hit.collider.name.StartsWith("swimBarrel"))
                    {
                        // The same barrel must have been pressed; the reward screen gets the value
                        // Helper.Parse takes from the collider name, the same value
                        // UpdateShipsView compares with Place.
                        var garbageView = hit.collider.GetComponent<GarbageView>();

                        if (garbageView == _touchDownGarbage)
                        {
                            var garbageId = Helper.Parse(hit.collider.name);
                            ScreenManager.Instance.SwitchScreen("garbage_reward  " + garbageId, null, null);

                            garbageView.gameObject.SetActive(false);
                        }

                        return;
                    }

                    // Generic case: the search begins at the collider's parent.
                    var obj = hit.collider.transform.parent;
                    if (obj != null)
                    {
                        // The view may sit up to three levels above the collider; the search stops at
                        // the scene root.
                        var buildView = obj.GetComponentInChildren<BuildingView>();
                        if (buildView == null && obj.parent != null)
                        {
                            obj = obj.parent;
                            buildView = obj.GetComponentInChildren<BuildingView>();
                            if (buildView == null && obj.parent != null)
                            {
                                obj = obj.parent;
                                buildView = obj.GetComponentInChildren<BuildingView>();
                            }
                        }

                        // Only a release on the building that was pressed selects it; for example,
                        // pressing the tavern and releasing over the market does nothing.
                        if (buildView != null && buildView == _touchDownBuilding)
                        {
                            // obj is the level where the view was found, so the Animator is looked
                            // up there.
                            var anim = obj.GetComponent<Animator>();
                            if (anim != null)
                            {
                                anim.SetBool("select", true);
                            }

                            // если новое строение
                            if (_curSelBuilding != buildView)
                            {
                                // если разрешен звук - играем
                                if (_sound.enabled)
                                {
                                    // если строение строится - играем звук постройки
                                    if (buildView.BuildMesh != null && buildView.BuildMesh.activeSelf)
                                    {
                                        _sound.clip = buildView.BuildSound;
                                    }
                                    else
                                    {
                                        _sound.clip = buildView.EnterSound;
                                    }

                                    // Plays only when the selection changes, using the build sound
                                    // while BuildMesh is active and the enter sound otherwise.
                                    _sound.Play();
                                }
                            }

                            SetCurrentSelectBuilding(buildView);

                            // OnSelect is set for every view wired in Update; it collects first
                            // and then raises OnSelectBuilding through OnBuildingSelect.
                            if (_curSelBuilding.OnSelect != null)
                            {
                                _curSelBuilding.OnCollectClick();

                                _curSelBuilding.OnSelect(_curSelBuilding);

                                if (_curSelBuilding.BuildingType == StaticData.BuildingType.IslandClan)
                                {
                                    // Clan and armory buildings also show a localised restriction
                                    // message, with 3 passed as the second argument.
                                    MessagesController.ShowMessage(StaticData.Language.Get("clans_island_level_restriction"), 3);
                                }
                                if (_curSelBuilding.BuildingType == StaticData.BuildingType.IslandArmory)
                                {
                                    MessagesController.ShowMessage(StaticData.Language.Get("battle_island_level_restriction"), 3);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Поиск того, на какое строение кликнули.
    /// </summary>
    /// <returns>Строение, которое выбрано.</returns>
    private MonoBehaviour RayCastBuilding()
    {
        // Classifies the press in the same order as the release handling: barrel, unselect or
        // water, gather button, then the climb of up to three parents.
        RaycastHit hit;
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out hit, 3000))
        {
            if (hit.collider.name.StartsWith("swimBarrel"))
            {
                return hit.collider.GetComponent<GarbageView>();
            }

            if (hit.collider.name == "unselect" || hit.collider.name == "water")
            {
                return _unselect;
            }

            if (hit.collider.name == "btn_gather")
            {
                // если собираем деньги
                var buildObj = hit.collider.transform.parent;
                // A gather hit returns the BuildingView on the button's parent without climbing;
                // with no parent it falls to the final null.
                if (buildObj != null)
                {
                    var buildView = buildObj.GetComponent<BuildingView>();
                    return buildView;
                }
            }
            else
            {
                var obj = hit.collider.transform.parent;
                if (obj != null)
                {
                    var buildView = obj.GetComponentInChildren<BuildingView>();
                    if (buildView == null && obj.parent != null)
                    {
                        obj = obj.parent;
                        buildView = obj.GetComponentInChildren<BuildingView>();
                        if (buildView == null && obj.parent != null)
                        {
                            obj = obj.parent;
                            buildView = obj.GetComponentInChildren<BuildingView>();
                        }
                    }

                    return buildView;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Обновление всех кораблей текущего юзера.
    /// </summary>
    private void UpdateShipsView()
    {
        // DataStorage collections are read below, so nothing runs before loading finishes.
        if (!DataLoader.IsLoaded)
        {
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            // Always fills three slots; with two user ships, slots 0 and 1 get ships and slot 2
            // gets null.
            _ships[i].Setup(i < DataStorage.UserShips.Ships.Count ? DataStorage.UserShips.Ships[i] : null, _shipStorage);
        }

        foreach (var garbage in _garbage)
        {
            // Visibility is recomputed every frame, so a barrel hidden in ProcessTouch stays
            // hidden only while no entry with the same Place and a Timer of 0 exists.
            var place = Helper.Parse(garbage.name);
            garbage.gameObject.SetActive(DataStorage.UserGarbages.Garbages.FirstOrDefault(x => x.Place == place && x.Timer == 0) != null);
        }
    }

    #endregion
}
