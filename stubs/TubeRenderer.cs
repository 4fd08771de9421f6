// Replacement for the outside TubeRenderer component, written from its callers: it builds a tube
// mesh along its points, one ring of vertices a point, and keeps a renderer beside it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TubeRenderer : MonoBehaviour
{
	public enum CapMode { None }

	Vector3[] _points = new Vector3[0];
	bool changed;
	Mesh mesh;
	readonly List<Action<Vector3[], Vector3[], Vector4[]>> postprocesses = new List<Action<Vector3[], Vector3[], Vector4[]>>();

	/// <summary>
	/// Each point's radius, times radius.
	/// </summary>
	public float[] radiuses = new float[0];
	public float radius = 1;
	public int edgeCount = 12;
	/// <summary>
	/// The ring's shape; without one, a circle of edgeCount edges.
	/// </summary>
	public Vector2[] customCircle;
	public CapMode caps;
	public Rect uvRect = new Rect(0, 0, 1, 1);
	public Rect uvRectCap;

	/// <summary>
	/// Positions in the tube's own space; the mesh is built again after they are set.
	/// </summary>
	public Vector3[] points {
		get { return _points; }
		set {
			_points = value;
			changed = true;
		}
	}

	void Awake()
	{
		mesh = new Mesh();
		gameObject.AddComponent<MeshFilter>().mesh = mesh;
		gameObject.AddComponent<MeshRenderer>();
	}

	public void MarkDynamic() { mesh.MarkDynamic(); }

	/// <summary>
	/// Called with the vertices, normals and tangents of each build before the mesh takes them.
	/// </summary>
	public void AddPostprocess(Action<Vector3[], Vector3[], Vector4[]> postprocess) { postprocesses.Add(postprocess); }

	void LateUpdate()
	{
		if (changed) {
			ForceUpdate();
		}
	}

	public void ForceUpdate()
	{
		changed = false;
		Vector2[] ring = customCircle != null && customCircle.Length > 0 ? customCircle : Circle(edgeCount);
		// The ring's first vertex comes again at its end, so the seam has both ends of the uvs.
		int count = _points.Length, edges = ring.Length, size = edges + 1;
		var vertices = new Vector3[count * size];
		var normals = new Vector3[vertices.Length];
		var tangents = new Vector4[vertices.Length];
		var uv = new Vector2[vertices.Length];
		var triangles = new int[Math.Max(0, count - 1) * edges * 6];
		for (int i = 0; i < count; i++) {
			Quaternion turn = Quaternion.LookRotation(_points[Math.Min(i + 1, count - 1)] - _points[Math.Max(i - 1, 0)]);
			float r = radius * (i < radiuses.Length ? radiuses[i] : 1);
			for (int k = 0; k < size; k++) {
				Vector2 c = ring[k % edges];
				Vector3 outward = turn * new Vector3(c.x, c.y, 0);
				Vector3 around = turn * new Vector3(-c.y, c.x, 0).normalized;
				int v = i * size + k;
				vertices[v] = _points[i] + outward * r;
				normals[v] = outward.normalized;
				tangents[v] = new Vector4(around.x, around.y, around.z, -1);
				uv[v] = new Vector2(uvRect.x + uvRect.width * i / Math.Max(1, count - 1), uvRect.y + uvRect.height * k / edges);
				if (i < count - 1 && k < edges) {
					int t = (i * edges + k) * 6;
					triangles[t] = v; triangles[t + 1] = v + size; triangles[t + 2] = v + 1;
					triangles[t + 3] = v + 1; triangles[t + 4] = v + size; triangles[t + 5] = v + size + 1;
				}
			}
		}
		foreach (var postprocess in postprocesses) {
			postprocess(vertices, normals, tangents);
		}
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.tangents = tangents;
		mesh.uv = uv;
		mesh.triangles = triangles;
	}

	static Vector2[] Circle(int edges)
	{
		var circle = new Vector2[edges];
		for (int k = 0; k < edges; k++) {
			float angle = 2 * Mathf.PI * k / edges;
			circle[k] = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
		}
		return circle;
	}
}
