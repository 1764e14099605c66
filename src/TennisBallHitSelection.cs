/*
 * Chooses launch angles and sideways adjustments for ball velocity. GetBallVelocity takes an
 * elevation from GetBallThrowAngle and passes the direction, which GetNewDirection builds as a
 * flat offset, to BasicStuff.GetDirectionVector. re_Changedirectionvector picks LEFT or RIGHT from
 * the ball's side of x = 0 and the sign of dir.x. UpdatedVelocity then nudges dir.x and stores
 * that choice in the shared swipetouch field.
 */
using System;
using UnityEngine;

public class TennisBallHitSelection
{
	public static Vector3 GetBallVelocity(Vector3 Direction)
	{
		return BasicStuff.GetDirectionVector(Direction, GetBallThrowAngle());
	}

	public static Vector3 GetNewDirection(Vector3 targetobj, Vector3 obj)
	{
		targetobj -= obj;
		targetobj.y = 0f;
		return targetobj;
	}

	private static float GetBallThrowAngle()
	{
		// A first hit starts at 4 degrees; otherwise the shot type sets a random range, with types
		// other than 1 to 3 getting 15 to 17.
		float result;
		if (Constant.First_Hit)
		{
			result = 4f;
		}
		else if (Constant._shotType == 1)
		{
			result = UnityEngine.Random.Range(13f, 15f);
		}
		else if (Constant._shotType == 2)
		{
			result = UnityEngine.Random.Range(15f, 16f);
		}
		else if (Constant._shotType == 3)
		{
			result = UnityEngine.Random.Range(14f, 15f);
		}
		else
		{
			result = UnityEngine.Random.Range(15f, 17f);
		}
		// Ball state overrides the shot angle: a ball below the lowest y gets 30 to 32. With no
		// ball at all, the result is 4 in the SwipeDetect setup and 3 to 4 otherwise.
		if (SwipeDetect.Inst != null)
		{
			if (TennisBall.Inst == null)
			{
				result = 4f;
			}
			else
			{
				Vector3 position = TennisBall.Inst.transform.position; 
				if (position.y < CourtBoundary.ball_y_lowest_pos)
				{
					result = UnityEngine.Random.Range(30f, 32f);
				}
			}
		}
		else if (SplitTennisBall.Inst == null)
		{
			result = UnityEngine.Random.Range(3f, 4f);
		}
		else if (SplitTennisBall.Inst.transform.position.y < CourtBoundary.ball_y_lowest_pos)
		{
			result = UnityEngine.Random.Range(30f, 32f);
		}
		return result;
	}

	public static Vector3 re_Changedirectionvector(Vector3 pos, Vector3 dir, float target)
	{
		// On the x <= 0 half, a positive dir.x means RIGHT; on the other half, a non-negative
		// dir.x means LEFT.
		if (pos.x <= 0f)
		{
			return UpdatedVelocity(dir, target, (dir.x > 0f) ? TouchDirection.RIGHT : TouchDirection.LEFT);
		}
		return UpdatedVelocity(dir, target, (dir.x >= 0f) ? TouchDirection.LEFT : TouchDirection.RIGHT);
	}

	private static Vector3 UpdatedVelocity(Vector3 re_vel, float target, TouchDirection dirType)
	{
		swipetouch = dirType;
		// Farther targets allow larger random shifts of x. For LEFT with target -3.2, the first
		// test fails and the second picks x between x and x + 0.2. Targets beyond 4.5 on the
		// chosen side replace x with a value within 1 outside the doubles sideline.
		if ((swipetouch == TouchDirection.LEFT) ? (target > -3f) : (target < 3f))
		{
			re_vel.x = UnityEngine.Random.Range(re_vel.x, re_vel.x + ((swipetouch == TouchDirection.LEFT) ? 0.1f : -0.1f));
		}
		else if ((swipetouch == TouchDirection.LEFT) ? (target > -3.5f) : (target < 3.5f))
		{
			re_vel.x = UnityEngine.Random.Range(re_vel.x, re_vel.x + ((swipetouch == TouchDirection.LEFT) ? 0.2f : -0.2f));
		}
		else if ((swipetouch == TouchDirection.LEFT) ? (target > -4f) : (target < 4f))
		{
			re_vel.x = UnityEngine.Random.Range(re_vel.x, re_vel.x + ((swipetouch == TouchDirection.LEFT) ? 0.3f : -0.3f));
		}
		else if ((swipetouch == TouchDirection.LEFT) ? (target > -4.5f) : (target < 4.5f))
		{
			re_vel.x = UnityEngine.Random.Range(re_vel.x, re_vel.x + ((swipetouch == TouchDirection.LEFT) ? 0.4f : -0.4f));
		}
		else if (swipetouch == TouchDirection.LEFT)
		{
			re_vel.x = UnityEngine.Random.Range(CourtBoundary.x_LeftDoublesideline - 1f, CourtBoundary.x_LeftDoublesideline);
		}
		else
		{
			re_vel.x = UnityEngine.Random.Range(CourtBoundary.x_RightDoublesideline, CourtBoundary.x_RightDoublesideline + 1f);
		}
		return re_vel;
	}

	public static TouchDirection swipetouch;
}
