/*
 * Fills after-match placeholder words in an already translated string with coach names, the
 * opponent name and the goal gap. Values come from the latest completed match, or from the current
 * match when none is completed.
 */
using UnityEngine;
using OL;

namespace FootballDrama
{
	public static class FVI18nIntegrations
	{
		public static string AfterMatchT(string alreadyTranslatedText)
		{
			var managerInstance = FVManager.I();
			var theMatch = managerInstance.LatestCompletedCalcMatch;
			if (theMatch == null)
				theMatch = TheMatch.I.RS.CurrentMatch;

			// Integration of aftermatch specific keywords into translations:
			alreadyTranslatedText = alreadyTranslatedText.Replace("CALC_COACH", "<b>" + managerInstance.Rocco.GetName() + "</b>");
			alreadyTranslatedText = alreadyTranslatedText.Replace("OPPONENT_COACH", "<b>" + theMatch.Opponent().Trainer + "</b>");
			// Absolute goal difference, e.g. 1 to 3 gives 2.
			alreadyTranslatedText = alreadyTranslatedText.Replace("GOAL_PASSIVE", Mathf.Abs(theMatch.CalcScore() - theMatch.OpponentScore()).ToString());
			alreadyTranslatedText = alreadyTranslatedText.Replace("OPPONENTS", theMatch.Opponent().DisplayName);

			return alreadyTranslatedText;
		}
	}
}
