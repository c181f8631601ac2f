/*
 * Binds one objective row of a Unity UI list to an ObjectivesModel. Awake looks up the child
 * widgets by name and wires the reward and delete buttons to the OnReward and OnReset callbacks.
 * Setup then fills the row from a model, where the objective counts as done once Current reaches
 * Value. The buttons pass whatever model Setup stored last, so a click before Setup passes null.
 */
using System;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
internal class AchievItem : MonoBehaviour
{
    private ObjectivesModel _model;
    private Image _skull0, _skull1, _skull2;
    private Image _bkgDone;
    private Slider _progress;
    private Text _curVal;
    private Image _rewardIcon;
    private Text _rewardVal;
    private Text _desc, _descAva;
    private Image _descNode, _descAvaNode;
    private Image _avatar;
    private Button _reward, _reset;

    /// <summary>
    /// Both callbacks receive the model from the latest Setup, because the listeners read the field
    /// at click time; reusing the row for another model needs no rewiring.
    /// </summary>
    public Action<ObjectivesModel> OnReward;
    public Action<ObjectivesModel> OnReset;

    /// <summary>
    /// Returns early once the children are bound, so the lookups and button listeners are not added
    /// a second time.
    /// </summary>
    private void Awake()
    {
        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (_skull0 != null)
            return;
        // ReSharper disable once PossibleNullReferenceException
        _skull0 = Helper.GetChild<Image>(gameObject, "skull0");
        _skull1 = Helper.GetChild<Image>(gameObject, "skull1");
        _skull2 = Helper.GetChild<Image>(gameObject, "skull2");
        _bkgDone = Helper.GetChild<Image>(gameObject, "bkg_done");
        _progress = Helper.GetChild<Slider>(gameObject, "progress");
        _curVal = Helper.GetChild<Text>(gameObject, "txt_achiev_count");
        _rewardIcon = Helper.GetChild<Image>(gameObject, "ico_reward");
        _rewardVal = Helper.GetChild<Text>(gameObject, "txt_reward");
        _desc = Helper.GetChild<Text>(gameObject, "txt_desc");
        _descAva = Helper.GetChild<Text>(gameObject, "txt_avatar_desc");
        _descNode = Helper.GetChild<Image>(gameObject, "desc");
        _descAvaNode = Helper.GetChild<Image>(gameObject, "desc_avatar");
        _reward = Helper.GetChild<Button>(gameObject, "btn_reward");
        _reset = Helper.GetChild<Button>(gameObject, "btn_delete");

        _avatar = Helper.GetChild<Image>(gameObject, "avatar");

        _reward.onClick.AddListener(() =>
        {
            if (OnReward != null)
                OnReward(_model);
        });

        _reset.onClick.AddListener(() =>
        {
            if (OnReset != null)
                OnReset(_model);
        });
    }

    public void Setup(ObjectivesModel m)
    {
        _model = m;
        // Done means Current >= Value: the reward button and done background show then. Before
        // that the description node shows instead, using the avatar variant when Avatar is
        // nonzero.
        _reward.gameObject.SetActive(_model.Current >= _model.Value);
        _descNode.gameObject.SetActive(_model.Current < _model.Value && _model.Avatar == 0);
        _descAvaNode.gameObject.SetActive(_model.Current < _model.Value && _model.Avatar > 0);
        _bkgDone.enabled = _model.Current >= _model.Value;

        // Clamps the count to the target, so Current 12 of Value 10 shows "10/10" and a full
        // slider.
        var cur = Math.Min(_model.Current, _model.Value);
        // ReSharper disable once PossibleNullReferenceException
        _curVal.text = cur + "/" + _model.Value;
        _rewardVal.text = _model.RewardValue.ToString();
        // While unfinished, Stars Second, Third and Fourth light skull0, skull1 and skull2; once
        // done, each rank lights the skull one lower, with First lighting skull0. At most one
        // skull is lit: Stars Second shows skull0 while running and skull1 when done, and other
        // combinations show none.
        _skull0.enabled = (_model.Stars == AdvStars.Second && _model.Current < _model.Value) ||
                          (_model.Stars == AdvStars.First && !(_model.Current < _model.Value));
        _skull1.enabled = (_model.Stars == AdvStars.Third && _model.Current < _model.Value) ||
                          (_model.Stars == AdvStars.Second && !(_model.Current < _model.Value));
        _skull2.enabled = (_model.Stars == AdvStars.Fourth && _model.Current < _model.Value) ||
                          (_model.Stars == AdvStars.Third && !(_model.Current < _model.Value));

        switch (_model.RewardType)
        {
            case RewardType.Wood:
                _rewardIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/wood");
                break;
            case RewardType.Stone:
                _rewardIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/stone");
                break;
            case RewardType.Gold:
                _rewardIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/gold");
                break;
            case RewardType.Real:
                _rewardIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/skull");
                break;
            // For equipment, RewardValue is a key into DataStorage.Equip rather than an amount, so
            // the count text is replaced with 1. Reward types without a case keep the previous
            // sprite.
            case RewardType.Equip:
                var equip = DataStorage.Equip[_model.RewardValue];
                _rewardIcon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + equip.Icon);
                _rewardVal.text = "1";
                break;
        }

        _progress.maxValue = _model.Value;
        _progress.value = cur;

        if (_model.Avatar == 0)
            _desc.text = Language.Get("ObjectivesType" + _model.Type);
        else
        {
            // ReSharper disable once PossibleNullReferenceException
            _descAva.text = Language.Get("ObjectivesType" + _model.Type);

            string ico;
            // Kill objectives match the avatar against units, and all other types against
            // supports; with no match the path ends at the folder name.
            if (_model.Type == ObjectivesType.Kill)
            {
                var unit = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == _model.Avatar);
                ico = "UnitsPortraits/" + (unit != null ? unit.Prefub : string.Empty);
            }
            else
            {
                var item = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == _model.Avatar);
                ico = "Supports/" + (item != null ? item.Icon : string.Empty);
            }

            _avatar.sprite = ResourcesStorage.GetSprite("GUI/" + ico);
        }

        // The delete button shows only while the stored ObjectivesReset value is below
        // UnixTimeStamp.TimeStamp.
        _reset.gameObject.SetActive(DataStorage.UserProgress.ObjectivesReset < UnixTimeStamp.TimeStamp);
    }
}
