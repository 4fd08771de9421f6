// Stand-in for the engine's static services (a plain replacement, not the engine): time, input,
// application, random numbers, resources, logging, gizmos and GUI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Time since start that does not stop for the time scale; the audio clock.
		/// </summary>
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1;

		internal static void Advance()
		{
			frameCount++;
			deltaTime = Engine.FrameTime * timeScale;
			time += deltaTime;
			unscaledTime += Engine.FrameTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = 0;
			frameCount = 0;
			timeScale = 1;
		}
	}

	public enum KeyCode { None, Escape, LeftArrow, RightArrow }

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		/// <summary>
		/// "Horizontal" is -1 with the left arrow held, 1 with the right one, else 0.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			if (axisName != "Horizontal") { return 0; }
			return (held.Contains(KeyCode.RightArrow) ? 1 : 0) - (held.Contains(KeyCode.LeftArrow) ? 1 : 0);
		}

		internal static void NextFrame()
		{
			down = pressed;
			pressed = new HashSet<KeyCode>();
		}

		internal static void Reset()
		{
			held.Clear();
			pressed.Clear();
			down.Clear();
		}
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }

		/// <summary>
		/// Loads the named scene of the build list at the end of the frame.
		/// </summary>
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		public static void Quit() { Engine.quit = true; }
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static void InitState(int seed) { random = new System.Random(seed); }
		/// <summary>
		/// The int form leaves out max.
		/// </summary>
		public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class Resources
	{
		/// <summary>
		/// Reads Resources/{path}.json beside the program into a new asset of type T.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json"));
			return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void DrawLine(Vector3 start, Vector3 end) { Engine.shapes++; }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { Engine.shapes++; }
		public static void DrawRay(Vector3 start, Vector3 dir) { Engine.shapes++; }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { Engine.shapes++; }
	}

	/// <summary>
	/// Shapes are counted, not drawn.
	/// </summary>
	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { Engine.shapes++; }
		public static void DrawSphere(Vector3 center, float radius) { Engine.shapes++; }
		public static void DrawWireSphere(Vector3 center, float radius) { Engine.shapes++; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { Engine.shapes++; }
	}

	public static class GUI
	{
		public static void Label(Rect position, string text) { Engine.labels++; }
	}

	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
	}
}
