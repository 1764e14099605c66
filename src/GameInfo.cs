/*
 * Holds one match's state for both sides: IDs, names, picture URLs, scores, final points, set
 * count, coin stake and who serves. The constructor starts in Practice mode with one set and all
 * scores at zero. It gives each side its own offlineWindata.
 */
using UnityEngine;

[System.Serializable]
public class GameInfo {

  public string Userid;
  public string UserPPUrl;
  public string Username;
  public int UserFinalPoint;
  public int UserScore;
  public string Oppid;
  public string OppPPUrl;
  public string Oppname;
  public int OppFinalPoint;
  public int OppScore;
  public int Gameset;
  public float GameCoin;
  public bool isMyService;
  public GameMode mode;
  /// <summary>
  /// Each side gets a separate instance from the constructor, so updating one side's stats never
  /// changes the other's.
  /// </summary>
  public offlineWindata _userofflinedata;
  public offlineWindata _oppofflinedata;

  public GameInfo() {
    mode = GameMode.Practice;
    Gameset = 1;
    UserFinalPoint = 0;
    OppFinalPoint = 0;
    UserScore = 0;
    OppScore = 0;
    _userofflinedata = new offlineWindata();
    _oppofflinedata = new offlineWindata();
  }
}

/// <summary>
/// Counts per-side match statistics, all starting at zero.
/// </summary>
[System.Serializable]
public class offlineWindata {

  public int Winset;
  public int Aces;
  public int DoubleFault;
  public int NetApproach;
  public int TotalPoints;

  public offlineWindata() {
    Winset = 0;
    Aces = 0;
    DoubleFault = 0;
    NetApproach = 0;
    TotalPoints = 0;
  }
}
