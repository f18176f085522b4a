/*
 * Holds Rocco's state and derives his trait, championship phase and recent-results trend from the
 * shared FVI game state. Setup rebuilds every collection, then calls UpdateSituation.
 * DialogueSetupCall refreshes that situation and pushes step-specific values into OutVar before a
 * dialogue. DialogueEndedCall reads OutVar's focused values back afterwards to add intentions and
 * move coach relationships.
 */
using System;
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using DG.Outspoken;
using OL;
using static OL.TT;
using UnityEngine;

namespace FootballDrama
{
  /// <summary>
  /// Rocco, Calchester's coach: his cards, items, wallet, what he lived and means to do, and his situation in the championship.
  /// </summary>
  public class Coach : CoachBase
  {
    [DeHeader("Computed & Persisted", "FFFFFFFF", "256694FF", FontStyle.Bold, 11)]
    public Dictionary<string, int> CardInventory; // card type -> how many
    /// <summary>
    /// Story items such as receipts and recordings; the NPC dialogues check Contains before adding,
    /// so each is held once.
    /// </summary>
    public List<CardsConfig.InventoryItem> Inventory;
    /// <summary>
    /// Keyed by opponent club; an entry appears only after a COACH_DRAMA dialogue against that
    /// club.
    /// </summary>
    public Dictionary<ClubInstance.ClubName, FinNum> RelationshipWithOtherCoachesState;
    public int WalletFromNotLosses;
    /// <summary>
    /// NONE until the EVENT_BRING_SPLATTER_DOWN_RESULT dialogue sets success or failure.
    /// </summary>
    public BringDownSplatterResult BringDownSplatter;
    public ChampionshipPhase CurrentChampionshipPhase;
    public Last4ResultsAggregate Last4Results;
    public List<StoryStepConfig.StepName> Experiences;
    public List<StoryStepConfig.StepName> Intentions;

    public override void Setup()
    {
      BasicSetup();
      CardInventory = new Dictionary<string, int>();
      Inventory = new List<CardsConfig.InventoryItem>();
      RelationshipWithOtherCoachesState = new Dictionary<ClubInstance.ClubName, FinNum>();
      WalletFromNotLosses = 0;
      BringDownSplatter = BringDownSplatterResult.NONE;
      Experiences = new List<StoryStepConfig.StepName>();
      Intentions = new List<StoryStepConfig.StepName>();
      // CurrentChampionshipPhase and Last4Results are not reset above; this call computes them,
      // and it needs FVI.AllFixtures and FVI.PlayedMatches already set.
      UpdateSituation();
    }

    public void AddCardToInventory(CardType card)
    {
      // TryGetValue leaves count at 0 for a card type not yet held, so the first add stores 1.
      CardInventory.TryGetValue(card.Type, out int count);
      CardInventory[card.Type] = count + 1;
    }

    public void PlayedCard(CardType card)
    {
      // A card not held, or held at 0, changes nothing; entries that drop to 0 stay in the
      // dictionary.
      if (CardInventory.TryGetValue(card.Type, out int count) && count > 0)
      {
        CardInventory[card.Type] = count - 1;
      }
    }

    /// a step lived is no longer an intention
    public void MoveToExperiences(StoryStepConfig.StepName step)
    {
      // Remove is a no-op for a step that was never intended, and Contains keeps each lived step
      // only once.
      Intentions.Remove(step);
      if (!Experiences.Contains(step))
      {
        Experiences.Add(step);
      }
    }

    public bool DidExperience(StoryStepConfig.StepName step)
    {
      return Experiences.Contains(step);
    }

    public bool DoesIntendToQuestion(StoryStepConfig.StepName step)
    {
      return Intentions.Contains(step);
    }

    public int Karma()
    {
      // Karma and chaos are read live from the club's persistent match state rather than stored
      // here.
      return ClubInstance.Calc.MatchStatePersistent.Karma;
    }

    public int Chaos()
    {
      return ClubInstance.Calc.MatchStatePersistent.Chaos;
    }

    public CoachTrait GetCurrentTrait()
    {
      // Equal values, 0 and 0 included, fall through to LIMBO.
      if (Karma() > Chaos())
      {
        return CoachTrait.KARMA;
      }
      if (Karma() < Chaos())
      {
        return CoachTrait.KAOS;
      }
      return CoachTrait.LIMBO;
    }

    public string DescribeCurrentTrait()
    {
      // The key is built from the enum name, e.g. COACH_KARMA or COACH_KAOS.
      return I18n.T("COACH_" + GetCurrentTrait());
    }

