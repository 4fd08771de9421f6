/*
 * Tests the rules under the jobs one at a time. Most tests start gameplay, move spawns Aside so
 * thrown food stays out of the head's way, then call the game's methods directly and count steps.
 */
using System.Collections.Generic;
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
	/// The rules, branches and error paths that the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void TubeGrowsTenPointsATubePointAndHitsItsBodyOnlyPastTheNeck()
		{
			Gameplay();
			Manager.foodSpawnBounds = Aside;
			Frames(1);
			var tube = Tube.GetComponent<TubeRenderer>();
			Assert.Equal(4, tube.points.Length);
			// Growth is ten points per tube point: 150 adds 15, taking the tube from 4 to 19
			// points, and it ends at 3.5 m.
			Tube.StartExtendAnimation(150);
			Assert.True(Until(() => Tube.extending, 2));
			Assert.Equal(19, tube.points.Length);
			Assert.True(Until(() => !Tube.extending, 3));
			Assert.Equal(3.5f, Tube.dogLengthMeters, 3);
			Run("hold left 2");
			Assert.True(Tube.move);
			// 1.5 s more of turning closes the circle, so the head stops on its own body while it
			// is still inside the level.
			Run("hold left 1.5");
			Assert.False(Tube.move);
			Assert.True(Manager.levelBounds.Contains(new Vector2(Head.position.x, Head.position.z)));

			Gameplay();
			Frames(1);
			// With no neck points ignored, the head hits its body on the next step.
			Tube.collisionIgnoredPointsCount = 0;
			Frames(1);
			Assert.False(Tube.move);
		}

		[Fact]
		public void FoodIsThrownOneEverySpawnDelayUpToTheCap()
		{
			Gameplay();
			Manager.foodSpawnBounds = Aside;
			var counts = new List<int>();
			for (int i = 0; i < 120; i++) {
				Frames(1);
				counts.Add(Manager.donuts.Count + Manager.iceCreams.Count);
			}
			// Index 0 is the first step. The first food appears at index 6 to 8, each next one 12
			// to 14 steps later, and no more than three appear.
			Assert.InRange(counts.IndexOf(1), 6, 8);
			Assert.InRange(counts.IndexOf(2) - counts.IndexOf(1), 12, 14);
			Assert.InRange(counts.IndexOf(3) - counts.IndexOf(2), 12, 14);
			Assert.Equal(3, counts.Max());
		}

		[Fact]
		public void FoodFliesInAnArcFromOutsideTheLevelToItsGoal()
		{
			Gameplay();
			Frames(1);
			Manager.foodSpawnBounds = new Rect(10, 10, 0, 0);
			Manager.SpawnFood(Manager.donutPrefab, 20);
			var food = Manager.donuts.Last();
			var goal = new Vector3(10, Tagged<TerrainBase>(Tags.Terrain).GetHeight(new Vector3(10, 0, 10)), 10);
			// The zero-size rect fixes the goal at (10, terrain height, 10); the food starts 50
			// units away, outside the level, and after 100 steps it sits exactly on the goal.
			Assert.Equal(50, Vector3.Distance(goal, food.position), 3);
			Assert.False(Manager.levelBounds.Contains(new Vector2(food.position.x, food.position.z)));
			float peak = 0;
			for (int i = 0; i < 100; i++) {
				Frames(1);
				peak = Mathf.Max(peak, food.position.y - goal.y);
			}
			Assert.Equal(goal, food.position);
			// A 21 m arc over a line that falls 2 m with the goal's height.
			Assert.InRange(peak, 21, 22.5f);
		}

		[Fact]
		public void FoodBeingEatenIsNotExpired()
		{
			Gameplay();
			Frames(1);
			var food = ThrowAside(Manager.iceCreamPrefab, 2.5f);
			Run("wait 1.6");
			Head.GetComponent<DogHeadBase>().StartEating(food);
			// The 2.5 s lifetime passes within these 3.6 s, but food being eaten is neither
			// destroyed nor faded.
			Run("wait 2");
			Assert.True(food != null);
			Assert.Equal(1, food.GetComponent<Renderer>().material.color.a);
		}

		[Fact]
		public void TerrainBaseMapsWorldPositionsOntoTheTerrain()
		{
			Gameplay();
			var terrain = Tagged<TerrainBase>(Tags.Terrain);
			terrain.transform.position = new Vector3(-50, 2, -50);
			Frames(1);
			// With the terrain at (-50, 2, -50), the height ignores the query's y, and x = -80,
			// short of the terrain's origin, gives its base height of 2.
			Assert.Equal(2.75f, terrain.GetHeight(new Vector3(25, 9, 3)), 4);
			Assert.Equal(2, terrain.GetHeight(new Vector3(-80, 0, 0)), 4);
			Vector3 normal = terrain.GetNormal(new Vector3(25, 0, 3));
			Assert.Equal(-0.01f, normal.x, 3);
			Assert.Equal(0, normal.z, 4);
		}

		[Fact]
		public void CrossfadeEndsAtCatalogVolumesAndPlayMusicStopsTheOthers()
		{
			Engine.Reset();
			var audio = Services.audio;
			var music = audio.musicChannels;
			audio.PlayMusicAndStopOthers(1);
			Assert.True(music[1].isPlaying);
			Assert.False(music[0].isPlaying);
			audio.PlayMusicAndStopOthers(0);
			Assert.True(music[0].isPlaying);
			Assert.False(music[1].isPlaying);
			audio.CrossfadeMusic(1, 1);
			Frames(30);
			// Halfway through the 1 s fade the volumes are 0.55 and 0.25; after 61 steps they rest
			// exactly at 0.6 and 0.
			Assert.Equal(0.55f, music[1].volume, 2);
			Assert.Equal(0.25f, music[0].volume, 2);
			Frames(31);
			Assert.Equal(0.6f, music[1].volume);
			Assert.Equal(0, music[0].volume);
			audio.CrossfadeMusic(AudioPlayer.MUSIC_NONE, 0);
			Frames(1);
			Assert.All(music, m => Assert.Equal(0, m.volume));
		}

		[Fact]
		public void RestartingAMusicTrackStopsTheCrossfadeAndStartsOver()
		{
			Gameplay();
			Run("wait 1");
			var player = Manager.audioPlayer;
			var music = Services.audio.musicChannels;
			Assert.True(music[0].time > 0.9f);
			player.CrossfadeMusic(1, 2);
			Run("wait 0.5");
			// Restarting channel 0 mid-fade resets its time and ends the fade, so channel 0 keeps
			// 0.4.
			player.PlayMusicFromBeginningWithDefaultVolume(0);
			Assert.Equal(0, music[0].time);
			Run("wait 0.5");
			Assert.Equal(0.4f, music[0].volume);
			Assert.True(music[0].isPlaying);
		}

		[Fact]
		public void HeadDucksFullyForLiveFoodAndNotForDestroyedFood()
		{
			Gameplay();
			Frames(1);
			var food = ThrowAside(Manager.donutPrefab, 20);
			var head = Head.GetComponent<DogHeadBase>();
			var animator = Head.GetComponent<Animator>();
			head.StartEating(food);
			Frames(1);
			Assert.Equal(1, animator.GetFloat(Animations.Dog.Param_Duck));
			Object.Destroy(food.gameObject);
			Frames(2);
			Assert.True(animator.GetFloat(Animations.Dog.Param_Duck) < 0.5f);
		}

		[Fact]
		public void FoodEatenWhileOscillatingStaysTrackedAndReturnsToItsSize()
		{
			Gameplay();
			Frames(1);
			var food = ThrowAside(Manager.donutPrefab, 3);
			Run("wait 3.8");
			Assert.NotEqual(Vector3.one, food.localScale);
			Head.GetComponent<DogHeadBase>().StartEating(food);
			Run("wait 2");
			Assert.True(food != null);
			Assert.Contains(food, Manager.donuts);
			Assert.Equal(Vector3.one, food.localScale);
		}

		[Fact]
		public void LengthCounterChangesOnlyWhileTheTubeExtends()
		{
			Gameplay();
			Manager.foodSpawnBounds = Aside;
			var counter = Program.Find<LengthCounterBase>();
			var text = counter.GetComponent<Text>();
			text.text = "x";
			Run("wait 1");
			// The counter leaves its text alone while the tube is not extending.
			Assert.Equal("x", text.text);
			Tube.StartExtendAnimation(50);
			Assert.True(Until(() => Tube.extending, 2));
			Frames(5);
			Assert.StartsWith("1.0", text.text);
			Assert.NotEqual(Vector3.one, counter.transform.localScale);
		}
	}
}
