using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using Facebook.Unity;
using Prime31;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from a clean engine, fresh PlayerPrefs and its own stand-in data.
/// </summary>
static class TestGame
{
	static readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	static TestGame()
	{
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("PLAYER_PREFS_FILE", Path.Combine(folder, "prefs.json"));
		Environment.SetEnvironmentVariable("STANDIN_DATA", Path.Combine(folder, "standin-data.json"));
	}

	public static JsonNode Data;
	public static GameObject Root;

	/// <summary>
	/// Starts the game as the host does, on the example's stand-in data with the test's edits.
	/// </summary>
	public static GameObject Start(Action<JsonNode> edit = null)
	{
		Data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "standin-data.json")));
		if (edit != null)
			edit(Data);
		Reset(Data.ToJsonString());
		return Restart();
	}

	/// <summary>
	/// Quits and starts again, keeping PlayerPrefs and the stand-ins' state.
	/// </summary>
	public static GameObject Restart()
	{
		EngineLoop.Quit();
		Root = Scene.Build();
		Root.SetActive(true);
		Frames(10);
		return Root;
	}

	public static void SetReachable(bool reachable)
	{
		Data["server"]["reachable"] = reachable;
		WriteData(Data.ToJsonString());
	}

	public static GameObject Find(string path)
	{
		return Root.transform.Find(path).gameObject;
	}

	public static string Text(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	public static IAPStoreProduct Pack(string productId)
	{
		return Game.Instance.InAppPurchaseStoreItems.Find(x => x.ProductId == productId);
	}

	public static void Tap(string path, int frames = 5)
	{
		Find(path).SendMessage("OnClick");
		Frames(frames);
	}

	public static void Reset(string data)
	{
		EngineLoop.Quit();
		PlayerPrefs.DeleteAll();
		WriteData(data);
		StandInData.Reload();
		IAP.paymentsOn = false;
		IAP.androidPurchasedItems.Clear();
		FB.LogOut();
		GameManager.isShuttingDown = false;
		AccountManager.IsFbAuthentificated = false;
	}

	public static void WriteData(string data)
	{
		File.WriteAllText(StandInData.FilePath, data);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			EngineLoop.Step();
	}

	/// <summary>
	/// What the game logs while the action runs.
	/// </summary>
	public static string Log(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter(new StringBuilder());
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}
}
