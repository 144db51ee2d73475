using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A thrown projectile (a grenade, a rocket): it flies straight at its speed and reaches its
	/// destination at the first collider in its way, or is removed when its time to live runs out.
	/// </summary>
	public class ThrowableObject : MonoBehaviour
	{
		public event Action<ThrowableObject> ReachedDestinationEvent;

		private Vector3 _velocity;
		private Collider _ignoredCollider;
		private float _timeToLive;
		private bool _flying;

		/// <summary>
		/// A projectile made from the prefab at the path.
		/// </summary>
		public static ThrowableObject Create(string prefabPath)
		{
			var go = Utils.LoadAndInstantiate(prefabPath);
			var throwable = go.GetComponent<ThrowableObject>();
			return throwable != null ? throwable : go.AddComponent<ThrowableObject>();
		}

		public void AttachTo(Transform parent, Vector3 localPosition, Quaternion localRotation)
		{
			transform.parent = parent;
			transform.localPosition = localPosition;
			transform.localRotation = localRotation;
		}

		/// <summary>
		/// Leaves the parent where it stands in the world.
		/// </summary>
		public void Detach()
		{
			transform.SetParent(null, true);
		}

		public void Throw(Vector3 direction, Collider ignoredCollider, float speed, float timeToLive)
		{
			_velocity = direction.normalized * speed;
			_ignoredCollider = ignoredCollider;
			_timeToLive = timeToLive;
			_flying = true;
		}

		private void Update()
		{
			if (!_flying)
				return;

			_timeToLive -= Time.deltaTime;
			float step = _velocity.magnitude * Time.deltaTime;
			RaycastHit hit;
			if (step > 0 && Physics.Raycast(transform.position, _velocity, out hit, step) && hit.collider != _ignoredCollider)
			{
				transform.position = hit.point;
				_flying = false;
				if (ReachedDestinationEvent != null)
					ReachedDestinationEvent(this);
				Destroy(gameObject);
				return;
			}

			transform.position += _velocity * Time.deltaTime;
			if (_timeToLive <= 0)
			{
				_flying = false;
				Destroy(gameObject);
			}
		}
	}
}
