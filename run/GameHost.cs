// The host's part of the start: it registers the scene builders, loads Splash, steps frames and
// carries out the player's typed input:
//   Type.Method args   calls that method on the live instance, as a button's onClick would (a
//                      button argument is named by its object; Type#3.Method: the third live
//                      one, as a list's third row)
//   Type.field = text  types the text into that InputField, or moves that Slider to the number
//   drag x1 y1 x2 y2   a finger pressed at one screen point, moved to the other and lifted
//   screen             the texts now visible (active, not scaled to 0)
//   pause, resume      the app sent to the background and back (OnApplicationPause, as Android does)
//   back               the device's back key (Escape)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TennisHost
{
	public class GameHost
	{
		readonly Queue<Vector2?> pointer = new Queue<Vector2?>();

		public void Boot()
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			EngineHost.Reset();
			Scenes.Register();
			UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
			Step(0.02f);
		}

		public void Step(float dt)
		{
			if (pointer.Count > 0) Input.SetPointer(pointer.Dequeue());
			EngineHost.Step(dt);
		}

		public string Command(string line)
		{
			line = line.Trim();
			if (line.Length == 0) return null;
			try
			{
				if (line == "screen") return string.Join("\n", VisibleTexts().Select(t => "| " + t));
				if (line == "pause" || line == "resume") { EngineHost.ApplicationPause(line == "pause"); return null; }
				if (line == "back") { Input.PressKey(KeyCode.Escape); return null; }
				if (line.StartsWith("drag "))
				{
					float[] p = line.Substring(5).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
					Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
					return null;
				}
				int eq = line.IndexOf(" = ", StringComparison.Ordinal);
				if (eq > 0) { Type(line.Substring(0, eq), line.Substring(eq + 3)); return null; }
				Call(line);
				return null;
			}
			catch (TargetInvocationException e)
			{
				EngineHost.Report(e.InnerException);
				return "error: " + e.InnerException.Message;
			}
			catch (Exception e)
			{
				return "error: " + e.Message;
			}
		}

		/// <summary>The texts a player sees: on active objects, enabled, in no branch scaled to 0.</summary>
		public static List<string> VisibleTexts()
		{
			var texts = new List<string>();
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
			{
				if (go.transform.parent != null) continue;
				Collect(go.transform, texts);
			}
			return texts;
		}

		static void Collect(Transform t, List<string> texts)
		{
			if (!t.gameObject.activeSelf || t.localScale.x == 0 || t.localScale.y == 0) return;
			Text text = t.GetComponent<Text>();
			if (text != null && text.enabled) Add(text.text, texts);
			TMP_Text tmp = t.GetComponent<TMP_Text>();
			if (tmp != null && tmp.enabled) Add(tmp.text, texts);
			for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), texts);
		}

		/// <summary>Rich-text tags are drawn as styles, not shown.</summary>
		static void Add(string text, List<string> texts)
		{
			text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "").Trim();
			if (text.Length > 0) texts.Add(text);
		}

		void Drag(Vector2 from, Vector2 to)
		{
			const int moves = 6;
			pointer.Enqueue(from);
			for (int i = 1; i <= moves; i++) pointer.Enqueue(Vector2.Lerp(from, to, i / (float)moves));
			pointer.Enqueue(null);
		}

		/// <summary>The live instance of a game class, active ones first; "Type#3" is the third active one, as a list's third row.</summary>
		public static Component Live(string typeName)
		{
			string[] name = typeName.Split('#');
			System.Type type = typeof(GS).Assembly.GetType(name[0]) ?? typeof(Text).Assembly.GetType(name[0])
				?? throw new ArgumentException("no class " + name[0]);
			return (Component)(name.Length > 1 ? UnityEngine.Object.FindObjectsOfType<Component>().Where(type.IsInstanceOfType).ElementAtOrDefault(int.Parse(name[1]) - 1)
				: UnityEngine.Object.FindObjectOfType(type) ?? EngineHost.FindAny(type)) ?? throw new ArgumentException("no live " + typeName);
		}

		void Type(string target, string text)
		{
			int dot = target.LastIndexOf('.');
			Component owner = Live(target.Substring(0, dot));
			FieldInfo f = owner.GetType().GetField(target.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?? throw new ArgumentException("no field " + target);
			if (f.GetValue(owner) is Slider slider) slider.value = float.Parse(text, CultureInfo.InvariantCulture);
			else ((InputField)f.GetValue(owner)).Type(text);
		}

		void Call(string line)
		{
			int space = line.IndexOf(' ');
			string target = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			int dot = target.LastIndexOf('.');
			if (dot < 0) throw new ArgumentException("unknown command " + line);
			Component owner = Live(target.Substring(0, dot));
			string name = target.Substring(dot + 1);
			string[] words = rest.Length == 0 ? new string[0] : rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			MethodInfo m = owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(x => x.Name == name).OrderBy(x => Math.Abs(x.GetParameters().Length - words.Length)).FirstOrDefault()
				?? throw new ArgumentException("no method " + target);
			ParameterInfo[] ps = m.GetParameters();
			var args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				string word = i == ps.Length - 1 && ps.Length > 0 ? string.Join(" ", words.Skip(i)) : i < words.Length ? words[i] : null;
				System.Type pt = ps[i].ParameterType;
				args[i] = word == null || word.Length == 0 ? (ps[i].HasDefaultValue ? ps[i].DefaultValue : pt == typeof(string) ? "" : Activator.CreateInstance(pt))
					: pt.IsEnum ? Enum.Parse(pt, word) : typeof(Component).IsAssignableFrom(pt) ? GameObject.Find(word)?.GetComponent(pt)
					: Convert.ChangeType(word, pt, CultureInfo.InvariantCulture);
			}
			object r = m.Invoke(owner, args);
			if (r is System.Collections.IEnumerator routine && owner is MonoBehaviour b) b.StartCoroutine(routine);
		}
	}
}
