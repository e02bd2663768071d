// Stands in for the game's Java class NativeAd: the native ad's shown state and a pending Tapjoy message.
using UnityEngine;

namespace AndroidBridge
{
    public class NativeAd
    {
        static NativeAd current;
        string tapjoyMessage;

        // Host side: what the game asked of the native ad.
        public static bool Initialized { get; private set; }
        public static bool Showing { get; private set; }

        static NativeAd()
        {
            Engine.Resetting += () =>
            {
                current = null;
                Initialized = Showing = false;
            };
        }

        public static void static_init()
        {
            Initialized = true;
        }

        public static void static_showNativeAd()
        {
            Showing = true;
        }

        public static void static_hideNativeAd()
        {
            Showing = false;
        }

        public static NativeAd GetInstance()
        {
            if (current == null) current = new NativeAd();
            return current;
        }

        public void SetTapjoyMessage(string msg)
        {
            tapjoyMessage = msg;
        }

        // Hands the pending message over once; the poll gets nothing until a new one is set.
        public string GetTapjoyMessage()
        {
            string msg = tapjoyMessage;
            tapjoyMessage = null;
            return msg;
        }
    }
}
