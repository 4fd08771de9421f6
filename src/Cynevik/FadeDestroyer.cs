/*
 * After delay, this lowers the renderer's material alpha by the curve over duration, then destroys
 * the object; if aborted, it stops and leaves the current alpha.
 */
using UnityEngine;
using System.Collections;

namespace Cynevik
{
	public class FadeDestroyer : Destroyer
	{
		public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

		new Renderer renderer;

		public void Start ()
		{
			renderer = GetComponent<Renderer>();
		}

		public override Coroutine StartDestroying ()
		{
			return StartCoroutine(FadeDestroy());
		}

		IEnumerator FadeDestroy ()
		{
			yield return new WaitForSeconds(delay);
			float time = 0;
			while (time < duration) {
				if (aborted) {
					yield break;
				}
				float t = time / duration;
				var color = renderer.material.color;
				// With the default linear curve, t = 0.25 gives alpha 0.75.
				color.a = 1 - curve.Evaluate(t);
				renderer.material.color = color;
				yield return null;
				time += Time.deltaTime;
			}
			Destroy(gameObject);
		}
	}
}
