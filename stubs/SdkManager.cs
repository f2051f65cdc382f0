// Stand-in for the video-ad SDK: there is no ad service here.
using UnityEngine;

public static class SdkManager
{
	public static void ShowVideo()
	{
		Debug.Log("No video ad is available.");
	}
}
