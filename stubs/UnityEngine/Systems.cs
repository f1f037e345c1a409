// Part of a plain stand-in for the Unity engine, not Unity itself: input, time, screen, GUI, physics
// queries, resources and logging, written from the game's calls. Host.cs sets what they read.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public static class Screen {
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
	}

	// Time runs in fixed frames of 1/60 s.
	public static class Time {
		public static float timeScale = 1.0f;
		public static float deltaTime { get { return timeScale / 60f; } }
	}

	// The mouse and the keys that Host set for this frame: a release counts in its frame only.
	public static class Input {
		public static Vector3 mousePosition { get { return Host.mouse; } }

		public static bool GetMouseButtonUp(int button) { return button == 0 && Host.mouseUp; }

		public static bool GetKeyUp(KeyCode key) { return Host.keyUp == key; }
	}

	public struct RaycastHit2D {
		public Collider2D collider;

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D {
		// Only the point is used: the enabled box that holds it, the one drawn on top where several do.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
			return new RaycastHit2D { collider = Host.colliders()
				.Where(c => Math.Abs(origin.x - c.transform.position.x) <= c.size.x / 2 && Math.Abs(origin.y - c.transform.position.y) <= c.size.y / 2)
				.OrderBy(c => c.renderer ? c.renderer.sortingOrder : 0).ThenBy(c => c.GetInstanceID()).LastOrDefault() };
		}
	}

	// Immediate-mode GUI: each call is kept for the view; a button is pressed by this frame's click.
	public static class GUI {
		public static Color color = Color.white;

		public static void Label(Rect position, string text) {
			Host.gui.Add("Label " + position + " \"" + text + "\" " + color);
		}

		public static bool Button(Rect position, string text) {
			Host.gui.Add("Button " + position + " \"" + text + "\" " + color);
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) {
			Host.gui.Add("Texture " + position + " " + (image ? image.name : "none"));
		}
	}

	public static class Resources {
		// A prefab that the host registered under the path, else Resources/<path>.txt beside the program.
		public static Object Load(string path) {
			Object prefab;
			if (Host.prefabs.TryGetValue(path, out prefab)) return prefab;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new TextAsset { name = path, bytes = File.ReadAllBytes(file) } : null;
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public static class Application {
		public static void Quit() { Host.quit = true; }
	}
}
