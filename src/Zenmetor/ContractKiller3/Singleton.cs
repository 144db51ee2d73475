using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The debug menu's object, kept across scenes while it is there; null when there is none.
	/// </summary>
	public class Singleton : MonoBehaviour
	{
		private static Singleton _instance;

		public static Singleton Instance
		{
			get { return _instance; }
		}

		private void Awake()
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
