namespace Zenmetor.SoundManager
{
	/// <summary>
	/// The kinds of sound that can be paused apart.
	/// </summary>
	public enum AudioType
	{
		MUSIC,
	}
}
