using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Bratara;

[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// A fresh device for each test: the server stand-in (started once, on a free port), an empty
/// persistent folder, the game's singletons gone as after a new start, and the scene of the host.
/// </summary>
public static class Device
{
	private static string s_Server;
	private static StringWriter s_Log;
	private static readonly System.Net.Http.HttpClient s_Http = new System.Net.Http.HttpClient ();

	/// <summary>
	/// What the game logged since the last New.
	/// </summary>
	public static string Log
	{
		get { return s_Log.ToString (); }
	}

	public static void New (bool _keepData = false)
	{
		StartServer ();
		if (!_keepData)
		{
			Environment.SetEnvironmentVariable ("GAME_PERSISTENT_DIR", Path.Combine (Path.GetTempPath (), "game-test-" + Guid.NewGuid ().ToString ("N")));
		}
		s_Log = new StringWriter ();
		Console.SetOut (s_Log);
		Player.Reset ();
		foreach (Type type in typeof (DataManager).Assembly.GetTypes ())
		{
			Type based = type.BaseType;
			if (based != null && based.IsGenericType && based.GetGenericTypeDefinition () == typeof (SingletonObject<>))
			{
				based.GetField ("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, null);
			}
		}
	}

	public static void Start (bool _keepData = false)
	{
		New (_keepData);
		Player.Invoke (() => Scene.Build ());
	}

	/// <summary>
	/// Boots a new device up to the title with its sign-in buttons.
	/// </summary>
	public static void Title ()
	{
		Start ();
		Until (() => Find<UIPopup> () != null || Find<UITitle> () != null && Button ("m_BtnGuestLogin"));
		if (Find<UIPopup> () != null)
		{
			Do ("click UIPopup OnBtnConfirm");
		}
		Until (() => Find<UIValidClient> () == null && Button ("m_BtnGuestLogin"), 30f);
	}

	/// <summary>
	/// A returning player in the lobby, in one boot: the user's node is made on the server and
	/// patched (multi-path JSON, e.g. {"LAST_EPISODE_INDEX":1}), its id kept on the device as the
	/// game keeps it, then the sign-in and the start. Returns the user id.
	/// </summary>
	public static string Lobby (string _patch)
	{
		Title ();
		string uid = Guid.NewGuid ().ToString ("N");
		SignInElsewhere (uid);
		s_Http.PatchAsync (s_Server + "/USERS/" + uid + ".json", new System.Net.Http.StringContent (_patch)).Result.EnsureSuccessStatusCode ();
		PlayerPrefs.SetString (FirebaseManager.kUUID_KEY, uid);
		Do ("click UITitle OnBtnGuestLogin");
		Do ("click UIGuestLoginPopup OnBtnGuestLogin");
		Xunit.Assert.True (Until (() => Find<UINotice> () != null && Find<UINetworkProgress> () == null, 30f));
		Do ("key escape");
		Until (() => Button ("m_BtnStartGame"));
		Do ("click UITitle OnBtnStart");
		Xunit.Assert.True (Until (() => Find<UILobby> () != null));
		return uid;
	}

	/// <summary>
	/// The user's sign-in on another device, as the server sees it (getAllUserData).
	/// </summary>
	public static void SignInElsewhere (string _uid)
	{
		s_Http.PostAsync (s_Server + "/getAllUserData", new System.Net.Http.FormUrlEncodedContent (new[] { KeyValuePair.Create ("UUID", _uid) })).Result.EnsureSuccessStatusCode ();
	}

	// Frames run far faster than real time here; the short sleep leaves the server time to answer
	// before the game's own timeouts (counted in game time) run out.
	public static string Do (string _command)
	{
		string result = Commands.Execute (_command);
		Player.Frame ();
		Thread.Sleep (5);
		return result;
	}

	public static bool Until (Func<bool> _condition, float _seconds = 20f)
	{
		return Player.RunUntil (_condition, _seconds);
	}

	public static T Find<T> () where T : Component
	{
		GameObject root = GameObject.FindWithTag (kTAG.UIRoot.ToString ());
		return root == null ? null : root.GetComponentsInChildren<T> (false).FirstOrDefault ();
	}

	public static bool Button (string _name)
	{
		GameObject root = GameObject.FindWithTag (kTAG.UIRoot.ToString ());
		return root != null && root.GetComponentsInChildren<Transform> (false).Any (_t => _t.name == _name);
	}

	/// <summary>
	/// The server's database node at that path (JSON), or, with a value, sets it first.
	/// </summary>
	public static System.Text.Json.Nodes.JsonNode Db (string _path, string _put = null)
	{
		StartServer ();
		string url = s_Server + "/" + _path + ".json";
		if (_put != null)
		{
			s_Http.PutAsync (url, new System.Net.Http.StringContent (_put)).Result.EnsureSuccessStatusCode ();
		}
		return System.Text.Json.Nodes.JsonNode.Parse (s_Http.GetStringAsync (url).Result);
	}

	private static void StartServer ([System.Runtime.CompilerServices.CallerFilePath] string _here = "")
	{
		if (s_Server != null)
		{
			return;
		}

		if (Environment.GetEnvironmentVariable ("GAME_ASSETS_DIR") == null)
		{
			Environment.SetEnvironmentVariable ("GAME_ASSETS_DIR", Path.GetFullPath (Path.Combine (Path.GetDirectoryName (_here), "../../Assets")));
		}

		TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
		probe.Start ();
		int port = ((IPEndPoint) probe.LocalEndpoint).Port;
		probe.Stop ();

		string data = Path.Combine (Path.GetTempPath (), "game-test-server-" + Guid.NewGuid ().ToString ("N"));
		Thread server = new Thread (() => GameServer.Program.Main (new[] { port.ToString (), data }));
		server.IsBackground = true;
		server.Start ();
		s_Server = "http://127.0.0.1:" + port;
		Environment.SetEnvironmentVariable ("GAME_SERVER", s_Server);

		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient ())
		{
			for (int i = 0; i < 100; i++)
			{
				try
				{
					client.GetStringAsync (s_Server + "/getServerTime").Wait ();
					return;
				}
				catch (AggregateException)
				{
					Thread.Sleep (100);
				}
			}
		}
	}
}
