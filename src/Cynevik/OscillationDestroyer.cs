/*
 * Removes its object after a delay by scaling it along an animation curve over the duration and
 * then destroying it; the coroutine only updates the factor s, and LateUpdate applies it. If
 * aborted mid-oscillation, the scaling stops and the object eases back to its original scale over
 * half a second.
 */
using UnityEngine;
using System.Collections;

namespace Cynevik {
    public class OscillationDestroyer : Destroyer {
	public AnimationCurve curve;
	private const float ABORT_DURATION = 0.5f; // seconds
	
	private Transform tf;
	private Vector3 originalScale;
	private bool oscillating = false;
	private float s;
	private float abortTime;
	private float abortFadeVel;

	// Use this for initialization
	public void Start () {
	    tf = GetComponent<Transform>();
	    originalScale = tf.localScale;
	    s = originalScale.x;
	}

	public override Coroutine StartDestroying() {
	    return StartCoroutine(OscillationDestroy());
	}

	private IEnumerator OscillationDestroy() {
	    yield return new WaitForSeconds(delay);
	    oscillating = true;
	    
	    float time = 0;
	    while (time < duration) {
		if (aborted) {
		    oscillating = false;
		    abortTime = Time.time;
		    yield break;
		}
		// t runs from 0 to 1 across the duration, so the curve is read on a unit range, and its
		// value multiplies the original scale.
		float t = time / duration;
		s = curve.Evaluate(t);
		yield return null;
		time += Time.deltaTime;
	    }

	    Destroy(gameObject);
	}

	private void LateUpdate() {
	    float delta = Time.time - abortTime;
	    // One frame past the window is blended too: Lerp clamps, so it lands on the original scale.
	    if (aborted && delta < ABORT_DURATION + Time.deltaTime) {
		float lerp = delta / ABORT_DURATION;
		tf.localScale = Vector3.Lerp(originalScale * s, originalScale, lerp);
	    }

	    if (oscillating) {
		ApplyScale();
	    }
	}

	private void ApplyScale() {
	    tf.localScale = originalScale * s;
	}

    }
}
