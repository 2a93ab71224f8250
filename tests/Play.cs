using System;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One game on the host's scene with its own save folder, on the test's clock, against the stand-in server.
// A test fails when anything logged an error while it ran.
public class Play : IDisposable
{
	public const string Canvas = "MainManager/Canvas/";
	static Process server;
	static readonly int port = FreePort();
	StringWriter log;
	public readonly string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	static Play() { Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port); }

	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	public static void StartServer()
	{
		if (server != null) return;
		string root = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
		server = Process.Start(new ProcessStartInfo("dotnet", $"{root}/stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls http://127.0.0.1:{port} {Path.GetTempPath()}game-test-server-{port}")
			{ RedirectStandardOutput = true, RedirectStandardError = true });
		// Its logs are drained, as a full pipe would stop it.
		server.BeginOutputReadLine();
		server.BeginErrorReadLine();
		AppDomain.CurrentDomain.ProcessExit += (s, e) => StopServer();
		for (int i = 0; i < 200; i++)
		{
			try { new TcpClient("127.0.0.1", port).Dispose(); return; } catch (SocketException) { Thread.Sleep(50); }
		}
	}

	public static void StopServer()
	{
		server?.Kill();
		server?.WaitForExit();
		server = null;
	}

	readonly bool withServer;

	public Play(bool withServer = true, int seed = 1)
	{
		this.withServer = withServer;
		if (withServer) StartServer();
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save);
		UnityEngine.Random.InitState(seed);
		Restart();
	}

	// A new start of the app on the same save folder.
	public void Restart()
	{
		// The errors of the run before a restart count too.
		if (log != null) NoErrors();
		FrameLoop.Reset();
		Debug.errorCount = 0;
		Console.SetError(log = new StringWriter());
		Scene.Build();
		Step();
		// A player takes longer than the handshake to reach anything that calls the server.
		if (withServer) Until(() => Client.Instance.IsReady() == ServerState.Success);
	}

	// A restart, and a returning player's taps on the title up to the map.
	public void Return()
	{
		Restart();
		Wait(3);
		Tap("StartPanel/first_p");
		Tap("StartPanel/touch_to_");
		Wait(4);
	}

	public void Dispose()
	{
		FrameLoop.Reset();
		NoErrors();
	}

	void NoErrors()
	{
		Assert.True(Debug.errorCount == 0, string.Join("\n", log.ToString().Split('\n').Where(l => l.StartsWith("E") || l.StartsWith("   at")).Take(30)));
	}

	public void Step(int frames = 1, float dt = 1 / 30f) { for (int i = 0; i < frames; i++) FrameLoop.Step(dt); }

	public void Wait(float seconds) { Step((int)Math.Ceiling(seconds * 30)); }

	// Frames on real time until the condition holds, for answers from the server.
	public void Until(Func<bool> condition, double seconds = 15)
	{
		var clock = Stopwatch.StartNew();
		for (double last = 0; !condition(); )
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
			Thread.Sleep(5);
			double now = clock.Elapsed.TotalSeconds;
			Step(1, (float)(now - last));
			last = now;
		}
	}

	public GameObject Find(string path) { return CommandScreen.Resolve(path) ?? CommandScreen.Resolve(Canvas + path); }

	public bool Shown(string path) { var go = Find(path); return go != null && go.activeInHierarchy; }

	public string Text(string path) { return Find(path).GetComponent<Text>().text; }

	public void Tap(string path)
	{
		var go = Find(path);
		Assert.True(go != null, "no object " + path);
		Assert.Null(CommandScreen.Tap(CommandScreen.PathOf(go.transform)));
		Step();
	}

	public void Type(string path, string text) { Assert.Null(CommandScreen.Type(Canvas + path, text)); Step(); }

	// The message panel's text, then its button.
	public string Message(string button = "ok")
	{
		string text = Text("msgPanel/txt");
		Tap("msgPanel/" + button);
		return text;
	}

	public static GameData Data { get { return GameData.Instance; } }

	// The title, the opening story and the name form, up to the map with the news closed and the presents' real
	// money read back from the server.
	public void NewPlayer(string name = "テスト")
	{
		Wait(3);
		if (Shown("StartPanel/first_p")) Tap("StartPanel/first_p");
		Tap("StartPanel/touch_to_");
		for (int i = 0; i < 8; i++) Tap("OPED(Clone)");
		Type("StartPanel/new_panel_/input", name);
		Tap("StartPanel/new_panel_/OK");
		Until(() => Shown("MapPanel") && Shown("newsPanel/newsObject"));
		Tap("newsPanel/newsObject/close");
		Until(() => Shown("newsPanel/presentObject"));
		Tap("newsPanel/presentObject/close");
		Until(() => Data.calculateRealMoney() == 3);
		Wait(3);
	}
}
