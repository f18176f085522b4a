using UnityEngine;

namespace FootballDrama
{
	public static class MetaDebug
	{
		/// <summary>
		/// Logs with the frame it happened in; silent in production.
		/// </summary>
		public static void LogFr(string message)
		{
			// With no FVManager instance yet, it still logs.
			if (FVManager.I() != null && FVManager.I().Production)
			{
				return;
			}
			Debug.Log("[" + Time.frameCount + "] " + message);
		}
	}
}
