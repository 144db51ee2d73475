/*
 * Parses curve_data into a Unity AnimationCurve once, on the first read of Curve, and caches it.
 */
using System;
using System.Globalization;
using UnityEngine;
namespace Zenmetor.ContractKiller3.Model
{
	public class CurveRef : EntityRef
	{
		public string curve_data;

		AnimationCurve _curve;

		public AnimationCurve Curve
		{
			get { return _curve ?? (_curve = GetAnimationCurve()); }
		}

		AnimationCurve GetAnimationCurve()
		{
			AnimationCurve animationCurve = new AnimationCurve();

			// The format is time,value pairs split by semicolons and parsed with invariant
			// culture: "0,1;0.5,2" gives keys (0,1) and (0.5,2).
			var keyframes = curve_data.Split(';');
			foreach (var keyframe in keyframes)
			{
				var key = keyframe.Split(',');
				var time = float.Parse(key[0].Trim(), CultureInfo.InvariantCulture);
				var value = float.Parse(key[1].Trim(), CultureInfo.InvariantCulture);
				animationCurve.AddKey( new Keyframe(time, value));
			}
			return animationCurve;
		}
	}
}
