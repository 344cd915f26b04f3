/*
 * Plays the game from typed actions, one a line on standard input, and prints the log as it goes:
 *   wait SECONDS | tap X Y | click BUTTON | press LABEL | pause | resume | seed N | screen | quit
 * The first argument is the data folder (PlayerPrefs, screenshots, the icon ads' HTML files).
 */
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		Host.BeginLoad(args.Length > 0 ? args[0] : "data");
		Scene.Build();
		Host.EndLoad();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			string[] words = line.Split(' ', 2);
			string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			string problem = null;
			switch (words[0])
			{
				case "wait": Host.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "tap":
					string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Host.Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
					Host.Frame();
					break;
				case "click": problem = Host.Click(rest); Host.Frame(); break;
				case "press": if (!DialogManager.Instance.Press(rest)) problem = "no dialog button " + rest; Host.Frame(); break;
				case "pause": Host.Pause(true); break;
				case "resume": Host.Pause(false); Host.Frame(); break;
				case "seed": UnityEngine.Random.InitState(int.Parse(rest)); break;
				case "screen": Console.WriteLine(Host.Describe()); break;
				case "quit": Host.Quit(); Console.WriteLine("[quit] saved"); return 0;
				default: problem = "unknown action " + words[0]; break;
			}
			if (problem != null) Console.WriteLine("[!] " + problem);
		}
		Host.Quit();
		Console.WriteLine("[quit] saved");
		return 0;
	}
}
