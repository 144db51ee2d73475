using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's view: the camera the mission is seen through (the main camera), turned by the
	/// player's drags and zoomed through the held weapon's scope.
	/// </summary>
	public class PlayerCameraController : MonoBehaviour
	{
		/// <summary>
		/// Degrees the view turns for each pixel a finger is dragged.
		/// </summary>
		private const float DEGREES_PER_PIXEL = 0.1f;

		public Camera Camera;

		/// <summary>
		/// The field of view from the hip, kept while the view is zoomed.
		/// </summary>
		private float _hipFov;

		public ViewType View { get; private set; }

		/// <summary>
		/// A drag across turns the view about the vertical, a drag up tilts it up.
		/// </summary>
		public void Turn(Vector2 delta)
		{
			Transform view = Camera.transform;
			view.rotation = Quaternion.AngleAxis(delta.x * DEGREES_PER_PIXEL, Vector3.up) * view.rotation
				* Quaternion.AngleAxis(-delta.y * DEGREES_PER_PIXEL, Vector3.right);
		}

		/// <summary>
		/// Changes to the view with its field of view; the change is told as it starts and as it
		/// finishes.
		/// </summary>
		public void SetView(ViewType view, float zoomingFov)
		{
			if (View == ViewType.FirstPerson)
				_hipFov = Camera.fieldOfView;
			View = view;
			GameMessenger.Get<MessageViewChangeStarted>().Send(view);
			Camera.fieldOfView = view == ViewType.FirstPersonZooming ? zoomingFov : _hipFov;
			GameMessenger.Get<MessageViewChangeFinished>().Send(view);
		}
	}
}
