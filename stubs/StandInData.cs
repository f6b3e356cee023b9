// The stand-ins' input: one JSON file, at the path in STANDIN_DATA or else standin-data.json beside
// the program. Current is read once per file and holds the stand-ins' state as they change it;
// Read gives the file as it is now.
using System;
using System.IO;
using SimpleJson;

public static class StandInData
{
	static JSONNode current;
	static string currentPath;

	public static string FilePath
	{
		get
		{
			string path = Environment.GetEnvironmentVariable("STANDIN_DATA");
			return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "standin-data.json") : path;
		}
	}

	/// <summary>
	/// Counts the loads, so that a stand-in can start over when the data is loaded again.
	/// </summary>
	public static int Version { get; private set; }

	public static JSONNode Current
	{
		get
		{
			if (current == null || currentPath != FilePath)
				Reload();
			return current;
		}
	}

	public static JSONNode Read()
	{
		return File.Exists(FilePath) ? JSONNode.Parse(File.ReadAllText(FilePath)) : new JSONNode();
	}

	public static void Reload()
	{
		currentPath = FilePath;
		current = Read();
		Version++;
	}
}
