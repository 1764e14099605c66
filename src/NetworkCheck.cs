/*
 * Polls the server's check endpoint to keep a coarse connection status in the static _Speed and
 * RespTime fields. After a two-second start delay, a coroutine loops forever. When the device
 * reports reachability, it launches PingOnServer, waits, then reads the isPongReceived flag that
 * the ping sets. One answered ping restores _Speed to 1 and RespTime to 0; each miss sets RespTime
 * to 100 and counts toward dropping _Speed to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class NetworkCheck : MonoBehaviour
{
    public static float RespTime;
    public static int _Speed;
    int MissCounter = 0;
    bool isPongReceived;

    void Awake()
    {
        // Starts at 1, so the connection counts as good until enough pings fail.
        _Speed = 1;
    }
    void Start()
    {
        StartCoroutine(CheckInternetSpeed());
    }

    public static bool IsInternetConnection()
    {
        // Reflects only whether the device reports a network, not whether the server answers.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    /// <summary>
    /// Check the network Speed
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckInternetSpeed()
    {
        yield return new WaitForSecondsRealtime(2);

        while (true)
        {
            if (IsInternetConnection())
            {
                // Cleared before each ping so the check after the wait sees only this round's
                // answer.
                isPongReceived = false;
                StartCoroutine(PingOnServer());
                float wait = 2f;
                int missLimit = 1;
                if (Constant.is_Robot)
                {
                    wait = 3f;
                }
                else
                {
                    wait = 2f;
                }
                // missLimit ends as 2 on every pass, so _Speed drops to 0 on the third consecutive
                // miss.
                missLimit = 2;
                // Realtime waits keep polling even when Time.timeScale is zero.
                yield return new WaitForSecondsRealtime(wait);
                if (isPongReceived)
                {
                    _Speed = 1;
                    MissCounter = 0;
                    RespTime = 0;
                }
                else
                {
                    MissCounter += 1;
                    if (MissCounter > missLimit)
                    {
                        _Speed = 0;
                    }
                    RespTime = 100;
                }
            }
            else
            {
                // With no reachability the loop only idles a second; _Speed and MissCounter keep
                // their last values.
                yield return new WaitForSecondsRealtime(1);
            }
        }
    }
    /// <summary>
    /// Send the Ping on server
    /// </summary>
    /// <returns></returns>
    IEnumerator PingOnServer()
    {
        WWW www = new WWW(TennisConfig.Inst.BaseURL + "check");
        yield return www;
        // Any response whose text contains "true" counts as a pong; any other body leaves the flag
        // false.
        if (www.text.Contains("true"))
        {
            isPongReceived = true;
        }
        else
        {
            isPongReceived = false;
        }
    }

}
