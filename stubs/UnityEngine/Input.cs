// Part of the Unity engine stand-in (stubs/UnityEngine): input. There is no screen or finger
// here: the host presses, moves and lifts one pointer (a finger that is also the mouse) and keys.
// A press on a collider reaches OnMouseDown, OnMouseDrag and OnMouseUp as in Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13, Mouse0 = 323 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public static class Input
	{
		static Vector2? pointer;
		static bool wasDown, isDown, pressedNow, releasedNow;
		static Vector2 framePos, prevFramePos;
		static readonly HashSet<KeyCode> keysQueued = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		static GameObject mouseTarget;

		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition => framePos;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static int touchCount => touches.Length;
		public static Touch[] touches
		{
			get
			{
				if (!isDown && !releasedNow) return new Touch[0];
				TouchPhase phase = pressedNow ? TouchPhase.Began : releasedNow ? TouchPhase.Ended : framePos != prevFramePos ? TouchPhase.Moved : TouchPhase.Stationary;
				return new[] { new Touch { fingerId = 0, position = framePos, deltaPosition = framePos - prevFramePos, phase = phase, tapCount = 1 } };
			}
		}

		/// <summary>The host's finger: a screen position while pressed, null when lifted.</summary>
		public static void SetPointer(Vector2? position) => pointer = position;
		/// <summary>The host presses a key for the next frame (the device's back key is Escape).</summary>
		public static void PressKey(KeyCode key) => keysQueued.Add(key);

		internal static void Reset()
		{
			pointer = null; wasDown = isDown = pressedNow = releasedNow = false;
			keysQueued.Clear(); keysDown.Clear(); mouseTarget = null;
		}

		internal static void BeginFrame()
		{
			keysDown.Clear(); keysDown.UnionWith(keysQueued); keysQueued.Clear();
			prevFramePos = framePos;
			isDown = pointer.HasValue;
			if (pointer.HasValue) framePos = pointer.Value;
			pressedNow = isDown && !wasDown;
			releasedNow = !isDown && wasDown;
			wasDown = isDown;
			if (pressedNow)
			{
				Camera cam = Camera.main;
				mouseTarget = cam != null && Physics.Raycast(cam.ScreenPointToRay(framePos), out RaycastHit hit) ? hit.collider.gameObject : null;
				Send(mouseTarget, "OnMouseDown");
			}
			else if (isDown) Send(mouseTarget, "OnMouseDrag");
			else if (releasedNow)
			{
				Send(mouseTarget, "OnMouseUp");
				Send(mouseTarget, "OnMouseUpAsButton");
				mouseTarget = null;
			}
		}


		static void Send(GameObject target, string message)
		{
			if (target == null || !target.activeInHierarchy) return;
			foreach (Component c in target.components.ToArray())
				if (c is MonoBehaviour b && b.enabled && b.awoken) EngineHost.CallByName(b, message, null, false);
		}
	}
}
