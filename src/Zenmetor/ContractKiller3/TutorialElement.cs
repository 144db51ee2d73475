using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A UI element that the tutorial points at: its sprite, and the widget that outlines it (the
	/// sprite itself when none is set).
	/// </summary>
	public class TutorialElement : MonoBehaviour
	{
		public UIWidget sprite;
		public UIWidget spriteRect;

		/// <summary>
		/// Whether the tutorial lets the element show.
		/// </summary>
		public bool Visible = true;

		public UIWidget GetSprite()
		{
			return sprite;
		}

		public UIWidget GetSpriteRect()
		{
			return spriteRect != null ? spriteRect : sprite;
		}
	}
}
