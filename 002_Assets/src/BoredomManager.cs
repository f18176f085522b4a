/*
 * Tracks crowd boredom from how exciting each match event is, and can make the calc side's stand
 * show a chant. Update raises or clears TheMatch.I.RS.BoredomLevel. MaybeDoSomething uses that
 * level, a pending penalty and the match result to pick at most one chant. DoChant records the
 * chant, resets boredom and passes the translated lines to SloganLoop, which shows them one at a
 * time through chained DOTween callbacks.
 */
using DG.DeExtensions;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;

namespace FootballDrama {

  public static class BoredomManager {
    static readonly float boredomIncrease = 0.2f; // keep this value positive.
    /// <summary>
    /// Step added by the next boring event. It doubles after each boring event, and only
    /// ResetBoredom puts it back to the base step.
    /// </summary>
    static float latestBoredomIncrease = boredomIncrease;

    public static void Update(MatchEvent me) {
      if (!FVManager.I().FrameworkAndPlayState.IsRunning())
        return;

      TheMatchRunningState RS = TheMatch.I.RS;

      switch (me.HowExciting) {
        case MatchEvent.HowExcitingKind.BORING: {
          // Three boring events in a row add 0.2, 0.4 and 0.8, for a total of 1.4, which passes
          // the threshold of 1 in MaybeDoSomething. Two in a row add only 0.6. SO_SO events add a
          // flat 0.05 and leave the step as it is.
          RS.BoredomLevel += latestBoredomIncrease;
          latestBoredomIncrease *= 2;
          return;
        }

        case MatchEvent.HowExcitingKind.EXCITING: {
          ResetBoredom();
          return;
        }

        case MatchEvent.HowExcitingKind.SO_SO: {
          RS.BoredomLevel += 0.05f;
          return;
        }
      }
    }

    /// <summary>
    /// Checks run in priority order, and alreadyDone stops later checks once a chant starts, so one
    /// call shows at most one chant. A candidate is skipped when its episode memory is 0.1 or more,
    /// which lets the next check try.
    /// </summary>
    public static void MaybeDoSomething() {
      TheMatchRunningState RS = TheMatch.I.RS;

      bool alreadyDone = false;

      // This check does not depend on BoredomLevel: a pending penalty while the calc side lacks
      // possession can start a chant by itself.
      if (RS.SetPending == TheMatchRunningState.SetPiecePending.PENALTY && !RS.CalcHasPossession) {
        string text = RS.NoBoredomEvents.GetMostFresh( new() {"SUPPORTERS_PENALTY_AGAINST_1"});
        if (RS.NoBoredomEvents.EpisodeCurrentMemory(text) < 0.1f) {
          alreadyDone = true;
          DoChant("CROWD_CHANT", text, null);
        }
      }

      if (!alreadyDone && RS.BoredomLevel > 1) {

        if (RS.CurrentMatch.CalcResult() == Match.ResultType.LOSS) {
          string text = RS.NoBoredomEvents.GetMostFresh(new() {"SUPPORTERS_WE_LOSE_1", "SUPPORTERS_WE_LOSE_2"});
          if (RS.NoBoredomEvents.EpisodeCurrentMemory(text) < 0.1f) {
            alreadyDone = true;
            DoChant("CROWD_CHANT", text, null);
          }
        }

        // Covers a draw or a loss with a calc score of 0. Only the first no-goal text plays
        // CROWD_EXPLOSION after its last line.
        if (!alreadyDone && RS.CurrentMatch.CalcResult() != Match.ResultType.VICTORY && RS.CalcScore() == 0) {
          string text = RS.NoBoredomEvents.GetMostFresh(new() {"SUPPORTERS_NO_GOAL_1", "SUPPORTERS_NO_GOAL_2", "SUPPORTERS_NO_GOAL_3"});
          if (RS.NoBoredomEvents.EpisodeCurrentMemory(text) < 0.1f) {
            alreadyDone = true;
            DoChant("CROWD_CHANT", text, text == "SUPPORTERS_NO_GOAL_1" ? "CROWD_EXPLOSION" : null);
          }
        }

        if (!alreadyDone && RS.CurrentMatch.CalcResult() == Match.ResultType.VICTORY) {
          string text = RS.NoBoredomEvents.GetMostFresh(new() {"SUPPORTERS_WINNING_1"});
          if (RS.NoBoredomEvents.EpisodeCurrentMemory(text) < 0.1f) {
            alreadyDone = true;
            DoChant("CROWD_CHANT", text, null);
          }
        }

        if (!alreadyDone) {
          string text = RS.NoBoredomEvents.GetMostFresh(new() {"SUPPORTERS_INSULTING_1", "SUPPORTERS_INSULTING_2"});
          if (RS.NoBoredomEvents.EpisodeCurrentMemory(text) < 0.1f) {
            alreadyDone = true;
            DoChant("CROWD_CHANT", text, null);
          }
        }
      }
    }

