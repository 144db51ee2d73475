namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class BitwiseUtils
	{
		/// <summary>
		/// Packs two 16-bit shorts into one 32-bit int
		/// </summary>
		public static int PackTwoShorts(short first, short second)
		{
			// first is masked so its sign bits cannot overwrite second. For example, first -1 and
			// second 2 give 0x0002FFFF.
			return (second << 16) | (first & 0xffff);
		}

		/// <summary>
		/// Get the first short from a 32-bit int that is assumedly packed with two shorts
		/// </summary>
		/// <param name="x">int</param>
		/// <returns>short</returns>
		public static short GetFirstShort(int x)
		{
			return unchecked((short)(x & 0xffff));
		}

		/// <summary>
		/// Get the second short from a 32-bit int that is assumedly packed with two shorts
		/// </summary>
		/// <param name="x">int</param>
		/// <returns>short</returns>
		public static short GetSecondShort(int x)
		{
			// The arithmetic shift keeps the sign. 0x0002FFFF gives 2 here, and GetFirstShort
			// gives -1.
			return (short)(x >> 16);
		}
	}
}
