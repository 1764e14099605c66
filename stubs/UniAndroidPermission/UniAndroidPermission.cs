// Stand-in for the UniAndroidPermission plug-in: no Android here. It prints the request and grants
// it, as a player tapping "Allow" would.
using System;
using System.Collections.Generic;

namespace AndroidPermissionRequester
{
	public enum AndroidPermission { WRITE_EXTERNAL_STORAGE, READ_EXTERNAL_STORAGE, CAMERA }

	public static class UniAndroidPermission
	{
		static readonly HashSet<AndroidPermission> granted = new HashSet<AndroidPermission>();
		public static bool IsPermitted(AndroidPermission permission) => granted.Contains(permission);
		public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
		{
			Console.WriteLine("[android] permission asked: " + permission);
			granted.Add(permission);
			onAllow?.Invoke();
		}
	}
}
