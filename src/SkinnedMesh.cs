using UnityEngine;

/// <summary>
/// The current pose of the SkinnedMeshRenderer on this object in world space, baked once a frame
/// when first read.
/// </summary>
[RequireComponent(typeof(SkinnedMeshRenderer))]
public class SkinnedMesh : MonoBehaviour
{
	SkinnedMeshRenderer skin;
	Mesh baked;
	int bakedFrame = -1;
	Vector3[] _vertices;
	Vector3[] _normals;

	public int vertexCount => vertices.Length;
	public Vector3[] vertices { get { Bake(); return _vertices; } }
	public Vector3[] normals { get { Bake(); return _normals; } }

	void Awake()
	{
		skin = GetComponent<SkinnedMeshRenderer>();
		baked = new Mesh();
	}

	void Bake()
	{
		if (bakedFrame == Time.frameCount) {
			return;
		}
		bakedFrame = Time.frameCount;
		skin.BakeMesh(baked);
		_vertices = baked.vertices;
		_normals = baked.normals;
		for (int i = 0; i < _vertices.Length; i++) {
			_vertices[i] = transform.TransformPoint(_vertices[i]);
			_normals[i] = transform.TransformDirection(_normals[i]);
		}
	}
}
