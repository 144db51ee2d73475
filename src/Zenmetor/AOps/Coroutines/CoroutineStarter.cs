using System.Collections;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.AOps.Coroutines
{
	/// <summary>
	/// Runs coroutines for plain C# owners on a hidden engine object of its own, kept across level
	/// loads and made again if it has been destroyed.
	/// </summary>
	public class CoroutineStarter : ICoroutineRunner
	{
		private CoroutineHost _host;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (_host == null)
			{
				var go = new GameObject("CoroutineStarter");
				Object.DontDestroyOnLoad(go);
				_host = go.AddComponent<CoroutineHost>();
			}
			return _host.StartCoroutine(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (_host != null)
				_host.StopCoroutine(routine);
		}

		public void StopAllCoroutines()
		{
			if (_host != null)
				_host.StopAllCoroutines();
		}

		private class CoroutineHost : MonoBehaviour
		{
		}
	}
}
