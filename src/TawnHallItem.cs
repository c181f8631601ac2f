/*
 * Shows one building's entry in the town hall list: its icon, level, upgrade availability, a
 * progress marker and a countdown. Setup finds the user's building of the configured type plus the
 * static models for its current and next level. From these it decides whether an upgrade is
 * possible and whether the town hall level blocks it, then sets the grayscale material, the badges
 * and a reason text. Update runs each frame, re-resolving the model when the level changes and
 * refreshing the progress marker and timer. Update does nothing until Setup has assigned
 * _building.
 */
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;

class TawnHallItem : MonoBehaviour
{
    public BuildingType Building;

    private Image _icon;
    private Image _canUpgrade;
    private Image _process;
    private Image _needTawnhall;
    private Image _panel;
    private Text _level;
    private Text _time;
    private Text _logovo;

    private UserBuilding _building;
    private BuildingModel _model;

    void Awake()
    {
        // Skips the child lookups when the references are already assigned.
        if (_icon != null) return;

        _icon = gameObject.GetChild<Image>("icon");
        _canUpgrade = gameObject.GetChild<Image>("ico_can_build");
        _process =gameObject.GetChild<Image>("ico_process");
        _needTawnhall = gameObject.GetChild<Image>("ico_town_hall");
        _panel =gameObject.GetChild<Image>("panel");
        _level = gameObject.GetChild<Text>("txt_level");
        _time =gameObject.GetChild<Text>("txt_time");
        _logovo = gameObject.GetChild<Text>("txt_logovo");
    }

    public void Setup(Material grayscale)
    {
        _building = DataStorage.UserBuildings.Buildings.Find(x => x.Type == Building);

        _model = DataStorage.Buildings.Values.FirstOrDefault(x => x.Level == _building.Level && x.Type == _building.Type);

        var nextModel = DataStorage.Buildings.Values.FirstOrDefault(x => x.Level == _building.Level + 1 && x.Type == _building.Type);

        // The next-level model is already computed, but with no current-level model the item's
        // visuals are left as they were.
        if (_model == null) return;

        _icon.sprite = ResourcesStorage.GetSprite("GUI/Buildings/" + _model.Sprite);
        _panel.gameObject.SetActive(_model.Level > 0);
        _level.text = _model.Level.ToString();

        // Because && binds tighter than ||, this is true either when an upgrade is already running
        // or when all of these hold: a next level exists, resources or Real cover it, and the
        // number of buildings with a nonzero timer is below Workers. For example, with 2 workers
        // and one building timing, 1 < 2 passes.
        var canResearch = _building.Timer > UnixTimeStamp.TimeStamp ||
                          (nextModel != null && (
                              DataStorage.UserRes.HaveResources(nextModel.WoodCost, nextModel.StoneCost, nextModel.GoldCost) ||
                              nextModel.RealCost <= DataStorage.UserRes.Real) &&
                           DataStorage.UserBuildings.Buildings.Count(x => x.Timer > 0) < DataStorage.UserRes.Workers);

        // Blocked when the next level needs a higher level of the Main building than the user has.
        _needTawnhall.enabled = nextModel != null && nextModel.TawnHallLevel >
                                DataStorage.UserBuildings.Buildings.Find(x => x.Type == BuildingType.Main).Level;

        // The icon is gray when a next level exists but cannot be started, or when the town hall
        // is too low. At max level it keeps its normal material.
        _icon.material = (nextModel != null && !canResearch) || _needTawnhall.enabled ? grayscale : null;

        _canUpgrade.enabled = canResearch && !_needTawnhall.enabled;

        if (_logovo != null)
        {
            // The reason text is chosen in priority order: max level, then town hall level, then
            // resources or workers. An available upgrade clears the text.
            if (nextModel == null)
                _logovo.text = Language.Get("max_building_level");
            else if (_needTawnhall.enabled)
                _logovo.text = Language.Get("not_enought_tawnhall_level");
            else if (!canResearch)
            {
                // Free workers here mean the shortfall comes from resources.
                if(
                    DataStorage.UserBuildings.Buildings.Count(x => x.Timer > 0) < DataStorage.UserRes.Workers)
                _logovo.text = Language.Get("not_enough_resources_buildings");
                else
                    _logovo.text = Language.Get("not_enough_workers");
            }
            else
                _logovo.text = string.Empty;
        }
    }

    void Update()
    {
        if (_building == null) return;

        // Re-resolves the model once the user's building level no longer matches the cached model,
        // such as after an upgrade finishes.
        if (_model == null || _building.Level != _model.Level)
        {
          _model =  DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == _building.Type && x.Level == _building.Level);
        }

        _process.gameObject.SetActive(_building.Timer > UnixTimeStamp.TimeStamp);

        // Once the timer has passed, the text is no longer rewritten and keeps its last value,
        // while the progress marker above is hidden.
        if (_building.Timer >= UnixTimeStamp.TimeStamp)
        {
            _time.text = UnixTimeStamp.GetDottedTimeSpan(_building.Timer);
        }
    }

    public bool IsUpgrading
    {
        get { return _building.Timer > UnixTimeStamp.TimeStamp; }
    }
}
