/*
 * Prefixes each message with its tag in square brackets and hands it to the engine's Debug method
 * of the same severity, so Log("ready", TagType.RESOURCES) writes "[RESOURCES] ready".
 */
using UnityEngine;

namespace Elravan.Log
{
    /// <summary>
    /// Writes tagged log lines through the engine's console.
    /// </summary>
    public static class Tracer
    {
        public static void Log(string message, TagType tag)
        {
            Debug.Log("[" + tag + "] " + message);
        }

        public static void LogWarning(string message, TagType tag)
        {
            Debug.LogWarning("[" + tag + "] " + message);
        }

        public static void LogError(string message, TagType tag)
        {
            Debug.LogError("[" + tag + "] " + message);
        }
    }
}
