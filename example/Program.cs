using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// The example host, doing Unity's part: it loads the scene, runs frames of 1/60 s and passes a
/// player's commands on, one a line: tap PATH, pinch PATH PIXELS, wait SECONDS, show [PATH], quit.
/// </summary>
public static class Program
{
	static GameObject scene;

	public static void Main()
	{
		scene = Scene.Build();
		scene.SetActive(true);
		Run(1f);
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			GameObject target = words.Length > 1 && words[0] != "wait" ? Find(words[1]) : scene;
			if (words[0] == "wait" && words.Length > 1)
				Run(float.Parse(words[1], CultureInfo.InvariantCulture));
			else if (target == null)
				Console.WriteLine("No object at " + words[1]);
			else if (words[0] == "tap")
				target.SendMessage("OnClick");
			else if (words[0] == "pinch" && words.Length > 2)
				target.SendMessage("OnPinch", new PinchGesture { Delta = float.Parse(words[2], CultureInfo.InvariantCulture) });
			else if (words[0] == "show")
				Show(target.transform, 0);
			else
				Console.WriteLine("Commands: tap PATH, pinch PATH PIXELS, wait SECONDS, show [PATH], quit");
			Run(0.25f);
		}
		EngineLoop.Quit();
	}

	/// <summary>
	/// Runs frames for that many seconds of real time.
	/// </summary>
	static void Run(float seconds)
	{
		Stopwatch clock = Stopwatch.StartNew();
		for (int frame = 1; frame <= seconds * 60f; frame++)
		{
			EngineLoop.Step();
			int ahead = (int)(frame * 1000f / 60f - clock.ElapsedMilliseconds);
			if (ahead > 0)
				Thread.Sleep(ahead);
		}
	}

	static GameObject Find(string path)
	{
		Transform t = scene.transform.Find(path.Trim('/'));
		return t == null ? null : t.gameObject;
	}

	/// <summary>
	/// Prints the active objects under t, indented, with each label's text, each sprite's name, each
	/// button's state, each toggle's value and each clipped panel's size.
	/// </summary>
	static void Show(Transform t, int depth)
	{
		if (!t.gameObject.activeSelf)
			return;
		string line = new string(' ', depth * 2) + t.name;
		UILabel label = t.GetComponent<UILabel>();
		UISprite sprite = t.GetComponent<UISprite>();
		UIButton button = t.GetComponent<UIButton>();
		UIToggle toggle = t.GetComponent<UIToggle>();
		UIPanel panel = t.GetComponent<UIPanel>();
		if (label != null)
			line += " \"" + label.text + "\"";
		if (sprite != null)
			line += " [" + sprite.spriteName + "]";
		if (button != null)
			line += button.isEnabled ? " (button)" : " (button, disabled)";
		if (toggle != null)
			line += toggle.value ? " (on)" : " (off)";
		if (panel != null && panel.clipSize.x > 0f)
			line += " (clip " + panel.clipSize.x.ToString("0.00", CultureInfo.InvariantCulture) + " x " + panel.clipSize.y.ToString("0.00", CultureInfo.InvariantCulture) + ")";
		Console.WriteLine(line);
		foreach (Transform child in t.Cast<Transform>())
			Show(child, depth + 1);
	}
}
