/*
 * Fills a ship repair popup. Show binds a ship, loads its sprite and greys the art while the
 * ship's timer lies in the future. Update then refreshes, each frame, the remaining time and a
 * price that shrinks as the timer runs down; before Show it does nothing.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;

internal class ShipRepairPopup : MonoBehaviour
{
    private Image _icon;
    private Text _price;
    private Text _time;
    private Image _fon;
    private Image _island;
    private UserShip _ship;
    private ShipExp _exp;

    private void Awake()
    {
        // Guard so the child lookups run only once.
        if (_icon != null) return;
        _icon = Helper.GetChild<Image>(gameObject, "ship");
        _price = Helper.GetChild<Text>(gameObject, "txt_val");
        _time = Helper.GetChild<Text>(gameObject, "txt_repair_time");
        _fon = Helper.GetChild<Image>(gameObject, "fon");
        _island = Helper.GetChild<Image>(gameObject, "island");
    }

    public void Show(UserShip ship, Material grayscale)
    {
        _ship = ship;
        _exp = _ship.GetExp();
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Ships/" + _ship.GetPrefub());
        // The grey material is chosen once, in Show; Update does not switch it back when the timer
        // expires.
        _island.material = ship.Timer > UnixTimeStamp.TimeStamp ? grayscale : null;
        _fon.material = ship.Timer > UnixTimeStamp.TimeStamp ? grayscale : null;
        _icon.material = ship.Timer > UnixTimeStamp.TimeStamp ? grayscale : null;
    }

    private void Update()
    {
        if (_ship == null) return;
        _time.text = UnixTimeStamp.GetDottedTimeSpan(_ship.Timer);
        // Price is 1 plus the remaining time's share of the full repair cost; e.g. 300 s left of a
        // 600 s repair costing 10 gives 1 + round(300*10/600) = 6, and the floor of 1 keeps the
        // price above zero while time remains.
        int cost = 1 + Mathf.RoundToInt(((_ship.Timer - UnixTimeStamp.TimeStamp)*_exp.RepairCost)/(float)_exp.RepairTime);
        _price.text = cost.ToString();
    }
}
