using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty save and the example's scene; an exception logged by a script
/// fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly List<string> exceptions = new List<string>();

	protected GameTest()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "td-tests-" + Environment.ProcessId);
		PlayerPrefs.DeleteAll();
		Application.logMessageReceived += OnLog;
		Program.BuildGame();
		UnityEngine.Random.InitState(1);
	}

	void OnLog(string text, string stack, LogType type)
	{
		if (type == LogType.Exception)
			exceptions.Add(text + "\n" + stack);
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		Assert.Empty(exceptions);
	}

	protected static string Run(string line)
	{
		return Program.Run(line);
	}

	protected static T Get<T>(string name) where T : Component
	{
		return Program.Find(name).GetComponent<T>();
	}
}
