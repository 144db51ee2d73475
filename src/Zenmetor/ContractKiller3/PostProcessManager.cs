using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The level's post-processing: the cameras whose image it works on.
	/// </summary>
	public class PostProcessManager : MonoBehaviour
	{
		private readonly List<Camera> _cameras = new List<Camera>();

		public IList<Camera> Cameras
		{
			get { return _cameras.AsReadOnly(); }
		}

		/// <summary>
		/// A camera is attached once, however often it is asked.
		/// </summary>
		public void AttachCameraToPostProcess(Camera camera)
		{
			if (!_cameras.Contains(camera))
				_cameras.Add(camera);
		}
	}
}
