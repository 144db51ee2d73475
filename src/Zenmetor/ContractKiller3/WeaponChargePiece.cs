using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Dot for the weapon charge bar whose two images scale proportionally to a target width.
	/// </summary>
	public class WeaponChargePiece : ProgressDot<UIWidget>
	{
		private int _maxWidth;
		private int _markedWidth;
		private int _unmarkedWidth;

		public void SetWidth(int width)
		{
			// The original sizes and the widest of them are kept on the first call so later calls
			// scale from them rather than compounding. Integer division truncates the result.
			if (_maxWidth == 0)
			{
				_markedWidth = Marked.width;
				_unmarkedWidth = Unmarked.width;
				_maxWidth = Mathf.Max(Marked.width, Unmarked.width);
			}

			Marked.width = _markedWidth * width / _maxWidth;
			Unmarked.width = _unmarkedWidth * width / _maxWidth;
		}
	}
}
