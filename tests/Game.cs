using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;

/// <summary>Runs the example as a player does: its own data folder, actions on standard input.</summary>
sealed class Game : IDisposable
{
	public readonly string Data;
	readonly Process process;
	readonly StringBuilder log = new StringBuilder();
	int read;

	/// <summary>A fresh data folder, or one whose save holds the given PlayerPrefs.</summary>
	public static string Folder(Dictionary<string, object> prefs = null)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		if (prefs != null) File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), JsonSerializer.Serialize(prefs));
		return dir;
	}

	/// <summary>PlayerPrefs of a save whose tutorial has ended, with the given ones on top.</summary>
	public static Dictionary<string, object> SavePrefs((string key, object value)[] prefs)
	{
		var all = new Dictionary<string, object> { ["IsTutorialEnded"] = "True" };
		foreach (var (k, v) in prefs) all[k] = v;
		return all;
	}

	/// <summary>A data folder holding such a save.</summary>
	public static string Saved(params (string key, object value)[] prefs) { return Folder(SavePrefs(prefs)); }

	/// <summary>Starts the example on that data folder, in the given locale (dotted decimals by default).</summary>
	public Game(string data, string locale = "C.UTF-8")
	{
		Data = data;
		var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\" \"" + data + "\"")
		{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, StandardOutputEncoding = Encoding.UTF8 };
		info.Environment["LC_ALL"] = locale;
		process = Process.Start(info);
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (log) log.Append(e.Data).Append('\n'); };
		process.BeginOutputReadLine();
	}

	/// <summary>Plays a whole script and returns everything it printed.</summary>
	public static string Play(string data, params string[] actions)
	{
		using (var g = new Game(data)) { g.Do(actions); return g.Quit(); }
	}

	public void Do(params string[] actions) { foreach (string a in actions) process.StandardInput.WriteLine(a); }

	/// <summary>What was printed since the last call, up to the screen that this asks for.</summary>
	public string Screen()
	{
		Do("screen");
		return Until("[/screen]");
	}

	string Until(string marker)
	{
		var clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < 120)
		{
			lock (log)
			{
				string s = log.ToString();
				int at = s.IndexOf(marker, read, StringComparison.Ordinal);
				if (at >= 0) { string part = s.Substring(read, at + marker.Length - read); read = at + marker.Length; return part; }
			}
			if (process.HasExited) Thread.Sleep(200);
			Thread.Sleep(10);
		}
		throw new TimeoutException("no " + marker + " in:\n" + log);
	}

	/// <summary>Quits (which saves) and returns the whole log.</summary>
	public string Quit()
	{
		Do("quit");
		Until("[quit] saved");
		process.WaitForExit(60000);
		lock (log) return log.ToString();
	}

	public JsonElement Prefs() { return JsonDocument.Parse(File.ReadAllText(Path.Combine(Data, "PlayerPrefs.json"))).RootElement; }

	public void Dispose() { if (!process.HasExited) process.Kill(); process.Dispose(); }
}

static class Screens
{
	/// <summary>The screen positions of the items on a printed screen.</summary>
	public static System.Collections.Generic.List<(int x, int y)> Items(string screen) { return Sprites(screen, @"item\d"); }

	public static (int x, int y) Player(string screen) { return Sprites(screen, "Player")[0]; }

	public static System.Collections.Generic.List<(int x, int y)> Sprites(string screen, string name)
	{
		var list = new System.Collections.Generic.List<(int, int)>();
		foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(screen, @"\b" + name + @"(?:<[^>]*>)? \((-?\d+),(-?\d+)\)"))
			list.Add((int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value)));
		return list;
	}
}
