/*
 * Stand-in for the iTween plug-in: Hash, MoveTo (y, islocal, time, delay, oncomplete,
 * oncompletetarget) as a tween component on its target, and ScaleUpdate easing the x scale.
 */
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	[NonSerialized] float startY, endY, duration, delay, elapsed;
	[NonSerialized] bool local;
	[NonSerialized] string onComplete;
	[NonSerialized] GameObject onCompleteTarget;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	static float Float(Hashtable args, string key, float fallback) { return args[key] == null ? fallback : Convert.ToSingle(args[key]); }

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.local = args["islocal"] is bool b && b;
		tween.startY = tween.local ? target.transform.localPosition.y : target.transform.position.y;
		tween.endY = Float(args, "y", tween.startY);
		tween.duration = Float(args, "time", 1f);
		tween.delay = Float(args, "delay", 0f);
		tween.onComplete = args["oncomplete"] as string;
		tween.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
	}

	public static void ScaleUpdate(GameObject target, Hashtable args)
	{
		Vector3 s = target.transform.localScale;
		float x = Float(args, "x", s.x), time = Float(args, "time", 1f);
		// Only x is eased here, while iTween's ScaleUpdate also handles y and z.
		s.x += (x - s.x) * Mathf.Clamp01(Time.deltaTime / Mathf.Clamp(time, 1e-3f, float.MaxValue) * 4f);
		target.transform.localScale = s;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		// Progress is linear and only y moves here, while iTween's MoveTo also moves x and z when
		// they are given and eases with easeOutExpo by default.
		float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
		Vector3 p = local ? transform.localPosition : transform.position;
		p.y = Mathf.Lerp(startY, endY, t);
		if (local) transform.localPosition = p; else transform.position = p;
		if (t < 1f) return;
		Destroy(this);
		if (onComplete != null && onCompleteTarget != null) onCompleteTarget.SendMessage(onComplete);
	}
}
