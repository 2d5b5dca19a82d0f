using UnityEngine;

namespace BrileDex.Game
{
    /// <summary>
    /// Debug log wrapper; the colour only tints the message in the editor console.
    /// </summary>
    public static class SMDebug
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void Log(string message, Color color)
        {
            Debug.Log(message);
        }
    }
}
