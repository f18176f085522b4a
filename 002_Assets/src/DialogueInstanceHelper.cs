/*
 * Static helpers that bracket a dialogue through the shared OutVar variables.
 * SetupVarsBeforeDialogue clears the values a dialogue writes and seeds the values it reads, then
 * calls the story step's ActorsSetupCall. After the dialogue, the three Compute methods apply what
 * it wrote: karma and chaos deltas, a reward card and a relationship change. The setup call must
 * come before the dialogue so earlier results do not leak into these computations.
 */
using DG.DeAudio;
using DG.Outspoken;
using UnityEngine;

namespace FootballDrama
{
	public class DialogueInstanceHelper
	{
		public static void SetupVarsBeforeDialogue()
		{
			// Every output is reset here, so a dialogue that sets none of them yields zero deltas
			// and no card.
			OutVar.FinalFeedback = null;
			OutVar.AudioBG = null;
			OutVar.AudioFX = null;
			OutVar.AudioFXTwo = null;
			OutVar.ImageColor = null;
			OutVar.LoadImageBefore = null;
			OutVar.LoadImageAfter = null;
			OutVar.ShowImageFor = 0f;
			OutVar.Inventory = null;
			OutVar.FirstActorAnimation = null;
			OutVar.SecondActorAnimation = null;
			OutVar.PopupAnimation = null;
			OutVar.GenerateChaosCard = false;
			OutVar.GenerateKarmaCard = false;
			OutVar.GenerateNeutralCard = false;
			OutVar.SwitchIncoming = 0;
			OutVar.SwitchIncomingTwo = 0;
			OutVar.SpecialIncomingIntValue = 0;
			OutVar.SpecialIncomingIntValueTwo = 0;
			OutVar.SpecialIncomingStringValue = null;
			OutVar.SpecialIncomingStringValueTwo = null;
			OutVar.SpecialStringValue = null;
			OutVar.SpecialCard1 = null;
			OutVar.Chaos = 0;
			OutVar.Karma = 0;
			OutVar.NPCRel = 0;

			//	Compute club name now because outspoken is stupid and can manage non-string vars
			OutVar.CD = ClubInstance.Calc.DisplayName;

			// The current totals are exposed only for the dialogue to read; its changes come back
			// as deltas in OutVar.Karma and OutVar.Chaos.
			OutVar.CurrentChaos = ClubInstance.Calc.MatchStatePersistent.Chaos;
			OutVar.CurrentKarma = ClubInstance.Calc.MatchStatePersistent.Karma;

			FVManager.I().CurrentStoryStep.ActorsSetupCall();
		}

		/// <summary>
		/// Adds the deltas to the persistent match state: karma 10 with OutVar.Karma of -3 becomes
		/// 7. Each extra call adds the same deltas again.
		/// </summary>
		public static void DialogueComputeKarmaChaos()
		{
			var persistentState = ClubInstance.Calc.MatchStatePersistent;
			persistentState.Karma += OutVar.Karma;
			persistentState.Chaos += OutVar.Chaos;
		}

		/// <summary>
		/// A non-blank SpecialCard1 is looked up by key in CardTypes. Otherwise the first set flag
		/// wins, in the order chaos, neutral (TECHNICAL), then karma; if both the chaos and karma
		/// flags are set, a chaotic card results. The method returns null when nothing applies, and
		/// logs that outside production.
		/// </summary>
		public static CardType DialogueComputeResultingCard()
		{
			CardType resultingCard = null;

			//	Special card first
			if (!OL.TT.IsNullOrWhitespace( OutVar.SpecialCard1))
			{
				resultingCard = CardType.CardTypes[OutVar.SpecialCard1];
			}
			else
			{
				if (OutVar.GenerateChaosCard)
				{
					resultingCard = CardType.GetCardByCategory(CardType.CardCategory.CHAOTIC_BEHAVIOUR, FVManager.I().CardsGained);
				}
				else if (OutVar.GenerateNeutralCard)
				{
					resultingCard = CardType.GetCardByCategory(CardType.CardCategory.TECHNICAL, FVManager.I().CardsGained);
				}
				else if (OutVar.GenerateKarmaCard)
				{
					resultingCard = CardType.GetCardByCategory(CardType.CardCategory.KARMISH_BEHAVIOUR, FVManager.I().CardsGained);
				}
			}

			if(resultingCard == null && !FVManager.I().Production)
			{
				DG.Debugging.Delogger.Log("DialogueComputeResultingCard", "No card from dialogue " + DialogueManager.I.CurrentDialogue.title);
			}

			return resultingCard;
		}

		/// <summary>
		/// The second actor's relationship and OutVar.NPCRel go through OL.TT.ModifyRelativeFinNum,
		/// and the result is written back.
		/// </summary>
		public static void DialogueComputeRelationshipChanges()
		{
			var rel = FVManager.I().CurrentStoryStep.SecondActor.RelationshipWithCoach;
			var newRel = OL.TT.ModifyRelativeFinNum(rel, OutVar.NPCRel);
			FVManager.I().CurrentStoryStep.SecondActor.RelationshipWithCoach = newRel;
		}
	}
}
