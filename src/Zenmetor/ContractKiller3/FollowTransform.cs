using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Keeps the object over a target of a 3D scene, as the target's camera sees it: each frame
	/// the object takes the target's viewport point. With no target it stays where it is.
	/// </summary>
	public class FollowTransform : MonoBehaviour
	{
		public Transform target;
		public Camera targetCamera;

		public void Reset()
		{
			target = null;
			targetCamera = null;
		}

		private void LateUpdate()
		{
			if (target == null || targetCamera == null)
				return;
			Vector3 viewport = targetCamera.WorldToViewportPoint(target.position);
			transform.localPosition = UIUtil.ViewportPointToScreenPoint(viewport);
		}
	}
}
