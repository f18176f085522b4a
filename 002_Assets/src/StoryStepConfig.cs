/*
 * Stores the story as an array of steps, each tied to a StepName and carrying its scene, actors,
 * background, audio and flags. StoryStep.Get searches the steps held by FVManager, gives the
 * matching one a new OL.State marked not completed, and returns it. Run, End and IsEnded all act
 * on that state, so they only work after Get has run for the step. Setup calls Get for every
 * StepName except NONE.
 */
using DG.DeInspektor.Attributes;
using DG.Outspoken;
using OL;
using System;
using UnityEngine;
using static FootballDrama.StoryStepConfig;

namespace FootballDrama
{
	public class StoryStepConfig : ScriptableObject
	{
		public StoryStep[] StorySteps;

		/// <summary>
		/// Each value has an explicit number, and the numbers are not in declaration order
		/// (COACH_DRAMA = 32 sits between MATCH = 5 and POST_MATCH = 6). Unity saves enum fields as
		/// these numbers, so changing a number points existing step assets at a different step.
		/// </summary>
		public enum StepName
		{
			NONE = 0,
			INTRO = 1,
			CAT_DIALOGUE = 2,
			THEME = 3,
			MEET_PRESIDENT = 4,
			MATCH = 5,
			COACH_DRAMA = 32,
			POST_MATCH = 6,
			PRESS_MEETING = 30,
			POST_PRESS_MEETING = 31,
			MATCH_MEET_THE_PRESIDENT_BAD = 7,
			MATCH_MEET_THE_PRESIDENT_GOOD = 10,
			MATCH_MEET_THE_PRESIDENT_FIRED = 14,
			MEET_LADY = 11,
			MEET_SILVIO = 12,
			SILVIO_DEAL = 23,
			CONSULT_ICHING = 13,
			MEMORABLE_MATCHES = 19,
			WHAT_IS_FOOTBALL = 15,
			LADY_FLIRT = 21,
			LADY_DESCRIBE_STATE = 29,
			ROCCOS_STORY = 28,
			PASOLINI = 34,
			SPLATTER_CALL = 16,
			PRE_MATCH_JOURNO_MEETING = 24,
			POST_MATCH_FIXED_CAT_DIALOGUE = 25,
			EVENT_BRING_SPLATTER_DOWN = 26,
			EVENT_BRING_SPLATTER_DOWN_RESULT = 33,
			GAME_OVER_RESIGNED_BY_SPLATTER = 27,
			GAME_OVER_WON_CHAMPIONSHIP_SIMPLE = 22,
			GAME_OVER_WON_CHAMPIONSHIP_CELEBRATE = 35,
			GAME_OVER_FINISHED_CHAMPIONSHIP_SIMPLE = 17,
			GAME_OVER_SIMPLY_GOT_AXED = 18
		}

		public enum ActorAnimation
		{
			NONE = 0,
			ICHING
		}

		public enum PopupAnimation
		{
			NONE = 0,
			ICHING
		}

		[Serializable]
		public class StoryStep
		{
			public string Name;

			[DeHeader("Base data")]
			public StepName Step;

			public enum StoryStepType
			{
				CODED,
				DIALOGUE
			}
			public StoryStepType Type;

			public PlotManager.Scene Scene;
			public bool LeadsToMatch;
			public bool PostMatch;
			public bool HasShortDesc;

			[DeImagePreview]
			public Sprite StepIntro;

			public string AudioID;
			public string SfxID;
			public bool IsGameOver;

			[DeHeader("Only for dialogue type", "000000FF", "C7B299FF")]
			public DialogueReference Dialogue;

			public NPC FirstActor;
			public NPC SecondActor;
			public Sprite BackgroundImage;
			public bool UseSecondaryImageOnSpecial;
			public Color BackgroundColour;
			public bool ShowStateBefore;
			public bool FirstNodeIsIntro;
			public bool DoNotFadeInAudio;
			public bool RandomizeActors;
			public bool UseSpecialLayoutForEnding;
			public bool HideConsequences;

			[DeHeader("Computed", "000000FF", "C7B299FF")]
			public OL.State StoryStepState;


			/// <summary>
			/// The loop never breaks, so if two entries share a StepName the later one wins. No
			/// match throws. Each call replaces the shared object's StoryStepState, so any earlier
			/// run state for that step is lost.
			/// </summary>
			public static StoryStep Get(StepName step)
			{
				var fv = FVManager.I();
				StoryStep s = null;
				foreach (var storyStep in fv.StoryStepsDialogues.StorySteps)
				{
					if (storyStep.Step == step) s = storyStep;
				}
				if (s == null)
				{
					throw new Exception("no StoryStep for " + step);
				}
				s.StoryStepState = State.NewInstance();
				s.StoryStepState.SetupCompleted(false);
				return s;
			}

			public void Run()
			{
				StoryStepState.Run();
			}

			public void End()
			{
				StoryStepState.End();
			}

			public bool IsEnded()
			{
				return StoryStepState.IsEnded();
			}

			/// <summary>
			/// Only the GOOD and BAD meetings count here. MATCH_MEET_THE_PRESIDENT_FIRED returns
			/// false.
			/// </summary>
			public bool IsANonFiringPresidentMeeting()
			{
				return Step == StepName.MATCH_MEET_THE_PRESIDENT_GOOD || Step == StepName.MATCH_MEET_THE_PRESIDENT_BAD;
			}

			/// <summary>
			/// Uses FVManager's current step rather than this instance. Both actors are called only
			/// when that step has a Dialogue, and both must then be set.
			/// </summary>
			public void ActorsSetupCall()
			{
				if (FVManager.I().CurrentStoryStep.Dialogue != null)
				{
					FVManager.I().CurrentStoryStep.FirstActor.DialogueSetupCall();
					FVManager.I().CurrentStoryStep.SecondActor.DialogueSetupCall();
				}
			}

			public void CallbackOnActors()
			{
				if (FVManager.I().CurrentStoryStep.Dialogue != null)
				{
					FVManager.I().CurrentStoryStep.FirstActor.DialogueEndedCall();
					FVManager.I().CurrentStoryStep.SecondActor.DialogueEndedCall();
				}

			}
		}

		public void Setup()
		{
			// Get throws on the first name that has no entry, so the config must cover every
			// StepName. Each call also resets that step's state.
			foreach (StepName step in Enum.GetValues(typeof(StepName)))
			{
				if (step == StepName.NONE) continue;
				StoryStep.Get(step);
			}
		}


	}
}
