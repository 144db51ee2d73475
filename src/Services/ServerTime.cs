using System;

namespace Services
{
	/// <summary>
	/// The server's time: the local clock moved by how far it was from the server's at the last
	/// sync.
	/// </summary>
	public class ServerTime : Service
	{
		private TimeSpan _offset;

		public DateTime UtcNow
		{
			get { return DateTime.UtcNow + _offset; }
		}

		/// <summary>
		/// The server's time as last synced, also while the sync is no longer taken as valid.
		/// </summary>
		public DateTime ApproximatelyUtcNow
		{
			get { return UtcNow; }
		}

		public void Sync(DateTime serverUtcNow)
		{
			_offset = serverUtcNow - DateTime.UtcNow;
		}
	}
}
