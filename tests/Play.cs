using System.Linq;
using Cynevik;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Starts the example's build list and drives it with the example's steps.
	/// </summary>
	static class Play
	{
		/// <summary>
		/// Spawn bounds out of the head's way.
		/// </summary>
		public static readonly Rect Aside = new Rect(20, -20, 5, 5);

		public static void Start(bool gizmos = false) { Levels.Start(gizmos); }

		public static void Run(params string[] steps) { Program.Run(steps); }

		public static void Gameplay()
		{
			Start();
			Run("wait 0.1", "click start");
			Assert.Equal("Gameplay", Application.loadedLevelName);
		}

		/// <summary>
		/// Throws one of this food into the head's path and the rest of it aside.
		/// </summary>
		public static void ThrowOneAhead(GameObject food)
		{
			Manager.foodPrefabs = new[] { food };
			Manager.foodSpawnBounds = new Rect(0, 0, 0.01f, 0.01f);
			Assert.True(Until(() => Manager.items.Sum(i => i.Count) == 1, 1));
			Manager.foodSpawnBounds = Aside;
		}

		/// <summary>
		/// Throws one food out of the head's way and gives it back.
		/// </summary>
		public static Transform ThrowAside(GameObject food, float lifetime)
		{
			Manager.foodSpawnBounds = Aside;
			Manager.SpawnFood(food, lifetime);
			return (food.CompareTag(Tags.Donut) ? Manager.donuts : Manager.iceCreams).Last();
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) { Engine.Step(); }
		}

		public static T Tagged<T>(string tag) { return GameObject.FindWithTag(tag).GetComponent<T>(); }

		public static GameManager Manager => Tagged<GameManager>(Tags.GameManager);
		public static DogTube Tube => Tagged<DogTube>(Tags.DogTube);
		public static Transform Head => GameObject.FindWithTag(Tags.Player).transform;

		public static bool Playing(string clip)
		{
			return Services.audio.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip);
		}

		/// <summary>
		/// Steps until the condition holds, at most the given seconds.
		/// </summary>
		public static bool Until(System.Func<bool> condition, float seconds)
		{
			for (int i = 0; i < seconds * 60; i++) {
				if (condition()) { return true; }
				Engine.Step();
			}
			return condition();
		}
	}
}
