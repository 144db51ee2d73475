using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Builds UI elements and keeps removed ones for reuse: an element removed with a prefab path
	/// waits under the manager until one from the same path is asked for. It lives on the boot
	/// object, so it is gone while the game restarts.
	/// </summary>
	public class UIElementManager : MonoBehaviour
	{
		private readonly Dictionary<string, List<UIElement>> _cache = new Dictionary<string, List<UIElement>>();

		public static UIElementManager instance { get; private set; }

		private void Awake()
		{
			instance = this;
		}

		private void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}

		/// <summary>
		/// A cached element from the path, else a new one from the prefab there; the prefab's own
		/// element, or one added to it.
		/// </summary>
		public T CreateElement<T>(string path) where T : UIElement
		{
			List<UIElement> cached;
			if (_cache.TryGetValue(path, out cached))
			{
				cached.RemoveAll(e => e == null);
				UIElement found = cached.Find(e => e is T);
				if (found != null)
				{
					cached.Remove(found);
					return (T)found;
				}
			}
			return Wrap<T>(Utils.LoadAndInstantiate(path));
		}

		public T CreateElement<T>(GameObject prefab) where T : UIElement
		{
			return Wrap<T>(Utils.Instantiate(prefab));
		}

		/// <summary>
		/// Keeps the element for its path when it is cached, else destroys it.
		/// </summary>
		public void RemoveElement(UIElement element)
		{
			if (!element.IsCached() || string.IsNullOrEmpty(element.prefabPath))
			{
				Destroy(element.gameObject);
				return;
			}
			List<UIElement> cached;
			if (!_cache.TryGetValue(element.prefabPath, out cached))
			{
				cached = new List<UIElement>();
				_cache.Add(element.prefabPath, cached);
			}
			element.gameObject.PlaceUnder(transform);
			cached.Add(element);
		}

		/// <summary>
		/// Destroys the elements kept for reuse; with destroyImmediately they go at once, else at
		/// the frame's end.
		/// </summary>
		public void ClearCache(bool destroyImmediately)
		{
			foreach (List<UIElement> cached in _cache.Values)
			{
				foreach (UIElement element in cached)
				{
					if (element == null)
						continue;
					if (destroyImmediately)
						DestroyImmediate(element.gameObject);
					else
						Destroy(element.gameObject);
				}
			}
			_cache.Clear();
		}

		private static T Wrap<T>(GameObject go) where T : UIElement
		{
			T element = go.GetComponent<T>();
			return element != null ? element : go.AddComponent<T>();
		}
	}
}
