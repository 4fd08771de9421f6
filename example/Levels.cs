// The host's part: the build list and each scene laid out in code, with the prefabs and animator
// states that the engine's scene and controller files would hold. Art is left blank.
using System;
using System.Linq;
using Cynevik;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Levels fills the engine's build list with three scene layouts and loads the first; each
	/// layout builds its scene from GameObjects and components made in code. Start resets the
	/// engine, sets gizmos and the random seed, then registers the scenes in the order that fixes
	/// their indices. The Gameplay layout wires the dog's head, rear and tube to the game manager,
	/// announcer, counter and terrain. Food and the pause menu are made as engine prefabs rather
	/// than scene objects. Shared helpers place, tag and parent every object the same way.
	/// </summary>
	public static class Levels
	{
		/// <summary>
		/// Sets up the engine with the build list and loads the first scene.
		/// </summary>
		public static void Start(bool gizmos)
		{
			Engine.Reset();
			Engine.gizmos = gizmos;
			// A fixed seed, so that a script plays the same way each time.
			UnityEngine.Random.InitState(1);
			// The order of these calls sets the indices in Engine.levels: MainMenu is 0, Gameplay
			// 1 and Credits 2, so LoadLevel(0) opens the main menu.
			Add("MainMenu", MainMenu);
			Add("Gameplay", Gameplay);
			Add("Credits", Credits);
			Engine.LoadLevel(0);
		}

		static void Add(string name, Action layout)
		{
			// Each entry pairs the name with a wrapper that prints "[scene] name" before running
			// the layout, so every load shows in the log.
			Engine.levels.Add((name, () => {
				Console.WriteLine("[scene] " + name);
				layout();
			}));
		}

		static void MainMenu()
		{
			MakeCamera(new Vector3(0, 5, -15));
			var menu = new GameObject("Main Menu").AddComponent<MainMenuBase>();
			var audio = menu.gameObject.AddComponent<AudioPlayer>();
			menu.comingSoonPrefab = Engine.Prefab("Coming Soon");
			menu.comingSoonPrefab.AddComponent<Image>();
			// A null prefab makes the button a plain top-level object named as given, which a
			// "click" step finds by name with case ignored. The sound listener comes before the
			// menu action, so it runs first.
			MakeButton(null, "Start", audio.MenuStartGame, menu.StartGame);
			MakeButton(null, "Credits", audio.MenuButtonPress, menu.ShowCredits);
			MakeButton(null, "ComingSoon", audio.MenuButtonPress, menu.ComingSoon);
			MakeButton(null, "Exit", audio.ExitGame, menu.Quit);
			var flyer = new GameObject("Chopper").AddComponent<SplinePath>();
			// The four positions become unparented Node objects, and their transforms form the
			// flyer's path.
			flyer.path = new[] { new Vector3(-8, 4, 0), new Vector3(0, 6, 6), new Vector3(8, 4, 0), new Vector3(0, 5, -4) }
				.Select(p => Make("Node", null, p).transform).ToArray();
			flyer.loop = true;
			flyer.betweenNodeCount = 8;
			flyer.duration = 8;
		}

		static void Credits()
		{
			MakeCamera(new Vector3(0, 5, -15));
			var credits = new GameObject("Credits").AddComponent<CreditsBase>();
			var audio = credits.gameObject.AddComponent<AudioPlayer>();
			MakeButton(null, "Back", audio.MenuBack, credits.BackToMainMenu);
		}

		static void Gameplay()
		{
			// Tilting 45 degrees down from (0, 40, -40) drops 40 m over 40 m forward, so the view
			// centre meets the ground at the origin.
			MakeCamera(new Vector3(0, 40, -40)).transform.rotation = Quaternion.Euler(45, 0, 0);

			// Placed at (-50, 0, -50) with a 100 m size, the terrain covers x and z from -50 to 50
			// around the origin.
			var terrain = Make(Tags.Terrain, Tags.Terrain, new Vector3(-50, 0, -50)).AddComponent<Terrain>();
			// Rises 1 m from west to east.
			var heights = new float[5, 5];
			for (int z = 0; z < 5; z++) {
				// Each sample is a fraction of size.y = 5. Column 4 gives 0.2 × 5 = 1 m, and world
				// x = 0 maps to column 2, which gives 0.1 × 5 = 0.5 m.
				for (int x = 0; x < 5; x++) { heights[z, x] = x * 0.05f; }
			}
			terrain.terrainData = new TerrainData { size = new Vector3(100, 5, 100), heights = heights };
			terrain.gameObject.AddComponent<TerrainBase>();

			var manager = Make("Game Manager", Tags.GameManager, Vector3.zero).AddComponent<GameManager>();
			manager.gameObject.AddComponent<AudioPlayer>();
			// The rect spans -30 to 30 on both axes, well inside the terrain.
			manager.levelBounds = new Rect(-30, -30, 60, 60);
			// A strip ahead of the dog's start, so that running straight finds food.
			manager.foodSpawnBounds = new Rect(-1.5f, -5, 3, 25);
			manager.donutPrefab = MakeDonut();
			manager.iceCreamPrefab = MakeIceCream();
			manager.foodPrefabs = new[] { manager.donutPrefab, manager.iceCreamPrefab };
			manager.pauseMenu = MakePauseMenu().transform;

			var announcer = Make("Announcer", Tags.Announcer, Vector3.zero);
			// Idle is the default and loops. The "Animate" trigger runs Animate for 2 s, after
			// which the layer returns to Idle.
			announcer.AddComponent<Animator>().AddLayer("Base Layer",
				new AnimatorState { name = "Idle", behaviours = new[] { typeof(AnnouncerBehaviour) } },
				new AnimatorState { name = "Animate", trigger = "Animate", length = 2 });
			announcer.AddComponent<Image>();
			announcer.AddComponent<Announcer>().sugarRush = new Sprite { name = "Sugar Rush" };

			var counter = Make("Length Counter", null, Vector3.zero);
			counter.AddComponent<Text>().text = "1.00 meters";
			counter.AddComponent<LengthCounterBase>().textOscillationVelocity = 20;

			var head = Make("Dog Head", Tags.Player, new Vector3(0, 0, -20));
			var headAnimator = head.AddComponent<Animator>();
			// At 0.5, Run computes (0.5 - 0.5) / 0.4 = 0, so the head starts with no turn.
			headAnimator.SetFloat(Animations.Dog.Param_Direction, 0.5f);
			// Only layer 0 feeds root motion, so Locomotion's Run drives the head. The curve
			// raises "Tube Delta PosY" to 0.05 halfway through each 0.5 s loop. Collide lasts 1.5
			// s.
			headAnimator.AddLayer("Base Layer",
				new AnimatorState {
					name = "Locomotion", length = 0.5f, motion = Run,
					curves = { ["Tube Delta PosY"] = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.05f), new Keyframe(1, 0)) },
				},
				new AnimatorState { name = "Collide", trigger = "Collide", length = 1.5f, behaviours = new[] { typeof(DogHeadBehaviour) } });
			// Both eating states carry the "Eating" tag and keep the default 1 s length, so each
			// returns to Idle after one second.
			headAnimator.AddLayer("Head",
				new AnimatorState { name = "Idle" },
				new AnimatorState { name = "Eat Donut", trigger = "Eat Donut", tag = "Eating" },
				new AnimatorState { name = "Eat Ice Cream", trigger = "Eat Ice Cream", tag = "Eating" });
			head.AddComponent<RootMotion.FinalIK.LookAtIK>();
			var headBase = head.AddComponent<DogHeadBase>();
			// The jaw hangs off the head bone and the neck off the head. The look target is
			// unparented at z = -17, 3 m ahead of the head's start at z = -20.
			var headBone = Make("Head Bone", null, new Vector3(0, 1, 0.3f), head.transform).transform;
			headBase.head = headBone;
			headBase.jawBone2 = Make("Jaw", null, new Vector3(0, -0.3f, 0.4f), headBone).transform;
			headBase.neckBone = Make("Neck", null, new Vector3(0, 0.8f, -0.2f), head.transform).transform;
			headBase.lookAtTarget = Make("Look Target", null, new Vector3(0, 1, -17)).transform;
			headBase.lookAtDisabledDistance = 15;
			headBase.lookAtWeight = AnimationCurve.Linear(0, 0, 1, 1);
			head.AddComponent<MoveHead>().sugarRushSprite = new Sprite { name = "Sugar Rush" };
			head.AddComponent<Grounder>().feet = Make("Feet", null, Vector3.zero, head.transform).transform;
			head.AddComponent<SphereCollider>().radius = 1;
			head.AddComponent<Rigidbody>();
			var headModel = MakeModel("Head Model", head.transform);
			var debug = headModel.AddComponent<SkinnedMeshDebug>();
			// The debug bounds are a 100 × 20 × 100 box at the origin, and the component runs only
			// when gizmos are on.
			debug.bounds = new Bounds(Vector3.zero, new Vector3(100, 20, 100));
			debug.enabled = Engine.gizmos;

			var rear = Make("Dog Rear", null, new Vector3(0, 0, -25));
			// Extend sends PlayExtensionSound at normalized time 0.2, which is 0.1 s into its 0.5
			// s. Collide keeps the default 1 s.
			rear.AddComponent<Animator>().AddLayer("Base Layer",
				new AnimatorState { name = "Walk" },
				new AnimatorState { name = "Extend", trigger = "Extend", length = 0.5f, events = { (0.2f, "PlayExtensionSound") } },
				new AnimatorState { name = "Collide", trigger = "Collide" });
			rear.AddComponent<DogRearBase>();
			var rearModel = MakeModel("Rear Model", rear.transform);

			var tube = Make("Dog Tube", Tags.DogTube, Vector3.zero).AddComponent<DogTube>();
			tube.dogHead = head.transform;
			tube.dogHeadMeshEnd = headModel.transform;
			tube.dogHeadModel = headModel.transform;
			tube.dogRear = rear.transform;
			tube.dogRearModel = rearModel.transform;
			tube.material = new Material { name = "Dog Fur" };
			// The cross-section is the same ten-point ellipse used by the models, reduced to x and
			// y.
			tube.intersection = Ring(0.6f, 0.5f).Select(v => new Vector2(v.x, v.y)).ToArray();
			// Hits count within 1 m, past the 5.8 m of neck, so a straight run never hits itself.
			tube.collisionDistanceSq = 1;
			tube.collisionIgnoredPointsCount = 50;
			tube.FOOD_VELOCITY = 3;
			tube.rearKickPointEndOffset = 1;
			tube.attachHead = true;
			tube.attachRear = true;
		}

		/// <summary>
		/// The head's root motion: forward one SPEED a frame, twice that at full Run, turning up to
		/// ROTATION_SPEED degrees a frame as Direction goes from 0.5 to 0.1 or 0.9.
		/// </summary>
		static (Vector3, Quaternion) Run(Animator animator, float deltaTime)
		{
			// Converts seconds into 60 Hz frames, so a 1/60 s step counts as exactly one frame.
			float frames = deltaTime * 60;
			float direction = animator.GetFloat(Animations.Dog.Param_Direction);
			float run = animator.GetFloat(Animations.Dog.Param_Run);
			// Direction 0.9 gives (0.4 / 0.4) = a full ROTATION_SPEED per frame, 0.7 gives half of
			// it, and 0.1 turns the other way.
			var turn = Quaternion.AngleAxis((direction - 0.5f) / 0.4f * MoveHead.ROTATION_SPEED * frames, Vector3.up);
			// Run 0 moves one SPEED per frame and run 1 doubles it. The animator applies this pair
			// to the transform unless a component handles OnAnimatorMove.
			return (animator.transform.forward * MoveHead.SPEED * (1 + run) * frames, turn);
		}

		static GameObject MakeDonut()
		{
			// The state keeps the default 1 s length, so StartDogExtension fires 0.5 s after the
			// "Item Collected" trigger. HeadDuck falls from 1 to 0 by halfway through.
			var donut = MakeFood(Tags.Donut, new AnimatorState {
				name = "Donut Eaten", trigger = "Item Collected", tag = "FoodBeingEaten",
				behaviours = new[] { typeof(FoodBehaviour) },
				curves = {
					["InMouth"] = AnimationCurve.EaseInOut(0, 0, 0.4f, 1),
					["InMouthOffset"] = AnimationCurve.Linear(0, 0.3f, 1, 0.1f),
					["HeadDuck"] = AnimationCurve.EaseInOut(0, 1, 0.5f, 0),
				},
				events = { (0.5f, "StartDogExtension") },
			});
			donut.AddComponent<EatDonut>();
			var expire = donut.AddComponent<OscillationDestroyer>();
			expire.trigger = Destroyer.Trigger.ItemExpired;
			expire.duration = 1;
			// Over its 1 s, the expiry curve swells to 1.3, dips to 0.8 and ends at 0.
			expire.curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.3f, 1.3f), new Keyframe(0.6f, 0.8f), new Keyframe(1, 0));
			var pickup = donut.AddComponent<FadeDestroyer>();
			pickup.trigger = Destroyer.Trigger.ItemPickedUp;
			// The pickup fade waits 1 s, then runs for 0.5 s.
			pickup.delay = 1;
			pickup.duration = 0.5f;
			return donut;
		}

		static GameObject MakeIceCream()
		{
			var iceCream = MakeFood(Tags.IceCream, new AnimatorState {
				name = "Ice Cream Eaten", trigger = "Item Collected", tag = "FoodBeingEaten",
				behaviours = new[] { typeof(FoodBehaviour) },
				curves = { ["HeadDuck"] = AnimationCurve.EaseInOut(0, 1, 0.5f, 0.2f) },
			});
			iceCream.AddComponent<EatIceCream>();
			var expire = iceCream.AddComponent<FadeDestroyer>();
			expire.trigger = Destroyer.Trigger.ItemExpired;
			expire.duration = 1;
			iceCream.AddComponent<FixTransparentMaterial>();
			return iceCream;
		}

		static GameObject MakeFood(string tag, AnimatorState eaten)
		{
			var food = Engine.Prefab(tag);
			// The prefab is named after the tag and also tagged with it. Both foods use the same
			// "Item Collected" trigger to leave Idle.
			food.tag = tag;
			food.AddComponent<Animator>().AddLayer("Base Layer", new AnimatorState { name = "Idle" }, eaten);
			var trigger = food.AddComponent<SphereCollider>();
			trigger.radius = 1;
			trigger.isTrigger = true;
			// Every instance starts on a material named after the tag. Reading Renderer.material
			// later gives that renderer its own copy.
			food.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = tag };
			food.AddComponent<FoodBase>();
			return food;
		}

		static GameObject MakePauseMenu()
		{
			var menu = Engine.Prefab("Pause Menu");
			menu.tag = Tags.PauseMenu;
			menu.AddComponent<PauseMenuBase>();
			// The buttons act on the live copy of the menu, as the engine's remapped listeners do.
			Func<PauseMenuBase> live = () => GameObject.FindWithTag(Tags.PauseMenu).GetComponent<PauseMenuBase>();
			// GameManager.instance is read at click time, not when the menu is built.
			Func<AudioPlayer> audio = () => GameManager.instance.audioPlayer;
			MakeButton(menu, "Continue", () => audio().MenuButtonPress(), () => live().Continue());
			MakeButton(menu, "Restart", () => audio().MenuButtonPress(), () => live().Restart());
			MakeButton(menu, "Exit", () => audio().MenuBack(), () => live().Exit());
			return menu;
		}

		static void MakeButton(GameObject prefab, string name, params Action[] listeners)
		{
			// With a parent, the button is itself a prefab and becomes a child of it. A null
			// parent leaves the button at the top level.
			var button = prefab == null ? new GameObject(name) : Engine.Prefab(name);
			button.transform.SetParent(prefab?.transform, false);
			var b = button.AddComponent<Button>();
			foreach (var listener in listeners) { b.onClick += listener; }
		}

		static Camera MakeCamera(Vector3 position)
		{
			// The "MainCamera" tag is what Camera.main searches for.
			return Make("Main Camera", "MainCamera", position).AddComponent<Camera>();
		}

		/// <summary>
		/// A blank model: a skinned ring of ten vertices, its normals pointing out.
		/// </summary>
		static GameObject MakeModel(string name, Transform parent)
		{
			var model = Make(name, null, new Vector3(0, 0.6f, -0.6f), parent);
			var ring = Ring(0.6f, 0.5f);
			model.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh {
				vertices = ring,
				normals = ring.Select(v => v.normalized).ToArray(),
				triangles = Enumerable.Range(1, 8).SelectMany(i => new[] { 0, i, i + 1 }).ToArray(),
			};
			model.AddComponent<SkinnedMesh>();
			return model;
		}

		static Vector3[] Ring(float width, float height)
		{
			// Ten points 36 degrees apart on an ellipse of half-width width and half-height
			// height, at z = 0. For example, i = 0 gives (0.6, 0, 0).
			return Enumerable.Range(0, 10)
				.Select(i => new Vector3(width * Mathf.Cos(i * Mathf.PI / 5), height * Mathf.Sin(i * Mathf.PI / 5), 0)).ToArray();
		}

		static GameObject Make(string name, string tag, Vector3 position, Transform parent = null)
		{
			var g = new GameObject(name);
			// A null tag keeps the new object's default tag.
			g.tag = tag ?? g.tag;
			g.transform.SetParent(parent, false);
			// The position is applied after parenting, so it is relative to the parent, or world
			// space when the parent is null.
			g.transform.localPosition = position;
			return g;
		}
	}
}
