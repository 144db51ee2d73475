// Part of the Unity engine stand-in: renderers, colliders and cameras (state only, nothing is drawn).
using System;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = { new Material((Shader)null) { name = "Default-Material" } };
		bool instanced;

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return shared.FirstOrDefault(); } set { sharedMaterials = new[] { value }.Concat(shared.Skip(1)).ToArray(); } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }
		public Material material { get { return materials.FirstOrDefault(); } set { sharedMaterial = value; instanced = true; } }

		// Reading material(s) gives this renderer its own copies, once, as Unity does.
		public Material[] materials
		{
			get
			{
				if (!instanced) shared = Array.ConvertAll(shared, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
				instanced = true;
				return (Material[])shared.Clone();
			}
			set
			{
				sharedMaterials = value;
				instanced = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	// A point in the world goes to the screen through the camera's perspective view (z: its depth
	// along the view); the rest takes screen and world coordinates as one space, and the viewport
	// as the screen scaled to 0..1.
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public static Camera main => allCameras.FirstOrDefault(c => c.tag == "MainCamera");
		public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float pixels = Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360) / v.z;
			return new Vector3(Screen.width / 2f + v.x * pixels, Screen.height / 2f + v.y * pixels, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) => p;
		public Vector3 WorldToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
	}
}
