/// <summary>
/// Takes the reward of a reached achievement: its crystals and experience, and marks it done.
/// </summary>
internal class CmdAchievReward : NetCommand
{
    private readonly UserData.UserAchiev _achiev;
    private readonly AchievModel _model;

    public CmdAchievReward(UserData.UserAchiev achiev)
    {
        _achiev = achiev;
        // The static row is found by the achievement's id, and both DoIt and Undo take its reward
        // amounts from it.
        _model = DataStorage.Achievements[achiev.Achievement];
    }

    public override string GetUrl()
    {
        return "user/achievements/reward/" + _achiev.Achievement;
    }

    /// <summary>
    /// The reward is applied locally before the base DoIt runs.
    /// </summary>
    public override void DoIt()
    {
        _achiev.Done = true;
        DataStorage.UserRes.Real += _model.RewardReal;
        DataStorage.UserInfo.Experience += _model.RewardExp;
        base.DoIt();
    }

    /// <summary>
    /// Reverses each change DoIt made: a reward of 5 crystals adds 5 there and takes 5 back here.
    /// </summary>
    public override void Undo()
    {
        _achiev.Done = false;
        DataStorage.UserRes.Real -= _model.RewardReal;
        DataStorage.UserInfo.Experience -= _model.RewardExp;
        base.Undo();
    }
}
