// Stand-in for DG.Debugging.Delogger (Demigiant): logs a title and a message to the console.
using UnityEngine;

namespace DG.Debugging
{
    public static class Delogger
    {
        public static void Log(object title, object message)
        {
            Debug.Log(title + ": " + message);
        }
    }
}
