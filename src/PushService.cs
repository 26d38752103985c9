/*
 * Asks a Java plugin class, through static JNI calls, for the push provider name and the
 * registration id. Both methods turn a null answer into an empty string. AndroidJavaClass works
 * only in an Android player.
 */
using UnityEngine;

public class PushService
{
    public static string GetPushServiceProviderName()
    {
        AndroidJavaClass jc = new AndroidJavaClass("net.galrario.gundo.plugins.Push");
        string result = jc.CallStatic<string>("jniGetProviderName");
        if (result == null)
        {
            result = string.Empty;
        }
        return result;
    }
    
    public static string GetRegId()
    {
        AndroidJavaClass jc = new AndroidJavaClass("net.galrario.gundo.plugins.Push");
        string result = jc.CallStatic<string>("jniGetRegId");
        if (result == null)
        {
            result = string.Empty;
        }
        return result;

    }    
}
