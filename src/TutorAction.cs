/// <summary>
/// Base tutorial step: runs once, updates each frame, and finishes immediately unless overridden.
/// </summary>
internal class TutorAction
{
	public bool Pause;

	public virtual void DoUpdate()
	{
	}

	public virtual void DoStart()
	{
	}

	public virtual bool IsFinished()
	{
		return true;
	}
}
