// Part of the Unity engine stand-in (stubs/UnityEngine): what a scene file would hold. A scene
// fills each serialized field; here, when a component is added, each serialized field that is
// still null gets a blank object (missing art gets a blank placeholder), and Instantiate clones a
// hierarchy as Unity does, pointing references inside it at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneContent
	{
		const int MaxDepth = 3, ArrayLength = 3;
		static readonly Dictionary<Component, int> depthOf = new Dictionary<Component, int>(ReferenceEqualityComparer.Instance);

		internal static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly;

		/// <summary>Unity serializes public fields and [SerializeField] ones, not static, readonly or [NonSerialized].</summary>
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object) && !IsEngineType(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						yield return f;
		}

		internal static void Fill(Component c)
		{
			if (c.destroyed || IsEngineType(c.GetType())) return;
			depthOf.TryGetValue(c, out int depth);
			depthOf.Remove(c);
			FillFields(c, c.gameObject, depth);
		}

		static void FillFields(object target, GameObject owner, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				object blank = Blank(f.FieldType, f.Name, owner, depth);
				if (blank != null) f.SetValue(target, blank);
			}
		}

		static bool Serializable(Type t) => t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
			&& t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

		static object Blank(Type t, string name, GameObject owner, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				Type e = t.GetElementType();
				Array a = Array.CreateInstance(e, ArrayLength);
				if (!e.IsValueType) for (int i = 0; i < a.Length; i++) a.SetValue(Blank(e, name + i, owner, depth), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(t);
				for (int i = 0; i < ArrayLength; i++) list.Add(e.IsValueType ? Activator.CreateInstance(e) : Blank(e, name + i, owner, depth));
				return list;
			}
			if (t == typeof(GameObject)) return Child(name, owner, PrefabLike(name));
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract) return null;
				bool game = !IsEngineType(t);
				if (game && IsSingleton(t))
				{
					Object live = EngineHost.FindObjects(t, true).FirstOrDefault();
					if (live != null) return live;
				}
				// Past MaxDepth levels of nested blanks, and for abstract component types, the
				// field stays null where a scene would hold an object.
				if (depth >= MaxDepth) return null;
				GameObject child = Child(name, owner, PrefabLike(name));
				if (typeof(Transform).IsAssignableFrom(t)) return child.transform;
				Component c = child.AddComponent(t);
				depthOf[c] = depth + 1;
				return c;
			}
			if (typeof(Object).IsAssignableFrom(t))
				return t.IsAbstract ? null : Activator.CreateInstance(t, true);
			if (Serializable(t) && !IsEngineType(t) && depth < MaxDepth)
			{
				object inst = Activator.CreateInstance(t, true);
				FillFields(inst, owner, depth + 1);
				return inst;
			}
			if (Serializable(t) && IsEngineType(t)) return Activator.CreateInstance(t, true);
			return null;
		}

		/// <summary>A class with a static field of its own type (Inst, instance) is a scene's one object of that kind.</summary>
		static bool IsSingleton(Type t) => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Any(f => f.FieldType == t);

		/// <summary>A field named as a prefab or cell holds an asset, not a part of the scene: its blank waits inactive.</summary>
		static bool PrefabLike(string name)
		{
			string n = name.ToLowerInvariant();
			return n.Contains("prefab") || n.Contains("prefb") || n.Contains("prefeb") || n.Contains("cell") || n.Contains("popup");
		}

		static GameObject Child(string name, GameObject owner, bool asset)
		{
			Transform parent = owner.transform;
			if (asset)
			{
				Transform holder = parent.Find("(prefabs)");
				if (holder == null)
				{
					var h = new GameObject("(prefabs)");
					h.SetActive(false);
					h.transform.SetParent(parent, false);
					holder = h.transform;
				}
				parent = holder;
			}
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go;
		}
	}

	internal static class Cloner
	{
		static readonly FieldInfo[] engineLinks =
		{
			typeof(Component).GetField("go", BindingFlags.Instance | BindingFlags.NonPublic),
			typeof(Transform).GetField("parentT", BindingFlags.Instance | BindingFlags.NonPublic),
			typeof(Transform).GetField("children", BindingFlags.Instance | BindingFlags.NonPublic),
			typeof(MonoBehaviour).GetField("awoken", BindingFlags.Instance | BindingFlags.NonPublic),
			typeof(MonoBehaviour).GetField("started", BindingFlags.Instance | BindingFlags.NonPublic),
		};

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			// Any Object that is neither a GameObject nor a Component is cloned as a fresh
			// instance with only its name copied, unlike Unity, which also copies its serialized
			// fields.
			if (!(original is GameObject) && !(original is Component))
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = null;
			EngineHost.Defer(() =>
			{
				root = Build(src, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component from) CopyFields(from, pair.Value, map);
				root.name = src.name + "(Clone)";
				if (position.HasValue)
				{
					if (parent != null) root.transform.SetParent(parent, true);
					root.transform.position = position.Value;
					root.transform.rotation = rotation.Value;
				}
				else if (parent != null) root.transform.SetParent(parent, worldSpace);
			});
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject Build(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name);
			map[src] = go;
			go.activeFlag = src.activeFlag;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				go.components.Add(copy);
				map[c] = copy;
				EngineHost.ComponentAdded(copy);
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = Build(child.gameObject, map);
				cc.transform.SetParent(go.transform, false);
			}
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = SceneContent.IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || engineLinks.Contains(f)) continue;
					if (!engine && (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) continue;
					f.SetValue(to, Copy(f.GetValue(from), map));
				}
			}
		}

		static object Copy(object value, Dictionary<object, object> map)
		{
			switch (value)
			{
				case null: return null;
				case string _: return value;
				case Object o: return map.TryGetValue(o, out object m) ? m : o;
				case Events.UnityEventBase _: return Activator.CreateInstance(value.GetType(), true);
				case Array a:
					{
						Array b = (Array)a.Clone();
						for (int i = 0; i < b.Length; i++) b.SetValue(Copy(a.GetValue(i), map), i);
						return b;
					}
				case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					{
						var b = (IList)Activator.CreateInstance(value.GetType());
						foreach (object x in l) b.Add(Copy(x, map));
						return b;
					}
			}
			Type t = value.GetType();
			if (t.IsClass && t.IsSerializable && !(value is Delegate) && !SceneContent.IsEngineType(t) && t.Assembly != typeof(object).Assembly)
			{
				if (map.TryGetValue(value, out object done)) return done;
				object copy = Activator.CreateInstance(t, true);
				map[value] = copy;
				foreach (FieldInfo f in SceneContent.SerializedFields(t)) f.SetValue(copy, Copy(f.GetValue(value), map));
				return copy;
			}
			// A value of another kind is shared with the original here, such as a Dictionary held
			// in a public field. Unity does not serialize such a type, so its clone keeps whatever
			// its field initializer set.
			return value;
		}
	}
}
