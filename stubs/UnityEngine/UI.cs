// Part of the Unity engine stand-in (stubs/UnityEngine): the UI components (UnityEngine.UI), the
// event system and UnityEvent. Nothing is drawn; each keeps what the scripts set, and typing into
// an InputField or moving a Slider raises its events as on the device.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase { }

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveListener(UnityAction call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke() { foreach (var c in calls.ToArray()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
		/// <summary>
		/// Always false here; Unity reports whether the pointer is over a UI object.
		/// </summary>
		public bool IsPointerOverGameObject() => false;
		public bool IsPointerOverGameObject(int pointerId) => false;
		void Awake() { current = this; }
	}

}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material = new Material();
		public RectTransform rectTransform => (RectTransform)transform;
		/// <summary>Nothing is drawn, so a fade only sets the alpha it ends at.</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color.a = alpha;
	}


	public class Text : Graphic
	{
		string value = "";
		public virtual string text { get => value; set => this.value = value ?? ""; }
		public int fontSize = 14;
		/// <summary>
		/// Unity measures the font's glyphs; here every character counts as half the font size
		/// wide.
		/// </summary>
		public float preferredWidth => value.Length * fontSize * 0.5f;
		public float preferredHeight => fontSize * 1.2f * (1 + value.Split('\n').Length - 1);
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		public float fillAmount = 1;
		public int fillOrigin;
	}


	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>What a tap does: the click reaches the listeners while the button is interactable.</summary>
		public void Press() { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public int characterLimit;
		public Graphic placeholder;
		public Text textComponent;
		string value = "";
		public bool isFocused { get; private set; }
		public string text
		{
			get => value;
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == this.value) return;
				this.value = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}
		/// <summary>What typing does: the text is set as the player types it, then editing ends.</summary>
		public void Type(string typed) { isFocused = true; text = typed; isFocused = false; onEndEdit.Invoke(text); }
	}

	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true, vertical = true;
		public Vector2 velocity;
		/// <summary>
		/// This is a plain field here: setting it moves no content and raises no onValueChanged,
		/// unlike Unity.
		/// </summary>
		public Vector2 normalizedPosition = new Vector2(0, 1);
		public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition.y = value; }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue = 0, maxValue = 1;
		public bool wholeNumbers;
		float v;
		public float value
		{
			get => v;
			set
			{
				float n = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) n = Mathf.Round(n);
				if (n == v) return;
				v = n;
				onValueChanged.Invoke(n);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		[Serializable]
		public class OptionData
		{
			public string text;
			public Sprite image;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		public DropdownEvent onValueChanged = new DropdownEvent();
		public List<OptionData> options = new List<OptionData>();
		public Text captionText;
		int v;
		public int value
		{
			get => v;
			set
			{
				int n = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
				if (n == v) return;
				v = n;
				if (captionText != null && n < options.Count) captionText.text = options[n].text;
				onValueChanged.Invoke(n);
			}
		}
		/// <summary>
		/// Unlike Unity, adding options here does not refresh captionText.
		/// </summary>
		public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); }
		public void AddOptions(List<OptionData> list) => options.AddRange(list);
	}

	public class LayoutElement : UIBehaviour
	{
		public float preferredWidth = -1;
	}
}
