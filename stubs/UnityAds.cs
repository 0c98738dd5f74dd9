/*
 * Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements), a plain ad service: an ad is
 * always ready, each show prints a line, and a video is always watched to the end.
 */
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady() { return true; }
        public static bool IsReady(string placementId) { return true; }
        public static void Show() { Console.WriteLine("Unity ad shown"); }

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("Unity ad shown: " + placementId);
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
