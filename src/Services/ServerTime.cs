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

		public void Sync(DateTime serverUtcNow)
		{
			_offset = serverUtcNow - DateTime.UtcNow;
		}
	}
}
