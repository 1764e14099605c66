/*
 * Drives a tennis ball each physics step. It checks whether the ball has passed the opponent or
 * the user; on a valid swipe it gives the ball a new velocity and landing target, otherwise it
 * calls the ball out. Collisions with the net and court decide faults, wides and outs, and record
 * pitch points. Rally state is shared through static Constant fields, where Hit shows which side
 * must hit next. Awake publishes Inst and clears the destroy flag before Start and the physics
 * loop run.
 */
using System;
using System.Collections.Generic;

using Facebook.Unity;

using UnityEngine;
using UnityEngine.UI;

public class SplitTennisBall : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it holds the most recently awakened ball.
	/// </summary>
	public static SplitTennisBall Inst;

	public TrailRenderer _BallTrail;

	public Rigidbody BallBody;

	internal int HitCount;

	/// <summary>
	/// Set when the ball strikes the net. While set, each contact point is recorded and the
	/// service-box check is skipped. It is cleared only on an opponent return.
	/// </summary>
	internal bool net_touch;

	private Vector3 _Direction;

	internal List<Vector3> ball_pitch_list = new List<Vector3>();

	/// <summary>
	/// Set by any collision and cleared after a successful return. If still false when a shot is
	/// missed, a ball beyond the singles lines flips Turn before who_out is chosen.
	/// </summary>
	private bool _Check_Pitch;

	/// <summary>
	/// Stays false until the first pitch that passes the checks. It picks the court drag (0.17
	/// before, 0.47 after) and limits the service-box check to that first bounce.
	/// </summary>
	private bool first_pitch;

	private Vector3 tmp_Target;

	private Vector3 tmp_Init;

	private void Awake()
	{
		Inst = this;
		// Keeps the trail object alive when it has no points to draw.
		_BallTrail.autodestruct = false;
		// Clears the flag so Ball_Movement and the collision rules act on this new ball.
		Constant._destroyball = false;
	}

	private void Start()
	{
		// Stays true until a return or a net touch turns it off.
		Constant.Ace_Check = true;
		BallBody.drag = 1f;
		// Off until the ball passes a player in Ball_Movement.
		SplitPlayingscript.Inst.NetCollider.enabled = false;
		_BallTrail.material.color = BasicStuff.HexToColor("FFFFFF64");
	}

	private void FixedUpdate()
	{
		// Movement and hit decisions run before the players are repositioned.
		Ball_Movement();
		Re_Positionusers();
	}

	private void OnCollisionEnter(Collision collisioninfo)
	{
		_Check_Pitch = true;
		SplitPlayingscript.Inst.ballRenderdir.enabled = false;
		if (net_touch)
		{
			// Recorded before the destroy check, so bounces after a net touch are kept even once
			// the ball is being destroyed.
			ball_pitch_list.Add(collisioninfo.contacts[0].point);
		}
		if (Constant._destroyball)
		{
			return;
		}
		if (collisioninfo.collider.CompareTag("Net"))
		{
			SplitPlayingscript.Inst.NetCollider.enabled = false;
			Constant.Ace_Check = false;
			net_touch = true;
			// The side opposite Turn is charged, and a true result counts the user's net approach.
			Constant.who_out = !Constant.Turn;
			if (Constant.who_out)
			{
				GS.Inst.gameInfo._userofflinedata.NetApproach++;
			}
			else
			{
				GS.Inst.gameInfo._oppofflinedata.NetApproach++;
			}
			DestroySplitBall("OUT");
			// Drag is randomised after destruction starts, so the dead ball slows by a varying
			// amount.
			BallBody.drag = UnityEngine.Random.Range(1f, 1.2f);
			return;
		}
		// Every non-net contact gets a pitch mark, whatever collider was hit.
		StartCoroutine(SplitPlayingscript.Inst.Add_Remove_Pitch_Mark(collisioninfo.contacts[0].point));
		if (collisioninfo.collider.CompareTag("RayCourt"))
		{
			SoundManager.Inst.PlaySFX(3);
			BallBody.drag = first_pitch ? 0.47f : 0.17f;
			Vector3 point = collisioninfo.contacts[0].point;
			// Applies only to the first bounce with no net touch: landing past either service
			// line, or on the wrong side of centre for Serviceside. For example, with Serviceside
			// true, x at or above x_CenterDeadline is a fault.
			if (!net_touch && !first_pitch && (point.z >= CourtBoundary.z_OppServiceDeadline || point.z <= CourtBoundary.z_UserServiceDeadline || (Constant.Serviceside ? (point.x >= CourtBoundary.x_CenterDeadline) : (point.x <= -CourtBoundary.x_CenterDeadline))))
			{
				Constant.Ace_Check = false;
				Constant.who_out = !Constant.Turn;
				DestroySplitBall("FAULT");
				return;
			}
			if (point.x <= CourtBoundary.x_LeftSinglesideDeadline || point.x >= CourtBoundary.x_RightSinglesideDeadline)
			{
				Constant.who_out = !Constant.Turn;
				Constant.Ace_Check = false;
				// During the first serve the sideline call is FAULT; at any other ServiceCount it
				// is WIDE.
				if (Constant.ServiceCount == 1)
				{
					DestroySplitBall("FAULT");
				}
				else
				{
					DestroySplitBall("WIDE");
				}
				return;
			}
		}
		// Any surviving contact counts as a valid pitch, including colliders not tagged RayCourt.
		Constant.valid_pitch = true;
		Constant.pitchpos = collisioninfo.contacts[0].point;
		UpdateballCollisionangle();
		first_pitch = true;
	}

	private void DestroySplitBall(string str)
	{
		SplitPlayingscript.Inst.BeforeDestroyBall(str);
	}

	/// <summary>
	/// Lifts vertical speed after a bounce: 0.05 on the first call, when firstcollide is 0, and 0.6
	/// on later calls. For example, a vy of -3 becomes -2.4.
	/// </summary>
	private void UpdateballCollisionangle()
	{
		if (Constant.firstcollide != 0)
		{
			BallBody.velocity = new Vector3(BallBody.velocity.x, BallBody.velocity.y + 0.6f, BallBody.velocity.z);
		}
		else
		{
			BallBody.velocity = new Vector3(BallBody.velocity.x, BallBody.velocity.y + 0.05f, BallBody.velocity.z);
			Constant.firstcollide = 1;
		}
	}

	private void Ball_Movement()
	{
		if (Constant._destroyball)
		{
			return;
		}
		Vector3 position = transform.position;
		// Hit false means the ball is travelling toward the opponent and has reached the
		// opponent's depth.
		if (position.z >= SplitPlayerMovement.Inst.oppTransform.position.z && !Constant.Hit)
		{
			SplitPlayingscript.Inst.NetCollider.enabled = true;
			Constant.user_translate_duration = false;
			Constant.user_routine_running = true;
			Constant.opp_routine_running = false;
			// Without a valid swipe, a ball less than one unit past the opponent is left in play
			// and flagged as a late hit instead of being judged.
			if (!Constant.First_Hit && !Constant.isOppValidSwipe)
			{
				if (transform.position.z <= SplitPlayerMovement.Inst.oppTransform.position.z + 1f)
				{
					Constant.latehit = true;
					return;
				}
			}
			// Counts serve attempts while First_Hit holds and resets to 0 in a rally, so the first
			// serve to arrive sets it to 1.
			Constant.ServiceCount = (Constant.First_Hit ? (Constant.ServiceCount + 1) : 0);
			// The next check now waits for the ball to reach the user.
			Constant.Hit = Constant.Turn = true;
			// A miss happens when there is no swipe or InValid_Shot rejects the horizontal offset,
			// scaled by a random factor from 0.9 to 1.15.
			if (!Constant.isOppValidSwipe || BasicStuff.InValid_Shot(transform.position.x, SplitPlayerMovement.Inst.oppTransform.position.x, UnityEngine.Random.Range(0.9f, 1.15f)))
			{
				if (!_Check_Pitch && (transform.position.x <= CourtBoundary.x_LeftSinglesideDeadline || transform.position.x >= CourtBoundary.x_RightSinglesideDeadline))
				{
					// Example: with Turn true, the flip makes it false, so who_out becomes true.
					Constant.Turn = !Constant.Turn;
				}
				Constant.who_out = !Constant.Turn;
				DestroySplitBall("OUT");
				return;
			}
			// The integer Random.Range excludes its upper bound, so normal shots are 1 to 3 and a
			// late hit is 5.
			Constant._shotType = (Constant.latehit ? 5 : UnityEngine.Random.Range(1, 4));
			BasicStuff.changeBallTrail(_BallTrail, Constant._shotType);
			net_touch = false;
			Constant._able_to_hit = true;
			if (Constant.isOppValidSwipe)
			{
				if (!Constant.First_Hit)
				{
					BallBody.drag = UnityEngine.Random.Range(0.6f, 0.65f);
					Constant.Ace_Check = false;
					SoundManager.Inst.PlaySFX(UnityEngine.Random.Range(1, 3));
				}
				Vector3 aim = Vector3.zero;
				aim.z = -7f;
				// Aims at z = -7 on the user's half, then takes the horizontal part from the
				// opponent's swipe.
				_Direction = TennisBallHitSelection.GetNewDirection(aim, transform.position);
				_Direction.x = Constant.oppSwipe.x;
				Vector3 shotEnd = transform.position + _Direction.normalized * _Direction.magnitude;
				_Direction = TennisBallHitSelection.re_Changedirectionvector(transform.position, _Direction, shotEnd.x);
				// A serve keeps the preset Constant.ballVelocity; a rally shot derives its speed
				// from the direction.
				BallBody.velocity = (Constant.First_Hit ? Constant.ballVelocity : TennisBallHitSelection.GetBallVelocity(_Direction));
				Vector3 hitPos = SplitPlayerMovement.Inst.oppTransform.position;
				Constant.reset_pos = hitPos;
				hitPos = new Vector3(transform.position.x, hitPos.y, hitPos.z);
				Constant.BallTargetLocation = hitPos + _Direction.normalized * _Direction.magnitude;
				// Predicts the landing at the user's depth. Before the first pitch it uses
				// velocity divided by 1.4, the same reduction AbleToHit applies to a serve.
				Vector3 landing = BasicStuff.get_updated_ballTarget(transform.position, first_pitch ? BallBody.velocity : (BallBody.velocity / 1.4f), SplitPlayerMovement.Inst.playerTransform.position.z, false);
				landing.y = Constant.BallTargetLocation.y;
				Constant.BallTargetLocation = landing;
				AbleToHit(SplitPlayerMovement.Inst.playerTransform.gameObject, Constant.BallTargetLocation, _Direction, true);
				// Cleared after AbleToHit, which still reads First_Hit as true for a serve.
				Constant.First_Hit = false;
				Constant.isUserValidSwipe = false;
				Constant.isOppValidSwipe = false;
				Constant.valid_pitch = false;
				_Check_Pitch = false;
				Constant.latehit = false;
			}
		}
		else
		{
			// Mirror of the opponent branch: Hit true means the ball is coming toward the user.
			if (position.z <= SplitPlayerMovement.Inst.playerTransform.position.z && Constant.Hit)
			{
				SplitPlayingscript.Inst.NetCollider.enabled = true;
				Constant.user_routine_running = false;
				Constant.opp_routine_running = true;
				if (!Constant.First_Hit && !Constant.isUserValidSwipe)
				{
					if (transform.position.z >= SplitPlayerMovement.Inst.playerTransform.position.z - 1f)
					{
						Constant.latehit = true;
						return;
					}
				}
				Constant.ServiceCount = (Constant.First_Hit ? (Constant.ServiceCount + 1) : 0);
				Constant.Hit = Constant.Turn = false;
				if (!Constant.isUserValidSwipe || BasicStuff.InValid_Shot(transform.position.x, SplitPlayerMovement.Inst.playerTransform.position.x, UnityEngine.Random.Range(0.9f, 1.15f)))
				{
					if (!_Check_Pitch && (transform.position.x <= CourtBoundary.x_LeftSinglesideDeadline || transform.position.x >= CourtBoundary.x_RightSinglesideDeadline))
					{
						Constant.Turn = !Constant.Turn;
					}
					Constant.who_out = !Constant.Turn;
					DestroySplitBall("OUT");
					return;
				}
				Constant._shotType = (Constant.latehit ? 5 : UnityEngine.Random.Range(1, 4));
				BasicStuff.changeBallTrail(_BallTrail, Constant._shotType);
				if (Constant.isUserValidSwipe)
				{
					if (!Constant.First_Hit)
					{
						BallBody.drag = UnityEngine.Random.Range(0.6f, 0.65f);
						Constant.Ace_Check = false;
						SoundManager.Inst.PlaySFX(UnityEngine.Random.Range(1, 3));
					}
					Vector3 aim = SplitPlayingscript.Inst._CurrentUser.position;
					aim.z = 7f;
					_Direction = TennisBallHitSelection.GetNewDirection(aim, transform.position);
					_Direction.x = Constant.userSwipe.x;
					Vector3 shotEnd = transform.position + _Direction.normalized * _Direction.magnitude;
					_Direction = TennisBallHitSelection.re_Changedirectionvector(transform.position, _Direction, shotEnd.x);
					BallBody.velocity = (Constant.First_Hit ? Constant.ballVelocity : TennisBallHitSelection.GetBallVelocity(_Direction));
					Vector3 hitPos = SplitPlayerMovement.Inst.playerTransform.position;
					Constant.reset_pos = hitPos;
					hitPos = new Vector3(transform.position.x, hitPos.y, hitPos.z);
					Constant.BallTargetLocation = hitPos + _Direction.normalized * _Direction.magnitude;
					Vector3 landing = BasicStuff.get_updated_ballTarget(transform.position, first_pitch ? BallBody.velocity : (BallBody.velocity / 1.4f), SplitPlayerMovement.Inst.oppTransform.position.z, true);
					landing.y = Constant.BallTargetLocation.y;
					Constant.BallTargetLocation = landing;
					AbleToHit(SplitPlayerMovement.Inst.oppTransform.gameObject, Constant.BallTargetLocation, _Direction, false);
					Constant.First_Hit = false;
					Constant.latehit = false;
					Constant.isUserValidSwipe = false;
					Constant.isOppValidSwipe = false;
					_Check_Pitch = false;
					Constant.valid_pitch = false;
				}
			}
			else if (transform.position.y > -2f && !net_touch)
			{
				Constant.who_out = !Constant.Turn;
				if (Constant.ServiceCount == 1)
				{
					DestroySplitBall("FAULT");
				}
			}
		}
	}

	private void Re_Positionusers()
	{
		Vector3 position = transform.position;
		// Players move only while the ball is strictly between the two baselines and off the net
		// line.
		if ((position.z < CourtBoundary.z_NetPostline && position.z > CourtBoundary.z_UserBaseline) || (position.z < CourtBoundary.z_OppBaseline && position.z > CourtBoundary.z_NetPostline))
		{
			SplitPlayerMovement.Inst.Movement();
		}
	}

	/// <summary>
	/// Clamps the target inside the baselines and doubles sidelines and hands it to the player
	/// movement. The move speed is shotLength times 3, or times 2 when _able_to_hit is false,
	/// divided by ball speed. For example, a length of 10 at speed 15 with _able_to_hit true gives
	/// 2.
	/// </summary>
	private void AbleToHit(GameObject targetobj, Vector3 _target, Vector3 dir, bool usertype)
	{
		tmp_Target = _target;
		tmp_Init = targetobj.transform.position;
		float shotLength = dir.magnitude;
		if (Constant.First_Hit)
		{
			BallBody.drag = 1f;
			// A serve is slowed and given drag 1 after Ball_Movement has set its velocity.
			BallBody.velocity /= 1.4f;
		}
		if (tmp_Target.z < CourtBoundary.z_UserBaseline)
		{
			tmp_Target.z = CourtBoundary.z_UserBaseline;
		}
		else if (tmp_Target.z > CourtBoundary.z_OppBaseline)
		{
			tmp_Target.z = CourtBoundary.z_OppBaseline;
		}
		if (tmp_Target.x < CourtBoundary.x_LeftDoublesideline)
		{
			tmp_Target.x = CourtBoundary.x_LeftDoublesideline;
		}
		else if (tmp_Target.x > CourtBoundary.x_RightDoublesideline)
		{
			tmp_Target.x = CourtBoundary.x_RightDoublesideline;
		}
		Constant._targetPos = BasicStuff.target_Positionchanged(tmp_Target, tmp_Init);
		Constant._speed = shotLength * (Constant._able_to_hit ? 3f : 2f) / BallBody.velocity.magnitude;
		Constant.wait = 0f;
		SplitPlayerMovement.Inst.HitShot = true;
		SplitPlayerMovement.Inst._movetransform = targetobj.transform;
		Vector3 position = targetobj.transform.position;
		// The negated isPointInCircle result uses radius 2.0 around the hitter's x/z and the
		// clamped target.
		Constant.hit_inside_outside = !BasicStuff.isPointInCircle(position.x, position.z, 2.0, tmp_Target.x, tmp_Target.z);
		Constant.z_dist = UnityEngine.Random.Range(2.4f, 2.6f);
	}
}
