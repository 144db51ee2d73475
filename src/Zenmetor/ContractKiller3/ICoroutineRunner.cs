using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Something that runs coroutines: a MonoBehaviour, or a CoroutineStarter for plain owners.
	/// </summary>
	public interface ICoroutineRunner
	{
		Coroutine StartCoroutine(IEnumerator routine);
		void StopAllCoroutines();
	}
}
