/*
 * Turns on depth writing for this renderer's material by setting _ZWrite to 1 at start.
 */
using UnityEngine;

namespace Cynevik
{
	public class FixTransparentMaterial : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			var renderer = GetComponent<Renderer>();
			renderer.material.SetInt("_ZWrite", 1);
		}
	}
}
