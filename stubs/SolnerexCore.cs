// Stand-in for the maker's solnerex.core framework and its zen preferences: commands, finding, data providers,
// logging, platform token, game session, settings, web requests and prefabs, as far as this module calls them.
// The sign-in service and the game server are not rebuilt: the token is republished as it is, and a written
// session message is printed as JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Canis;
using Canis.json;
using Canis.utils.ids;
using JsonFx.Json;
using solnerex.core.commands;
using solnerex.core.data.providers;
using solnerex.core.settings.config.definitions;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace solnerex.core.commands
{
	// an IEnumerator that runs execute(), so that it can be yielded from a coroutine or executed as one
	public abstract class Command : IEnumerator
	{
		private IEnumerator body;

		public object Current => body?.Current;
		public bool MoveNext() => (body ??= execute()).MoveNext();
		public void Reset() => body = null;

		protected abstract IEnumerator execute();
	}

	public interface IFailable
	{
		ErrorInfo Status();
	}

	public class ErrorInfo
	{
		public static readonly ErrorInfo NONE = new ErrorInfo();
		public int Code { get; set; }
	}

	public static class CommandUtil
	{
		public static void Execute(IEnumerator command) => Coroutine.Start(null, command);
	}

	public static class CommandExtensions
	{
		public static void Execute(this IEnumerator command) => CommandUtil.Execute(command);

		public static IEnumerator Then(this IEnumerator command, Action next)
		{
			yield return command;
			next();
		}

		public static IEnumerator OrElse(this IFailable command, IEnumerator fallback)
		{
			yield return command;
			if (command.Status().Code != 0)
			{
				yield return fallback;
			}
		}

		public static IEnumerator WithNestedExceptionHandling(this IEnumerator command, Action<Exception> handler) => Coroutine.Flatten(command, handler);
	}
}

namespace solnerex.core
{
	public static class Finder
	{
		public static T TryFind<T>() where T : Object => Object.FindObjectOfType<T>();

		public static bool TryFind<T>(out T found) where T : Object => (found = TryFind<T>()) != null;

		public static T FindOrThrow<T>() where T : Object => TryFind<T>() ?? throw new InvalidOperationException("No " + typeof(T).Name + " in the scene");
	}

	public static class ClientVersion
	{
		public static string Client { get; set; } = "solnerex-shop";
	}

	public abstract class VersionedSubscriber<T> : VersionedView<T> where T : DataProvider
	{
		private void OnEnable() => onEnable();

		protected virtual void onEnable()
		{
			if (model == null)
			{
				model = GetComponentInParent<T>();
			}
		}
	}
}

namespace solnerex.core.data.providers
{
	public class DataProvider : MonoBehaviour
	{
		public bool Initialized { get; protected set; }
		public int Version { get; private set; }

		protected void markDirty() => Version++;
	}
}

namespace solnerex.core.data.async
{
	public interface IAsyncData<T>
	{
		void Request();
		bool Initialized { get; }
		T Data { get; }
	}

	public interface IAsyncDataWithInput<T>
	{
		void Request(T input);
		bool Initialized { get; }
	}
}

namespace solnerex.core.logging
{
	public interface ILogger
	{
		void Log(LogType logType, string msg, params object[] args);
	}

	public class UnityLogger : ILogger
	{
		public static readonly UnityLogger Instance = new UnityLogger();

		public void Log(LogType logType, string msg, params object[] args)
		{
			var text = args.Length > 0 ? string.Format(msg, args) : msg;
			if (logType == LogType.Log) Debug.Log(text);
			else if (logType == LogType.Warning) Debug.LogWarning(text);
			else Debug.LogError(text);
		}
	}
}

namespace solnerex.core.platform.authentication
{
	public class PlatformToken
	{
		public PlatformToken(string principal, string token, List<ArchetypeID> products)
		{
			Principal = principal;
			Token = token;
			Products = products;
		}

		public string Principal { get; }
		public string Token { get; }
		public List<ArchetypeID> Products { get; }
	}
}

namespace solnerex.core.platform.providers
{
	using solnerex.core.platform.authentication;

	public class PlatformProvider : DataProvider
	{
		private static PlatformToken token;

		public static PlatformToken Token
		{
			get { return token; }
			set
			{
				token = value;
				Finder.TryFind<PlatformProvider>()?.markDirty();
			}
		}

		public static PlatformToken LocalToken { get; set; }

		public static string TokenString => Token?.Token;
	}

	// the sign-in service is not rebuilt: the token it has is published again
	public class RefreshPlatformToken : Command
	{
		protected override IEnumerator execute()
		{
			PlatformProvider.Token = PlatformProvider.Token;
			yield break;
		}
	}
}

namespace solnerex.core.platform.utils
{
	internal class NamespaceMarker {}
}

