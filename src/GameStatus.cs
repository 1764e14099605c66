/*
 * IningStatus holds one side's end-of-match figures as display strings. GameStatus.Reset replaces
 * both sides with new instances whose fields are all empty strings. playerIning and oppIning stay
 * null until Reset is called. InningUI bundles the Inspector texts those strings are shown in.
 */
using UnityEngine;
using UnityEngine.UI;

public class IningStatus {
  public string Name;
  public string Aces;
  public string Doublefault;
  public string Netapproaches;
  public string Totalpoint;
  public string Winner;

  public void Init() {
    Name = string.Empty;
    Aces = string.Empty;
    Doublefault = string.Empty;
    Netapproaches = string.Empty;
    Totalpoint = string.Empty;
    Winner = string.Empty;
  }
}

public class GameStatus {
  public IningStatus playerIning, oppIning;

  public void Reset() {
    playerIning = new IningStatus();
    playerIning.Init();
    oppIning = new IningStatus();
    oppIning.Init();
  }
}

/// <summary>
/// Its fields match IningStatus one for one, plus a rematch message text and its object.
/// </summary>
[System.Serializable]
public class InningUI {
  public IMGLoader loader;
  public Text Name, Aces, Doublefault, Netapproaches, Totalpoint, Winner, RematchMsg;
  public GameObject RematchMsgObj;
}
