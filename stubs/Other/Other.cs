// Stand-ins for small third-party pieces: the Colorful CC_Sharpen image effect, LogCallbackHandler and MD5Core.
using System;
using UnityEngine;

// The sharpen image effect: nothing is drawn here, so it is only a component to switch on and off.
public class CC_Sharpen : MonoBehaviour
{
}

public static class LogCallbackHandler
{
	// Several handlers can listen; registering the same handler again keeps one subscription.
	public static void RegisterLogCallback(Application.LogCallback logCallback)
	{
		Application.logMessageReceived -= logCallback;
		Application.logMessageReceived += logCallback;
	}
}

public static class MD5Core
{
	// The MD5 of the bytes as lowercase hex.
	public static string GetHashString(byte[] input)
	{
		if (input == null) throw new ArgumentNullException(nameof(input), "Unable to calculate hash over null input data");
		return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(input));
	}
}
