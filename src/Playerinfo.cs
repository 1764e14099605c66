/*
 * Bundles Inspector references to a player's animator, ball, ball anchor and rackets.
 */
using UnityEngine;

[System.Serializable]
public class Playerinfo {
  public Animator _animator;
  public GameObject _ball;
  public Transform _ballRef;

  public GameObject LeftRacket;
  public GameObject RightRacket;
}
