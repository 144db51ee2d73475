// Part of the Unity engine stand-in: legacy Animation with named clip states; it keeps the state last played (nothing
// is animated).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		public string name { get; internal set; }
		public float length { get; set; } = 1f;
		public float speed { get; set; } = 1f;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState playing;

		// A state for any name asked for, as if the clip were there.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		public bool isPlaying => playing != null;

		public bool Play(string name)
		{
			playing = this[name];
			return true;
		}
	}
}
