/*
 * Samples the attached terrain's surface at world positions, giving normals and world-space
 * heights. Fields are only set in Start, so calls made before then find them null.
 */
using UnityEngine;

/// <summary>
/// 			Terrain Base
/// It exposes terrain normal and height.
/// </summary>

[RequireComponent(typeof(Terrain))]
public class TerrainBase : MonoBehaviour
{
	private Terrain terrain;
	private Transform tf;
	private float terrainPosY;
	
	private void Awake()
	{
	}
	
	private void Start()
	{
		terrain = GetComponent<Terrain>();
		tf = transform;
		terrainPosY = tf.position.y;
	}
	
	public Vector3 GetNormal(Vector3 worldPos)
	{
		Vector3 terrainLocalPos = worldPos - tf.position;
		// Maps local X and Z into the 0..1 range across the terrain's size, clamped at the edges;
		// for example, local x 250 on a terrain 500 wide gives 0.5.
		Vector2 interpPos = new Vector2(
			Mathf.InverseLerp(0f, terrain.terrainData.size.x, terrainLocalPos.x),
			Mathf.InverseLerp(0f, terrain.terrainData.size.z, terrainLocalPos.z)
		);
		return terrain.terrainData.GetInterpolatedNormal(interpPos.x, interpPos.y);
	}

    public float GetHeight(Vector3 worldPos)
    {
        // SampleHeight is relative to the terrain, so adding the Y cached in Start gives a world
        // height.
        return terrain.SampleHeight(worldPos) + terrainPosY;
    }
}
