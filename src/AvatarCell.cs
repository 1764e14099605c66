/*
 * Works as one selectable avatar in the list. It subscribes to AvatarScreen's select and destroy
 * events only while enabled. Tapping it spins its ring and reports its Id, and every cell with a
 * different Id stops its ring tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarCell : MonoBehaviour {
  public IMGLoader loader;
  public Image Icon;
  public GameObject Ring;
  internal int Id;

  private void OnEnable() {
    AvatarScreen.Inst.OnSelectAvatar += HideSelectedRing;
    AvatarScreen.Inst.OnDestroyAvatar += DestroyAvatar;
  }

  private void OnDisable() {
    AvatarScreen.Inst.OnSelectAvatar -= HideSelectedRing;
    AvatarScreen.Inst.OnDestroyAvatar -= DestroyAvatar;
  }

  void HideSelectedRing(int id) {
    // iTween.Stop halts the ring tween wherever it stands; it does not reset the rotation.
    if (id != Id)
      iTween.Stop(Ring);
  }

  void DestroyAvatar() {
    Destroy(gameObject);
  }

  public void OnSelect() {
    SoundManager.Inst.PlaySFX(0);
    iTween.RotateBy(Ring, iTween.Hash("z", -15f, "speed", 2));
    AvatarScreen.Inst.SelectAvatar(Id);
  }
}
