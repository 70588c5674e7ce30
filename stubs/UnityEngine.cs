// Stand-in for Unity's engine (namespace UnityEngine): only the members that the game's scripts and
// its start call, written from those callers. Nothing is rendered and no physics is simulated;
// Host (UnityEngine.Host.cs) holds the scene and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Object has no == overload here, so a destroyed object does not compare equal to null, unlike
	/// in Unity, where it does.
	/// </summary>
	public class Object
	{
		// Copies the object that holds original, with its children and components, into the scene.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Component component = (Component)original;
			GameObject copy = component.gameObject.Copy(null);
			// The rotation argument is ignored here; Unity applies it to the copy.
			copy.transform.position = position;
			return copy.components[component.gameObject.components.IndexOf(component)];
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			Host.destroyed.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			obj.Remove();
		}

		/// <summary>
		/// Only GameObject overrides this, so destroying a bare component does nothing here,
		/// whereas Unity removes that component from its object.
		/// </summary>
		internal virtual void Remove()
		{
		}
	}

	public sealed class GameObject : Object
	{
		public string name;
		public string tag = "Untagged";
		public int layer;
		internal bool active = true;
		internal bool inScene;
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;

		// Creates an object in the scene with a Transform and the given components.
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = (Transform)AddComponent(typeof(Transform));
			foreach (Type type in components)
				AddComponent(type);
			inScene = true;
			Host.objects.Add(this);
		}

		public Component AddComponent(Type type)
		{
			return Add((Component)Activator.CreateInstance(type));
		}

		private Component Add(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public void SetActive(bool value)
		{
			active = value;
		}

		internal bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that no object carries gives an empty array here; Unity throws for a tag not
			// defined in its tag manager.
			return Host.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		internal GameObject Copy(Transform parent)
		{
			GameObject copy = new GameObject(name) { tag = tag, layer = layer, active = active };
			foreach (Component component in components.Skip(1))
				copy.Add(component.Copy());
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			foreach (Transform child in transform.children)
				child.gameObject.Copy(copy.transform);
			return copy;
		}

		internal override void Remove()
		{
			transform.parent = null;
			Unlist();
		}

		// Takes this object and its children out of the scene.
		internal void Unlist()
		{
			inScene = false;
			Host.objects.Remove(this);
			foreach (Transform child in transform.children)
				child.gameObject.Unlist();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public string tag
		{
			get { return gameObject.tag; }
		}

		public string name
		{
			get { return gameObject.name; }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		internal virtual Component Copy()
		{
			// Fields that refer to other objects still point at the original's, whereas Unity's
			// Instantiate redirects references within the copied hierarchy to the copies.
			return (Component)MemberwiseClone();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		internal override Component Copy()
		{
			MonoBehaviour copy = (MonoBehaviour)base.Copy();
			copy.started = false;
			return copy;
		}
	}

	// Positions only: no rotation or scale.
	public sealed class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
			}
		}

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		// Walks a copy of the children, so a child removed meanwhile does not stop the walk.
		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}
	}

	// Forces move nothing here: an impulse is only added to velocity.
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 velocity;

		public void AddRelativeForce(float x, float y, float z, ForceMode mode)
		{
			velocity = velocity + new Vector3(x, y, z);
		}
	}

	public enum ForceMode
	{
		Impulse
	}

	public class Renderer : Component
	{
		public Material material = new Material();
		public Vector3 size;

		public Bounds bounds
		{
			get { return new Bounds(transform.position, size); }
		}

		// Each copy gets its own material, so colouring one colours no other.
		internal override Component Copy()
		{
			Renderer copy = (Renderer)base.Copy();
			copy.material = new Material { color = material.color };
			return copy;
		}
	}

	public class Material
	{
		public Color color = Color.white;
	}

	public class Collider : Component
	{
	}

	public class MeshCollider : Collider
	{
		public bool convex;
	}

	public class Collision
	{
		public Rigidbody rigidbody;
	}

	public class Camera : Component
	{
		public Rect rect = new Rect(0, 0, 1, 1);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public Vector3 max
		{
			get { return center + size * 0.5f; }
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white
		{
			get { return new Color(1, 1, 1, 1); }
		}

		public static Color operator -(Color x, Color y)
		{
			return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public static Vector2 zero
		{
			get { return new Vector2(); }
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static bool operator ==(Vector3 a, Vector3 b)
		{
			// Equality here is exact; Unity's == on Vector3 treats vectors that differ by a tiny
			// amount as equal.
			return a.Equals(b);
		}

		public static bool operator !=(Vector3 a, Vector3 b)
		{
			return !a.Equals(b);
		}

		public override bool Equals(object other)
		{
			return other is Vector3 && ((Vector3)other).x == x && ((Vector3)other).y == y && ((Vector3)other).z == z;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity
		{
			// This struct holds no values, whereas Unity's identity is (0, 0, 0, 1).
			get { return new Quaternion(); }
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0}, y:{1}, width:{2}, height:{3})", x, y, width, height);
		}
	}

	public class GUISkin
	{
	}

	// What OnGUI draws is written as text: a label's text, a button as [TEXT], a text area's text.
	public static class GUI
	{
		public static GUISkin skin;
		public static bool enabled = true;

		public static void Label(Rect position, string text)
		{
			Host.Print(text);
		}

		public static void Label(Rect position, string text, string style)
		{
			Host.Print(text);
		}

		// True for the first enabled button drawn with the text of this frame's click.
		public static bool Button(Rect position, string text)
		{
			Host.Print("[" + text + "]" + (enabled ? "" : " (disabled)"));
			if (!enabled || Host.click != text)
				return false;
			Host.click = null;
			return true;
		}

		public static string TextArea(Rect position, string text)
		{
			if (Host.typed != null)
				text = Host.typed;
			Host.Print(text);
			return text;
		}

		public static void BeginGroup(Rect position)
		{
		}

		public static void EndGroup()
		{
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}
	}

	public static class Screen
	{
		public static bool showCursor = true;

		public static int width
		{
			// The size is fixed at 1024 by 768 here; Unity reports the actual window's size.
			get { return 1024; }
		}

		public static int height
		{
			get { return 768; }
		}
	}

	// Game time moves only by the host's wait command.
	public static class Time
	{
		public static float time;
		public static float timeScale = 1;
	}

	public enum KeyCode
	{
		Backspace,
		Escape,
		Q,
		Tab
	}

	// The key of this frame's key command is down, for this frame only.
	public static class Input
	{
		public static bool GetKey(KeyCode key)
		{
			return Host.key == key;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Host.key == key;
		}
	}

	public static class Application
	{
		public static int loadedLevel;

		// Takes effect at the end of the frame.
		public static void LoadLevel(int index)
		{
			Host.load = index;
		}

		public static void Quit()
		{
			Host.quit = true;
		}
	}

	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		// From min up to but not including max.
		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}
	}
}
