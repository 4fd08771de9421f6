// The host's part: starts the game on the engine stand-in, feeds it input from a script and runs
// the frames, printing the log, each scene load, the quit and a status line once a second.
//
//   dotnet run --project example -- [script] [--gizmos]
//
// A step a line, # starts a comment: wait 2 | hold left 1.5 | hold right 1 | touch left 1 |
// touch right 1 (the mobile buttons) | press escape | click <button>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Cynevik;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string script = args.FirstOrDefault(a => !a.StartsWith("--"));
			Levels.Start(args.Contains("--gizmos"));
			Run(script != null ? File.ReadLines(script) : ReadInput());
		}

		static IEnumerable<string> ReadInput()
		{
			for (string line; (line = Console.ReadLine()) != null;) { yield return line; }
		}

		/// <summary>
		/// Plays the steps until they end or the game quits.
		/// </summary>
		public static void Run(IEnumerable<string> steps)
		{
			foreach (string step in steps) {
				string[] words = step.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) { continue; }
				float.TryParse(words.Last(), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds);
				switch (words[0]) {
				case "wait":
					Frames(seconds);
					break;
				case "hold":
					var key = words[1] == "left" ? KeyCode.LeftArrow : KeyCode.RightArrow;
					Engine.Hold(key, true);
					Frames(seconds);
					Engine.Hold(key, false);
					break;
				case "touch":
					Touch(words[1] == "left", true);
					Frames(seconds);
					Touch(words[1] == "left", false);
					break;
				case "press":
					Engine.Press(KeyCode.Escape);
					Frames(0);
					break;
				case "click":
					var button = Engine.objects.FirstOrDefault(g => g.name.Equals(words[1], StringComparison.OrdinalIgnoreCase) && g.GetComponent<Button>());
					if (button == null) {
						Console.WriteLine("[no button] " + words[1]);
					} else {
						button.GetComponent<Button>().Press();
					}
					Frames(0);
					break;
				default:
					Console.WriteLine("[unknown step] " + step);
					break;
				}
				if (Engine.quit) { return; }
			}
		}

		static void Touch(bool left, bool down)
		{
			var head = GameObject.FindWithTag(Tags.Player)?.GetComponent<MoveHead>();
			if (head == null) { return; }
			if (left) { head.mobileLeftButtonDown = down; } else { head.mobileRightButtonDown = down; }
		}

		/// <summary>
		/// Runs the frames of the given seconds, at least one.
		/// </summary>
		static void Frames(float seconds)
		{
			for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime)); i++) {
				Engine.Step();
				if (Engine.quit) {
					Console.WriteLine("[quit]");
					return;
				}
				if (Time.frameCount % 60 == 0) { Console.WriteLine(Status()); }
			}
		}

		public static string Status()
		{
			var head = GameObject.FindWithTag(Tags.Player);
			var manager = GameObject.FindWithTag(Tags.GameManager)?.GetComponent<GameManager>();
			var flyer = Find<SplinePath>();
			var audio = Services.audio;
			var sounds = audio.GetComponents<AudioSource>().Where(s => s.isPlaying && !s.loop).Select(s => s.clip.name);
			var music = audio.musicChannels.Select(m => (m.isPlaying ? "" : "-") + m.volume.ToString("F2"));
			string status = string.Format("[{0:F2}s] {1} scale {2}", Time.time, Application.loadedLevelName, Time.timeScale);
			if (head != null) {
				int depth = manager.iceCreams.Count(i => i.GetComponent<Renderer>().sharedMaterial.GetInt("_ZWrite") == 1);
				status += string.Format(" | head {0} | {1} | donuts {2} ice creams {3} ({4} writing depth) | announcer {5}",
					head.transform.position, Find<LengthCounterBase>().GetComponent<Text>().text, manager.donuts.Count,
					manager.iceCreams.Count, depth, GameObject.FindWithTag(Tags.Announcer).GetComponent<Image>().enabled ? "shown" : "hidden");
			}
			if (flyer != null) {
				status += " | flyer " + flyer.transform.position;
			}
			status += " | sounds [" + string.Join(" ", sounds) + "] music [" + string.Join(" ", music) + "]";
			if (Engine.gizmos) {
				status += string.Format(" | drawn {0} shapes {1} labels", Engine.shapes, Engine.labels);
				Engine.shapes = Engine.labels = 0;
			}
			return status;
		}

		public static T Find<T>() where T : Component
		{
			return Engine.objects.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c);
		}
	}
}
