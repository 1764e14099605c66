// Stand-in for TextMeshPro (stubs/TMPro): the 3D text component the match scene uses. Nothing is
// drawn; it keeps its text, colour and material. src/TMPro/FastAction.cs is the game's own.
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		string value = "";
		public virtual string text { get => value; set => this.value = value ?? ""; }
		public Color color = Color.white;
		public float fontSize = 36;
		public Material fontMaterial = new Material();
		public float alpha { get => color.a; set => color.a = value; }
		/// <summary>How many characters show; all of them unless the typewriter effect limits it.</summary>
		public int maxVisibleCharacters = 99999;
		public TMP_TextInfo textInfo => new TMP_TextInfo { characterCount = StripTags(text).Length };
		public void ForceMeshUpdate() { }
		static string StripTags(string s) => System.Text.RegularExpressions.Regex.Replace(s, "<[^>]*>", "");
	}

	public class TMP_TextInfo { public int characterCount; }
	public class TextMeshPro : TMP_Text { }
}
