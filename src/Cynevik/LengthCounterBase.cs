/*
 * Writes the tube's dog length in fixed-point format into a Text while the tube is extending, and
 * pulses the text's scale for as long as each Extended event says.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Cynevik {
    [RequireComponent(typeof(Text))]
    public class LengthCounterBase : MonoBehaviour {
	private Text counter;
	public float textOscillationVelocity;

	private Transform counterTf;

	private DogTube tube;
	private float stopAngle = -1f;
	
	// Use this for initialization
	void Start() {
		counter = GetComponent<Text>();
		tube = GameObject.FindWithTag("DogTube").GetComponent<DogTube>();
		tube.Extended += delegate(float duration) {
		    StartCoroutine(OscillateScale(duration));
		};
		counterTf = counter.transform;
	}

	private void Update() {
	    if (tube.extending) {
		counter.text = tube.dogLengthMeters.ToString("F") + " meters";
	    }
	}

	private IEnumerator OscillateScale(float duration) {
	    float time = 0f;
	    while (time < duration) {
		float angle = Time.time * textOscillationVelocity;
		float sine = Mathf.Sin(angle);
		// Scale swings between 0.95 and 1.05; the phase follows global time, not the loop's
		// elapsed time, so a pulse may begin anywhere in the cycle.
		float scale = 1f + 0.05f * sine;
		counterTf.localScale = new Vector3(scale, scale, scale);
		yield return null;
		time += Time.deltaTime;
	    }
	}
    }
}
