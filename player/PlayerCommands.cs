/*
 * Reads a line-based script and runs each command against the Host: stepping frames, setting
 * touch, key, axis and typed input, loading scenes, or printing object and preference state. Every
 * stepped frame goes through Frame, which paces itself to real time when RealTime is set and
 * reports texts that appeared or changed since the previous frame. Host output lines are copied to
 * the same writer from construction until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

// The Player's commands: steps the Host's frames, feeds input, and prints what the game shows.
public class PlayerCommands : IDisposable
{
	const float FrameTime = 1f / 30f;
	readonly TextWriter output;
	/// <summary>
	/// The previous frame's texts, keyed by component; Shown compares against them, and each frame
	/// replaces the whole dictionary.
	/// </summary>
	Dictionary<Component, string> shownTexts = new Dictionary<Component, string>();
	HashSet<string> shownGui = new HashSet<string>();
	/// <summary>
	/// Set by quit; together with Host.QuitRequested it ends Run and Wait.
	/// </summary>
	bool stopped;
	// The start paces frames at 30 a second of real time, as a phone does (the game reads the clock
	// too, and two Players on this machine must meet); tests step as fast as they can.
	public static bool RealTime;
	readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
	/// <summary>
	/// Counts frames only while RealTime is on, and sets the pacing clock's target.
	/// </summary>
	long frames;

	public PlayerCommands(TextWriter output)
	{
		this.output = output;
		// Dispose must remove this handler, or the Host keeps writing to this output.
		Host.Output += Write;
		// The game's install puts the voice bundle into the data folder; a blank one stands for it.
		string bundle = Path.Combine(Application.persistentDataPath, BundleLoader.assetBundleNames[0] + ".assetbundle");
		Directory.CreateDirectory(Application.persistentDataPath);
		// An existing bundle file is left alone; only a missing one is created, empty.
		if (!File.Exists(bundle)) File.WriteAllBytes(bundle, new byte[0]);
	}

	public void Dispose()
	{
		Host.Output -= Write;
	}

	public bool Stopped { get { return stopped || Host.QuitRequested; } }

	// The whole start: the scene list, scene 0, then the script's commands.
	public static void Run(TextReader script, TextWriter output)
	{
		// Scenes must be registered before Host.Start.
		Scenes.Register();
		using (PlayerCommands player = new PlayerCommands(output))
		{
			Host.Start();
			player.Run(script);
		}
	}

	public void Run(TextReader script)
	{
		string line;
		while (!Stopped && (line = script.ReadLine()) != null)
			Execute(line);
	}

	public void Execute(string line)
	{
		line = line.Trim();
		// Blank lines and lines starting with # are skipped.
		if (line.Length == 0 || line.StartsWith("#"))
			return;
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
		// For "touch 0 began 120 340", command is touch and words are 0, began, 120 and 340; phase
		// and key names parse without regard to case.
		string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (command)
		{
			case "wait":
				// For example, wait 1 steps 30 frames.
				Wait(Number(rest));
				break;
			case "tap":
				Tap(rest);
				break;
			case "touch":
				Input.SetTouch(int.Parse(words[0]), (TouchPhase)Enum.Parse(typeof(TouchPhase), words[1], true),
					new Vector2(Number(words[2]), Number(words[3])));
				Frame();
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
				Frame();
				break;
			case "axis":
				// axis, print, prefs and quit step no frame.
				Input.SetAxis(words[0], Number(words[1]));
				break;
			case "type":
				GUI.TypedText = rest;
				Frame();
				break;
			case "load":
				int index;
				// A number loads a scene by build index; anything else loads it by name.
				if (int.TryParse(rest, out index))
					Application.LoadLevel(index);
				else
					Application.LoadLevel(rest);
				Frame();
				break;
			case "print":
				Print(rest);
				break;
			case "prefs":
				output.WriteLine("prefs " + rest + ": " + Pref(rest));
				break;
			case "quit":
				stopped = true;
				break;
			default:
				output.WriteLine("unknown command: " + line);
				break;
		}
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	void Write(string line)
	{
		output.WriteLine(line);
	}

	public void Wait(float seconds)
	{
		// Seconds round to whole frames, so 1 gives 30 and 0.01 gives none; quitting ends the loop
		// early.
		for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0 && !Stopped; i--)
			Frame();
	}

	// One frame, then whatever texts appeared or changed in it.
	public void Frame()
	{
		Host.Step();
		// ++frames comes after RealTime in the &&, so it only counts while pacing. At frame 30 the
		// target is 1000 ms: with 900 ms elapsed it sleeps 100, and when behind it doesn't sleep,
		// so later frames run back to back until caught up.
		if (RealTime && ++frames * FrameTime * 1000 > clock.ElapsedMilliseconds)
			System.Threading.Thread.Sleep((int)(frames * FrameTime * 1000 - clock.ElapsedMilliseconds));
		var texts = new Dictionary<Component, string>();
		// Only text on active objects whose renderer is enabled, or that have no renderer, counts
		// as shown.
		foreach (TextMesh t in Object.FindObjectsOfType(typeof(TextMesh)))
			if (t.renderer == null || t.renderer.enabled)
				Shown(texts, t, t.text);
		foreach (GUIText t in Object.FindObjectsOfType(typeof(GUIText)))
			if (t.enabled)
				Shown(texts, t, t.text);
		// Texts missing from this frame drop out, so one that reappears is printed again.
		shownTexts = texts;
		var gui = new HashSet<string>(GUI.FrameTexts);
		foreach (string s in GUI.FrameTexts)
			if (!shownGui.Contains(s) && !string.IsNullOrEmpty(s))
				output.WriteLine("gui " + OneLine(s));
		shownGui = gui;
	}

	void Shown(Dictionary<Component, string> texts, Component c, string text)
	{
		string before;
		texts[c] = text;
		// Empty texts are recorded but never printed.
		if (!string.IsNullOrEmpty(text) && (!shownTexts.TryGetValue(c, out before) || before != text))
			output.WriteLine("text " + c.gameObject.name + ": " + OneLine(text));
	}

	static string OneLine(string s)
	{
		// For example, "Locked\nFinish the story" prints as "Locked / Finish the story".
		return s.TrimEnd().Replace("\r", "").Replace("\n", " / ");
	}

	// A touch that begins on one frame and ends on the next, at the object's point on screen.
	public void Tap(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			output.WriteLine("no active object " + name);
			return;
		}
		// Aims at the collider's centre if there is one, and otherwise at the transform's
		// position.
		Vector3 point = go.collider != null ? go.collider.bounds.center : go.transform.position;
		Camera seen = null;
		Vector3 screen = Vector3.zero;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
		{
			// Skips disabled cameras and cameras whose culling mask leaves out the object's layer.
			if (!cam.enabled || (cam.cullingMask & (1 << go.layer)) == 0)
				continue;
			Vector3 s = cam.WorldToScreenPoint(point);
			// Among cameras that see the point inside the screen, the one with the highest depth
			// wins.
			if (s.z > 0 && s.x >= 0 && s.y >= 0 && s.x <= Screen.width && s.y <= Screen.height && (seen == null || cam.depth > seen.depth))
			{
				seen = cam;
				screen = s;
			}
		}
		if (seen == null)
		{
			output.WriteLine("not on screen: " + name);
			return;
		}
		// Began and Ended land on two consecutive frames at the same point.
		Input.SetTouch(0, TouchPhase.Began, screen);
		Frame();
		Input.SetTouch(0, TouchPhase.Ended, screen);
		Frame();
	}

	void Print(string name)
	{
		GameObject found = null;
		// Includes inactive objects; an active match wins over an inactive one with the same name.
		foreach (GameObject go in Object.FindObjectsOfTypeAll(typeof(GameObject)))
			if (go.name == name && (found == null || (go.active && !found.active)))
				found = go;
		if (found == null)
		{
			output.WriteLine("no object " + name);
			return;
		}
		string line = "print " + name + ": active " + found.active + ", position " + found.transform.position + ", scale " + found.transform.localScale;
		TextMesh mesh = (TextMesh)found.GetComponent(typeof(TextMesh));
		if (mesh != null)
			line += ", text \"" + OneLine(mesh.text) + "\"";
		if (found.guiText != null)
			line += ", text \"" + OneLine(found.guiText.text) + "\"";
		if (found.guiTexture != null)
			line += ", pixelInset " + found.guiTexture.pixelInset;
		output.WriteLine(line);
	}

	static string Pref(string key)
	{
		if (!PlayerPrefs.HasKey(key))
			return "(none)";
		// PlayerPrefs returns the given default when the key holds another type, so the "\0" and
		// int.MinValue sentinels tell string, int and float values apart.
		string s = PlayerPrefs.GetString(key, "\0");
		if (s != "\0")
			return s;
		int i = PlayerPrefs.GetInt(key, int.MinValue);
		if (i != int.MinValue)
			return i.ToString(CultureInfo.InvariantCulture);
		return PlayerPrefs.GetFloat(key, 0).ToString(CultureInfo.InvariantCulture);
	}
}
