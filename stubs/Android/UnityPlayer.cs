// Stands in for the Unity player's Java classes UnityPlayer and Activity: the current activity runs runnables at once.
using UnityEngine;

namespace AndroidBridge
{
    public static class UnityPlayer
    {
        public static readonly Activity currentActivity = new Activity();
    }

    public class Activity
    {
        public void runOnUiThread(AndroidJavaRunnable runnable)
        {
            runnable();
        }
    }
}
