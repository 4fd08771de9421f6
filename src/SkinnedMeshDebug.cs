/*
 * Debug view for a SkinnedMesh on the same object: gizmos outline the bounds box, and each GUI
 * pass labels every vertex inside it with its index and logs those indices on one line.
 */
using UnityEngine;
using System.Text;

public class SkinnedMeshDebug : MonoBehaviour
{
	SkinnedMesh mesh;

	public Bounds bounds;
	
	void Start()
	{
		mesh = GetComponent<SkinnedMesh>();
	}

	void DrawVertices(SkinnedMesh mesh)
	{
		for (int i = 0; i < mesh.vertexCount; i++) {
			Vector3 vertex = mesh.vertices[i];
			Vector3 normal = mesh.normals[i];

			Debug.DrawRay(vertex, normal);
		}
	}

	void OnDrawGizmos()
	{		
		Gizmos.DrawWireCube(bounds.center, bounds.size);
	}
	
	void OnGUI()
	{
		if (mesh == null)
		{
			return;
		}
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < mesh.vertexCount; i++) {
			Vector3 vertex = mesh.vertices[i];

			Vector3 point = Camera.main.WorldToScreenPoint(vertex);

			if (bounds.Contains(vertex)) {
	            // Screen y counts up from the bottom and GUI y counts down, so y is flipped and
	            // raised 20 pixels.
	            GUI.Label(new Rect(point.x, Screen.height - point.y - 20, 40, 20), i.ToString());
				sb.Append(i.ToString()).Append(" ");
			}
		}
		Debug.Log(sb.ToString());
	}
}
