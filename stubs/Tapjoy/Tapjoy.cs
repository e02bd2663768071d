// Stands in for the Tapjoy Unity plugin: records the tracked events; placements get content on the next frame.
using System.Collections.Generic;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        // Host side: one line an event: "category,name,parameter1,parameter2,value".
        public static readonly List<string> TrackedEvents = new List<string>();

        static Tapjoy()
        {
            Engine.Resetting += () => TrackedEvents.Clear();
        }

        /// <summary>
        /// Empty in this stub, unlike the Tapjoy SDK, which passes the user id (and, in the setters
        /// below, the level, friend count and cohort values) on to its service.
        /// </summary>
        public static void SetUserID(string userId)
        {
        }

        public static void SetUserLevel(int userLevel)
        {
        }

        public static void SetUserFriendCount(int friendCount)
        {
        }

        public static void SetUserCohortVariable(int variableIndex, string value)
        {
        }

        public static void TrackEvent(string category, string name, long value)
        {
            TrackEvent(category, name, null, null, value);
        }

        public static void TrackEvent(string category, string name, string parameter1, string parameter2 = null, long value = 0L)
        {
            TrackedEvents.Add(string.Join(",", category, name, parameter1, parameter2, value));
        }
    }

    public class TJPlacement
    {
        public delegate void OnContentReadyHandler(TJPlacement placement);

        public static event OnContentReadyHandler OnContentReady;

        // Host side: names of the placements whose content was shown.
        public static readonly List<string> Shown = new List<string>();

        readonly string eventName;

        static TJPlacement()
        {
            Engine.Resetting += () =>
            {
                OnContentReady = null;
                Shown.Clear();
            };
        }

        TJPlacement(string eventName)
        {
            this.eventName = eventName;
        }

        public static TJPlacement CreatePlacement(string eventName)
        {
            return new TJPlacement(eventName);
        }

        public void RequestContent()
        {
            // Unlike Tapjoy, no request goes out and none can fail: OnContentReady always fires.
            Engine.Later(() => OnContentReady?.Invoke(this));
        }

        public void ShowContent()
        {
            Shown.Add(eventName);
        }
    }
}
