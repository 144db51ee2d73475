using System.Collections.Generic;
using UnityEngine;

namespace NGUIControlsLibrary
{
	/// <summary>
	/// A row of dots made from the dot prefab, Offset apart and centred on the control; the dots up
	/// to the marked index show as marked.
	/// </summary>
	public class ProgressDotsControl : MonoBehaviour
	{
		public string DotPrefabPath;
		public float Offset;

		private readonly List<ProgressDot> _dots = new List<ProgressDot>();

		public IEnumerable<ProgressDot> Dots
		{
			get { return _dots; }
		}

		public void Create(int count)
		{
			foreach (var dot in _dots)
			{
				Destroy(dot.gameObject);
			}
			_dots.Clear();

			for (int i = 0; i < count; i++)
			{
				var dot = Utils.LoadAndInstantiate(DotPrefabPath).GetComponent<ProgressDot>();
				dot.transform.SetParent(transform, false);
				dot.transform.localPosition = Vector3.right * Offset * (i - (count - 1) * 0.5f);
				_dots.Add(dot);
			}
			Mark(-1);
		}

		/// <summary>
		/// Marks the dots from the first to index; -1 marks none.
		/// </summary>
		public void Mark(int index)
		{
			for (int i = 0; i < _dots.Count; i++)
			{
				_dots[i].SetMarked(i <= index);
			}
		}

		/// <summary>
		/// Marks the dots up to the one nearest the progress (0 the first, 1 the last).
		/// </summary>
		public void UpdateForProgress(float progress)
		{
			Mark(Mathf.RoundToInt(Mathf.Clamp01(progress) * (_dots.Count - 1)));
		}
	}
}
