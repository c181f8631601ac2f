/*
 * Fills a scrollable list of ship items whenever the screen is shown. The user's ships come first
 * and, when the show tag is "port", every ship in DataStorage.Ships follows them. Items are made
 * on demand from a sample child, reused on later shows, and hidden when surplus. Picking an item
 * either runs CmdAdventureStart or switches to a "start_pvp" screen with the ship's ID.
 */
using System.Linq;
using UnityEngine;

class ChoiceShip : GuiScreen
{
    private GameObject _shipSample;

    private readonly System.Collections.Generic.List<ShipItem> _ships = new System.Collections.Generic.List<ShipItem>();

    public ChoiceShip()
    {
    }

    protected override void OnStart()
    {
        base.OnStart();
        _shipSample = GetChild<ShipItem>("item").gameObject;
    }

    /// <summary>
    /// Adds at most one item per call, so indices must arrive in order; with 3 pooled items, idx 3
    /// adds a fourth.
    /// </summary>
    private void CheckItemsLimit(int idx)
    {
        if (idx >= _ships.Count)
        {
            var shipItem = Helper.Clone<ShipItem>(_shipSample, null);
            // Subscribed once at creation, since items are reused rather than recreated on each
            // show.
            shipItem.OnStart += OnStart;
            _ships.Add(shipItem);
        }
    }

    private void OnStart(ShipItem shipItem)
    {
        if (_showTag == "adventure")
        {
            new CmdAdventureStart(shipItem.Ship, BattleScreensManager.AdventureId)
                .DoIt();
        }
        else
        {
            _manager.SwitchScreen("start_pvp  " + shipItem.Ship.ID, null, null);
        }
    }

    private GameObject _lastItem = null;

    public override void OnShow()
    {
        base.OnShow();
        var cameraMain = Camera.main.GetComponent<CameraIsland>();
        cameraMain.DragEnabled = false;
        Camera.main.farClipPlane = 2;

        _shipSample.SetActive(true);
        int idx = 0;
        foreach (var shipModel in DataStorage.UserShips.Ships)
        {
            CheckItemsLimit(idx);
            _ships[idx].gameObject.SetActive(true);
            _ships[idx].Setup(shipModel);
            _lastItem = _ships[idx].gameObject;
            ++idx;
        }

        if (_showTag == "port")
        {
            var ships = DataStorage.Ships.Values.ToList();
            // The subtraction comparer orders ships by ascending GoldCost, so a cost of 100 comes
            // before 250.
            ships.Sort((x, y) => x.GoldCost - y.GoldCost);

            foreach (var shipModel in ships)
            {
                CheckItemsLimit(idx);
                _ships[idx].gameObject.SetActive(true);
                _ships[idx].Setup(shipModel);
                _lastItem = _ships[idx].gameObject;
                ++idx;
            }
        }

        _shipSample.SetActive(false);

        // Hides items left over from a longer earlier show; with 5 pooled and 3 filled, indices 3
        // and 4 are hidden.
        for (int i = idx; i < _ships.Count; ++i)
            _ships[i].gameObject.SetActive(false);
    }

    private void Update()
    {
        Helper.ResizeScrollerContext(_lastItem, true);
    }
}
