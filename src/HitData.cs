using UnityEngine;

/// <summary>
/// A raycast onto the court and whether it hit.
/// </summary>
public struct HitData {
	public RaycastHit hitInfo;
	public bool isHit;
}
