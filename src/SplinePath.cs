/*
 * Moves the object along a Catmull-Rom curve through the path transforms, repeating every duration
 * seconds, and draws the nodes and curve as editor gizmos.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class SplinePath : MonoBehaviour
{
	public float duration = 5;
	public Transform[] path;
	public bool	loop;
	public int betweenNodeCount;
	
	IEnumerator<Vector3> nodes;

	public float elapsed;
	public float t;
	public float segmentT;
	public int i;
	
	void Awake ()
	{
		nodes = Interpolate.NewCatmullRom(path, betweenNodeCount, loop).GetEnumerator();
	}
	
	void Update ()
	{
		int last = path.Length - 1;
		elapsed = Time.time % duration;
		t = elapsed / duration;
		// With duration 5, time 7 and five nodes: elapsed is 2, t is 0.4 and last is 4, so i is 1
		// and segmentT is 0.6. Because t stays below 1, i + 1 never passes the last node.
		i = (int)(t * last);
		
		segmentT = t * last % 1;
		// At either end, the outer control point is clamped to the first or last node.
		Vector3 p0 = path [Math.Max (i - 1, 0)].position;
		Vector3 p1 = path [i].position;
		Vector3 p2 = path [i + 1].position;
		Vector3 p3 = path [Math.Min (i + 2, path.Length - 1)].position;
		transform.position = Interpolate.CatmullRom (p0, p1, p2, p3, segmentT, 1);
	}
	
	void OnDrawGizmos ()
	{
		if (path == null || path.Length < 2)
			return;
		for (int i = 0; i < path.Length; i++) {
			if (path [i] != null) {
				Gizmos.DrawWireSphere (path [i].position, 0.15f);
			}
		}
		var interpolated = Interpolate.NewCatmullRom (path, betweenNodeCount, loop);
		var prev = path [0].position;
		var start = prev;
		
		foreach (var next in interpolated.Skip(1)) {
			Gizmos.DrawLine (prev, next);
			prev = next;
			// Stops when the curve gets back to its first node.
			if (prev == start)
				break;
		}
	}
}
