// Replacement for the outside Interpolate helper, written from its callers: Catmull-Rom curves.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
	/// <summary>
	/// The curve's points: each node, then slices points toward the next. A looping curve goes on
	/// without end, coming back exactly to the first node after the last.
	/// </summary>
	public static IEnumerable<Vector3> NewCatmullRom(Transform[] nodes, int slices, bool loop)
	{
		int count = nodes.Length;
		if (count < 2) {
			yield break;
		}
		// The ends of an open curve stand in for the missing control points.
		Func<int, Vector3> at = i => nodes[loop ? (i + count) % count : Math.Clamp(i, 0, count - 1)].position;
		for (int n = 0; ; n = loop ? (n + 1) % count : n + 1) {
			yield return nodes[n].position;
			if (!loop && n == count - 1) {
				yield break;
			}
			for (int s = 1; s <= slices; s++) {
				yield return CatmullRom(at(n - 1), at(n), at(n + 1), at(n + 2), s, slices + 1);
			}
		}
	}

	/// <summary>
	/// The point between p1 and p2 at elapsed of duration.
	/// </summary>
	public static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float elapsed, float duration)
	{
		float t = elapsed / duration, t2 = t * t, t3 = t2 * t;
		return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3);
	}
}
