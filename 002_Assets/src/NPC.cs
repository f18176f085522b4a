/*
 * Base asset for story characters. Each subclass calls BasicSetup from Setup, which registers it
 * in the shared AllNPCs set. Subclasses then fill dialogue inputs in DialogueSetupCall and read
 * results in DialogueEndedCall.
 */
using DG.DeInspektor.Attributes;
using OL;
using static OL.TT;
using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama
{
  public abstract class NPC : ScriptableObject
  {
    [SerializeField]
    private string Name;
    public string ActorID;
    protected FVManager FVI;

    [DeHeader("Computed & Persisted", "FFFFFFFF", "256694FF", FontStyle.Bold, 11)]
    public RelativeFinNum RelationshipWithCoach;

    /// <summary>
    /// BasicSetup adds to this set directly, so the set must be assigned before any Setup runs.
    /// </summary>
    public static HashSet<NPC> AllNPCs;

    public abstract void Setup();
    public abstract void DialogueSetupCall();
    public abstract void DialogueEndedCall();

    /// <summary>
    /// Linear search that returns the first registered NPC whose ActorID equals the actor's name,
    /// or null if none matches.
    /// </summary>
    public static NPC GetNPCByActor(global::DG.Outspoken.Actor actor)
    {
      NPC foundNPC = null;

      foreach (NPC npc in AllNPCs)
      {
        if (actor.name == npc.ActorID)
        {
          foundNPC = npc;
          break;
        }
      }

      return foundNPC;
    }

    public string GetName()
    {
      Match LatestCheckedCalcMatch = FVManager.I().LatestCompletedCalcMatch;
      // For the opposing coach, the trainer name comes from the latest calculated match; every
      // other name is a translation key.
      if (Name == "ACTOR_OtherCoach" && LatestCheckedCalcMatch != null)
      {
        return LatestCheckedCalcMatch.Opponent().Trainer;
      }
      else
      {
        return I18n.T(Name);
      }
    }

    public void BasicSetup()
    {
      FVI = FVManager.I();
      RelationshipWithCoach = RelativeFinNum.Zero;
      AllNPCs.Add(this);
    }
  }
}
