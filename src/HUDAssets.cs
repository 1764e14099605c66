/*
 * Holds the sound button's normal and selected sprites, reachable through the static Inst set in
 * Awake.
 */
using UnityEngine;

public class HUDAssets : MonoBehaviour
{
    public static HUDAssets Inst;
    public SwingIcons SoundSprite;
    private void Awake()
    {
        Inst = this;
    }
}
[System.Serializable]
public class SwingIcons
{
    public Sprite Normal;
    public Sprite Selected;
}
