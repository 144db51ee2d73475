/*
 * Expands a polyline into control points: each segment gets two inner points a third of its length
 * in from either end, capped at maxOfset, and a zero cap returns the input array as is.
 */
using UnityEngine;

public class CurveUtil
{
	public static Vector3[] SimpleTripleCurve(Vector3[] points)
	{
		return OffsetTripleCurve(points, float.MaxValue);
	}

	public static Vector3[] OffsetTripleCurve(Vector3[] points, float maxOfset)
	{
		if(Mathf.Approximately(maxOfset, 0f))
		{
			return points;
		}

		var index = 0;
		// n input points give 2n output points: the first and last point plus two for each of the
		// n-1 segments.
		var pointsResult = new Vector3[points.Length * 2];

		pointsResult[index++] = points[0];
		
		for(var i = 0; i < points.Length - 1; ++i)
		{
			var p1 = points[i];
			var p2 = points[i + 1];

			Vector3 offsetDir;
			float offsetPower;
			offsetDir = (p2 - p1).normalized;
			offsetPower = Mathf.Clamp((p2 - p1).magnitude / 3f, 0f, maxOfset);
			
			pointsResult[index++] = p1 + offsetDir * offsetPower;
			pointsResult[index++] = p2 - offsetDir * offsetPower;
		}

		pointsResult[index++] = points[points.Length - 1];

		return pointsResult;
	}

}
