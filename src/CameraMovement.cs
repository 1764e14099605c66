/*
 * Enables this object's camera only when a BasicStuff.OnSetCamera call sends its tag, listening
 * only while the component is enabled, and while Constant.rotatecamera is set it swings
 * PlayerMovement's CenterReferencePoint about y each LateUpdate.
 */
using System;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
	private void OnEnable()
	{
		BasicStuff.OnSetCamera += setCamera;
	}

	private void OnDisable()
	{
		BasicStuff.OnSetCamera -= setCamera;
	}

	private void setCamera(string TAG)
	{
		Cam.enabled = TAG.Equals(Cam.tag);
	}

	private void LateUpdate()
	{
		if (Constant.rotatecamera)
		{
			PlayerMovement.Inst.CenterReferencePoint.Rotate(new Vector3(0f, (float)Constant.dir * UnityEngine.Random.Range(0.03f, 0.07f), 0f));
			_changerotateDir(PlayerMovement.Inst.CenterReferencePoint.eulerAngles.y, angleLimit);
		}
	}

	private void _changerotateDir(float yRot, float Limit)
	{
		// With Limit 20, dir flips once yRot is between 20 and 340, that is, at least 20 degrees
		// from zero.
		if ((yRot >= 360f - Limit && yRot <= Limit) || (yRot <= 360f - Limit && yRot >= Limit))
		{
			Constant.dir = -Constant.dir;
		}
	}

	private float PingPongCustom(float aValue, float startRange, float endRange)
	{
		float halfRange = (endRange - startRange) / 2f;
		float middle = halfRange + startRange;
		return middle + Mathf.Sin(aValue) * halfRange;
	}

	[SerializeField]
	private Camera Cam;

	private float angleLimit = 20f;
}
