/*
 * Runs the gameplay scene. At Start it finds the player, terrain and dog tube and starts the
 * music. Every Update it spawns food while fewer than three tracked items exist, at most one per
 * delay. Spawned food is placed on the terrain, sent through Init and tracked by tag until
 * NotifyFoodDestroyed removes it. It also handles pause, resume, quitting, scene changes and
 * bounds gizmos.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Cynevik
{
  public class GameManager : MonoBehaviour
  {
    public const int CONCURRENT_ITEMS = 3;
    public const float SPAWN_DELAY = 0.2f;

    public Transform pauseMenu;
    public Rect levelBounds;
    public Rect foodSpawnBounds;
    public GameObject[] foodPrefabs;
		public GameObject donutPrefab;
		public GameObject iceCreamPrefab;
		/// <summary>
		/// Built in Awake from the same list objects, so changes to donuts and iceCreams show
		/// through it.
		/// </summary>
		public IList<Transform>[] items;
		public IList<Transform> donuts = new List<Transform>();
    public IList<Transform> iceCreams = new List<Transform>();
      private GameObject _player;
      private AudioPlayer _audioPlayer;
      private TerrainBase terrain;
    private DogTube dogTube;
    /// <summary>
    /// Seconds until the next spawn may happen; it counts down to exactly 0.
    /// </summary>
    private float spawnDelay = 0.1f;

    /*
     * Properties
     */

      public GameObject player => _player;
      public AudioPlayer audioPlayer => _audioPlayer;

      /*
       * Class Properties
       */

      public static GameManager instance {
          // Each access does a tag search; nothing is cached.
          get {
              return GameObject.FindWithTag("GameManager").GetComponent<GameManager>();
          }
      }

		void Awake ()
		{
			items = new IList<Transform>[] { donuts, iceCreams };
		}

    void Start ()
    {
      _player = GameObject.FindWithTag("Player");
      _audioPlayer = GetComponent<AudioPlayer>();
      terrain = GameObject.FindWithTag("Terrain").GetComponent<TerrainBase>();
      dogTube = GameObject.FindWithTag("DogTube").GetComponent<DogTube>();
			audioPlayer.MuteAllMusic();
			audioPlayer.PlayMusicFromBeginningWithDefaultVolume(AudioPlayer.MUSIC_GAMEPLAY);
    }

    void Update ()
    {
      if (Input.GetKeyDown(KeyCode.Escape)) {
        Pause();
      }
      SpawnFoodIfThereIsNotEnough();
    }

    GameObject GetRandomFood ()
    {
      int foodIndex = Random.Range(0, foodPrefabs.Length);
      return foodPrefabs[foodIndex];
    }

    public void SpawnFoodIfThereIsNotEnough ()
    {
      // The exact 0 test works because Mathf.Max clamps the countdown to 0. Only food tagged Donut
      // or IceCream is counted.
      if (donuts.Count + iceCreams.Count < CONCURRENT_ITEMS && spawnDelay == 0) {
        SpawnFood();
        spawnDelay = SPAWN_DELAY;
      } else {
        spawnDelay = Mathf.Max(0, spawnDelay - Time.deltaTime);
      }
    }

    public void SpawnFood () {
      // Each spawned item gets a 20 s lifetime.
      SpawnFood(GetRandomFood(), 20);
    }

    public void SpawnFood (GameObject foodPrefab, float lifetime)
    {
      var spawnX = UnityEngine.Random.Range(foodSpawnBounds.xMin, foodSpawnBounds.xMax);
      var spawnZ = UnityEngine.Random.Range(foodSpawnBounds.yMin, foodSpawnBounds.yMax);
      var spawnY = terrain.GetHeight(new Vector3(spawnX, 0, spawnZ));
      // The int overload yields a whole degree from 0 to 359.
      var deg = UnityEngine.Random.Range(0, 360);
      Vector3 goalPosition = new Vector3(spawnX, spawnY, spawnZ);
      Vector3 normal = terrain.GetNormal(goalPosition);
      Quaternion rotX = Quaternion.AngleAxis(deg, Vector3.forward);
      // rotXY * rotX first spins the food about forward, then turns forward onto the terrain
      // normal.
      Quaternion rotXY = Quaternion.FromToRotation(Vector3.forward, normal);
      GameObject foodObject = GameObject.Instantiate(foodPrefab);
      FoodBase food = foodObject.GetComponent<FoodBase>();
      food.Init(
        this,
        goalPosition,
        rotXY * rotX,
        lifetime);
			// Food with another tag is spawned but never tracked.
			if (food.CompareTag("Donut")) {
				donuts.Add(food.transform);
			} else if (food.CompareTag("IceCream")) {
				iceCreams.Add(food.transform);
			}
    }

		public void NotifyFoodDestroyed (Transform food)
		{
			if (food.CompareTag("Donut")) {
				// Removing a transform that is not in the list does nothing.
				donuts.Remove(food);
			} else if (food.CompareTag("IceCream")) {
				iceCreams.Remove(food);
			}
		}

    public void Pause ()
    {
      // Does nothing if a PauseMenu-tagged object already exists, so pressing Escape again does
      // not stack menus.
      if (!GameObject.FindWithTag("PauseMenu")) {
        dogTube.move = false;
        Time.timeScale = 0;
        Instantiate(pauseMenu);
      }
    }

    public void Resume ()
    {
		  dogTube.move = true;
      Time.timeScale = 1;
    }

    public void Quit ()
    {
      Application.Quit();
    }

    public void BackToMainMenu ()
    {
      StopMusic();
      Services.scenes.LoadMainMenu();
    }

    void OnDrawGizmos () {
      DrawBounds(foodSpawnBounds, Color.yellow);
      DrawBounds(levelBounds, Color.red);
    }

    public static void DrawBounds(Rect r, Color c) {
        // Draws the rect in the XZ plane at y = 0 and restores the previous gizmo colour
        // afterwards.
        var bl = new Vector3(r.xMin, 0, r.yMin);
        var br = new Vector3(r.xMax, 0, r.yMin);
        var tl = new Vector3(r.xMin, 0, r.yMax);
        var tr = new Vector3(r.xMax, 0, r.yMax);
        var curr = Gizmos.color;
        Gizmos.color = c;
        Gizmos.DrawLine(bl, br);
        Gizmos.DrawLine(tl, tr);
        Gizmos.DrawLine(bl, tl);
        Gizmos.DrawLine(br, tr);
        Gizmos.color = curr;
    }

    public void DoPostCollision ()
    {
			StopMusic();
			// Loads "MainMenu" by name, while BackToMainMenu goes through Services.scenes.
			Application.LoadLevel("MainMenu");
    }

		void StopMusic ()
		{
			// Crossfades to no music over 2 seconds.
			audioPlayer.CrossfadeMusic(AudioPlayer.MUSIC_NONE, 2f);
		}
  }
}