namespace solnerex.core.session
{
	// the game server is not rebuilt: the session is connected from its start, and what it writes is printed as JSON
	public class SessionProvider : DataProvider
	{
		public class Disconnected {}

		private readonly Dictionary<Type, Action> listeners = new Dictionary<Type, Action>();

		private void Awake() => Initialized = true;

		public void AddListener<T>(Action listener) => listeners[typeof(T)] = listeners.GetValueOrDefault(typeof(T)) + listener;

		public void RemoveListener<T>(Action listener) => listeners[typeof(T)] = listeners.GetValueOrDefault(typeof(T)) - listener;

		public void Disconnect()
		{
			Initialized = false;
			listeners.GetValueOrDefault(typeof(Disconnected))?.Invoke();
		}

		public void Write(object message) => Debug.Log("[session] " + JSON.ToJSON(message));
	}
}

namespace solnerex.core.networking.wargServer.messages.outgoing
{
	public class LogClientError
	{
		public LogClientError(string label, string message, Dictionary<string, string> data)
		{
			Label = label;
			Message = message;
			Data = data;
		}

		[JsonName("label")] public string Label;
		[JsonName("message")] public string Message;
		[JsonName("data")] public Dictionary<string, string> Data;
	}
}

namespace solnerex.core.networking.wargServer.messages.incoming
{
	internal class NamespaceMarker {}
}

namespace solnerex.core.json.timestamp
{
	internal class NamespaceMarker {}
}

namespace solnerex.core.json.platform_id
{
	internal class NamespaceMarker {}
}

namespace solnerex.core.networking.commands
{
	public class SolnerexWebRequestCommand : Command
	{
		public class Result
		{
			public bool HasHttpError;
			public bool HasNetworkError;
			public string Text;
			public string ErrorMessage;
		}

		private static readonly HttpClient client = new HttpClient();
		private readonly HttpRequestMessage request;
		private readonly int timeout;
		private readonly Action<Result> onComplete;

		public SolnerexWebRequestCommand(string url, string method, Dictionary<string, string> headers, DownloadHandler downloadHandler,
			UploadHandler uploadHandler, int timeout, Action<Result> onComplete)
		{
			request = new HttpRequestMessage(new HttpMethod(method), url);
			if (uploadHandler != null) request.Content = new ByteArrayContent(uploadHandler.data);
			foreach (var header in headers)
			{
				if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
					request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			this.timeout = timeout;
			this.onComplete = onComplete;
		}

		public Result Response { get; private set; }

		protected override IEnumerator execute()
		{
			var sending = send();
			while (!sending.IsCompleted)
			{
				yield return null;
			}
			Response = sending.Result;
			onComplete?.Invoke(Response);
		}

		private async Task<Result> send()
		{
			try
			{
				using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout));
				using var answer = await client.SendAsync(request, cancel.Token);
				var text = await answer.Content.ReadAsStringAsync();
				return new Result { HasHttpError = !answer.IsSuccessStatusCode, Text = text, ErrorMessage = answer.IsSuccessStatusCode ? null : $"HTTP {(int)answer.StatusCode}: {text}" };
			}
			catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
			{
				return new Result { HasNetworkError = true, ErrorMessage = e.Message };
			}
		}
	}
}

namespace solnerex.core.settings.config.definitions
{
	public class ConfigDefinition<T>
	{
		public ConfigDefinition(T value) { Value = value; }

		public T Value { get; set; }

		public static explicit operator T(ConfigDefinition<T> definition) => definition.Value;
	}
}

namespace solnerex.core.Unity.SOLNEREX
{
	// the device's network state: available unless a test says otherwise
	public static class SOLNEREXApplication
	{
		public static bool NetworkAvailable { get; set; } = true;
	}
}

namespace solnerex.core.fileio
{
	public static class SOLNEREXFileIO
	{
		public static class File
		{
			public static bool Exists(string path) => System.IO.File.Exists(path);
		}
	}
}

namespace solnerex.core.prefabs
{
	public class PrefabFlavorContext
	{
		public PrefabFlavorContext(List<string> flavors) { Flavors = flavors; }
		public List<string> Flavors { get; }
	}
}

namespace solnerex.core.prefabs.implementations.byflavor
{
	using solnerex.core.prefabs;

	// there is no art here: the prefab of a flavor is a blank placeholder named after it
	public class PrefabByFlavorLoader : MonoBehaviour
	{
		public Transform GetAndInstantiatePrefab(PrefabFlavorContext context, Transform parent)
		{
			var instance = new GameObject(context.Flavors.JoinString("/"));
			instance.transform.parent = parent;
			return instance.transform;
		}
	}
}

namespace zen.src.preferences
{
	public static class Prefs
	{
		public static ConfigDefinition<string> Environment = new ConfigDefinition<string>("production");
	}
}
