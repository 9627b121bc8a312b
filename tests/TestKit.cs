using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game as the Player does: a fresh prefs folder, the scene list, taps and waits.
public sealed class Game : IDisposable
{
	public readonly StringWriter Output = new StringWriter();
	public readonly PlayerCommands Player;

	// prefs: keys saved before the game starts (int, float or string values).
	public Game(params (string key, object value)[] prefs)
	{
		Environment.SetEnvironmentVariable("GAME_NET_ADDRESS", "127.0.0.1");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Application.persistentDataPath);
		Host.Reset();
		// A new process: the voice bundle is loaded again.
		BundleLoader.assetBundleVfx = null;
		// Spawns and aim draw on Random: the same draws every run.
		UnityEngine.Random.seed = 1;
		foreach (var (key, value) in prefs)
		{
			if (value is int i) PlayerPrefs.SetInt(key, i);
			else if (value is float f) PlayerPrefs.SetFloat(key, f);
			else PlayerPrefs.SetString(key, value.ToString());
		}
		Scenes.Register();
		Player = new PlayerCommands(Output);
	}

	// Starts at scene 0 (Splash), or loads the named scene as the Player's `load` does.
	public Game Start(string scene = null)
	{
		if (scene == null) { Host.Start(); Player.Frame(); }
		else Player.Execute("load " + scene);
		return this;
	}

	public Game Do(params string[] lines)
	{
		foreach (string line in lines) Player.Execute(line);
		return this;
	}

	public Game Tap(params string[] names)
	{
		foreach (string name in names) { Player.Tap(name); Player.Wait(0.5f); }
		return this;
	}

	public Game Wait(float seconds) { Player.Wait(seconds); return this; }

	public string Text => Output.ToString();
	public static int Int(string key) => PlayerPrefs.GetInt(key, -999);
	public static GameObject Find(string name) => GameObject.Find(name);

	public void Dispose()
	{
		Player.Dispose();
		Host.Reset();
	}
}
