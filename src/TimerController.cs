/*
 * Keeps several countdowns on one Unity component and exposes each as "mm:ss" text for other code
 * to read: a coin-collection timer driven by server replies, the MMN and MMR timers, a tournament
 * round timer and a tournament wait timer. All but the round timer tick once a second through
 * InvokeRepeating; the round timer is a coroutine on real time. Server messages enter through the
 * OnReceive methods, which parse JSONObject fields, start the matching timer and sometimes send
 * socket events or change scene. Other code reaches the component through Inst, which Awake
 * assigns.
 */
using UnityEngine;
using System;
using System.Collections;

public class TimerController : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake; if several instances exist, the last to wake holds the reference.
    /// </summary>
    public static TimerController Inst;

    /// <summary>
    /// Coins gathered so far, set from the server and raised by TimeIntervalCoin each time the coin
    /// countdown ends.
    /// </summary>
    internal int GainedCoins;
    internal string timer;
    /// <summary>
    /// While true, later coin replies still update GainedCoins but do not restart the countdown.
    /// </summary>
    internal Boolean isRunning;
    internal string MMRTimer;
    internal Boolean isRunningMMR;
    internal string MMNTimer;
    internal Boolean isRunningMMN;
    TimeSpan CoinsTimeSpan, MMRTimeSpan, MMNTimeSpan, TournamentWaitSpan;

    IEnumerator tournamentTimer;
    int Timer;
    string TournamentTimer, TournamentWaitTimer;

    void Awake() {
        Inst = this;
        isRunning = false;
        isRunningMMR = false;
        isRunningMMN = false;
    }

    /// <summary>
    /// Clears the guard so the next coin reply restarts the countdown, then asks for coin state
    /// with a "BCT" event and empty data.
    /// </summary>
    internal void GetCollectableCoinsFromServer() {
        isRunning = false;
        JSONObject root = new JSONObject();
        root.AddField("en", "BCT");
        JSONObject data = new JSONObject();
        root.AddField("data", data);
        SocketHandler.Inst.SendData(root);
    }
    internal void OnReceiveCollectableCoinsFromServer(JSONObject data) {
        // Fields are stringified and trimmed before int.Parse, which throws if the result is not a
        // plain integer.
        GainedCoins = int.Parse(data.GetField("coinsCount").ToString().Trim(BasicStuff.trim_char_arry));
        if (!isRunning) {
            isRunning = true;
            // InvokeRepeating does not cancel earlier schedules, so the old coin tick is cancelled
            // first to avoid two ticks per second.
            StopCoinTimer();
            // The cap is MaxCoinsToGain times TimeIntervalCoin; with 5 and 10 it is 50, and at 50
            // or more the text is "00:00" and no countdown runs.
            if (GainedCoins < TennisConfig.Inst.MaxCoinsToGain * TennisConfig.Inst.TimeIntervalCoin) {
                int sec = int.Parse(data.GetField("timer").ToString().Trim(BasicStuff.trim_char_arry));
                int passSec = int.Parse(data.GetField("ctime").ToString().Trim(BasicStuff.trim_char_arry));
                GS.Inst.PassSecond = passSec;
                // Uses the time still left when positive: timer 300 and ctime 120 start at 180
                // seconds; if ctime has reached timer, the full 300 is used.
                int diff = sec - passSec;
                if (diff > 0) {
                    StartTimer(sec - passSec);
                } else {
                    StartTimer(sec);
                }
            } else {
                timer = string.Format("{0:00}:{1:00}", 0, 0);
            }
        }
    }
    void StartTimer(int sec) {
        CoinsTimeSpan = TimeSpan.FromSeconds(sec);
        // Minutes are not wrapped at an hour, so 3700 seconds shows as "61:40".
        timer = string.Format("{0:00}:{1:00}", (int)CoinsTimeSpan.TotalMinutes, CoinsTimeSpan.Seconds);
        InvokeRepeating("UpdateTimer", 1, 1);
    }
    void UpdateTimer() {
        // PassSecond counts alongside the timer but stops at 600.
        if (GS.Inst.PassSecond < 600) {
            GS.Inst.PassSecond++;
        }
        CoinsTimeSpan = CoinsTimeSpan.Subtract(TimeSpan.FromSeconds(1));
        timer = string.Format("{0:00}:{1:00}", (int)CoinsTimeSpan.TotalMinutes, CoinsTimeSpan.Seconds);
        // At zero the countdown restarts at CoinTimerInterval minutes and one batch of coins is
        // added.
        if (CoinsTimeSpan.TotalSeconds < 1) {
            CoinsTimeSpan = TimeSpan.FromMinutes(TennisConfig.Inst.CoinTimerInterval);
            GainedCoins += TennisConfig.Inst.TimeIntervalCoin;
            // Stops once another batch would pass the cap: with cap 50 and step 10, reaching 40
            // continues, reaching 50 cancels the tick and clears isRunning.
            if (GainedCoins > TennisConfig.Inst.MaxCoinsToGain * TennisConfig.Inst.TimeIntervalCoin - TennisConfig.Inst.TimeIntervalCoin) {
                isRunning = false;
                CancelInvoke("UpdateTimer");
            }
        }
    }
    internal void StopCoinTimer() {
        CoinsTimeSpan = new TimeSpan();
        CancelInvoke("UpdateTimer");
    }

    internal void OnReceiveMMN(JSONObject data) {
        // A RemoveAfter of zero or less still shows the alert but starts no countdown.
        int sec = int.Parse(data.GetField("RemoveAfter").ToString().Trim(BasicStuff.trim_char_arry));
        if (sec > 0) {
            StartMMNTimer(sec);
        }
        if (GS.Inst.GetCurrentScene.Equals("Tennis")) {
            HUDManager.Inst.ShowMaintanenceAlert();
        } else if (GS.Inst.GetCurrentScene.Equals("Menu")) {
            MainDashBoard.Inst.ShowMaintanenceAlert(true);
        }
    }
    internal void OnReceiveConfig(JSONObject obj) {
        int sec = int.Parse(obj.GetField("MAINTAINANCE_DATA").GetField("RemoveAfter").ToString().Trim(BasicStuff.trim_char_arry));
        if (sec > 0) {
            StartMMNTimer(sec);
        }
    }
    void StartMMNTimer(int sec) {
        isRunningMMN = true;
        MMNTimeSpan = TimeSpan.FromSeconds(sec);
        MMNTimer = string.Format("{0:00}:{1:00}", (int)MMNTimeSpan.TotalMinutes, MMNTimeSpan.Seconds);
        InvokeRepeating("UpdateMMNTimer", 1, 1);
    }
    void UpdateMMNTimer() {
        // Counts down to zero, then cancels itself, leaving "00:00".
        if (MMNTimeSpan.TotalSeconds > 0) {
            MMNTimeSpan = MMNTimeSpan.Subtract(TimeSpan.FromSeconds(1));
        } else {
            CancelInvoke("UpdateMMNTimer");
        }
        MMNTimer = string.Format("{0:00}:{1:00}", (int)MMNTimeSpan.TotalMinutes, MMNTimeSpan.Seconds);
    }

    internal void OnReceiveMMR(JSONObject obj) {
        // The MMN countdown is dropped before the MMR one takes over.
        StopMNAlertTimer();
        // Only during an online match in the Tennis scene is a "PRC" event with the user ID sent
        // and the "SAVEDATA" prefab check run, before logout.
        if (GS.Inst.GetCurrentScene.Equals("Tennis") && GS.Inst.gameMode == GameMode.Online) {
            JSONObject prcRoot = new JSONObject();
            JSONObject prcData = new JSONObject();
            prcRoot.AddField("en", "PRC");
            prcData.AddField("ID", GS.Inst.userInfo.ID);
            prcRoot.AddField("data", prcData);
            SocketHandler.Inst.SendData(prcRoot);
            SocketEventReceiver.instance.CheckPrefebRemove("SAVEDATA");
        }
        int sec = int.Parse(obj.GetField("RemoveAfter").ToString().Trim(BasicStuff.trim_char_arry));
        StartMMRTimer(sec);
        PlayerPrefs.SetString("SSN", String.Empty);
        LoginProcess.Inst.LogOut();
        JSONObject root = new JSONObject();
        root.AddField("en", "LOGOUT");
        JSONObject data = new JSONObject();
        root.AddField("data", data);
        SocketHandler.Inst.SendData(root);
        GS.Inst.LoadNextScene("Login");
    }
    internal void StopMModeTimer() {
        isRunningMMR = false;
        MMRTimeSpan = new TimeSpan();
        CancelInvoke("UpdateMMRTimer");
    }
    internal void StopMNAlertTimer() {
        isRunningMMN = false;
        MMNTimeSpan = new TimeSpan();
        CancelInvoke("UpdateMMNTimer");
    }
    internal void StartMMRTimer(int sec) {
        isRunningMMR = true;
        MMRTimeSpan = TimeSpan.FromSeconds(sec);
        MMRTimer = string.Format("{0:00}:{1:00}", (int)MMRTimeSpan.TotalMinutes, MMRTimeSpan.Seconds);
        InvokeRepeating("UpdateMMRTimer", 1, 1);
    }
    void UpdateMMRTimer() {
        MMRTimeSpan = MMRTimeSpan.Subtract(TimeSpan.FromSeconds(1));
        MMRTimer = string.Format("{0:00}:{1:00}", (int)MMRTimeSpan.TotalMinutes, MMRTimeSpan.Seconds);
        // At the end the MMR state is cleared, TennisConfig's HTTP check runs as a coroutine and
        // the "None" screen opens.
        if (MMRTimeSpan.TotalSeconds < 1) {
            StopMModeTimer();
            StartCoroutine(TennisConfig.Inst.CheckHTTPCall());
            TennisEventManager.OpenScreen("None");
        }
    }

    /// <summary>
    /// Unity calls this with true on pause; nothing is sent during the Facebook login flow or while
    /// an ad is showing.
    /// </summary>
    private void OnApplicationPause(bool isPause) {
        if (GS.Inst.isFBLoginFlow) {
            return;
        }
        if (PelravoFirebase.Inst.isAdShow) {
            return;
        }
        if (isPause) {
            // "BCTP" goes out only over a connected socket; a pause while disconnected sends
            // nothing.
            if (SocketHandler.Inst.IsConnected()) {
                JSONObject root = new JSONObject();
                root.AddField("en", "BCTP");
                JSONObject data = new JSONObject();
                root.AddField("data", data);
                SocketHandler.Inst.SendData(root);
            }
        }
    }

    internal void StopTournamentTimer() {
        // Timer is reset only if a round coroutine was started before.
        if (tournamentTimer != null) {
            StopCoroutine(tournamentTimer);
            Timer = 0;
        }
    }
    internal void StartTournamentTimer(int sec) {
        // Stops any previous round so only one coroutine decrements Timer.
        StopTournamentTimer();
        Timer = sec;
        // D2 pads both parts, so 125 seconds reads "02:05".
        TournamentTimer = string.Format("{0:D2}:{1:D2}", Timer / 60, Timer % 60);
        tournamentTimer = TournamentTimerRun();
        StartCoroutine(tournamentTimer);
    }

    IEnumerator TournamentTimerRun() {
        while (Timer > 0) {
            // Real-time waits keep their pace when Time.timeScale changes.
            yield return new WaitForSecondsRealtime(1f);
            Timer--;
            TournamentTimer = string.Format("{0:D2}:{1:D2}", Timer / 60, Timer % 60);
            if (Scorecard.Inst != null && GS.Inst.isTournament) {
                // Makes the scorecard text visible again if its scale was collapsed to zero.
                if (Scorecard.Inst.T_tournament_obj.transform.localScale.x <= 0f) {
                    Scorecard.Inst.T_tournament_obj.transform.localScale = Vector3.one;
                }
                Scorecard.Inst.T_tournament_time.text = TournamentTimer;
            }
        }
        StopCoroutine(TournamentTimerRun());
    }

    #region TournamentWaitTimer
    internal bool IsInvoking_UpdateTournamentWaitTimer() {
        return IsInvoking("UpdateTournamentWaitTimer");
    }
    internal void CancelInvoke_UpdateTournamentWaitTimer() {
        CancelInvoke("UpdateTournamentWaitTimer");
    }
    internal void StartTournamentWaitTimer(int sec) {
        TournamentWaitSpan = TimeSpan.FromSeconds(sec);
        // Uses the Minutes component, unlike the other timers, so 3700 seconds reads "01:40" with
        // the hour dropped.
        TournamentWaitTimer = string.Format("{0:D2}:{1:D2}", TournamentWaitSpan.Minutes, TournamentWaitSpan.Seconds);
        InvokeRepeating("UpdateTournamentWaitTimer", 1, 1);
    }
    void UpdateTournamentWaitTimer() {
        if (TournamentWaitSpan.TotalSeconds > 0) {
            TournamentWaitSpan = TournamentWaitSpan.Subtract(TimeSpan.FromSeconds(1));
        } else {
            CancelInvoke("UpdateTournamentWaitTimer");
        }
        TournamentWaitTimer = string.Format("{0:D2}:{1:D2}", TournamentWaitSpan.Minutes, TournamentWaitSpan.Seconds);
        if (Tournament.instance != null && GS.Inst.isTournament) {
            if (Tournament.instance.T_waiting_countdown.transform.localScale.x <= 0f) {
                Tournament.instance.T_waiting_countdown.transform.localScale = Vector3.one;
            }
            Tournament.instance.T_waiting_countdown.text = "Hang on, We are waiting for other players to finish their round in approximately <b><color=yellow>" + TournamentWaitTimer + "</color></b>";
        }
    }
    #endregion
}
