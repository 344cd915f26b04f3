/*
 * Stand-in for the unity-webview plug-in's WebViewObject: no browser here; it prints what it
 * is asked to show.
 */
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	[NonSerialized] bool visible;

	public void Init(Action<string> callback) { }

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Debug.Log("[webview] " + name + " margins " + left + "," + top + "," + right + "," + bottom);
	}

	public void SetBackgroundColor(int color) { }

	public void LoadURL(string url) { Debug.Log("[webview] " + name + " load " + url); }

	public void EvaluateJS(string js) { }

	public void SetVisibility(bool v)
	{
		if (v != visible) Debug.Log("[webview] " + name + (v ? " shown" : " hidden"));
		visible = v;
	}
}
