// Part of a plain stand-in for the Unity engine, not Unity itself: the scene, the frame loop that
// sends the scripts their messages, the input a host feeds in, and a text view in place of a renderer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine {

	public static class Host {
		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<Object> doomed = new List<Object>();
		internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
		internal static Vector3 mouse;
		internal static bool mouseUp;
		internal static KeyCode? keyUp;
		// What GUI drew in the last frame, a line a call.
		public static List<string> gui = new List<string>();
		// Set by Application.Quit.
		public static bool quit;

		// An empty scene, as at the start of a run.
		public static void reset() {
			foreach (GameObject go in scene.ToArray()) destroy(go);
			doomed.Clear();
			prefabs.Clear();
			touching.Clear();
			gui.Clear();
			mouse = Vector3.zero;
			mouseUp = false;
			keyUp = null;
			quit = false;
			Time.timeScale = 1.0f;
			GUI.color = Color.white;
		}

		// A template outside the scene: no messages, not found by tag.
		public static GameObject prefab(string name) { return new GameObject(name, false); }

		// What Resources.Load(path) returns.
		public static void register(string path, GameObject prefab) { prefabs[path] = prefab; }

		public static void click(float x, float y) {
			mouseUp = true;
			move(x, y);
		}

		public static void move(float x, float y) {
			mouse = new Vector3(x, y, 0);
			frame();
		}

		public static void key(KeyCode k) {
			keyUp = k;
			frame();
		}

		// One frame: Start for new scripts, triggers, Update, OnGUI, then the deferred destroys.
		public static void frame() {
			MonoBehaviour[] scripts = scene.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
			foreach (MonoBehaviour s in scripts.Where(s => !s.started)) {
				s.started = true;
				if (s) send(s, "Start");
			}
			triggers();
			foreach (MonoBehaviour s in scripts) if (s) send(s, "Update");
			gui.Clear();
			foreach (MonoBehaviour s in scripts) if (s) send(s, "OnGUI");
			foreach (Object o in doomed.ToArray()) destroy((GameObject)o);
			doomed.Clear();
			mouseUp = false;
			keyUp = null;
		}

		// A line for each enabled renderer in the scene, then the GUI calls of the last frame.
		public static string view() {
			StringBuilder text = new StringBuilder();
			foreach (GameObject go in scene) {
				foreach (Renderer r in go.components.OfType<Renderer>().Where(r => r.enabled)) {
					Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
					SpriteRenderer sprite = r as SpriteRenderer;
					string shows = sprite != null ? "sprite " + (sprite.sprite ? sprite.sprite.name : "none") : "text \"" + r.GetComponent<TextMesh>().text + "\"";
					string colour = r.material.color.Equals(Color.white) ? "" : " " + r.material.color;
					text.AppendLine(FormattableString.Invariant($"{go.name} ({p.x:0},{p.y:0}) rot {go.transform.rotation.eulerAngles.z:0} {shows}{colour}"));
				}
			}
			foreach (string call in gui) text.AppendLine("GUI " + call);
			return text.ToString();
		}

		internal static GameObject copy(GameObject original, Transform parent) {
			GameObject go = new GameObject(original.name, true) { tag = original.tag };
			go.transform.parent = parent;
			go.transform.localPosition = original.transform.localPosition;
			go.transform.rotation = original.transform.rotation;
			foreach (Component c in original.components.Skip(1)) go.components.Add(c.copy(go));
			foreach (Transform child in original.transform.children) copy(child.gameObject, go.transform);
			return go;
		}

		internal static void wake(GameObject go) {
			foreach (MonoBehaviour s in go.GetComponentsInChildren<MonoBehaviour>()) send(s, "Awake");
		}

		// Takes the children too; the object leaves its parent and the scene.
		internal static void destroy(GameObject go) {
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToArray()) destroy(child.gameObject);
			go.transform.parent = null;
			go.destroyed = true;
			scene.Remove(go);
		}

		internal static void send(Component c, string message, params object[] args) {
			MethodInfo m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		internal static IEnumerable<BoxCollider2D> colliders() {
			return scene.SelectMany(go => go.components.OfType<BoxCollider2D>()).Where(c => c.enabled);
		}

		// Enter for boxes that began to overlap, exit for those that stopped while both stay enabled.
		static void triggers() {
			BoxCollider2D[] boxes = colliders().ToArray();
			HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for (int i = 0; i < boxes.Length; i++) {
				for (int j = i + 1; j < boxes.Length; j++) {
					Vector3 d = boxes[i].transform.position - boxes[j].transform.position;
					if (Math.Abs(d.x) < (boxes[i].size.x + boxes[j].size.x) / 2 && Math.Abs(d.y) < (boxes[i].size.y + boxes[j].size.y) / 2) now.Add((boxes[i], boxes[j]));
				}
			}
			foreach ((BoxCollider2D a, BoxCollider2D b) in now.Where(p => !touching.Contains(p)).ToArray()) tell(a, b, "OnTriggerEnter2D");
			foreach ((BoxCollider2D a, BoxCollider2D b) in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && p.Item1.enabled && p.Item2.enabled).ToArray()) tell(a, b, "OnTriggerExit2D");
			touching = now;
		}

		static void tell(BoxCollider2D a, BoxCollider2D b, string message) {
			foreach (MonoBehaviour s in a.gameObject.components.OfType<MonoBehaviour>().ToArray()) send(s, message, b);
			foreach (MonoBehaviour s in b.gameObject.components.OfType<MonoBehaviour>().ToArray()) send(s, message, a);
		}
	}
}
