// Part of a plain stand-in for the Unity engine, not Unity itself: objects, components and assets,
// written from the game's calls. Host.cs keeps the scene and runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Only GameObjects can be destroyed in this stub, since the frame's deferred destroy casts
	/// each entry; Unity's Destroy also removes a single component or an asset.
	/// </summary>
	public class Object {
		static int lastId;
		int id = ++lastId;
		internal bool destroyed;

		public string name { get; set; }

		public int GetInstanceID() { return id; }

		internal virtual bool alive { get { return !destroyed; } }

		// A destroyed object tests false.
		public static implicit operator bool(Object o) { return o != null && o.alive; }

		// Copies the whole hierarchy into the scene, then wakes its scripts.
		public static Object Instantiate(Object original) {
			GameObject copy = Host.copy((GameObject)original, null);
			copy.name = original.name + "(Clone)";
			Host.wake(copy);
			return copy;
		}

		public static void Destroy(Object o) { Host.doomed.Add(o); }

		public static void DestroyImmediate(Object o) { Host.destroy((GameObject)o); }
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool inScene;

		public string tag { get; set; }
		public Transform transform { get { return (Transform)components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		public GameObject(string name) : this(name, true) {}

		internal GameObject(string name, bool inScene) {
			this.name = name;
			this.inScene = inScene;
			components.Add(new Transform { gameObject = this });
			if (inScene) Host.scene.Add(this);
		}

		// On a scene object the script wakes at once; a prefab's scripts get no messages.
		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			if (inScene) Host.send(c, "Awake");
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>() {
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		public bool CompareTag(string t) { return tag == t; }

		/// <summary>
		/// An undefined tag gives an empty array in this stub, where Unity throws an exception.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string t) { return Host.scene.Where(go => go.tag == t).ToArray(); }

		public static GameObject FindGameObjectWithTag(string t) { return FindGameObjectsWithTag(t).FirstOrDefault(); }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }

		internal override bool alive { get { return gameObject.alive; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		// A copy for Instantiate: the engine's own settings, and a script's public fields.
		internal Component copy(GameObject owner) {
			Component c = (Component)Activator.CreateInstance(GetType());
			c.gameObject = owner;
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsPublic || t.Assembly == typeof(Component).Assembly) {
						object value = f.GetValue(this);
						Material m = value as Material;
						f.SetValue(c, m != null ? new Material { color = m.color } : value);
					}
				}
			}
			return c;
		}
	}

	// A child's position is its parent's plus localPosition; rotation is the object's own.
	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion rotation { get; set; }

		/// <summary>
		/// The parent's rotation and scale are ignored here, while Unity applies them to
		/// localPosition before adding the parent's position.
		/// </summary>
		public Vector3 position {
			get { return parentTransform != null ? parentTransform.position + localPosition : localPosition; }
			set { localPosition = parentTransform != null ? value - parentTransform.position : value; }
		}

		// Keeps the world position, as Unity does.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;
	}

	public class Material {
		public Color color = Color.white;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public int sortingLayerID;
		public int sortingOrder;
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
	}

	public class MeshRenderer : Renderer {}

	public class TextMesh : Component {
		public string text;
	}

	public class Collider2D : Component {
		public bool enabled = true;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
	}

	// Orthographic, looking down z: screen pixels from the bottom left, the camera at the screen centre.
	public class Camera : Component {
		/// <summary>
		/// Starts at 30 in this stub, where a new Unity camera starts at 5.
		/// </summary>
		public float orthographicSize = 30;

		public static Camera main {
			get {
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go ? go.GetComponent<Camera>() : null;
			}
		}

		float pixelsPerUnit { get { return Screen.height / (2 * orthographicSize); } }

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / pixelsPerUnit, c.y + (p.y - Screen.height / 2f) / pixelsPerUnit, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w) {
			Vector3 c = transform.position;
			return new Vector3(Screen.width / 2f + (w.x - c.x) * pixelsPerUnit, Screen.height / 2f + (w.y - c.y) * pixelsPerUnit, w.z - c.z);
		}
	}

	public class Sprite : Object {}

	public class Texture : Object {}

	public class TextAsset : Object {
		public byte[] bytes { get; internal set; }
	}
}