    /// recomputes the championship phase from the week and the trend from Calchester's last 4 matches played
    public void UpdateSituation()
    {
      // Splits the fixtures into thirds, rounded down but at least 1. E.g. 38 fixtures give third
      // = 12: weeks up to 12 are early, 13 to 24 mid, later late. Fewer than 3 fixtures make week
      // 1 early, 2 mid, 3 on late.
      int third = Math.Max(1, FVI.AllFixtures.Count / 3);
      if (FVI.AtChampionshipWeek <= third)
      {
        CurrentChampionshipPhase = ChampionshipPhase.early;
      }
      else if (FVI.AtChampionshipWeek <= third * 2)
      {
        CurrentChampionshipPhase = ChampionshipPhase.mid;
      }
      else
      {
        CurrentChampionshipPhase = ChampionshipPhase.late;
      }

      int points = 0;
      int played = 0;
      // Walks weeks from the last row backwards until 4 Calchester matches are counted. The limit
      // is only tested between weeks, and null slots are skipped.
      for (int week = FVI.PlayedMatches.GetLength(0) - 1; week >= 0 && played < 4; week--)
      {
        for (int i = 0; i < FVI.PlayedMatches.GetLength(1); i++)
        {
          Match m = FVI.PlayedMatches[week, i];
          if (m != null && (m.HomeID == ClubInstance.ClubName.Calchester_Assembled || m.VisitorsID == ClubInstance.ClubName.Calchester_Assembled))
          {
            Match.ResultType result = m.CalcResult();
            // A win scores 3, a draw 1, anything else 0.
            points += result == Match.ResultType.VICTORY ? 3 : result == Match.ResultType.DRAW ? 1 : 0;
            played++;
          }
        }
      }

      // Fewer than 1 point per match is MOSTLY_LOST, 2 or more is MOSTLY_WON. E.g. win, draw,
      // loss, loss gives 4 points over 4 matches, which is neither, so MIXED. No matches found
      // also gives MIXED.
      if (played > 0 && points < played)
      {
        Last4Results = Last4ResultsAggregate.MOSTLY_LOST;
      }
      else if (played > 0 && points >= played * 2)
      {
        Last4Results = Last4ResultsAggregate.MOSTLY_WON;
      }
      else
      {
        Last4Results = Last4ResultsAggregate.MIXED;
      }
    }

    public string DebugString
    {
      get
      {
        return string.Format("Rocco: wallet {0} karma {1} chaos {2} trait {3} phase {4} splatter {5}\n", WalletFromNotLosses, Karma(), Chaos(), GetCurrentTrait(), CurrentChampionshipPhase, BringDownSplatter) +
          "items: " + string.Join(", ", Inventory) + "\n" +
          "intends: " + string.Join(", ", Intentions) + "\n" +
          "lived: " + string.Join(", ", Experiences) + "\n";
      }
    }

    public override void DialogueSetupCall()
    {
      // Refreshed first so the dialogue sees the phase and trend of the current week.
      UpdateSituation();
      StoryStepConfig.StepName step = FVI.CurrentStoryStep.Step;

      // The memorable-matches dialogue is set up only when some matches were classified.
      if (step == StoryStepConfig.StepName.MEMORABLE_MATCHES && MemorableMatchesManager.ClassifiedMatches.Count > 0)
      {
        MemorableMatchesManager.SetupDialogue();
      }

      // the journalist judges whether the proofs Rocco holds are enough: the dialogue tells how it went
      if (step == StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN_RESULT)
      {
        // Item1 decides success; Item2 is passed to the dialogue unchanged.
        Tuple<bool, string> outcome = FVI.Ted.DoesBringSplatterDown();
        BringDownSplatter = outcome.Item1 ? BringDownSplatterResult.BRING_DOWN_SPLATTER_SUCCESS : BringDownSplatterResult.BRING_DOWN_SPLATTER_FAILED;
        // The dialogue receives 1 for success and 0 for failure.
        OutVar.SpecialIncomingIntValue = outcome.Item1 ? 1 : 0;
        OutVar.SpecialIncomingStringValue = outcome.Item2;
      }
    }

    public override void DialogueEndedCall()
    {
      StoryStepConfig.StepName step = FVI.CurrentStoryStep.Step;

      // after the fixed match, a focused value above 0 means Rocco wants to question Splatter
      if (step == StoryStepConfig.StepName.POST_MATCH_FIXED_CAT_DIALOGUE && OutVar.SpecialFocusedIntValue > 0 &&
        !Intentions.Contains(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN))
      {
        Intentions.Add(StoryStepConfig.StepName.EVENT_BRING_SPLATTER_DOWN);
      }

      // the drama with the opponent's coach moves their relationship along the dialogue's NPC relation change
      Match latest = FVI.LatestCompletedCalcMatch;
      if (step == StoryStepConfig.StepName.COACH_DRAMA && latest != null)
      {
        // The opponent is taken from the latest completed match, which must not be null.
        ClubInstance opponent = latest.Opponent();
        FinNum relationship;
        // With no stored relationship, it starts from the opponent coach's TrainerCharacter cast
        // to FinNum.
        if (!RelationshipWithOtherCoachesState.TryGetValue(opponent.ID, out relationship))
        {
          relationship = (FinNum)opponent.TrainerCharacter;
        }
        // Only the sign of NPCRel counts, one step up or down per dialogue; a 0 still stores the
        // starting value.
        if (OutVar.NPCRel > 0)
        {
          relationship = IncreaseFinNum(relationship);
        }
        else if (OutVar.NPCRel < 0)
        {
          relationship = DecreaseFinNum(relationship);
        }
        RelationshipWithOtherCoachesState[opponent.ID] = relationship;
      }
    }
  }
}
