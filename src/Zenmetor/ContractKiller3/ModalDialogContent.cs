using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The body of a dialog that ModalDialog opens. Init shows it, growing from a smaller scale
	/// unless the dialog turns that off; Destroy closes the dialog with its frame,
	/// after DestroyContent.
	/// </summary>
	public class ModalDialogContent : MonoBehaviour
	{
		private const float OPEN_SCALE = 0.8f;
		private const float OPEN_DURATION = 0.2f;

		public virtual void Init()
		{
			if (IsScaleAnimationEnabled())
			{
				transform.localScale = Vector3.one * OPEN_SCALE;
				TweenScale.Begin(gameObject, OPEN_DURATION, Vector3.one).ignoreTimeScale = true;
			}
		}

		public virtual bool IsScaleAnimationEnabled()
		{
			return true;
		}

		/// <summary>
		/// Called as the dialog closes, before it is destroyed.
		/// </summary>
		public virtual void DestroyContent()
		{
		}

		public void Destroy()
		{
			DestroyContent();
			ModalDialog frame = NGUITools.FindInParents<ModalDialog>(gameObject);
			Destroy(frame != null ? frame.gameObject : gameObject);
		}
	}
}
