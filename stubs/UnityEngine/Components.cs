// Stand-in for the engine's built-in components and assets (a plain replacement, not the
// engine): colliders, audio, terrain, meshes, renderers, materials, sprites and the camera. Each
// is as plain as its callers allow: nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Behaviour
	{
		public bool isTrigger;

		internal virtual float worldRadius => 0;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override float worldRadius {
			get {
				var s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Max(System.Math.Abs(s.x), System.Math.Abs(s.y)), System.Math.Abs(s.z));
			}
		}
	}

	public class Rigidbody : Component { }

	public class AudioClip : Object
	{
		/// <summary>
		/// Seconds.
		/// </summary>
		public float length { get; set; }
	}

	/// <summary>
	/// Plays on the unscaled clock; a clip that does not loop stops when its length has run.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool ignoreListenerPause;
		public float dopplerLevel = 1;

		bool playing;
		double start;

		public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime < start + clip.length);
		/// <summary>
		/// The play position in seconds.
		/// </summary>
		public float time => isPlaying ? (float)System.Math.Max(0, (Time.unscaledTime - start) % clip.length) : 0;

		public void Play() { PlayScheduled(Time.unscaledTime); }
		public void PlayDelayed(float delay) { PlayScheduled(Time.unscaledTime + delay); }
		/// <summary>
		/// Starts at the given time of the audio clock, Time.unscaledTime here.
		/// </summary>
		public void PlayScheduled(double time)
		{
			playing = true;
			start = time;
		}
		public void Stop() { playing = false; }
	}

	public class TerrainData : Object
	{
		public Vector3 size;
		/// <summary>
		/// Samples [z, x] over the size, each 0..1 of size.y.
		/// </summary>
		public float[,] heights;

		/// <summary>
		/// The height between samples at x and y in 0..1 over the terrain, clamped at the edges.
		/// </summary>
		public float GetInterpolatedHeight(float x, float y)
		{
			int rows = heights.GetLength(0) - 1, columns = heights.GetLength(1) - 1;
			float fx = Mathf.Clamp01(x) * columns, fz = Mathf.Clamp01(y) * rows;
			int ix = System.Math.Min((int)fx, columns - 1), iz = System.Math.Min((int)fz, rows - 1);
			float tx = fx - ix, tz = fz - iz;
			float near = Mathf.Lerp(heights[iz, ix], heights[iz, ix + 1], tx);
			float far = Mathf.Lerp(heights[iz + 1, ix], heights[iz + 1, ix + 1], tx);
			return Mathf.Lerp(near, far, tz) * size.y;
		}

		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			float ex = 1f / (heights.GetLength(1) - 1), ez = 1f / (heights.GetLength(0) - 1);
			float dx = (GetInterpolatedHeight(x + ex, y) - GetInterpolatedHeight(x - ex, y)) / (2 * ex * size.x);
			float dz = (GetInterpolatedHeight(x, y + ez) - GetInterpolatedHeight(x, y - ez)) / (2 * ez * size.z);
			return new Vector3(-dx, 1, -dz).normalized;
		}
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData;

		/// <summary>
		/// The height at the world position, not counting the terrain's own y.
		/// </summary>
		public float SampleHeight(Vector3 worldPosition)
		{
			Vector3 local = worldPosition - transform.position;
			return terrainData.GetInterpolatedHeight(local.x / terrainData.size.x, local.z / terrainData.size.z);
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public void MarkDynamic() { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Material : Object
	{
		readonly Dictionary<string, int> ints;

		public Color color = Color.white;

		public Material() { ints = new Dictionary<string, int>(); }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			ints = new Dictionary<string, int>(source.ints);
		}

		public void SetInt(string name, int value) { ints[name] = value; }
		public int GetInt(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }
	}

	public class Renderer : Behaviour
	{
		bool ownMaterial;

		public Material sharedMaterial;

		/// <summary>
		/// This renderer's own copy of its material, made on first use.
		/// </summary>
		public Material material {
			get {
				if (!ownMaterial) {
					sharedMaterial = new Material(sharedMaterial);
					ownMaterial = true;
				}
				return sharedMaterial;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;

		/// <summary>
		/// With no bones here, the current pose is the mesh as it is, in the object's space.
		/// </summary>
		public void BakeMesh(Mesh mesh)
		{
			mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
			mesh.normals = (Vector3[])sharedMesh.normals.Clone();
		}
	}

	public class Sprite : Object { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		/// <summary>
		/// The first live camera tagged MainCamera.
		/// </summary>
		public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

		/// <summary>
		/// Pixels from the bottom left, z the distance in front of the camera.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float focal = Screen.height / 2 / (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector3(Screen.width / 2 + p.x / p.z * focal, Screen.height / 2 + p.y / p.z * focal, p.z);
		}
	}
}
