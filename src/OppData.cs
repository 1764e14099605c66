/*
 * Fills an opponent profile with empty strings, the default image and fresh overview stats.
 * Gender, Side and smartness keep their type defaults.
 */
using UnityEngine;

public class OppData {

  public string ID;
  public string Name;
  public string PicUrl;
  public string Country_flag;
  public MyGender Gender;
  public MySide Side;
  public Sprite Pic;
  public OverViewInfo overView;
  public SmartLevel smartness;

  public OppData() {
    ID = string.Empty;
    Name = string.Empty;
    PicUrl = string.Empty;
    Country_flag = string.Empty;
    Pic = Constant.DefaultImage;
    overView = new OverViewInfo();
  }
}
