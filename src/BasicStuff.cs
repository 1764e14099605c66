/*
 * Static helpers for a tennis game: launch velocity, landing prediction and target clamping for
 * shots, player movement animation, score progression, clip index selection, colour and texture
 * utilities, and the offline match result payload. Most methods read shared static state in
 * Constant, CourtBoundary and the GS singleton. Several also write to it, such as
 * Constant.anim_clip_name, the offline win and loss counters and GS.Inst._Gamepoint. Movement goes
 * from movementAnimation through Get_angle to either runnigwithangle or PlayerMoveAnimation, which
 * sets the animator's Speed, Direction and Run floats. Camera switching is relayed through the
 * static OnSetCamera event to its subscribers, such as CameraMovement.
 */
using System;
using System.Collections;
using UnityEngine;

public class BasicStuff : MonoBehaviour
{
	/// <summary>
	/// Unity's integer Range excludes the upper bound, so GiveRandomNumber(1, 4) returns 1, 2 or 3.
	/// </summary>
	public static int GiveRandomNumber(int v1, int v2)
	{
		return UnityEngine.Random.Range(v1, v2);
	}

	/// <summary>
	/// Maps a screen position into the canvas rectangle's local space, then back to world space
	/// through the canvas transform; the Vector3 is narrowed to Vector2 on return, so only x and y
	/// reach the caller.
	/// </summary>
	public static Vector2 get_canvas_point(RectTransform canvas, Camera camera, Vector3 position)
	{
		Vector2 localPoint = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, position, camera, out localPoint);
		Vector3 worldPoint = canvas.transform.TransformPoint(localPoint);
		worldPoint.z = 0f;
		return worldPoint;
	}

	/// <summary>
	/// Builds a launch velocity along the horizontal part of Direction at an elevation of angle
	/// degrees; the vertical part of Direction is set aside as height and only adjusts the range
	/// used for the speed.
	/// </summary>
	public static Vector3 GetDirectionVector(Vector3 Direction, float angle)
	{
		Vector3 heading = Direction;
		float height = heading.y;
		heading.y = 0f;
		// A horizontal reach over 13 has its z replaced by a random magnitude between 13 and 14
		// with the same sign, which caps how far the shot is aimed.
		if (heading.magnitude > 13f)
		{
			if (heading.z < 0f)
			{
				heading.z = UnityEngine.Random.Range(-13f, -14f);
			}
			if (heading.z > 0f)
			{
				heading.z = UnityEngine.Random.Range(13f, 14f);
			}
		}
		float range = heading.magnitude;
		float radians = angle * Mathf.Deg2Rad;
		// Raising y to range times tan(angle) makes the normalized heading point upward at exactly
		// the requested angle; for range 10 at 15 degrees, y is about 2.68.
		heading.y = range * Mathf.Tan(radians);
		// A positive starting height lengthens the range used for speed, and a negative one
		// shortens it.
		range += height / Mathf.Tan(radians);
		// Worked case with height 0, range 10 and angle 15: the factor is about 2.6, sin(39
		// degrees) is about 0.63, and the speed is sqrt(10 * 9.81 / 0.63), about 12.5.
		float sineFactor = (angle > 20f) ? UnityEngine.Random.Range(4f, 4.2f) : UnityEngine.Random.Range(2.5f, 2.8f);
		// When sin(sineFactor * radians) is zero or negative, for example at angles near 90 or near
		// 0, the square root yields NaN or infinity.
		float speed = Mathf.Sqrt(range * Physics.gravity.magnitude / Mathf.Sin(sineFactor * radians));
		// The returned vector's length equals speed, and its direction is the raised heading.
		return heading.normalized * speed;
	}

	/// <summary>
	/// Types 1 to 4 give progressively shorter trails, each with its own RRGGBBAA colour parsed by
	/// HexToColor; any other type leaves the trail unchanged.
	/// </summary>
	public static void changeBallTrail(TrailRenderer _trail, int type)
	{
		switch (type)
		{
		case 1:
			_trail.time = UnityEngine.Random.Range(0.32f, 0.34f);
			_trail.material.color = HexToColor("00FF006C");
			break;
		case 2:
			_trail.time = UnityEngine.Random.Range(0.3f, 0.32f);
			_trail.material.color = HexToColor("FFFF0067");
			break;
		case 3:
			_trail.time = UnityEngine.Random.Range(0.28f, 0.3f);
			_trail.material.color = HexToColor("FF000049");
			break;
		case 4:
			_trail.time = UnityEngine.Random.Range(0.27f, 0.29f);
			_trail.material.color = HexToColor("FF00FF55");
			break;
		}
	}

	/// <summary>
	/// Steps one point along 0, 15, 30, 40, 50 and wraps 50 back to 0, so 30 becomes 40; any other
	/// value is returned unchanged.
	/// </summary>
	public static int ScoreAndPointUpdate(int score)
	{
		if (score == 0)
		{
			score += 15;
		}
		else if (score == 15)
		{
			score += 15;
		}
		else if (score == 30)
		{
			score += 10;
		}
		else if (score == 40)
		{
			score += 10;
		}
		else if (score == 50)
		{
			score = 0;
		}
		return score;
	}

	/// <summary>
	/// Advances pos along startVelocity until z passes limit, taking steps of 8 fixed frames before
	/// the service line and a quarter frame after it, so the result overshoots limit by only a
	/// small step. With check true, the walk runs toward +z; otherwise toward -z. The loop ends
	/// only if startVelocity.z carries result toward limit.
	/// </summary>
	public static Vector3 get_updated_ballTarget(Vector3 pos, Vector3 startVelocity, float limit, bool check)
	{
		Vector3 result = pos;
		while (check ? (result.z < limit) : (result.z > limit))
		{
			if (check ? (result.z < CourtBoundary.z_OppServiceline) : (result.z > CourtBoundary.z_UserServiceline))
			{
				result += startVelocity * (Time.fixedDeltaTime * 8f);
			}
			else
			{
				result += startVelocity * (Time.fixedDeltaTime / 4f);
			}
		}
		return result;
	}

	public static Vector3 target_Positionchanged(Vector3 _target, Vector3 Init)
	{
		float startX = _target.x;
		float margin;
		// FindDifference already returns the absolute difference, so distance is |target.x -
		// Init.x|.
		float distance = Mathf.Abs(FindDifference(startX, Init.x));
		// The farther the target, the smaller the margin; for example, a distance of 2.7 gives
		// 0.48.
		if (distance >= 3.5f)
		{
			margin = 0.42f;
		}
		else if (distance >= 3f)
		{
			margin = 0.44f;
		}
		else if (distance >= 2.5f)
		{
			margin = 0.48f;
		}
		else if (distance >= 2f)
		{
			margin = 0.5f;
		}
		else if (distance >= 1.5f)
		{
			margin = 0.52f;
		}
		else
		{
			margin = 0.54f;
		}
		// From 0.5 apart, x is pulled toward Init by the margin, or by a fixed 0.54 on the first
		// hit: with Init 0, target 2 and no first hit, the result is 2 - 0.5 = 1.5.
		if (distance >= 0.5f)
		{
			_target.x += ((_target.x > Init.x) ? (Constant.First_Hit ? -0.54f : -margin) : (Constant.First_Hit ? 0.54f : margin));
		}
		else
		{
			// Closer than 0.5, x is pushed away from Init by the margin less a tenth of the
			// distance: with Init 0 and target 0.3, the result is 0.3 + (0.54 - 0.03) = 0.81. An
			// equal x moves toward +x.
			_target.x = _target.x + ((_target.x < Init.x) ? (Constant.First_Hit ? (-(0.54f - distance / 10f)) : (-(margin - distance / 10f))) : (Constant.First_Hit ? (0.54f - distance / 10f) : (margin - distance / 10f)));
		}
		// The clip is chosen by comparing the adjusted x with the original, and Turn reverses
		// which side counts as Backhand.
		if (Constant.Turn)
		{
			Constant.anim_clip_name = ((startX <= _target.x) ? "Backhand" : "Forehand");
		}
		else
		{
			Constant.anim_clip_name = ((startX >= _target.x) ? "Backhand" : "Forehand");
		}
		return _target;
	}

	/// <summary>
	/// Picks a time from three bands of value: below 1.5, from 1.5 to under 3, and 3 or more. When
	/// Turn is set, the shot type is ignored. When it is not, shot types outside 1 to 4 return 0.
	/// For example, shot type 1 with value 2 gives 2.7.
	/// </summary>
	public static float find_Animation_Trigger_time(float value)
	{
		float result = 0f;
		if (!Constant.Turn)
		{
			switch (Constant._shotType)
			{
			case 1:
				if (value < 1.5f)
				{
					result = 2.75f;
				}
				else if (value >= 1.5f && value < 3f)
				{
					result = 2.7f;
				}
				else
				{
					result = 2.65f;
				}
				break;
			case 2:
				if (value < 1.5f)
				{
					result = 2.65f;
				}
				else if (value >= 1.5f && value < 3f)
				{
					result = 2.6f;
				}
				else
				{
					result = 2.55f;
				}
				break;
			case 3:
			case 4:
				if (value < 1.5f)
				{
					result = 2.7f;
				}
				else if (value >= 1.5f && value < 3f)
				{
					result = 2.65f;
				}
				else
				{
					result = 2.6f;
				}
				break;
			}
		}
		else if (value < 1.5f)
		{
			result = 2.65f;
		}
		else if (value >= 1.5f && value < 3f)
		{
			result = 2.6f;
		}
		else
		{
			result = 2.55f;
		}
		return result;
	}

	public static float GetClipId(int score)
	{
		bool longRally = false;
		int clipId = 0;
		// chance is 0 to 4, so a threshold of chance <= 1 succeeds in 2 of 5 calls, and chance <=
		// 4 always succeeds.
		int chance = UnityEngine.Random.Range(0, 5);
		if (TennisBall.Inst != null)
		{
			longRally = (TennisBall.Inst.HitCount >= 10);
		}
		// SplitTennisBall is checked second, so its hit count wins when both balls exist.
		if (SplitTennisBall.Inst != null)
		{
			longRally = (SplitTennisBall.Inst.HitCount >= 10);
		}
		switch (score)
		{
		case 0:
			clipId = (longRally ? UnityEngine.Random.Range(1, 4) : ((chance <= 1) ? UnityEngine.Random.Range(1, 4) : 0));
			break;
		case 15:
			// At 15 without a long rally, chance values 0 to 2 (3 of 5) give a clip from 2 to 4;
			// the rest give 0. Scores outside 0, 15, 30, 40 and 50 always give 0.
			clipId = (longRally ? UnityEngine.Random.Range(2, 5) : ((chance <= 2) ? UnityEngine.Random.Range(2, 5) : 0));
			break;
		case 30:
			clipId = (longRally ? UnityEngine.Random.Range(4, 7) : ((chance <= 3) ? UnityEngine.Random.Range(4, 7) : 0));
			break;
		case 40:
		case 50:
			clipId = (longRally ? 8 : ((chance <= 4) ? UnityEngine.Random.Range(6, 8) : 0));
			break;
		}
		return clipId;
	}

	/// <summary>
	/// Expects RRGGBBAA. A string shorter than 8 characters, or one with non-hex pairs, throws
	/// inside the try, logs a warning and yields Color.clear. Characters after the eighth are
	/// ignored.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		try
		{
			byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
			byte a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
			return new Color32(r, g, b, a);
		}
		catch
		{
			Debug.LogWarning("Something Wrong with parse color string!!");
		}
		return Color.clear;
	}

	/// <summary>
	/// The new texture is h wide and w tall. Each flat index i is split into row i / w and column i
	/// % w. Source pixel i, in the source's own row-major order, is kept when that cell lies within
	/// r of (cx, cy); other cells are cleared. sourceTex must be readable and hold at least h * w
	/// pixels.
	/// </summary>
	public static Texture2D GetTextureWithCircleMask(int h, int w, float r, float cx, float cy, Texture2D sourceTex)
	{
		Color[] texture2dPixelList = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);
		Texture2D texture2D = new Texture2D(h, w);
		for (int i = 0; i < h * w; i++)
		{
			int row = Mathf.FloorToInt((float)i / w);
			int col = Mathf.FloorToInt((float)i - (float)(row * w));
			if (r * r >= (col - cx) * (col - cx) + (row - cy) * (row - cy))
			{
				texture2D.SetPixel(col, row, texture2dPixelList[i]);
			}
			else
			{
				texture2D.SetPixel(col, row, Color.clear);
			}
		}
		// Apply uploads the SetPixel changes to the GPU; without it, the texture renders
		// unchanged.
		texture2D.Apply();
		return texture2D;
	}

	public static Vector3 getVector3fromString(string rString)
	{
		// Drops one wrapping character at each end, so "(1.5,2,3)" yields (1.5, 2, 3). float.Parse
		// follows the current culture, and fewer than three parts throws.
		string[] parts = rString.Substring(1, rString.Length - 2).Split(new char[]
		{
			','
		});
		Vector3 result;
		result.x = float.Parse(parts[0]);
		result.y = float.Parse(parts[1]);
		result.z = float.Parse(parts[2]);
		return result;
	}

	public static Vector3 GiveReverse(Vector3 dir)
	{
		// Negating x and z is a half turn about the y axis; y is kept.
		dir.x = -dir.x;
		dir.z = -dir.z;
		return dir;
	}

	public static float get_lerp_time(float dist)
	{
		// Maps distance to a duration in steps, for example 1.2 to 0.35; anything 5 or more gives
		// 1.15.
		return (dist < 0.5f) ? 0.25f : ((dist < 0.8f) ? 0.28f : ((dist < 1f) ? 0.3f : ((dist < 1.5f) ? 0.35f : ((dist < 2f) ? 0.45f : ((dist < 2.5f) ? 0.65f : ((dist < 3f) ? 0.75f : ((dist < 3.5f) ? 0.8f : ((dist < 4f) ? 0.85f : ((dist < 4.5f) ? 0.95f : ((dist < 5f) ? 1.05f : 1.15f))))))))));
	}

	public static Vector3 ReTargetTapPoint(Vector3 source, Vector3 target, bool isServing)
	{
		// The x value is clamped to the singles sidelines before any serve limits apply.
		if (target.x >= CourtBoundary.x_RightSinglesideline)
		{
			target.x = CourtBoundary.x_RightSinglesideline;
		}
		if (target.x <= CourtBoundary.x_LeftSinglesideline)
		{
			target.x = CourtBoundary.x_LeftSinglesideline;
		}
		// A serve keeps the source's z and confines x to the serve window; when Serviceside is
		// false, the window is mirrored to negative x.
		if (isServing)
		{
			target.z = source.z;
			if (Constant.Serviceside)
			{
				if (target.x <= CourtBoundary.x_LimitMinServe)
				{
					target.x = CourtBoundary.x_LimitMinServe;
				}
				if (target.x >= CourtBoundary.x_LimitMaxServe)
				{
					target.x = CourtBoundary.x_LimitMaxServe;
				}
			}
			else
			{
				if (target.x >= -CourtBoundary.x_LimitMinServe)
				{
					target.x = -CourtBoundary.x_LimitMinServe;
				}
				if (target.x <= -CourtBoundary.x_LimitMaxServe)
				{
					target.x = -CourtBoundary.x_LimitMaxServe;
				}
			}
		}
		// Keeps the target on the source's side of z = 0 and at least 3 from it: with source z -10
		// and target z -1, target z becomes -3.
		if (source.z < 0f)
		{
			if (target.z > -3f)
			{
				target.z = -3f;
			}
		}
		else if (target.z < 3f)
		{
			target.z = 3f;
		}
		target.y = source.y;
		return target;
	}

	public static float get_re_Angle(Vector3 source, Vector3 target)
	{
		Vector3 move = target - source;
		// Atan2(z, x) measures counterclockwise from +x in the ground plane, and Get_angle
		// converts that into a heading.
		float angle = Mathf.Atan2(move.z, move.x) * Mathf.Rad2Deg;
		return Get_angle(angle);
	}

	/// <summary>
	/// Turns an Atan2 angle into a clockwise heading from +z in 0 to 360: +z gives 0, +x gives 90,
	/// -z gives 180 and -x gives 270. For example, 135 gives 360 - 45 = 315, -135 gives 180 + 45 =
	/// 225, and 180 gives 270, because a remainder of 0 is replaced by 90.
	/// </summary>
	public static float Get_angle(float angle)
	{
		float heading;
		if (angle >= 0f)
		{
			if (angle <= 90f)
			{
				heading = 90f - angle;
			}
			else
			{
				heading = 360f - ((angle % 90f != 0f) ? (angle % 90f) : 90f);
			}
		}
		else if (angle >= -90f)
		{
			heading = 90f + Mathf.Abs(angle);
		}
		else
		{
			heading = 180f + Mathf.Abs((angle % 90f != 0f) ? (angle % 90f) : 90f);
		}
		return heading;
	}

	public static bool check_matchpoint()
	{
		// Each side qualifies at 40 or 50 when one more on its FinalPoint reaches Gameset / 2 + 1;
		// with Gameset 5 the target is 3, so a FinalPoint of 2 returns true.
		if (GS.Inst.gameInfo.UserScore == 40 || GS.Inst.gameInfo.UserScore == 50)
		{
			if ((GS.Inst.gameInfo.UserFinalPoint + 1).Equals(GS.Inst.gameInfo.Gameset / 2 + 1))
			{
				return true;
			}
		}
		if ((GS.Inst.gameInfo.OppScore == 40 || GS.Inst.gameInfo.OppScore == 50) && (GS.Inst.gameInfo.OppFinalPoint + 1).Equals(GS.Inst.gameInfo.Gameset / 2 + 1))
		{
			return true;
		}
		return false;
	}

	public static bool InValid_Shot(float x_point, float x_pos, float limit)
	{
		// Returns true once the x gap is at least limit.
		return Mathf.Abs(FindDifference(x_pos, x_point)) >= limit;
	}

	public static bool findRightDistance(Vector3 pos1, Vector3 pos2)
	{
		// The bound is inclusive: a z gap equal to Constant.z_dist counts as right.
		return Mathf.Abs(FindDifference(pos1.z, pos2.z)) <= Constant.z_dist;
	}

	public static bool isPointInCircle(double centerX, double centerY, double radius, double x, double y)
	{
		// The cheap bounding-square test rejects far points before the squared-distance test;
		// points on the circle count as inside. For centre (0, 0), radius 1 and point (0.8, 0.8),
		// the square test passes, but 1.28 > 1 returns false.
		if (isInCircle(centerX, centerY, radius, x, y))
		{
			double dx = centerX - x;
			double dy = centerY - y;
			dx *= dx;
			dy *= dy;
			double distanceSquared = dx + dy;
			double radiusSquared = radius * radius;
			return distanceSquared <= radiusSquared;
		}
		return false;
	}

	private static bool isInCircle(double centerX, double centerY, double radius, double x, double y)
	{
		return x >= centerX - radius && x <= centerX + radius && y >= centerY - radius && y <= centerY + radius;
	}

	private IEnumerator changeBallSplit()
	{
		yield return new WaitForFixedUpdate();
		Debug.Log("basicstuff ball ball split ");
		Vector3 tempPos = Constant.ballVelocity;
		tempPos.z = CourtBoundary.z_OppServiceline;
		Debug.Log("Temp => " + tempPos);
		yield break;
	}

	public static void movementAnimation(string objname, Vector3 startPos, Vector3 endPos, bool running)
	{
		// A z gap of 0.2 or less is treated below as a sideways move.
		float zDistance = Mathf.Abs(startPos.z - endPos.z);
		Vector3 move = endPos - startPos;
		float heading = Mathf.Atan2(move.z, move.x) * Mathf.Rad2Deg;
		heading = Get_angle(heading);
        float run = 0f;
        Animator animator;
		Transform player;
		if (objname.Equals("User"))
		{
			if (Playingscript.Inst != null)
			{
				animator = Playingscript.Inst._currentuser[Constant._usergender]._animator;
				player = Playingscript.Inst._CurrentUser;
			}
			else
			{
				animator = SplitPlayingscript.Inst._currentuser[Constant._usergender]._animator;
				player = SplitPlayingscript.Inst._CurrentUser;
			}
			// A move shorter than 0.3 in the ground plane sets all three parameters to -1 and
			// skips turning.
			if (isPointInCircle(startPos.x, startPos.z, 0.3f, endPos.x, endPos.z))
			{
				PlayerMoveAnimation(animator, -1f, -1f, -1f);
				return;
			}
			// The user gets Run 0.5 for headings 50 to 90 and 1 for 270 to 310; the opponent
			// branch swaps these values.
			if (heading >= 50f && heading <= 90f)
			{
				run = 0.5f;
			}
			else if (heading >= 270f && heading <= 310f)
			{
				run = 1f;
			}
			else
			{
				run = 0f;
			}
			// When running, the user turns to face the heading unless the move points nearly
			// straight toward -z (170 to 190).
			if (running && (heading <= 170f || heading >= 190f))
			{
				runnigwithangle(player, animator, heading, 0.01f, 1.5f, run);
				return;
			}
            // Without a turn, Speed and Direction come from whether the target lies toward -z and
            // toward +x, with near-sideways moves getting their own values.
            if (startPos.z >= endPos.z)
            {
                if (startPos.x < endPos.x)
                {
                    if (zDistance <= 0.2f)
                    {
                        PlayerMoveAnimation(animator, 1f, 3f, run);
                    }
                    else
                    {
                        PlayerMoveAnimation(animator, 1f, 2.8f, run);
                    }
                }
                else
                {
                    PlayerMoveAnimation(animator, 1f, 0.1f, run);
                }
            }
            else
            {
                if (startPos.x < endPos.x)
                {
                    if (zDistance <= 0.2f)
                    {
                        PlayerMoveAnimation(animator, 1f, 3f, run);
                    }
                    else
                    {
                        PlayerMoveAnimation(animator, 0.4f, 2.7f, run);
                    }
                }
                else
                {
                    if (zDistance <= 0.2f)
                    {
                        PlayerMoveAnimation(animator, 1f, 0.1f, run);
                    }
                    else
                    {
                        PlayerMoveAnimation(animator, 0.2f, 0.3f, run);
                    }
                }
            }
		}
		else if (objname.Equals("Opp"))
		{
			print("---------Skidding-----------------");
			if (Playingscript.Inst != null)
			{
				animator = Playingscript.Inst._oppuser[Constant._oppgender]._animator;
				player = Playingscript.Inst._OppUser;
			}
			else
			{
				animator = SplitPlayingscript.Inst._oppuser[Constant._oppgender]._animator;
				player = SplitPlayingscript.Inst._OppUser;
			}
			if (isPointInCircle(startPos.x, startPos.z, 0.3f, endPos.x, endPos.z))
			{
				PlayerMoveAnimation(animator, -1f, -1f, -1f);
				return;
			}
			if (heading >= 50f && heading <= 90f)
			{
				run = 1f;
			}
			else if (heading >= 270f && heading <= 310f)
			{
				run = 0.5f;
			}
			else
			{
				run = 0f;
			}
			// Unlike the user, the opponent turns to the heading whenever running, whatever the
			// heading.
			if (running)
			{
				runnigwithangle(player, animator, heading, 0.01f, 1.5f, run);
				return;
			}
			print("---------Skidding----2-------------");
			// These branches mirror the user's, with the z and x comparisons reversed for the
			// opposite end.
			if (startPos.z <= endPos.z)
			{
                if (startPos.x > endPos.x)
                {
                    if (zDistance <= 0.2f)
                    {
						PlayerMoveAnimation(animator, 1f, 3f, run);
					}
                    else
					{
						PlayerMoveAnimation(animator, 1f, 2.8f, run);
					}
				}
				else if (zDistance <= 0.2f)
				{
					PlayerMoveAnimation(animator, 1f, 0.1f, run);
				}
				else
				{
					PlayerMoveAnimation(animator, 0.9f, 0.1f, run);
				}
			}
			else if (startPos.x > endPos.x)
			{
                if (zDistance <= 0.2f)
                {
					PlayerMoveAnimation(animator, 1f, 3f, run);
				}
                else
				{
					PlayerMoveAnimation(animator, 0.1f, 2.8f, run);
				}
			}
			else if (zDistance <= 0.2f)
			{
				PlayerMoveAnimation(animator, 1f, 0.1f, run);
			}
			else
			{
				PlayerMoveAnimation(animator, 0.1f, 0.1f, run);
			}
		}
	}

	/// <summary>
	/// Turns the player to y_angle and keeps the current rotation's x and z. With t equal to 1,
	/// LerpAngle returns y_angle directly.
	/// </summary>
	public static void runnigwithangle(Transform _trans, Animator _anim, float y_angle, float speed, float direction, float run)
	{
		Vector3 localEulerAngles = _trans.localEulerAngles;
		_trans.localRotation = Quaternion.Euler(localEulerAngles.x, Mathf.LerpAngle(localEulerAngles.y, y_angle, 1f), localEulerAngles.z);
		PlayerMoveAnimation(_anim, speed, direction, run);
	}

	public static void PlayerMoveAnimation(Animator anim, float speed, float direction, float run)
	{
		anim.SetFloat("Speed", speed);
		anim.SetFloat("Direction", direction);
		anim.SetFloat("Run", run);
	}

	public static int FetchClipIndex()
	{
		int result = 0;
		// A pending game point is consumed: the call returns 0 and clears the flag, so the next
		// call falls through to the score checks.
		if (GS.Inst._Gamepoint)
		{
			result = 0;
			GS.Inst._Gamepoint = false;
		}
		else if ((GS.Inst.gameInfo.UserScore == 15 && GS.Inst.gameInfo.OppScore == 0) || (GS.Inst.gameInfo.UserScore == 0 && GS.Inst.gameInfo.OppScore == 15))
		{
			result = 12;
		}
		else if (GS.Inst.gameInfo.UserScore == 15 && GS.Inst.gameInfo.OppScore == 15)
		{
			result = 13;
		}
		else if ((GS.Inst.gameInfo.UserScore == 15 && GS.Inst.gameInfo.OppScore == 30) || (GS.Inst.gameInfo.UserScore == 30 && GS.Inst.gameInfo.OppScore == 15))
		{
			result = 14;
		}
		else if ((GS.Inst.gameInfo.UserScore == 15 && GS.Inst.gameInfo.OppScore == 40) || (GS.Inst.gameInfo.UserScore == 40 && GS.Inst.gameInfo.OppScore == 15))
		{
			result = 15;
		}
		else if ((GS.Inst.gameInfo.UserScore == 40 && GS.Inst.gameInfo.OppScore == 0) || (GS.Inst.gameInfo.UserScore == 0 && GS.Inst.gameInfo.OppScore == 40))
		{
			result = 16;
		}
		else if ((GS.Inst.gameInfo.UserScore == 15 && GS.Inst.gameInfo.OppScore <= 15) || (GS.Inst.gameInfo.OppScore == 15 && GS.Inst.gameInfo.UserScore <= 15))
		{
			result = 5;
		}
		else if ((GS.Inst.gameInfo.UserScore == 30 && GS.Inst.gameInfo.OppScore <= 30) || (GS.Inst.gameInfo.OppScore == 30 && GS.Inst.gameInfo.UserScore <= 30))
		{
			result = 6;
		}
		else if ((GS.Inst.gameInfo.UserScore == 40 && GS.Inst.gameInfo.OppScore <= 40) || (GS.Inst.gameInfo.OppScore == 40 && GS.Inst.gameInfo.UserScore <= 40))
		{
			result = 7;
		}
		return result;
	}

	public static float FindDifference(float number1, float number2)
	{
		// Returns the absolute difference, so (5, 2) and (2, 5) both give 3.
		return (number1 <= number2) ? (number2 - number1) : (number1 - number2);
	}

	public static event Action<string> OnSetCamera;

	/// <summary>
	/// Forwards the tag to every subscriber and does nothing when there are none.
	/// </summary>
	public static void SetCamera(string str)
	{
		if (OnSetCamera != null)
		{
			OnSetCamera(str);
		}
	}

	public static JSONObject GettempdataOffline()
	{
		JSONObject payload = new JSONObject();
		// The outcome string is used both in the payload and as the stored result that the next
		// call compares against.
		string outcome = Constant.win_loss ? "win" : "lose";
		payload.AddField("isBuddy", false);
		payload.AddField("totalset", GS.Inst.gameInfo.Gameset);
		payload.AddField("dpf", true);
		payload.AddField("reason", "4");
		payload.AddField("type", outcome);
		JSONObject sideInfo = new JSONObject();
		sideInfo.AddField("un", GS.Inst.gameInfo.Username);
		sideInfo.AddField("pp", GS.Inst.userInfo.PicUrl);
		// Each side's df entry is filled from the other side's DoubleFault value.
		sideInfo.AddField("df", GS.Inst.gameInfo._oppofflinedata.DoubleFault);
		sideInfo = TempOfflineDataAdd(GS.Inst.gameInfo._userofflinedata, sideInfo);
		payload.AddField("userInfo", sideInfo);
		sideInfo = new JSONObject();
		sideInfo.AddField("un", GS.Inst.gameInfo.Oppname);
		sideInfo.AddField("pp", GS.Inst.OppInfo.PicUrl);
		sideInfo.AddField("df", GS.Inst.gameInfo._userofflinedata.DoubleFault);
		sideInfo = TempOfflineDataAdd(GS.Inst.gameInfo._oppofflinedata, sideInfo);
		payload.AddField("compInfo", sideInfo);
		payload.AddField("rUserId", GS.Inst.OppInfo.ID);
		if (PlayerPrefs.HasKey("OfflineResult"))
		{
			// A repeated result extends its streak and resets the opposite one. A changed result
			// counts the new result from its current value and resets the other streak.
			if (outcome == "win")
			{
				if (PlayerPrefs.GetString("OfflineResult") == outcome)
				{
					Constant.offlineWinCount++;
					Constant.offlineLossCount = 0;
				}
				else
				{
					Constant.offlineWinCount++;
					Constant.offlineLossCount = 0;
				}
			}
			else if (PlayerPrefs.GetString("OfflineResult") == outcome)
			{
				Constant.offlineWinCount = 0;
				Constant.offlineLossCount++;
			}
			else
			{
				Constant.offlineWinCount = 0;
				Constant.offlineLossCount++;
			}
		}
		else if (outcome == "lose")
		{
			Constant.offlineLossCount++;
		}
		else
		{
			Constant.offlineWinCount++;
		}
		// The result is stored last, so the streak checks above compare against the previous
		// match.
		PlayerPrefs.SetString("OfflineResult", outcome);
		return payload;
	}

	public static JSONObject TempOfflineDataAdd(offlineWindata OfflineData, JSONObject obj)
	{
		// Adds four stats to obj and returns the same object, so callers can reassign or ignore
		// the return.
		obj.AddField("winset", OfflineData.Winset);
		obj.AddField("aces", OfflineData.Aces);
		obj.AddField("na", OfflineData.NetApproach);
		obj.AddField("tp", OfflineData.TotalPoints);
		return obj;
	}

	public static IningStatus ParseInningData(JSONObject jdata)
	{
		return new IningStatus
		{
			Aces = jdata.GetField("aces").ToString().Trim(trim_char_arry),
			Doublefault = jdata.GetField("df").ToString().Trim(trim_char_arry),
			Netapproaches = jdata.GetField("na").ToString().Trim(trim_char_arry),
			Totalpoint = jdata.GetField("tp").ToString().Trim(trim_char_arry),
			Winner = jdata.GetField("winset").ToString().Trim(trim_char_arry)
		};
	}

	public static char[] trim_char_arry = new char[]
	{
		'"'
	};
}
