// Stand-in for the Facebook sign-in SDK (Facebook.Unity): no Facebook here. It signs in a local
// user given by settings and grants the permissions asked: FB_USER_ID (default 100001),
// FB_LOGIN ("cancel" answers cancelled, "error" answers an error) and FB_DECLINE (permissions the
// user declines in the dialog, comma-separated, e.g. user_friends). Callbacks arrive on the next
// frame, as the SDK's do after its dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
		public DateTime ExpirationTime { get; internal set; }
	}

	class Result : ILoginResult, IAppRequestResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; } = "";
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
		public string RequestID { get; set; }
		public IEnumerable<string> To { get; set; } = new string[0];
	}

	public static class FB
	{
		static int requests;
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		/// <summary>
		/// Init here ignores onHideUnity and authResponse and never calls onHideUnity, whereas the
		/// SDK calls it when its dialogs hide or show the game.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) EngineHost.Post(() => onInitComplete());
		}
		/// <summary>
		/// ActivateApp does nothing in this stub, whereas the SDK logs an app activation event.
		/// </summary>
		public static void ActivateApp() { }

		static string Answer => Environment.GetEnvironmentVariable("FB_LOGIN") ?? "";

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			var r = new Result();
			Console.WriteLine("[facebook] sign-in asked for " + string.Join(",", permissions ?? new string[0]));
			if (Answer == "cancel") { r.Cancelled = true; r.RawResult = "{\"cancelled\":true}"; }
			else if (Answer == "error") { r.Error = "Sign-in refused"; r.RawResult = "{\"error\":\"Sign-in refused\"}"; }
			else
			{
				string id = Environment.GetEnvironmentVariable("FB_USER_ID") ?? "100001";
				var token = new AccessToken
				{
					UserId = id,
					TokenString = "standin-" + id + "-" + Guid.NewGuid().ToString("N"),
					Permissions = (permissions ?? new string[0]).Except((Environment.GetEnvironmentVariable("FB_DECLINE") ?? "").Split(',')).ToArray(),
					ExpirationTime = DateTime.UtcNow.AddDays(60)
				};
				AccessToken.CurrentAccessToken = token;
				r.AccessToken = token;
				r.RawResult = "{\"access_token\":\"" + token.TokenString + "\",\"user_id\":\"" + id + "\",\"permissions\":\"" + Utilities.ToCommaSeparateList(token.Permissions) + "\"}";
			}
			if (callback != null) EngineHost.Post(() => callback(r));
		}

		public static void LogOut() => AccessToken.CurrentAccessToken = null;

		/// <summary>The request dialog: the stand-in sends it at once, to nobody in particular.</summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			// The recipients, filters, exclusions, recipient limit and data are ignored here, and
			// the result's To stays empty, whereas the SDK's result lists the recipients the user
			// chose.
			Console.WriteLine("[facebook] app request \"" + title + "\": " + message);
			var r = new Result();
			if (Answer == "cancel") { r.Cancelled = true; r.RawResult = "{\"cancelled\":true}"; }
			else { r.RequestID = "request" + (++requests); r.RawResult = "{\"request\":\"" + r.RequestID + "\"}"; }
			if (callback != null) EngineHost.Post(() => callback(r));
		}
	}

	public static class Utilities
	{
		public static string ToCommaSeparateList(IEnumerable<string> list) => list == null ? "" : string.Join(",", list);
	}
}
