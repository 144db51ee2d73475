namespace Services
{
	/// <summary>
	/// A periodic timer ticked by PlayTime in whole milliseconds; Elapsed is raised once for each
	/// full period that has passed.
	/// </summary>
	public class Timer
	{
		private readonly float _periodMs;
		private float _elapsedMs;

		public event System.Action Elapsed;

		public Timer(float periodMs)
		{
			_periodMs = periodMs;
		}

		public void Tick(int ms)
		{
			_elapsedMs += ms;
			while (_periodMs > 0 && _elapsedMs >= _periodMs)
			{
				_elapsedMs -= _periodMs;
				LangUtils.InvokeEvent(Elapsed);
			}
		}
	}
}
