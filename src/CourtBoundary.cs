/*
 * Holds court lines and ball-height limits as static world coordinates. The user's half lies at
 * negative z, and the opponent's values are the user's negated. Left and right sidelines mirror
 * each other the same way.
 */
using UnityEngine;

public class CourtBoundary {

  /// <summary>
  /// This field has no initializer, so it is 0. The net therefore sits halfway between the
  /// baselines at -6.6 and 6.6.
  /// </summary>
  public static readonly float z_NetPostline;
  public static readonly float z_UserBaseline = -6.6f;
  /// <summary>
  /// Static initializers run in textual order, so this must stay below z_UserBaseline. If moved
  /// above it, it would read 0.
  /// </summary>
  public static readonly float z_OppBaseline = -z_UserBaseline;

  public static readonly float z_UserServiceline = -3.64f;
  public static readonly float z_OppServiceline = -z_UserServiceline;

  public static readonly float z_UserServiceDeadline = -3.75f;
  public static readonly float z_OppServiceDeadline = -z_UserServiceDeadline;

  public static readonly float x_LeftDoublesideline = -4.5f;
  public static readonly float x_RightDoublesideline = -x_LeftDoublesideline;

  //singles sidelines
  public static readonly float x_LeftSinglesideline = -3.42f;
  public static readonly float x_RightSinglesideline = -x_LeftSinglesideline;

  //singles sidelines dead line
  public static readonly float x_LeftSinglesideDeadline = -3.5f;
  public static readonly float x_RightSinglesideDeadline = -x_LeftSinglesideDeadline;

  //center dead line
  public static readonly float x_CenterDeadline = 0.105f;
  /// <summary>
  /// This field has no initializer, so it is 0 and lies on the court's x midline.
  /// </summary>
  public static readonly float x_Centerline;

  public static readonly float x_LimitMaxServe = 3f;
  public static readonly float x_LimitMinServe = 0.3f;

  public static readonly float x_Min_centerpos = -1f;
  public static readonly float x_Max_centerpos = 1f;

  public static readonly float y_pos = -4.6749f;
  public static readonly float ball_y_lowest_pos = -5.4f;
  public static readonly float ball_y_max_pos = -3.7f;

  public static readonly float y_line = -5.61f;
  public static readonly float z_line = 6.7f;
}
