// Stand-in for the engine's UI components (a plain replacement, not the engine): text, image and
// a button whose listeners the host calls as the UI would on a click.
using System;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class Button : Behaviour
	{
		public event Action onClick;

		public void Press() { onClick?.Invoke(); }
	}
}
