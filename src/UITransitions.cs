/*
 * Slides two strips in opposite directions. MoveStrips tweens a value over one second while
 * ignoring timescale, and OnMoveStrips applies it as the yellow strip's x and its negation as the
 * blue strip's x.
 */
using UnityEngine;

public class UITransitions : MonoBehaviour {
	public static UITransitions Inst;

	#region UIComponets
	[SerializeField]RectTransform BlueStrip;
	[SerializeField]RectTransform YellowStrip;
	#endregion

	#region Awake
	void Awake () {
		Inst = this;
	}
	#endregion

	#region MoveTransition
	internal void MoveStrips (float from, float to) {
		iTween.ValueTo (gameObject, iTween.Hash ("from", from, "to", to, "time", 1, "easetype", iTween.EaseType.easeOutExpo,"ignoretimescale", true, "onupdate", "OnMoveStrips", "onupdatetarget", gameObject));
	}

	/// <summary>
	/// iTween calls this by name. For example, a value of 800 puts the yellow strip at x 800 and
	/// the blue strip at x -800.
	/// </summary>
	void OnMoveStrips (float val) {
		Vector2 _temp = BlueStrip.anchoredPosition;
		_temp.x = val * -1;
		BlueStrip.anchoredPosition = _temp;
		_temp = YellowStrip.anchoredPosition;
		_temp.x = val;
		YellowStrip.anchoredPosition = _temp;
	}
	#endregion
}
