// Part of the Unity engine stand-in (stubs/UnityEngine): Object, GameObject, Component, Behaviour
// and MonoBehaviour as the game's scripts use them. EngineHost.cs runs their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId;
		string objName = "";
		readonly int id = ++nextId;
		internal bool destroyed;

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => objName;
		internal virtual void SetName(string value) => objName = value ?? "";
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool Alive(Object o) => o is not null && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b)
		{
			if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o is null && !Alive(this);
		public override int GetHashCode() => id;

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);

		/// <summary>Destroyed at the end of this frame, or t seconds (scaled time) from now.</summary>
		public static void Destroy(Object obj, float t = 0f) { if (Alive(obj)) EngineHost.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (Alive(obj)) EngineHost.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// In this stub any object is kept by flagging its root, while Unity honours
			// DontDestroyOnLoad only for root objects and their components and warns for child
			// objects.
			if (go != null) go.transform.root.gameObject.persistent = true;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => EngineHost.FindObjects(type, false).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.FindObjects(typeof(T), false).Cast<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool persistent;
		Transform trans;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			// Every object gets a RectTransform here, even outside any canvas, where Unity gives a
			// plain Transform, so a type test for RectTransform always succeeds in this stub.
			trans = new RectTransform();
			trans.Attach(this);
			this.components.Add(trans);
			EngineHost.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => trans;
		public GameObject gameObject => this;
		public bool activeSelf => activeFlag;
		public bool activeInHierarchy => activeFlag && (trans.parentT == null || trans.parentT.gameObject.activeInHierarchy);
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (value == activeFlag) return;
			bool before = activeInHierarchy;
			activeFlag = value;
			bool after = activeInHierarchy;
			if (before != after) EngineHost.ActivationChanged(this, after);
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(trans, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform c in t.children.ToArray()) Collect(c, list, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			// The walk also visits inactive objects, while Unity's GetComponentInParent without
			// includeInactive skips inactive objects.
			for (Transform t = trans; t != null; t = t.parentT)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return trans;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in r.types) if (GetComponent(needed) == null) AddComponent(needed);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			EngineHost.ComponentAdded(c);
			return c;
		}

		/// <summary>Calls the named method, private ones too, on every component of this object.</summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			foreach (Component c in components.ToArray())
				found |= EngineHost.CallByName(c, methodName, value, value != null);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is ignored here, so nothing is logged when no component
			// receives the message, unlike Unity with RequireReceiver.
			foreach (var c in GetComponentsInChildren<Component>(false)) EngineHost.CallByName(c, methodName, value, value != null);
		}

		/// <summary>An active object by name, or by a path of names from a root.</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.AllObjects())
			{
				if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform; int i = path.Length - 1;
				while (i > 0 && t.parentT != null && t.parentT.name == path[i - 1]) { t = t.parentT; i--; }
				if (i == 0 && (!name.StartsWith("/") || t.parentT == null)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => EngineHost.AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
	}

	public class Component : Object
	{
		internal GameObject go;
		internal virtual void Attach(GameObject owner) { go = owner; }
		internal override string GetName() => go != null ? go.name : base.GetName();
		internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string t) => go.tag == t;
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (value == enabledFlag) return;
				enabledFlag = value;
				if (go != null) EngineHost.EnabledChanged(this, value);
			}
		}
		public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, value != null ? new[] { value } : null);
			return EngineHost.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, c => c.root == routine);
		public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(this, c => c == routine);
		public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(this, c => c.methodName == methodName);
		public void StopAllCoroutines() => EngineHost.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => EngineHost.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
		public bool IsInvoking() => EngineHost.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => EngineHost.IsInvoking(this, methodName);

		public static void print(object message) => Debug.Log(message);
	}
}
