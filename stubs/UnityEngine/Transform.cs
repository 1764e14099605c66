// Part of the Unity engine stand-in (stubs/UnityEngine): the transform hierarchy. Every object's
// transform is a RectTransform, as in Unity's UI, so GetComponent<RectTransform>() always works.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos = Vector3.zero;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentT == null ? localPos : parentT.TransformPoint(localPos);
			set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? localRot : parentT.rotation * localRot;
			set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform parent { get => parentT; set => SetParent(value); }
		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			bool wasActive = go.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			bool nowActive = go.activeInHierarchy;
			if (wasActive != nowActive) EngineHost.ActivationChanged(go, nowActive);
		}

		/// <summary>A child by name, or by a path of names below this one.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public void SetSiblingIndex(int i)
		{
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Insert(Mathf.Clamp(i, 0, parentT.children.Count), this);
		}

		public void Translate(Vector3 t, Space space = Space.Self) => position += space == Space.Self ? rotation * t : t;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Rotate(Vector3 eulers, Space space = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (space == Space.Self) localRot = localRot * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void Rotate(Vector3 axis, float angle, Space space = Space.Self)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (space == Space.Self) localRot = localRot * q; else rotation = q * rotation;
		}
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);

		/// <summary>
		/// Here this is the local x and y. In Unity it is measured from the anchor reference point,
		/// so the two agree only when that point sits at the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition { get => new Vector2(localPos.x, localPos.y); set => localPos = new Vector3(value.x, value.y, localPos.z); }
		/// <summary>
		/// The size here is just sizeDelta. In Unity it also adds the parent's size times the
		/// anchor spread, so the two agree only while anchorMin equals anchorMax.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}

	public static class RectTransformUtility
	{
		/// <summary>The screen point in the rectangle's local plane, through the UI camera (or none, as for an overlay canvas).</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// The camera is ignored and the result is always true, with the screen centre taken as
			// world origin. Unity projects through the given camera and returns false when the
			// point misses the rectangle's plane.
			Vector3 world = new Vector3(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f, 0);
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}
