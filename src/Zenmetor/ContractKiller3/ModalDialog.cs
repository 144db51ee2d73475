using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The frame of an open dialog in the modal layer. Each new frame's panel is drawn above the
	/// frames opened before it; a frame leaves the stack when it is destroyed. The layer (a UI root
	/// with the overlay camera) is made with the first dialog and goes with the level.
	/// </summary>
	public class ModalDialog : MonoBehaviour
	{
		private const string LAYER_NAME = "Overlay";
		private const int DEPTH_STEP = 10;

		private static readonly List<ModalDialog> _stack = new List<ModalDialog>();
		private static GameObject _layer;

		/// <summary>
		/// Opens the dialog prefab at the path in a new frame on top of the stack.
		/// </summary>
		public static ModalDialogContent CreateFrom(string prefabPath)
		{
			GameObject content = Utils.LoadAndInstantiate(prefabPath);
			GameObject frame = new GameObject("ModalDialog");
			frame.PlaceUnderAndApplyLayer(GetLayer().transform);
			frame.AddComponent<UIPanel>().depth = _stack.Count == 0 ? DEPTH_STEP : _stack[_stack.Count - 1].GetComponent<UIPanel>().depth + DEPTH_STEP;
			_stack.Add(frame.AddComponent<ModalDialog>());
			content.PlaceUnderAndApplyLayer(frame.transform);
			return content.GetComponent<ModalDialogContent>();
		}

		private static GameObject GetLayer()
		{
			if (_layer == null)
			{
				_layer = new GameObject("ModalDialogs");
				_layer.layer = LayerMask.NameToLayer(LAYER_NAME);
				_layer.AddComponent<UIRoot>();
				_layer.AddComponent<Camera>();
				_layer.AddComponent<UICamera>();
			}
			return _layer;
		}

		private void OnDestroy()
		{
			_stack.Remove(this);
		}
	}
}
