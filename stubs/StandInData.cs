// The stand-ins' input: one JSON file, at the path in STANDIN_DATA or else standin-data.json beside
// the program. Current is read once per file and holds the stand-ins' state as they change it;
// Read gives the file as it is now.
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJson;

public static class StandInData
{
	static JSONNode current;
	static string currentPath;
	static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

	public static string FilePath
	{
		get
		{
			string path = Environment.GetEnvironmentVariable("STANDIN_DATA");
			return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "standin-data.json") : path;
		}
	}

	public static JSONNode Current
	{
		get
		{
			if (current == null || currentPath != FilePath)
				Reload();
			return current;
		}
	}

	/// <summary>
	/// The stand-in of that type for the data as loaded now: a new load starts every stand-in over.
	/// </summary>
	public static T Instance<T>() where T : new()
	{
		// Reading Current first loads the data again when the file has changed.
		object instance;
		if (Current == null || !instances.TryGetValue(typeof(T), out instance))
			instances[typeof(T)] = instance = new T();
		return (T)instance;
	}

	public static JSONNode Read()
	{
		return File.Exists(FilePath) ? JSONNode.Parse(File.ReadAllText(FilePath)) : new JSONNode();
	}

	public static void Reload()
	{
		currentPath = FilePath;
		current = Read();
		instances.Clear();
	}
}
