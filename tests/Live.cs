using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

/// <summary>Runs the scene inside the test process, for the rules the jobs rest on. Each start puts
/// every static field of the engine stand-in, the game and the example back to its first value.</summary>
static class Live
{
	static List<(FieldInfo field, object value)> statics;

	public static StringWriter Log { get; private set; }

	public static void Start(Dictionary<string, object> prefs, float seconds = 4f)
	{
		if (statics == null)
		{
			var types = new[] { typeof(Host), typeof(Solleren.GameManager), typeof(Scene) }.SelectMany(t => t.Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters).ToList();
			foreach (Type t in types) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			statics = types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();
		}
		foreach (var (field, value) in statics) field.SetValue(null, value);
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Log = new StringWriter();
		Console.SetOut(Log);
		Host.BeginLoad(Game.Folder(prefs));
		Scene.Build();
		Host.EndLoad();
		Host.Run(seconds);
	}

	/// <summary>Starts on a save whose tutorial has ended, with the given PlayerPrefs on top.</summary>
	public static void Saved(params (string key, object value)[] prefs) { Start(Game.SavePrefs(prefs)); }

	/// <summary>Calls a private method of a game object.</summary>
	public static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
	}
}

[CollectionDefinition("live", DisableParallelization = true)]
public class LiveCollection { }
