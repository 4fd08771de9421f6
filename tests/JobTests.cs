/*
 * Plays the example's jobs end to end. Each test builds the main menu or gameplay through the Play
 * helpers, drives it with Run steps such as clicks, key presses and waits, and advances the engine
 * with Frames or Until. It then asserts on the loaded scene, on which clips Playing finds on the
 * audio service, and on tagged objects. Tests share the engine's global state, so each begins with
 * Start or Gameplay to rebuild it.
 */
using System.Linq;
using Cynevik;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
	/// <summary>
	/// One test a job of the game, through the example's scenes and input.
	/// </summary>
	public class JobTests
	{
		[Fact]
		public void MainMenuButtonsLoadScenesShowComingSoonAndQuit()
		{
			Start();
			Run("wait 0.1", "click comingsoon");
			// Kept so the check after the Gameplay load can show that the same services object
			// survives the scene change.
			var services = GameObject.FindWithTag("GlobalServices");
			Assert.NotNull(services);
			Assert.NotNull(Engine.objects.FirstOrDefault(g => g.name == "Coming Soon(Clone)"));
			Assert.True(Playing("menuButtonPress"));
			Run("click start");
			Assert.Equal("Gameplay", Application.loadedLevelName);
			Assert.True(Playing("menuStartGame"));
			Assert.True(services == GameObject.FindWithTag("GlobalServices"));

			// Start rebuilds the build list, so each quit path begins from a fresh main menu.
			Start();
			Run("wait 0.1", "click exit");
			Assert.True(Engine.quit);
			Assert.True(Playing("exitGame"));
			Start();
			Run("press escape");
			Assert.True(Engine.quit);
		}

		[Fact]
		public void CreditsBackReturnsToTheMainMenu()
		{
			Start();
			Run("wait 0.1", "click credits");
			Assert.Equal("Credits", Application.loadedLevelName);
			Run("click back");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.True(Playing("menuBack"));
		}

		[Fact]
		public void GameplayRestartsItsMusicAndThrowsFoodOntoTheTerrain()
		{
			Gameplay();
			Frames(1);
			var music = Services.audio.musicChannels;
			Assert.True(music[0].isPlaying);
			Assert.Equal(0.4f, music[0].volume);
			Assert.Equal(0, music[1].volume);
			// 150 steps cover the spawn cap. RuleTests throws the first food about 7 steps in and
			// each next one about 13 later, so the third leaves near step 33. A flight lands
			// within 100 steps, so all three rest on the terrain by now.
			Frames(150);
			Assert.Equal(3, Manager.donuts.Count + Manager.iceCreams.Count);
			var terrain = Tagged<TerrainBase>(Tags.Terrain);
			foreach (var food in Manager.items.SelectMany(i => i)) {
				Assert.True(Manager.foodSpawnBounds.Contains(new Vector2(food.position.x, food.position.z)));
				Assert.Equal(terrain.GetHeight(food.position), food.position.y, 3);
			}
		}

		[Fact]
		public void SteeringTurnsTheHeadOnTheTerrainAndTheBodyFollows()
		{
			Gameplay();
			// Holding left for 0.5 s should push the animator's direction toward 0 and move the
			// head left of x = -0.5; touching right then pushes the direction above 0.8.
			Run("hold left 0.5");
			var animator = Head.GetComponent<Animator>();
			Assert.True(animator.GetFloat(Animations.Dog.Param_Direction) < 0.2f);
			Assert.True(Head.position.x < -0.5f);
			Run("touch right 1");
			Assert.True(animator.GetFloat(Animations.Dog.Param_Direction) > 0.8f);
			Assert.Equal(Tagged<TerrainBase>(Tags.Terrain).GetHeight(Head.position), Head.position.y, 3);
			var tube = Tube.GetComponent<TubeRenderer>();
			Assert.Equal(Tube.dogHeadModel.position.x, tube.points[0].x, 1);
			var rear = Program.Find<DogRearBase>().transform;
			Assert.True(Vector3.Distance(Tube.tubeEndPosition, rear.position) < 0.2f);
		}

		[Fact]
		public void EatenFoodIsUntrackedAndTheTubeGrowsByFiftyPoints()
		{
			Gameplay();
			// ThrowOneAhead lands a single donut in a tiny rect at the origin, in the head's path,
			// and sends later spawns aside, so only this one can be eaten.
			ThrowOneAhead(Manager.donutPrefab);
			Assert.True(Until(() => Playing("chewDonut"), 4));
			var eaten = Manager.items.SelectMany(i => i).First(f => Head.GetComponent<DogHeadBase>().IsEatingFood(f));
			Assert.True(Until(() => !Manager.items.Any(i => i.Contains(eaten)), 2));
			Assert.True(Until(() => Playing("dogExtend"), 4));
			Assert.True(Until(() => Tube.extending, 4));
			Run("wait 1");
			// After the growth the tube measures 1.83 m, and the counter shows that number
			// followed by " meters", matched to one decimal.
			Assert.Equal(1.83f, Tube.dogLengthMeters, 2);
			string counter = Program.Find<LengthCounterBase>().GetComponent<Text>().text;
			Assert.EndsWith(" meters", counter);
			Assert.Equal(1.83f, float.Parse(counter.Split(' ')[0]), 1);
		}

		[Fact]
		public void IceCreamStartsASugarRushAndItEnds()
		{
			Gameplay();
			var move = Head.GetComponent<MoveHead>();
			var announcer = Tagged<Image>(Tags.Announcer);
			Tagged<Announcer>(Tags.Announcer).Display(move.sugarRushSprite);
			Frames(2);
			Assert.True(announcer.enabled);
			Assert.Same(move.sugarRushSprite, announcer.sprite);
			// A 1000 by 1000 level keeps the head off the fence for the whole rush; in the fence
			// test the head stops near z = 29 within 8 s.
			Manager.levelBounds = new Rect(-500, -500, 1000, 1000);
			ThrowOneAhead(Manager.iceCreamPrefab);
			Assert.True(Until(() => move.run > 0, 8));
			Run("wait 1.5");
			Assert.True(announcer.enabled);
			Assert.Equal(1, move.run);
			Assert.Equal(0.6f, Services.audio.musicChannels[1].volume);
			Assert.Equal(0, Services.audio.musicChannels[0].volume);
			Assert.True(Manager.donuts.Count >= 8);
			Run("wait 1");
			Assert.False(announcer.enabled);
			// A second ice cream during the rush must leave run at 1. Run then stays at 1 for 8.6
			// s more, falls below 0.01 within 3 s, and 1.1 s later channel 0 is back at 0.4.
			move.MaybeStartSugarRush(Tags.IceCream);
			Frames(1);
			Assert.Equal(1, move.run);
			Run("wait 8.6");
			Assert.Equal(1, move.run);
			Assert.Equal(0, Services.audio.musicChannels[0].volume);
			Assert.True(Until(() => move.run < 0.01f, 3));
			Run("wait 1.1");
			Assert.Equal(0.4f, Services.audio.musicChannels[0].volume);
		}

		[Fact]
		public void UneatenFoodFadesOrOscillatesAwayAndIsUntracked()
		{
			Gameplay();
			Frames(1);
			// Both foods are thrown aside with a 3 s lifetime. By 4 s the ice cream has faded and
			// the donut's scale has changed, and by 5 s both are destroyed and gone from their
			// lists.
			Transform iceCream = ThrowAside(Manager.iceCreamPrefab, 3), donut = ThrowAside(Manager.donutPrefab, 3);
			Run("wait 4");
			Assert.True(iceCream.GetComponent<Renderer>().material.color.a < 1);
			Assert.NotEqual(Vector3.one, donut.localScale);
			Run("wait 1");
			Assert.True(iceCream == null && donut == null);
			Assert.DoesNotContain(iceCream, Manager.iceCreams);
			Assert.DoesNotContain(donut, Manager.donuts);
		}

		[Fact]
		public void RunningIntoTheFenceCollidesAndReturnsToTheMainMenu()
		{
			Gameplay();
			// With no steering the head runs until it stops, and the assert places the stop
			// between z = 28.9 and 29.5.
			Assert.True(Until(() => !Tube.move, 8));
			Assert.True(Playing("dogCollision"));
			Assert.InRange(Head.GetComponent<DogHeadBase>().head.position.z, 28.9f, 29.5f);
			Assert.True(Until(() => Application.loadedLevelName == "MainMenu", 2));
			Run("wait 1");
			Assert.InRange(Services.audio.musicChannels.Max(m => m.volume), 0.01f, 0.31f);
		}

		[Fact]
		public void EscapePausesAndTheMenuResumesRestartsOrExits()
		{
			Gameplay();
			Run("wait 0.5", "press escape");
			// z is read after the pause has taken effect, so an unchanged z half a second later
			// shows that the head is frozen while time scale is 0.
			float z = Head.position.z;
			Run("wait 0.5");
			Assert.Equal(0, Time.timeScale);
			Assert.False(Tube.move);
			Assert.Single(Engine.objects, g => g.CompareTag(Tags.PauseMenu));
			Assert.Equal(z, Head.position.z);
			Run("press escape");
			Assert.Equal(1, Time.timeScale);
			Assert.True(Tube.move);
			Assert.Null(GameObject.FindWithTag(Tags.PauseMenu));
			// Each later pause is left a different way: continue restores time scale 1 and removes
			// the menu, restart replaces the GameManager, and exit loads the main menu.
			Run("press escape", "click continue");
			Assert.Equal(1, Time.timeScale);
			Assert.Null(GameObject.FindWithTag(Tags.PauseMenu));
			var manager = Manager;
			Run("press escape", "click restart");
			Assert.Equal(1, Time.timeScale);
			Assert.True(manager == null && Manager != null);
			Run("press escape", "click exit");
			Assert.Equal(1, Time.timeScale);
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		/// <summary>
		/// Counts the scene loader's InitializeScene calls and keeps the object it passed.
		/// </summary>
		class CountingArgs : SceneArgs
		{
			public int calls;
			public GameObject initializer;

			public override void InitializeScene(GameObject initializer)
			{
				calls++;
				this.initializer = initializer;
			}
		}

		[Fact]
		public void LoadSceneHandsItsArgumentsOnceToTheNewScene()
		{
			Start();
			Frames(1);
			var args = new CountingArgs();
			Services.scenes.LoadScene("Credits", args);
			Frames(1);
			Assert.Equal("Credits", Application.loadedLevelName);
			Assert.Equal(1, args.calls);
			Assert.Equal("Scene Initializer", args.initializer.name);
			// A later load without these arguments must not call them again, and the Credits
			// initializer goes with its scene.
			Services.scenes.LoadGameplay();
			Frames(1);
			Assert.Equal("Gameplay", Application.loadedLevelName);
			Assert.Equal(1, args.calls);
			Assert.True(args.initializer == null);
		}

		[Fact]
		public void SplinePathPassesItsNodesAndLoopsInTime()
		{
			Start();
			var spline = Program.Find<SplinePath>();
			// The follower is at node 1 after 160 steps and again 480 steps later, then more than
			// a unit away 80 steps after that, so it loops rather than stopping at the node.
			Frames(160);
			Assert.True(Vector3.Distance(spline.path[1].position, spline.transform.position) < 0.05f);
			Frames(480);
			Assert.True(Vector3.Distance(spline.path[1].position, spline.transform.position) < 0.05f);
			Frames(80);
			Assert.True(Vector3.Distance(spline.path[1].position, spline.transform.position) > 1);
		}

		[Fact]
		public void GizmosDrawTheSplineBoundsTubeAndDebugOnlyWhenOn()
		{
			Start(gizmos: true);
			Frames(2);
			Engine.shapes = 0;
			Frames(1);
			Assert.Equal(40, Engine.shapes);
			Run("click start", "wait 0.02");
			Engine.shapes = Engine.labels = 0;
			Frames(1);
			int withGizmos = Engine.shapes;
			Assert.Equal(10, Engine.labels);
			Engine.gizmos = false;
			Engine.shapes = 0;
			Frames(1);
			Assert.Equal(13, withGizmos - Engine.shapes);
		}

		[Fact]
		public void TubeEndsTakeTheHeadAndRearVertices()
		{
			Gameplay();
			Run("wait 0.5");
			var head = Tube.dogHeadModel.GetComponent<SkinnedMesh>();
			var rear = Tube.dogRearModel.GetComponent<SkinnedMesh>();
			var ring = Tube.dogHeadModel.GetComponent<SkinnedMeshRenderer>().sharedMesh.vertices;
			Assert.Equal(Tube.dogHeadModel.TransformPoint(ring[3]), head.vertices[3]);
			var mesh = Tube.GetComponent<MeshFilter>().mesh.vertices;
			var offset = Tube.transform.localPosition;
			// The tube mesh holds the head's world-space vertices relative to the tube's local
			// position: its vertices 3 and 10 take head vertices 3 and 0, and its last vertex
			// takes a rear vertex whose index wraps modulo 10.
			Assert.Equal(head.vertices[3] - offset, mesh[3]);
			Assert.Equal(head.vertices[0] - offset, mesh[10]);
			int last = mesh.Length - 1;
			Assert.Equal(rear.vertices[(last + Tube.GetComponent<TubeRenderer>().points.Length + 8) % 10] - offset, mesh[last]);
		}

		[Fact]
		public void IceCreamGetsItsOwnMaterialWritingDepth()
		{
			Gameplay();
			Frames(1);
			Manager.SpawnFood(Manager.iceCreamPrefab, 20);
			Frames(1);
			Assert.Equal(1, Manager.iceCreams.Last().GetComponent<Renderer>().material.GetInt("_ZWrite"));
			Assert.Equal(0, Manager.iceCreamPrefab.GetComponent<Renderer>().sharedMaterial.GetInt("_ZWrite"));
		}
	}
}
