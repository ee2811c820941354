// Stand-in for the Unity engine (UnityEngine, .Networking, .UI, .Events and TMPro): the object model, messages,
// serialized fields, coroutines and frame loop that this module calls, so that it runs outside Unity. Not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
	}

	public static class Application
	{
		private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "solnerex");

		public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
			: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory(dataPath).FullName; }
			set { dataPath = value; }
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) {}
	}

	public class Object
	{
		internal static readonly List<Component> live = new List<Component>();
		private bool destroyed;

		public static implicit operator bool(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => base.Equals(other);
		public override int GetHashCode() => base.GetHashCode();

		public static T FindObjectOfType<T>() where T : Object => live.OfType<T>().FirstOrDefault();

		public static void Destroy(Object obj)
		{
			if (obj is Component component && obj)
			{
				live.Remove(component);
				component.gameObject.components.Remove(component);
				if (component is MonoBehaviour behaviour)
				{
					Coroutine.StopAll(behaviour);
					behaviour.Send("OnDisable");
					behaviour.Send("OnDestroy");
				}
			}
			if (obj is GameObject gameObject && obj) gameObject.transform.parent = null;
			if (obj is not null) obj.destroyed = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default;
		}
	}

	public class Transform : Component
	{
		private readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public string name { get; set; }
		public Transform transform { get; }

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			createSerializedFields(component);
			components.Add(component);
			live.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				behaviour.Send("Awake");
				behaviour.Send("OnEnable");
				MonoBehaviour.starting.Add(behaviour);
			}
			return component;
		}

		// as Unity's serializer does: serialized fields of a serializable class start created, strings start empty
		private static void createSerializedFields(Component component)
		{
			for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var kind = field.FieldType;
					if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || field.GetValue(component) != null) continue;
					if (kind == typeof(string)) field.SetValue(component, "");
					else if (!typeof(Object).IsAssignableFrom(kind) && kind.IsDefined(typeof(SerializableAttribute), false)
						&& !kind.IsAbstract && kind.GetConstructor(Type.EmptyTypes) != null)
						field.SetValue(component, Activator.CreateInstance(kind));
				}
			}
		}
	}

	public class MonoBehaviour : Component
	{
		internal static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
		private bool isEnabled = true;

		// turning a behaviour off or on sends OnDisable or OnEnable; one that is off gets no Update
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				Send(value ? "OnEnable" : "OnDisable");
			}
		}

		// Unity's messages go by name to the most derived method of that name, private ones too
		internal void Send(string message)
		{
			for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				if (method == null) continue;
				try
				{
					method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
				}
				catch (Exception e)
				{
					Debug.LogError(e);
				}
				return;
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

		public void StopAllCoroutines() => Coroutine.StopAll(this);
	}

	public class Coroutine
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();
		private readonly MonoBehaviour owner;
		private readonly IEnumerator body;

		private Coroutine(MonoBehaviour owner, IEnumerator body)
		{
			this.owner = owner;
			this.body = body;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine(owner, Flatten(routine));
			running.Add(coroutine);
			coroutine.step();
			return coroutine;
		}

		internal static void StopAll(MonoBehaviour owner) => running.RemoveAll(c => ReferenceEquals(c.owner, owner));

		internal static void RunFrame()
		{
			foreach (var coroutine in running.ToList())
			{
				if (running.Contains(coroutine)) coroutine.step();
			}
		}

		private void step()
		{
			try
			{
				if (body.MoveNext()) return;
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
			running.Remove(this);
		}

		// runs each yielded IEnumerator to its end before going on; anything else yielded waits for the next frame.
		// With a handler, it is called with what any of them throws, or with null at the end.
		internal static IEnumerator Flatten(IEnumerator root, Action<Exception> handler = null)
		{
			var stack = new Stack<IEnumerator>();
			stack.Push(root);
			while (stack.Count > 0)
			{
				var top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e) when (handler != null)
				{
					handler(e);
					yield break;
				}
				if (!more) stack.Pop();
				else if (top.Current is IEnumerator nested) stack.Push(nested);
				else yield return top.Current;
			}
			handler?.Invoke(null);
		}
	}

	// The host's player loop: each Run is one frame (Start for new behaviours, Update, then the waiting coroutines)
	public static class Frames
	{
		public static void Run()
		{
			var batch = MonoBehaviour.starting.ToList();
			MonoBehaviour.starting.Clear();
			foreach (var behaviour in batch.Where(b => b)) behaviour.Send("Start");
			foreach (var behaviour in Object.live.OfType<MonoBehaviour>().ToList().Where(b => b && b.enabled)) behaviour.Send("Update");
			Coroutine.RunFrame();
		}

		public static bool RunUntil(Func<bool> done, double seconds = 10)
		{
			var end = DateTime.UtcNow.AddSeconds(seconds);
			while (!done())
			{
				if (DateTime.UtcNow > end) return false;
				Run();
				Thread.Sleep(1);
			}
			return true;
		}

		// unloads the scene: every behaviour destroyed, every coroutine stopped
		public static void Reset()
		{
			foreach (var component in Object.live.ToList()) Object.Destroy(component);
			Coroutine.running.Clear();
			MonoBehaviour.starting.Clear();
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	// the files under Resources/ beside the program, as Unity's Resources folder
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
		}
	}
}

namespace UnityEngine.Networking
{
	public class UnityWebRequest
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";
	}

	public class UploadHandler
	{
		public byte[] data { get; protected set; }
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public class DownloadHandler {}
}

namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
		public bool interactable = true;
	}
}

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		private Action listeners;
		public void AddListener(Action call) => listeners += call;
		public void Invoke() => listeners?.Invoke();
	}
}

namespace TMPro
{
	public class TMP_Text : UnityEngine.MonoBehaviour
	{
		public string text { get; set; } = "";
	}
}
