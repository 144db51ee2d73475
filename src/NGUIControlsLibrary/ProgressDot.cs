using UnityEngine;

namespace NGUIControlsLibrary
{
	/// <summary>
	/// One dot of a ProgressDotsControl: shows its Marked part when marked, its Unmarked part
	/// otherwise.
	/// </summary>
	public abstract class ProgressDot : MonoBehaviour
	{
		public abstract void SetMarked(bool marked);
	}

	public class ProgressDot<T> : ProgressDot where T : Component
	{
		public T Marked;
		public T Unmarked;

		public override void SetMarked(bool marked)
		{
			Marked.gameObject.SetActive(marked);
			Unmarked.gameObject.SetActive(!marked);
		}
	}
}
