/*
 * Gives a Unity component three DeInspektor method buttons, each wired to one of its public
 * methods so it can be invoked from the inspector.
 */
using UnityEngine;

using DG.DeInspektor.Attributes;

namespace FootballDrama
{
	public class ChampionshipTester : MonoBehaviour
	{
		[DeMethodButton("Test Cloning")]
		public void TestStateCloning()
		{
			
		}

		[DeMethodButton("Card scores")]
		public void TestCardScores()
		{
			
		}

		[DeMethodButton("Standing Quality")]
		public void TestStandingQualityManager()
		{
			
		}
	}
}
