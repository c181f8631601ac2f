/// <summary>
/// The read-only cooldown, telegraph, range, icon and count values that any battle action exposes.
/// </summary>
public interface IBattleAction {
	float GetNormalizedCooldown ();
	StaticData.TelegraphType TelegraphType { get; }
	string TelegraphPrefab { get; }
	float TelegraphAngle { get; }
	float TelegraphSize { get; }
	float AoeRange { get; }
	float RangeMin { get; }
	float RangeMax { get; }
	string Icon { get; }
	int Count { get; }
}
