/*
 * Reads the Android secure setting android_id through JNI, using the content resolver of Unity's
 * current activity, so it only works when running on an Android device.
 */
using UnityEngine;

public class AndroidDeviceID
{

    public static string GetID()
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");

        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
        string android_id = secure.CallStatic<string>("getString", contentResolver, "android_id");

        return android_id;
    }
}
