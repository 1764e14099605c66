/*
 * Schedules or cancels an Android local reminder about collectable coins through a native Java
 * receiver class. The component removes itself on other platforms. At Start it subscribes
 * SetNotification to the game's local-notification event, and app pause also drives it: pausing
 * schedules the alarm and resuming cancels it. The native object is created on first use and
 * reused afterwards.
 */
using UnityEngine;
using Pelravo.Gaming.Engine;
using System.Text;

public class LocalNotificationControllerAndroid : MonoBehaviour
{
    AndroidJavaObject nativeObj;

    void Awake()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            Destroy(this);
        }
    }

    void Start()
    {
        TennisEventManager.OnSetLocalNotification += SetNotification;
        InitializeFirebase();
    }

    protected void InitializeFirebase()
    {
        try
        {
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Erro Firebase: " + ex.Message);
        }
    }

    void SetNotification(bool isSet)
    {
        // PlayerPrefs.GetString returns an empty string for a missing key, so reminders stay on
        // unless NOTI is exactly OFF, and nothing is scheduled or cancelled until SSN holds a
        // value.
        if (PlayerPrefs.GetString("NOTI").Equals("OFF")) return;
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("SSN"))) return;

        if (nativeObj == null)
            nativeObj = new AndroidJavaObject("com.macaronics.notification.AlarmReceiver");
        if (isSet)
        {
            int coins = GS.Inst.CoinCount + TimerController.Inst.GainedCoins;
            // Integer division counts whole hundreds. With MaxCoinsToGain 10, 350 coins and a
            // 5-minute interval: 350/100 = 3, startCoin = 7, delay = 7*5*60 = 2100 seconds minus
            // PassSecond.
            int startCoin = TennisConfig.Inst.MaxCoinsToGain - (coins / 100);
            int schelTime = startCoin * TennisConfig.Inst.CoinTimerInterval * 60 - GS.Inst.PassSecond;
            // Only schedules when coins/100 lies between 1 and MaxCoinsToGain - 1, so a balance
            // under 100 or at the cap sets no alarm.
            if (startCoin > 0 && startCoin < TennisConfig.Inst.MaxCoinsToGain)
            {
                Debug.Log("Local Notification Schedule after second => " + schelTime);
                nativeObj.CallStatic("startAlarm", TennisConfig.Inst.GameName, TennisConfig.Inst.GameName, "Hey! You have 1000 coins to collect.Let's play.", schelTime);
            }
        }
        else
        {
            nativeObj.CallStatic("stopAlarm");
        }
    }

    private void OnApplicationPause(bool isPause)
    {
        // Pauses during the Facebook login flow or while an ad shows neither schedule nor cancel
        // the alarm.
        if (GS.Inst.isFBLoginFlow || PelravoFirebase.Inst.isAdShow) return;
        if (isPause)
            SetNotification(true);
        else
            SetNotification(false);
    }

}// end    of    class  LocalNotificationController
