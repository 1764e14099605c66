// Replacement for the Reporter log viewer: it keeps every Debug log line and error and, when
// ReporterGUI draws it (OnGUIDraw), prints the lines not yet shown.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	static readonly List<string> lines = new List<string>();
	int shown;

	/// <summary>Debug.Log hands every line here, and the engine every error.</summary>
	internal static void Keep(string line) { lock (lines) lines.Add(line); }

	public void OnGUIDraw()
	{
		lock (lines)
		{
			for (; shown < lines.Count; shown++) System.Console.Error.WriteLine("[log viewer] " + lines[shown]);
		}
	}
}
