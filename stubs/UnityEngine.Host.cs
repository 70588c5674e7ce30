// Stand-in for Unity's player loop, part of the engine stand-in: it holds the scene, builds scenes
// with the start's builder and runs one frame for each command read, printing what OnGUI drew.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyed = new List<Object>();
		internal static string click;
		internal static string typed;
		internal static KeyCode? key;
		internal static int? load;
		internal static bool quit;
		private static Action<int> build;
		private static readonly StringBuilder drawn = new StringBuilder();

		// Runs scene 0, then a frame for each line of input until its end or Application.Quit.
		public static void Run(Action<int> buildScene, TextReader input, TextWriter output)
		{
			output.Write(Open(buildScene));
			string line;
			while (!quit && (line = input.ReadLine()) != null)
				output.Write(Do(line));
		}

		// Starts anew with scene 0 and gives back what its first frame drew.
		public static string Open(Action<int> buildScene)
		{
			build = buildScene;
			quit = false;
			Time.time = 0;
			Time.timeScale = 1;
			return LoadScene(0);
		}

		// Prefabs are not in the scene; Object.Instantiate puts copies of them there.
		public static void Prefab(GameObject prefab)
		{
			prefab.Unlist();
		}

		// Runs one command and gives back what it printed.
		public static string Do(string command)
		{
			string[] words = command.Split(new[] { ' ' }, 2);
			string text = words.Length > 1 ? words[1] : "";
			KeyCode pressed;
			float seconds;
			switch (words[0])
			{
				case "":
					return Frame(null);
				case "click":
					click = text;
					return Frame(null);
				case "type":
					typed = text;
					return Frame(null);
				case "key":
					if (!Enum.TryParse(text, out pressed))
						return "no key " + text + "\n";
					key = pressed;
					return Frame(null);
				case "wait":
					if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
						return "no number " + text + "\n";
					Time.time += seconds * Time.timeScale;
					return Frame(null);
				case "enter":
					return Frame(text);
				case "look":
					return Look();
			}
			return "commands: click TEXT, type TEXT, key NAME, enter NAME, wait SECONDS, look, an empty line\n";
		}

		internal static void Print(string text)
		{
			drawn.AppendLine(text);
		}

		private static string LoadScene(int index)
		{
			foreach (GameObject g in objects)
				g.inScene = false;
			objects.Clear();
			destroyed.Clear();
			load = null;
			Application.loadedLevel = index;
			build(index);
			return Frame(null);
		}

		private static string Frame(string entered)
		{
			drawn.Clear();
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
			{
				if (Live(b))
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			if (entered != null)
				Enter(entered);
			foreach (string message in new[] { "FixedUpdate", "Update", "OnGUI" })
			{
				foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
				{
					GUI.enabled = true;
					if (Live(b))
						Call(b, message);
				}
			}
			click = typed = null;
			key = null;
			foreach (Object o in destroyed)
				o.Remove();
			destroyed.Clear();
			string text = drawn + "--\n";
			if (load != null)
				text += LoadScene(load.Value);
			return text;
		}

		private static List<MonoBehaviour> Behaviours()
		{
			return objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		private static bool Live(MonoBehaviour b)
		{
			return b.gameObject.inScene && b.gameObject.activeInHierarchy;
		}

		// An exception in one call is written to standard error, and the frame goes on.
		private static void Call(MonoBehaviour b, string message, params object[] args)
		{
			MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null);
			try
			{
				if (method != null)
					method.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
			}
		}

		// The player walks into the active object of that name nearest to it by x and z.
		private static void Enter(string name)
		{
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			GameObject target = player == null ? null : objects.Where(g => g.name == name && g.activeInHierarchy)
				.OrderBy(g => Flat(g.transform.position - player.transform.position)).FirstOrDefault();
			if (target == null)
			{
				Print("nothing named " + name + " to enter");
				return;
			}
			foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
				Call(b, "OnTriggerEnter", player.GetComponent<Collider>());
		}

		private static float Flat(Vector3 v)
		{
			return v.x * v.x + v.z * v.z;
		}

		// The renderer's stand-in: each active object that has a Renderer, children under their
		// parent, then each camera's rect.
		private static string Look()
		{
			StringBuilder text = new StringBuilder();
			foreach (GameObject g in objects.Where(g => g.transform.parent == null))
				Look(g, "", text);
			foreach (Camera c in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Camera>()))
				text.AppendLine("camera " + c.name + " " + c.rect);
			return text.ToString();
		}

		private static void Look(GameObject g, string indent, StringBuilder text)
		{
			if (!g.active)
				return;
			Renderer r = g.renderer;
			if (r != null)
			{
				text.AppendLine(indent + g.name + " " + g.transform.position + " " + r.material.color);
				indent += "  ";
			}
			foreach (Transform child in g.transform.children)
				Look(child.gameObject, indent, text);
		}
	}
}
