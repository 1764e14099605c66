/*
 * Holds profile statistics as display strings, all set to empty rather than null, so they can be
 * shown directly.
 */
using UnityEngine;

public class OverViewInfo {
  public string WinProb;
  public string Totalmatch;
  public string Totalwin;
  public string Aces;
  public string Doublefaults;
  public string Netapproach;

  public OverViewInfo() {
    WinProb = string.Empty;
    Totalmatch = string.Empty;
    Totalwin = string.Empty;
    Aces = string.Empty;
    Doublefaults = string.Empty;
    Netapproach = string.Empty;
  }
}
