/*
 * Builds log lines from a tag, an optional subtype and a message, and sends them to the Unity
 * console as info or as an error. Log and LogError always use the fixed tag.
 */
using UnityEngine;

namespace ValroBex.Foundation
{
    public static class DebugHelper
    {
        public const string PRIRETIA_LOG_TAG = "PRIRETIA";
        
        public enum LogType
        {
            Info,
            Error
        }

        public static void LogCustom(string customTag, object message, string subtype = "", LogType logType = LogType.Info)
        {
            // Example: tag X, subtype Net and message hi give "X|Net :", a newline, then hi. An
            // empty or null subtype drops the bar and the subtype.
            var formattedMessage = string.IsNullOrEmpty(subtype)
                ? $"{customTag}:\n{message}"
                : $"{customTag}|{subtype} :\n{message}";

            if (logType == LogType.Info)
            {
                Debug.Log(formattedMessage);
                return;
            }
            
            Debug.LogError(formattedMessage);
        }

        public static void Log(object message, string subtype = "")
        {
            LogCustom(PRIRETIA_LOG_TAG, message, subtype);
        }

        public static void LogError(object message, string subtype = "")
        {
            LogCustom(PRIRETIA_LOG_TAG, message, subtype, LogType.Error);
        }
    }
}
