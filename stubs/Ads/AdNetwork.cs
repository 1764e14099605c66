// Stand-in for the ad network and the analytics service: nothing is shown or sent here. Each prints
// what it would show or send. An interstitial loads at once and closes as soon as it is shown.
using System;
using UnityEngine;

public static class AdNetwork
{
	public static bool InterstitialLoaded { get; private set; }
	public static void LoadInterstitial() { InterstitialLoaded = true; Console.WriteLine("[ads] interstitial loaded"); }
	public static void ShowInterstitial(Action onClosed)
	{
		Console.WriteLine("[ads] interstitial shown");
		InterstitialLoaded = false;
		EngineHost.Post(() => onClosed?.Invoke());
	}
}

public static class Analytics
{
	public static void LogEvent(string name, params (string key, object value)[] values)
	{
		var parts = Array.ConvertAll(values, v => v.key + "=" + v.value);
		Console.WriteLine("[analytics] " + name + " " + string.Join(" ", parts));
	}
}
