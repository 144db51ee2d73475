/*
 * Base for HUD plates that follow a point in the world. Each LateUpdate, a subclass supplies the
 * world position, and the plate is moved to its projected spot on the plates UI camera. The plate
 * is then scaled by camera distance and by the player camera's field of view, using tuning values
 * read once in Awake from the reference data. A null position or an invisible point gives zero
 * scale, and subclasses get the visibility through OnLateUpdate.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public abstract class WorldPlate : MonoBehaviour
	{
		private float _minDistance;
		private float _maxDistance;
		private float _minDistanceMultiplyer;
		private float _maxDistanceMultiplyer;
		private float _minFov;
		private float _maxFov;
		private float _minFovMultiplyer;
		private float _maxFovMultiplyer;


		protected abstract Vector3? GetWorldPosition();

		protected virtual void OnLateUpdate(bool visible)
		{
		}


		protected virtual void Awake()
		{
			_minDistance = RefUtils.GetFloat(Env.play.reference, "unit_plate_min_distance");
			_maxDistance = RefUtils.GetFloat(Env.play.reference, "unit_plate_max_distance");
			_minDistanceMultiplyer = RefUtils.GetFloat(Env.play.reference, "unit_plate_min_distance_multiplyer");
			_maxDistanceMultiplyer = RefUtils.GetFloat(Env.play.reference, "unit_plate_max_distance_multiplyer");
			_minFov = RefUtils.GetFloat(Env.play.reference, "unit_plate_min_fov");
			_maxFov = RefUtils.GetFloat(Env.play.reference, "unit_plate_max_fov");
			_minFovMultiplyer = RefUtils.GetFloat(Env.play.reference, "unit_plate_min_fov_multiplyer");
			_maxFovMultiplyer = RefUtils.GetFloat(Env.play.reference, "unit_plate_max_fov_multiplyer");
		}

		protected virtual void LateUpdate()
		{
			var camera = HUDController.PlatesUICamera;
			var worldPos = GetWorldPosition();
			bool visible = false;
			if (worldPos != null)
			{
				// Retrieve the final screen position for the plate
				float dist;
				var screenPos = Utils.TransformCoordFromMainCameraSpace(camera, worldPos.Value, out dist, out visible);

				var fov = GameplayController.PlayerController.PlayerCameraController.Camera.fieldOfView;

				transform.position = screenPos;
				var scale = visible ? GetScale(dist, fov) : 0;
				transform.localScale = scale * Vector3.one;
			}
			else
			{
				transform.localScale = Vector3.zero;
			}

			OnLateUpdate(visible);
		}

		private void OnDestroy()
		{
		}


		public virtual void Init()
		{
			gameObject.SetActive(true);
		}

		public virtual void Reset()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Multiplies two factors, one from distance and one from field of view. Mathf.Lerp clamps
		/// its t to 0..1, so values outside the min..max range use the end multipliers. Example: a
		/// distance range of 10..30 with multipliers 1..0.5 at distance 20 gives percent 0.5 and a
		/// factor of 0.75; a fov factor of 1 then leaves the scale at 0.75.
		/// </summary>
		private float GetScale(float distance, float fov)
		{
			var scale = 1f;

			var distancePercent = NormalizeValue(_minDistance, _maxDistance, distance);
			scale *= Mathf.Lerp(_minDistanceMultiplyer, _maxDistanceMultiplyer, distancePercent);

			var fovPercent = NormalizeValue(_minFov, _maxFov, fov);
			scale *= Mathf.Lerp(_minFovMultiplyer, _maxFovMultiplyer, fovPercent);

			return scale;
		}

		/// <summary>
		/// Maps val to its fraction of the min..max span without clamping; min and max must differ.
		/// </summary>
		private static float NormalizeValue(float min, float max, float val)
		{
			return (val - min) / (max - min);
		}
	}
}
