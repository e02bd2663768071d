// Stands in for the game's Java class UnityWrapper: shares save the picture in the data folder and answer through UnitySendMessage.
using System;
using System.IO;
using UnityEngine;

namespace AndroidBridge
{
    public static class UnityWrapper
    {
        public static void ShareToFacebook(string base64Png)
        {
            Share("facebook", base64Png, null);
        }

        public static void ShareToTwitter(string base64Png, string text)
        {
            Share("twitter", base64Png, text);
        }

        public static void ShareToInstagram(string base64Png)
        {
            Share("instagram", base64Png, null);
        }

        public static bool HasRewardedVideo(string adUnitId)
        {
            return MoPub.HasRewardedVideo(adUnitId);
        }

        // Saves DataPath/pictures/<app>_<n>.png, then the app answers the game on the next frame.
        static void Share(string app, string base64Png, string text)
        {
            string folder = Path.Combine(Engine.DataPath, "pictures");
            Directory.CreateDirectory(folder);
            int n = Directory.GetFiles(folder, app + "_*.png").Length + 1;
            string file = Path.Combine(folder, string.Format("{0}_{1:D3}.png", app, n));
            File.WriteAllBytes(file, Convert.FromBase64String(base64Png));
            Debug.Log("Shared to " + app + ": " + file + (text == null ? "" : " " + text));
            Engine.Later(() =>
            {
                GameObject receiver = GameObject.Find("UnityWrapper");
                if (receiver != null) receiver.SendMessage("ShareCallback", "SUCCESS");
            });
        }
    }
}
