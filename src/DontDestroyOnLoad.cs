/*
 * Keeps this object across scene loads and, on Start, publishes default sprites plus device model,
 * type and OS text into Constant.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    public Sprite defaultimage;
    public Sprite countryFlag;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        Constant.DefaultImage = defaultimage;
        Constant.DefaultCountry = countryFlag;
        Constant.DVCInfo = SystemInfo.deviceModel.ToString() + " " + SystemInfo.deviceType.ToString();
        Constant.OSInfo = SystemInfo.operatingSystem;
    }
}
