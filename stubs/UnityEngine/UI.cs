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
		public bool sendNavigationEvents = true;
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
		public bool IsPointerOverGameObject() => false;
		public bool IsPointerOverGameObject(int pointerId) => false;
		void Awake() { current = this; }
	}

	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) { }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material = new Material();
		public RectTransform rectTransform => (RectTransform)transform;
		/// <summary>Nothing is drawn, so a fade only sets the alpha it ends at.</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color.a = alpha;
		public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) => color = target;
		public virtual void SetAllDirty() { }
	}
	public abstract class MaskableGraphic : Graphic { public bool maskable = true; }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class Text : MaskableGraphic
	{
		string value = "";
		public virtual string text { get => value; set => this.value = value ?? ""; }
		public int fontSize = 14;
		public Font font;
		public TextAnchor alignment;
		public FontStyle fontStyle;
		public bool supportRichText = true, resizeTextForBestFit;
		public float preferredWidth => value.Length * fontSize * 0.5f;
		public float preferredHeight => fontSize * 1.2f * (1 + value.Split('\n').Length - 1);
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite;
		public Sprite overrideSprite { get => sprite; set => sprite = value; }
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1;
		public int fillOrigin;
		public bool preserveAspect, fillClockwise = true;
		public void SetNativeSize() { }
	}

	public class RawImage : MaskableGraphic { public Texture texture; }

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>What a tap does: the click reaches the listeners while the button is interactable.</summary>
		public void Press() { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;
		public bool isOn { get => on; set { if (on != value) { on = value; onValueChanged.Invoke(value); } } }
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public int characterLimit;
		public ContentType contentType;
		public LineType lineType;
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
		public void ActivateInputField() => isFocused = true;
		public void DeactivateInputField() => isFocused = false;
		public void MoveTextEnd(bool shift) { }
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
		public Vector2 normalizedPosition = new Vector2(0, 1);
		public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition.y = value; }
		public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition.x = value; }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public void StopMovement() => velocity = Vector2.zero;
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
		public float normalizedValue { get => maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); set => this.value = minValue + value * (maxValue - minValue); }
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
		public void ClearOptions() { options.Clear(); v = 0; }
		public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); }
		public void AddOptions(List<OptionData> list) => options.AddRange(list);
		public void RefreshShownValue() { if (captionText != null && v < options.Count) captionText.text = options[v].text; }
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
	}
	public class ContentSizeFitter : UIBehaviour { }
	public abstract class LayoutGroup : UIBehaviour { }
	public class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize, spacing; }
	public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
