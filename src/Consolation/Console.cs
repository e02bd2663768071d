/*
 * Mirrors Unity log output into a UI Text while the component is enabled. Every message is added
 * to the displayed text in its type's colour, but only exceptions are kept in logs, and Clear
 * rebuilds the text from that list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Consolation
{
    // Minimal in-game console for use when you are running without the unity editor.
    class Console : MonoBehaviour
    {
        public Text displayLog;
        public Scrollbar scroll;
        public bool restrictLogCount;
        public int maxLogs = 1000;
        private readonly List<Log> logs = new List<Log>();
        private Vector2 scrollPosition;
        public bool visible;
        public bool collapse;
        /// <summary>
        /// Keeps growing with every message of any type until Clear replaces it.
        /// </summary>
        private StringBuilder logText;

        // Visual elements:

        static readonly Dictionary<LogType, string> logTypeColors = new Dictionary<LogType, string>
        {
            { LogType.Log, "#ffffff" },
            { LogType.Error, "#ff0000" },
            { LogType.Exception, "#ff0000" },
            { LogType.Assert, "#ffffff" },
            { LogType.Warning, "#ffff00" }
        };

        private void Awake()
        {
            logText = new StringBuilder();
        }

        public void SetVisible(bool val)
        {
            visible = val;
        }
        public void SetCollapse(bool val)
        {
            collapse = val;
        }
        public void Show()
        {
            visible = true;
        }

        void OnEnable()
        {
            Application.logMessageReceived += HandleLog;
        }

        void OnDisable()
        {
            Application.logMessageReceived -= HandleLog;
        }

        /// <summary>
        /// In collapse mode, the scrollbar value drops by deltaTime each frame, about one full
        /// range per second.
        /// </summary>
        void Update()
        {
            if(collapse && scroll.isActiveAndEnabled)
            {
                scroll.value -= Time.deltaTime;
            }
        }
        string lastMsg;
        struct Log
        {
            public string message;
            public string stackTrace;
            public LogType type;
        }

        /// <summary>
        /// The rebuilt text holds only the stored exceptions. With collapse on, an entry whose
        /// message matches the one before it is skipped.
        /// </summary>
        public void Clear()
        {
            logText = new StringBuilder();

            for(int i = 0; i < logs.Count; i++)
            {
                Log log = logs[i];                
                if(collapse && i > 0)
                {
                    string before = logs[i - 1].message;
                    if(log.message == before)
                    {
                        continue;
                    }
                }
                // The colour table has an entry for all five LogType values.
                logText.AppendFormat("<color=\"{0}\">{1}</color>\r\n", logTypeColors[log.type], log.message);
            }
            displayLog.text = logText.ToString();
        }
        // Capture debug log output, and display it in the window. 
        void HandleLog(string message, string stackTrace, LogType type)
        {
            logText.AppendFormat("<color=\"{0}\">{1}</color>\r\n", logTypeColors[type], message);
            // An exception matching lastMsg isn't stored again. lastMsg is set only on mobile, and
            // never for messages containing "ParsePushUnityHelper", so elsewhere repeats are still
            // stored.
            if (string.IsNullOrEmpty(lastMsg) || !lastMsg.Equals(message))
            { 
                if (type == LogType.Exception)
                {
                    if (Application.isMobilePlatform)
                    {
                        if (!message.Contains("ParsePushUnityHelper"))
                        {
                            lastMsg = message;
                        }
                    }
                    logs.Add(new Log
                    {
                        message = message,
                        stackTrace = stackTrace,
                        type = type
                    });
                }
            }

            displayLog.text = logText.ToString();
            TrimExcessLogs();
        }

        private void TrimExcessLogs()
        {
            if (!restrictLogCount)
            {
                return;
            }

            // With 1005 entries and maxLogs 1000, the oldest 5 are removed. Only the list is
            // trimmed; the displayed text keeps growing.
            var amountToRemove = Mathf.Max(logs.Count - maxLogs, 0);

            if (amountToRemove == 0)
            {
                return;
            }

            logs.RemoveRange(0, amountToRemove);
        }
    }
}
