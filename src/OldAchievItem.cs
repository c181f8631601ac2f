/*
 * Renders one achievement row in one of two ways: from a player's achievement record with its
 * progress and reward state, or from a bare achievement model shown as not started. Awake resolves
 * the child widgets, Setup fills them, and the reward button reports back through OnReward with
 * the record.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using StaticData;

internal class OldAchievItem : MonoBehaviour
{
	private UserData.UserAchiev _achiev;
	private AchievModel         _model;
	
	private Text   _number;
	private Text   _name;
	private Text   _desc;
	private Text   _rewardExp;
	private Text   _rewardSkull;
	private Text   _progressVal;
	private Slider _progress;
	private GameObject _done;
	private GameObject _gray;
	
	private Button _takeReward;

	public Action<UserData.UserAchiev> OnReward;
	
	private void Awake()
	{
		if (_name != null)
			return;
		
		_number = Helper.GetChild<Text>(gameObject, "txt_num");
		_name   = Helper.GetChild<Text>(gameObject, "txt_name");
		_desc   = Helper.GetChild<Text>(gameObject, "txt_desc");
		_rewardExp   = Helper.GetChild<Text>(gameObject, "txt_reward_expa");
		_rewardSkull   = Helper.GetChild<Text>(gameObject, "txt_reward_skull");
		_progressVal    = Helper.GetChild<Text>(gameObject, "txt_progress");
		_progress    = Helper.GetChild<Slider>(gameObject, "pb_progress");
		// The done marker and gray button are kept as GameObjects because they are only shown or
		// hidden.
		_done    = Helper.GetChild<Image>(gameObject, "pic_done").gameObject;
		_gray    = Helper.GetChild<Image>(gameObject, "btn_grey").gameObject;
		_takeReward    = Helper.GetChild<Button>(gameObject, "btn_reward");
	}

	public void OnRewardClick()
	{
		if (OnReward != null)
		{
			// After the model-only Setup the record is null, though that variant also hides the
			// reward button.
			OnReward(_achiev);
		}
	}

	public void Setup(int idx, UserData.UserAchiev achiev)
	{
		_achiev = achiev;
		_model = DataStorage.Achievements[achiev.Achievement];

		_name.text = StaticData.Language.Get(_model.Title);
		_desc.text = StaticData.Language.Get(_model.Description);
		_rewardExp.text = _model.RewardExp.ToString();
		_rewardSkull.text = _model.RewardReal.ToString();
		_progress.maxValue = _model.Value;
		_progress.value = _achiev.Value;
		// The label caps progress at the target, e.g. a value of 12 against a target of 10 shows
		// "10/10".
		int min = Math.Min(_achiev.Value, _model.Value);
		_progressVal.text = min + "/" + _model.Value;
		
		_number.text = idx + ".";

		_done.SetActive(achiev.Done);
		// Exactly one state shows: the done marker once rewarded, the gray button while below
		// target, or the reward button when the target is reached but not yet claimed, e.g. value
		// 10 of 10 and not done.
		_gray.SetActive(!achiev.Done && _achiev.Value < _model.Value);
		
		_takeReward.gameObject.SetActive(!achiev.Done && _achiev.Value >= _model.Value);
	}
	
	public void Setup(int idx, AchievModel achiev)
	{
		_achiev = null;
		_model = achiev;
		
		_number.text = idx + ".";
		_name.text = StaticData.Language.Get(_model.Title);
		_desc.text = StaticData.Language.Get(_model.Description);
		_rewardExp.text = _model.RewardExp.ToString();
		_rewardSkull.text = _model.RewardReal.ToString();
		_progress.maxValue = _model.Value;
		_progress.value = 0;
		_progressVal.text = "0/" + _model.Value;
		_done.SetActive(false);
		_gray.SetActive(true);
		_takeReward.gameObject.SetActive(false);
	}
}
