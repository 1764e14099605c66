/*
 * Groups Inspector references for one scoreboard entry: name, score and point texts, a TextMeshPro
 * label and a serve-flag object.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CustomeCameraDetail {
  public Text Name, Score, Point;
  public TMPro.TextMeshPro centerCamText;
  public GameObject serveFlag;
}
