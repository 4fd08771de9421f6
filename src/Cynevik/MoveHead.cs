/*
 * Steers the dog head from the keyboard axis or the mobile buttons by damping the animator's
 * direction parameter toward left, centre or right, and drives its run parameter from a sugar
 * rush. Collecting an item tagged IceCream switches to sugar-rush music, shows an announcement,
 * spawns ten donuts and runs a ten-second coroutine that eases run up and back down before
 * crossfading to gameplay music. The ItemCollected handler added in Start is removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;

namespace Cynevik {
    [RequireComponent (typeof(Animator))]
    [RequireComponent( typeof(DogTube) )]
    [RequireComponent(typeof (DogHeadBase))]
    public class MoveHead : MonoBehaviour {
	public const float SPEED = 0.11629632f;
	public const float ROTATION_SPEED = 2.25f;
	public const float ANIMATION_DAMP_TIME = 0.15f;
	public const float SUGAR_RUSH_LENGTH = 10f;
	public const float RUN_EASE_DURATION = 1f;

	public Sprite sugarRushSprite;

	private DogHeadBase headBase;
	private DogTube dogTube;
	private Animator animator;
	private GameManager gameManager;
	private Transform tf;
	private Announcer announcer;

	private float _run;
	private Coroutine sugarRush;

//mobile
	public bool mobileLeftButtonDown { get; set; }
	public bool mobileRightButtonDown { get; set; }
	public float run { get { return _run; } }
//end mobile

	// Use this for initialization
	void Awake () {
	    headBase = GetComponent<DogHeadBase>();
	    animator = GetComponent<Animator>();
	    gameManager = GameManager.instance;
	    announcer = GameObject.FindWithTag("Announcer").GetComponent<Announcer>();
	    Application.targetFrameRate = 60;
	}

	// Update is called once per frame
	void Update () {
	    HandleInput();
	    animator.SetFloat(Animations.Dog.Param_Run, run);
	}

	private void Start() {
	    dogTube = GameObject.FindWithTag("DogTube").GetComponent<DogTube>();
	    headBase.ItemCollected += MaybeStartSugarRush;
	}

	private void OnDestroy() {
	    headBase.ItemCollected -= MaybeStartSugarRush;
	}

	public void MaybeStartSugarRush(string itemTag) {
	    if (itemTag == "IceCream") {
		gameManager.audioPlayer.StopMusic(AudioPlayer.MUSIC_SUGAR_RUSH); // reset duration
		gameManager.audioPlayer.PlayMusic(AudioPlayer.MUSIC_SUGAR_RUSH); // set to music2
		gameManager.audioPlayer.CrossfadeMusic(AudioPlayer.MUSIC_SUGAR_RUSH, 1f);
		announcer.Display(sugarRushSprite);
		// A new ice cream restarts the running rush instead of running a second one.
		if (sugarRush != null) {
		    StopCoroutine(sugarRush);
		}
		sugarRush = StartCoroutine(SugarRush());
	    }
	}

	private IEnumerator SugarRush() {
	    int i = 0;
	    while (i < 10) {
		// Each donut waits 0.2 s longer than the last, so the ten spawn at 0, 0.2 … 1.8 s; these
		// coroutines keep running when a new rush restarts this one.
		StartCoroutine(SpawnDonut(0.2f*i));
		++i;
	    }
	    
	    // easeStart begins at the current _run, so a restarted rush climbs from wherever the
	    // previous one had reached.
	    AnimationCurve easeStart = 
		AnimationCurve.EaseInOut(0,_run,RUN_EASE_DURATION,1);
	    AnimationCurve easeEnd = 
		AnimationCurve.EaseInOut(SUGAR_RUSH_LENGTH - RUN_EASE_DURATION, 1, 
					 SUGAR_RUSH_LENGTH, 0);
	    float time = 0f;
	    while (time < SUGAR_RUSH_LENGTH) {
		// Run ramps from its current value to 1 over the first second, holds at 1, then ramps back
		// to 0 over the last second.
		if (time < RUN_EASE_DURATION) { // gradual increase to full run
		    _run = easeStart.Evaluate(time);
		} else if (time > SUGAR_RUSH_LENGTH - RUN_EASE_DURATION) {
		    _run = easeEnd.Evaluate(time);
		} else {
		    _run = 1f;
		}
		yield return null;
		time += Time.deltaTime;
	    }

	    gameManager.audioPlayer.CrossfadeMusic(AudioPlayer.MUSIC_GAMEPLAY, 1f); // revert
	}

	private IEnumerator SpawnDonut(float wait) {
	    yield return new WaitForSeconds(wait);
	    gameManager.SpawnFood(gameManager.donutPrefab, SUGAR_RUSH_LENGTH);
	}

	private void HandleInput () {
	    float dt = Time.deltaTime;

	    float x = Input.GetAxis("Horizontal");
	    // Axis values between -0.5 and 0.5 count as no steering.
	    bool isLeft = (x < -0.5f);
	    bool isRight = (x > 0.5f);

	    if (isLeft || mobileLeftButtonDown) {
		// Left is checked first, so it wins if both sides are held; the targets 0.1, 0.5 and 0.9
		// are approached over the damp time instead of being set at once.
		animator.SetFloat (Animations.Dog.Param_Direction, 0.1f, ANIMATION_DAMP_TIME, dt);
	    } else if (isRight || mobileRightButtonDown) {
		animator.SetFloat (Animations.Dog.Param_Direction, 0.9f, ANIMATION_DAMP_TIME, dt);
	    } else {
		animator.SetFloat (Animations.Dog.Param_Direction, 0.5f, ANIMATION_DAMP_TIME, dt);
	    }
	}
    }
}
