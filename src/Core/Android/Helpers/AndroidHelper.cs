/*
 * Static wrappers for reaching Android objects from Unity through JNI. Each call builds fresh
 * AndroidJavaClass wrappers rather than reusing any. The current-activity lookup through
 * UnityPlayer.currentActivity also underlies GetApplicationContext.
 */
using UnityEngine;

namespace ValroBex.Core.Android.Helpers
{
    public static class AndroidHelper
    {
        public static AndroidJavaClass GetUnityPlayer()
        {
            return new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }

        public static AndroidJavaObject GetCurrentActivity()
        {
            return GetUnityPlayer().GetStatic<AndroidJavaObject>("currentActivity");
        }

        public static AndroidJavaObject GetApplicationContext()
        {
            return GetCurrentActivity().Call<AndroidJavaObject>("getApplicationContext");
        }

        public static AndroidJavaClass GetEnvironment()
        {
            return new AndroidJavaClass("android.os.Environment");
        }

        public static string GetAndroidExternalStoragePath()
        {
            return GetEnvironment().CallStatic<AndroidJavaObject>("getExternalStorageDirectory").Call<string>("getAbsolutePath");
        }

        public static void AddToGallery(string imagePath)
        {
            // Passes the single path to MediaScannerConnection.scanFile with no MIME types and no
            // completion listener, so the call returns without waiting for the scan to finish.
            new AndroidJavaClass("android.media.MediaScannerConnection").CallStatic("scanFile", GetApplicationContext(), new string[] { imagePath }, null, null);
        }
    }
}
