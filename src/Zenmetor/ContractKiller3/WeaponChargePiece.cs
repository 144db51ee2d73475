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

		public void SetWidth(int width)
		{
			// The widest original size is kept on the first call so later calls scale from it
			// rather than compounding. Integer division truncates the result.
			if (_maxWidth == 0)
			{
				_maxWidth = Mathf.Max(Marked.width, Unmarked.width);
			}

			Marked.width = Marked.width * width / _maxWidth;
			Unmarked.width = Unmarked.width * width / _maxWidth;
		}
	}
}
