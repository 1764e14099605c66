// Replacement for the iTween tweening library, written from the game's calls: Hash, ValueTo,
// ScaleTo, MoveTo, RotateBy and Stop. Each tween is a component on the tweened object and runs in
// the frame loop (delay, time or speed, easetype, looptype, ignoretimescale); it calls onupdate
// and oncomplete by name on its target (by default the tweened object), private methods too. A
// tween that ends sets its end value exactly.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInExpo, easeOutExpo, easeInOutExpo, easeInOutSine, easeOutBack, easeOutBounce, easeOutCubic, easeOutElastic }
	public enum LoopType { none, loop, pingPong }

	string kind;
	Hashtable args;
	float delay, duration, elapsed;
	bool started, reverse, stopped;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop;
	bool realtime;
	Vector3 fromVec, toVec;
	float fromVal, toVal;

	public static Hashtable Hash(params object[] items)
	{
		var h = new Hashtable();
		// With an odd number of items the last one is silently dropped here, unlike iTween, whose
		// Hash logs an error and returns null.
		for (int i = 0; i + 1 < items.Length; i += 2) h[items[i].ToString().ToLowerInvariant()] = items[i + 1];
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args) => Launch(target, "value", args);
	public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, "scale", args);
	public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "move", args);
	public static void RotateBy(GameObject target, Hashtable args) => Launch(target, "rotate", args);

	/// <summary>Stops every tween on the object, without its oncomplete.</summary>
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.Halt();
	}

	static void Launch(GameObject target, string kind, Hashtable args)
	{
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.delay = Num(args, "delay", 0);
		t.duration = Num(args, "time", 1);
		t.realtime = args["ignoretimescale"] is bool b && b;
		if (args["easetype"] is EaseType e) t.ease = e;
		else if (args["easetype"] is string es) Enum.TryParse(es, out t.ease);
		if (args["looptype"] is LoopType l) t.loop = l;
		else if (args["looptype"] is string ls) Enum.TryParse(ls, out t.loop);
	}

	static float Num(Hashtable h, string key, float fallback) => h.ContainsKey(key) && h[key] != null ? Convert.ToSingle(h[key]) : fallback;

	void Halt()
	{
		stopped = true;
		Destroy(this);
	}

	/// <summary>Start and end values are read when the delay is over, as iTween does.</summary>
	void Begin()
	{
		started = true;
		if (kind != "value")
			foreach (iTween other in gameObject.GetComponents<iTween>())
				if (other != this && other.kind == kind && other.started && !other.stopped) other.Halt();
		Transform tr = transform;
		switch (kind)
		{
			case "value":
				fromVal = Num(args, "from", 0); toVal = Num(args, "to", 1);
				break;
			case "scale":
				fromVec = tr.localScale;
				toVec = args["scale"] is Vector3 s ? s : args["scale"] is Transform st ? st.localScale : Axes(fromVec);
				break;
			case "move":
				bool local = args["islocal"] is bool isl && isl;
				fromVec = local ? tr.localPosition : tr.position;
				toVec = args["position"] is Vector3 p ? p : args["position"] is Transform pt ? pt.position : Axes(fromVec);
				break;
			case "rotate":
				fromVec = tr.localEulerAngles;
				Vector3 amount = args["amount"] is Vector3 a ? a : Axes(Vector3.zero);
				toVec = fromVec + amount * 360f;
				break;
		}
		if (args.ContainsKey("speed") && !args.ContainsKey("time"))
		{
			float distance = kind == "value" ? Math.Abs(toVal - fromVal) : Vector3.Distance(fromVec, toVec);
			duration = distance / Math.Max(Num(args, "speed", 1), 0.0001f);
		}
	}

	Vector3 Axes(Vector3 v)
	{
		if (args.ContainsKey("x")) v.x = Num(args, "x", 0);
		if (args.ContainsKey("y")) v.y = Num(args, "y", 0);
		if (args.ContainsKey("z")) v.z = Num(args, "z", 0);
		return v;
	}

	void Update()
	{
		if (stopped) return;
		float dt = realtime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started)
		{
			delay -= dt;
			if (delay > 0) return;
			Begin();
			dt = 0;
		}
		elapsed += dt;
		float p = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
		Apply(p >= 1 ? (reverse ? 0 : 1) : Ease(reverse ? 1 - p : p));
		if (p < 1 || stopped) return;
		Complete();
	}

	void Apply(float k)
	{
		Transform tr = transform;
		switch (kind)
		{
			case "value":
				Send(args["onupdatetarget"] as GameObject, args["onupdate"] as string, fromVal + (toVal - fromVal) * k, true);
				return;
			case "scale": tr.localScale = Lerp(k); break;
			case "move":
				if (args["islocal"] is bool l && l) tr.localPosition = Lerp(k); else tr.position = Lerp(k);
				break;
			case "rotate": tr.localEulerAngles = Lerp(k); break;
		}
		Send(args["onupdatetarget"] as GameObject, args["onupdate"] as string, k, true);
	}

	Vector3 Lerp(float k) => fromVec + (toVec - fromVec) * k;

	void Complete()
	{
		Send(args["oncompletetarget"] as GameObject, args["oncomplete"] as string, args["oncompleteparams"], args.ContainsKey("oncompleteparams"));
		if (stopped || this == null) return;
		switch (loop)
		{
			case LoopType.none: Halt(); break;
			case LoopType.loop: elapsed = 0; break;
			case LoopType.pingPong: elapsed = 0; reverse = !reverse; break;
		}
	}

	void Send(GameObject target, string method, object value, bool withValue)
	{
		if (string.IsNullOrEmpty(method)) return;
		if (target == null) target = gameObject;
		if (withValue) target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	float Ease(float t)
	{
		switch (ease)
		{
			case EaseType.linear: return t;
			case EaseType.easeInExpo: return Mathf.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return -Mathf.Pow(2, -10 * t) + 1;
			case EaseType.easeInOutExpo:
				t *= 2;
				if (t < 1) return 0.5f * Mathf.Pow(2, 10 * (t - 1));
				return 0.5f * (-Mathf.Pow(2, -10 * (t - 1)) + 2);
			case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
			case EaseType.easeOutBack: { const float s = 1.70158f; t -= 1; return t * t * ((s + 1) * t + s) + 1; }
			case EaseType.easeOutCubic: t -= 1; return t * t * t + 1;
			case EaseType.easeOutElastic:
				{
					if (t <= 0) return 0;
					if (t >= 1) return 1;
					const float p = 0.3f, s = p / 4;
					return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - s) * (2 * Mathf.PI) / p) + 1;
				}
			case EaseType.easeOutBounce:
				if (t < 1 / 2.75f) return 7.5625f * t * t;
				if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + .75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + .9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + .984375f;
		}
		return t;
	}
}
