/// <summary>
/// An action's life, in order: it starts, then either finishes or is terminated.
/// </summary>
public enum ActionState
{
	NotStarted,
	Started,
	Finished,
	Terminated,
}