    static void DoChant(string audioStart, string text, string audioEnd) {
      VoidTapCollector.RestoreScale();
      TheMatchRunningState RS = TheMatch.I.RS;
      RS.NoBoredomEvents.AddEpisode(text);
      ResetBoredom();

      TextMeshPro supportersChant;
      // Uses the calc side's stand, south when it plays at home and north otherwise, and sets that
      // stand's animator to FROM_BOREDOM.
      if (RS.IsCalcHome) {
        supportersChant = PitchManager.I.SouthStandChoir;
        PitchManager.I.SouthStand.SetInteger("StandState", (int)MatchEvent.SupportersState.FROM_BOREDOM);
      } else {
        supportersChant = PitchManager.I.NorthStandChoir;
        PitchManager.I.NorthStand.SetInteger("StandState", (int)MatchEvent.SupportersState.FROM_BOREDOM);
      }
      supportersChant.gameObject.SetActive(true);
      supportersChant.alpha = 0;
      supportersChant.gameObject
        .FindGameObjectChildWithTag(TT.SecondImage).GetComponent<SpriteRenderer>()
          .SetAlpha(0.5f);
      FVAudioManager.Play(audioStart);

      // Any of the three line-ending forms splits the translated text. Empty lines are kept, and
      // each one still gets a full fade cycle.
      string[] lines = I18n.T(new string[] {text}).Split(new[] {"\r\n", "\r", "\n"},
          System.StringSplitOptions.None);
      SloganLoop(supportersChant, lines, 0, audioEnd);
    }

    /// <summary>
    /// Shows lines[at], then recurses from the fade-out callback with the next index. Each line
    /// takes FadeMedium to fade in, FadeSlow to hold and FadeMedium to fade out, so three lines
    /// take 3 × (2 × FadeMedium + FadeSlow). The final branch runs once, after the last line.
    /// </summary>
    static void SloganLoop(TextMeshPro supportersChant, string[] lines, int at, string audioEnd) {

      if (at < lines.Length) {
        supportersChant.alpha = 0;
        supportersChant.text = lines[at];

        supportersChant
          .DOFade(1, FVManager.I().UISettings.FadeMedium)
            .OnComplete(() => {
              DOVirtual.DelayedCall(FVManager.I().UISettings.FadeSlow, () => {
                supportersChant
                  .DOFade(0, FVManager.I().UISettings.FadeMedium)
                    .OnComplete(() => {
                      SloganLoop(supportersChant, lines, ++at, audioEnd);
                    });
              });
            });
      } else {
        supportersChant.DOFade(0, FVManager.I().UISettings.FadeMedium);
        supportersChant.gameObject
          .FindGameObjectChildWithTag(TT.SecondImage).GetComponent<SpriteRenderer>()
            .SetAlpha(0);
        supportersChant.gameObject
          .GetComponentInChildren<ParticleSystem>()
                    .Play();
        FVAudioManager.Play("FIREWORKS");

        // Both stands are checked, but each is reset only if it is still in FROM_BOREDOM, so a
        // state set by another event during the chant is kept.
        if (PitchManager.I.NorthStand.GetInteger("StandState") == (int) MatchEvent.SupportersState.FROM_BOREDOM) {
          PitchManager.I.NorthStand.SetInteger("StandState", (int)MatchEvent.SupportersState.QUIET);
        }
        if (PitchManager.I.SouthStand.GetInteger("StandState") == (int) MatchEvent.SupportersState.FROM_BOREDOM) {
          PitchManager.I.SouthStand.SetInteger("StandState", (int)MatchEvent.SupportersState.QUIET);
        }

        if (!audioEnd.IsNullOrWhitespace()) {
          FVAudioManager.Play(audioEnd);
        }
      }
    }

    static void ResetBoredom() {
      TheMatch.I.RS.BoredomLevel = 0;
      latestBoredomIncrease = boredomIncrease;
    }
  }
}
