// A plain stand-in for the Unity engine, so that the scripts of src/ build and run here: only the members
// that src/ and the example call. The host sets Input, registers scenes and calls PlayerLoop.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

#pragma warning disable 660, 661
	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new(0, 0, 0);
		public static Vector3 up => new(0, 1, 0);
		public float sqrMagnitude => Dot(this, this);
		public float magnitude => MathF.Sqrt(sqrMagnitude);
		public void Normalize() { if (magnitude > 0) this *= 1 / magnitude; }
		internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		internal static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
		public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
		/// <summary>
		/// Exact equality here; Unity's == also counts vectors within a tiny distance of each other
		/// as equal.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude == 0;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion LookRotation(Vector3 f, Vector3 upwards) {
			f.Normalize();
			var r = Vector3.Cross(upwards, f);
			r.Normalize();
			var u = Vector3.Cross(f, r);
			return new(Half(r.x - u.y - f.z, u.z - f.y), Half(u.y - r.x - f.z, f.x - r.z), Half(f.z - r.x - u.y, r.y - u.x), Half(r.x + u.y + f.z, 1));
		}
		static float Half(float t, float sign) => MathF.CopySign(MathF.Sqrt(MathF.Max(0, 1 + t)) / 2, sign);
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { direction.Normalize(); this.origin = origin; this.direction = direction; }
		public Vector3 GetPoint(float distance) => origin + direction * distance;
	}

	public struct Plane {
		public Vector3 normal;
		public float distance;
		public Plane(Vector3 normal, Vector3 point) { normal.Normalize(); this.normal = normal; distance = -Vector3.Dot(normal, point); }
		public bool Raycast(Ray ray, out float enter) {
			var along = Vector3.Dot(ray.direction, normal);
			enter = along == 0 ? 0 : -(Vector3.Dot(ray.origin, normal) + distance) / along;
			return enter > 0;
		}
	}

	public struct Color {
		public float r, g, b;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
		public static void RGBToHSV(Color c, out float h, out float s, out float v) {
			v = MathF.Max(c.r, MathF.Max(c.g, c.b));
			var d = v - MathF.Min(c.r, MathF.Min(c.g, c.b));
			s = v > 0 ? d / v : 0;
			h = d == 0 ? 0 : v == c.r ? (c.g - c.b) / d : v == c.g ? 2 + (c.b - c.r) / d : 4 + (c.r - c.g) / d;
			h = (h / 6 + 1) % 1;
		}
		public static Color HSVToRGB(float h, float s, float v) {
			float Part(float n) { var k = (n + h * 6) % 6; return v - v * s * Math.Clamp(MathF.Min(k, 4 - k), 0, 1); }
			return new(Part(5), Part(3), Part(1));
		}
	}

	public static class Mathf {
		public static float Max(float a, float b) => MathF.Max(a, b);
		public static float Min(float a, float b) => MathF.Min(a, b);
	}

	public static class Time {
		public static float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode { Escape }
	public enum ForceMode { VelocityChange }

	public static class Input {
		public static Dictionary<string, float> axes = new();
		public static HashSet<KeyCode> keysDown = new();
		public static Vector3 mousePosition;
		/// <summary>
		/// Gives the set value at once and 0 for a name never set; Unity smooths keyboard axes over
		/// time and throws for an axis name that is not set up.
		/// </summary>
		public static float GetAxis(string name) => axes.GetValueOrDefault(name);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	}

	public static class Application {
		public static event Action quitting;
		public static void Quit() => quitting?.Invoke();
	}

	public class Object {
		internal static IEnumerable<GameObject> Tree(GameObject g) => g.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(g);

		// Copies the tree into the running scene; what pointed inside the tree points at the copies.
		public static GameObject Instantiate(GameObject original) {
			var copies = new Dictionary<object, object>();
			foreach (var o in Tree(original).SelectMany(g => g.components.Prepend<Object>(g)))
				copies[o] = o.MemberwiseClone();
			object Map(object v) {
				if (v != null && copies.TryGetValue(v, out var copy)) return copy;
				if (v is UnityEvent e) return new UnityEvent { listeners = (List<UnityAction>)Map(e.listeners) };
				if (v is Delegate d) return Delegate.CreateDelegate(d.GetType(), Map(d.Target), d.Method);
				if (v is not IList list) return v;
				var mapped = (IList)Activator.CreateInstance(v.GetType());
				foreach (var item in list) mapped.Add(Map(item));
				return mapped;
			}
			foreach (var o in copies.Values)
				for (var t = o.GetType(); t != null; t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(o, Map(f.GetValue(o)));
			var root = (GameObject)copies[original];
			PlayerLoop.live.AddRange(Tree(root));
			foreach (var b in Tree(root).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
				PlayerLoop.Send(b, "Awake");
			return root;
		}

		public static void Destroy(GameObject g) => PlayerLoop.doomed.Add(g);

		public static T[] FindObjectsOfType<T>() => PlayerLoop.live.SelectMany(g => g.components).OfType<T>().ToArray();
	}

	// A new GameObject is a template (a prefab or a scene) until Instantiate puts a copy into the running scene.
	public class GameObject : Object {
		internal List<Component> components = new();
		public Transform transform;
		public GameObject(string name) { transform = AddComponent<Transform>(); }
		public T AddComponent<T>() where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
	}

	public class MonoBehaviour : Component {
		internal bool started;
	}

	// Positions are world positions: a parent does not move its children.
	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = new(0, 0, 0, 1);
		internal List<Transform> children = new();
		Transform parentTransform;
		public Transform parent {
			get => parentTransform;
			set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchorMax;
	}

	/// <summary>
	/// Unlike Unity, where gravity is on by default, no gravity, mass, drag or collision response
	/// acts here: the step only moves the body by velocity times fixedDeltaTime.
	/// </summary>
	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
	}

	public class Collider : Component {
		public float radius = 0.5f;
	}

	public class Light : Component {
		public float intensity = 1;
	}

	// Nothing is drawn, so keywords change nothing.
	public class Material {
		internal Dictionary<string, Color> colors = new();
		public void EnableKeyword(string keyword) { }
		public Color GetColor(string name) => colors.GetValueOrDefault(name);
		public void SetColor(string name, Color color) => colors[name] = color;
	}

	public class Renderer : Component {
		public Material sharedMaterial;
		Material ownMaterial;
		public Material material => ownMaterial ??= new() { colors = new(sharedMaterial.colors) };
	}

	// Looks straight down; the 800x600 screen shows 10 world units above and below its middle.
	public class Camera : Component {
		/// <summary>
		/// Takes the first live camera whatever its tag; Unity's main is the first enabled camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
		public Ray ScreenPointToRay(Vector3 p) => new(transform.position + new Vector3((p.x - 400) / 30, 0, (p.y - 300) / 30), Vector3.up * -1);
	}

	public static class PlayerLoop {
		internal static List<GameObject> live = new();
		internal static HashSet<GameObject> doomed = new();
		static HashSet<(Collider, Collider)> touching = new();

		// Skips what a scene load took out of the running scene.
		internal static void Send(Component c, string message, params object[] args) {
			if (live.Contains(c.gameObject))
				c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);
		}

		public static void Step() {
			foreach (var b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started)) {
				b.started = true;
				Send(b, "Start");
			}
			foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
				Send(b, "FixedUpdate");
			foreach (var r in Object.FindObjectsOfType<Rigidbody>())
				r.position += r.velocity * Time.fixedDeltaTime;
			var colliders = Object.FindObjectsOfType<Collider>();
			var now = new HashSet<(Collider, Collider)>();
			for (var i = 0; i < colliders.Length; i++)
				foreach (var b in colliders.Skip(i + 1)) {
					var a = colliders[i];
					if ((a.transform.position - b.transform.position).magnitude >= a.radius + b.radius)
						continue;
					// Every overlap is reported to both objects, with no trigger flag or rigidbody
					// needed and no OnTriggerExit when they part, unlike Unity.
					var message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
					now.Add((a, b));
					foreach (var (self, other) in new[] { (a, b), (b, a) })
						foreach (var script in self.gameObject.components.OfType<MonoBehaviour>().ToList())
							Send(script, message, other);
				}
			touching = now;
			Frame();
			foreach (var g in doomed)
				live.RemoveAll(Object.Tree(g).Contains);
			doomed.Clear();
		}

		// A rendered frame; at high frame rates most of them hold no fixed step.
		public static void Frame() {
			foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
				Send(b, "Update");
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		internal List<UnityAction> listeners = new();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (var call in listeners.ToList()) call(); }
	}
}

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single }

	public static class SceneManager {
		public static Dictionary<string, GameObject> scenes = new();

		/// <summary>
		/// Swaps the scene at once, while Unity completes LoadScene in the next frame.
		/// </summary>
		public static void LoadScene(string name, LoadSceneMode mode) {
			PlayerLoop.live.Clear();
			Object.Instantiate(scenes[name]);
		}
	}
}
