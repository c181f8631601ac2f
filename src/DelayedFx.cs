/// <summary>
/// Plain data record holding a name string plus float lifetime and delay values.
/// </summary>
internal class DelayedFx
{
	public string FxName;
	public float Lifetime;
	public float Delay;
}
