/*
 * Stand-in for the native dialog plug-in: shows a title, a message and button labels, and holds
 * the callback until the host presses a button (true/false for select and submit dialogs,
 * "decide1".."decide3" for the custom one).
 */
using System;
using UnityEngine;

public class DialogManager
{
	static DialogManager instance;
	string decide = "OK", cancel = "Cancel", close = "OK";
	string title, message;
	string[] labels;
	Action<int> answer;

	public static DialogManager Instance { get { return instance ?? (instance = new DialogManager()); } }

	public void SetLabel(string decide, string cancel, string close)
	{
		this.decide = decide; this.cancel = cancel; this.close = close;
	}

	public void ShowSelectDialog(string title, string message, Action<bool> callback)
	{
		Show(title, message, new[] { decide, cancel }, i => callback(i == 0));
	}

	public void ShowSubmitDialog(string title, string message, Action<bool> callback)
	{
		Show(title, message, new[] { close }, i => callback(true));
	}

	public void ShowCustomDialog(string title, string message, string decide1, string decide2, string decide3, Action<string> callback)
	{
		Show(title, message, new[] { decide1, decide2, decide3 }, i => callback("decide" + (i + 1)));
	}

	void Show(string title, string message, string[] labels, Action<int> answer)
	{
		this.title = title; this.message = message; this.labels = labels; this.answer = answer;
		Console.WriteLine("[dialog] " + Describe());
	}

	public bool IsOpen { get { return answer != null; } }

	public string Describe() { return "\"" + title + "\" \"" + message.Replace("\n", " / ") + "\" [" + string.Join("] [", labels) + "]"; }

	/// <summary>Presses the open dialog's button with that label; false when there is none.</summary>
	public bool Press(string label)
	{
		int i = labels == null ? -1 : Array.IndexOf(labels, label);
		if (answer == null || i < 0) return false;
		Action<int> a = answer;
		answer = null;
		Console.WriteLine("[dialog] pressed " + label);
		try { a(i); }
		catch (Exception e) { Host.Report(e); }
		return true;
	}
}
