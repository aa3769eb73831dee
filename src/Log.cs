using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Logging wrapper that can be silenced globally by clearing DEBUG_ENABLED.
/// </summary>
public class Log : MonoBehaviour {

    public static bool DEBUG_ENABLED = true;

    /// <summary>
    /// Calls Unity debug.log with a provided message
    /// </summary>
    /// <param name="textToLog"> text, which would be written in debug console </param>
    public static void l(String textToLog)
    {
        // When DEBUG_ENABLED is false, every message is dropped.
        if (DEBUG_ENABLED)
        {
            Debug.Log(textToLog);
        }
    }
}
