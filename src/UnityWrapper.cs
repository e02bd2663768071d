/*
 * Bridges to an Android Java class for sharing images and querying rewarded video ads. Each share
 * method PNG-encodes the texture to Base64, stores the callback in a shared static field and calls
 * the matching Java method. The Java side is expected to report back by calling ShareCallback on a
 * scene object with "SUCCESS" or "FAIL". On other platforms CallStatic does nothing, so the share
 * callback never fires there.
 */
using UnityEngine;

public class UnityWrapper : MonoBehaviour
{
    public delegate void ShareDelegate(bool isSuccess);

    /// <summary>
    /// Holds only one pending share callback; a new share call replaces the previous one.
    /// </summary>
    static ShareDelegate _callBack;

    public static void ShareToFacebook(Texture2D texture, ShareDelegate callback)
    {
        _callBack = callback;

        byte[] textureBytes = texture.EncodeToPNG();
        string textureString = System.Convert.ToBase64String(textureBytes);
        UnityWrapper.CallStatic("ShareToFacebook", textureString);
    }

    public static void ShareToTwitter(Texture2D texture, ShareDelegate callback)
    {
        // 트위터는 너무 길어서 입력할수 없어서 #만 넣도록한다.
        string text = "#" + I2.Loc.ScriptLocalization.Get("title").Replace(" ", string.Empty);

        _callBack = callback;

        byte[] textureBytes = texture.EncodeToPNG();
        string textureString = System.Convert.ToBase64String(textureBytes);
        UnityWrapper.CallStatic("ShareToTwitter", textureString, text);
    }
    public static void ShareToInstagram(Texture2D texture, ShareDelegate callback)
    {
        _callBack = callback;

        byte[] textureBytes = texture.EncodeToPNG();
        string textureString = System.Convert.ToBase64String(textureBytes);
        UnityWrapper.CallStatic("ShareToInstagram", textureString);
    }

    /// <summary>
    /// No platform check here; any failure, including running off Android, is logged and reported
    /// as false.
    /// </summary>
    public static bool HasRewardedVideo(string adUnitId)
    {
        try
        {
            // 안드로이드 Player class 가져오기
            using (AndroidJavaClass javaClass = new AndroidJavaClass("com.jalneria.utils.UnityWrapper"))
            {
                return javaClass.CallStatic<bool>("HasRewardedVideo", adUnitId);
            }

        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e.Message);
        }
        return false;
    }

    /// <summary>
    /// Requires a prior share call to have set _callBack; any result other than the two known
    /// strings reports failure and then throws.
    /// </summary>
    public void ShareCallback(string result)
    {
        Debug.Log("ShareResult : " + result.ToString());
        if (result.Equals("SUCCESS"))
        {
            _callBack(true);
        }
        else if (result.Equals("FAIL"))
        {
            _callBack(false);
        }
        else
        {
            _callBack(false);
            throw new UnityException();
        }
    }

    public static void CallStatic(string methodName, params object[] args)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        try
        {
            // 안드로이드 Player class 가져오기
            using (AndroidJavaClass javaClass = new AndroidJavaClass("com.jalneria.utils.UnityWrapper"))
            {
                javaClass.CallStatic(methodName, args);
            }

        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e.Message);
        }
    }
}
