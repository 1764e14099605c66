/*
 * Holds the local player's profile. The constructor starts IDs, names and URLs empty and the
 * friend, coin, notification and inbox counts as the string "0". Gender starts as Male and Side as
 * Righty, with the default image and fresh overview stats.
 */
using UnityEngine;

public class UserData {

  public string ID;
  public string Name;
  public string PicUrl;
  public string Country_flag;
  public string Frndz;
  public string Coins;
  /// <summary>
  /// The constructor does not set Rackets, so it stays null, unlike the other count strings.
  /// </summary>
  public string Rackets;
  public string Notific;
  public string Inbox;
  public bool isFeedBackSent;
  public bool dailyMagic;
  /// <summary>
  /// AdminCount is an int and starts at 0, while Notific and Inbox are string counts.
  /// </summary>
  public int AdminCount;
  public int RateUs;
  public Sprite PP;
  public MyGender Gender;
  public MySide Side;
  public OverViewInfo overView;
  public SmartLevel smartness;

  public UserData() {
    ID = string.Empty;
    Name = string.Empty;
    PicUrl = string.Empty;
    Country_flag = string.Empty;
    Frndz = "0";
    Coins = "0";
    Notific = "0";
    Inbox = "0";
    AdminCount = 0;
    RateUs = 0;
    isFeedBackSent = false;
    Gender = MyGender.Male;
    Side = MySide.Righty;
    PP = Constant.DefaultImage;
    overView = new OverViewInfo();
  }
}
