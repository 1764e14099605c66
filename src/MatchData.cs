/*
 * Sets match defaults: one target set, the user serving, no rejoin or rematch, an empty opponent
 * and a male opponent gender.
 */
using UnityEngine;

public class MatchData {

  public int targetSets;
  public float bet_coin;
  public bool isMyService;
  public bool isRejoined;
  public bool isgotRematch;
  public string OppID;
  public string OppName;
  public MyGender OppGender;

  public MatchData() {
    targetSets = 1;
    isMyService = true;
    isRejoined = false;
    isgotRematch = false;
    OppID = string.Empty;
    OppName = string.Empty;
    OppGender = MyGender.Male;
  }
}
