/*
 * Picks the opposition's defence, manoeuvre and attack choices for one match turn from the running
 * match state. Defence and manoeuvre both depend on the shared Exhausted check: when it holds, the
 * opposition plays MARK and CONTROL, and otherwise TACKLE and RISK. Attack ignores the state and
 * follows TT.BoolRND, choosing TEAM on true and HERO on false.
 */
using OL;
using UnityEngine;

namespace FootballDrama {
    public static class OpponentAI {
        public static TheMatch.TypeOfDefence Defend(TheMatchRunningState RS) {
            if (Exhausted(RS)) {
                return TheMatch.TypeOfDefence.MARK;
            }
            return TheMatch.TypeOfDefence.TACKLE;
        }

        public static TheMatch.TypeOfManoeuvre Manoeuvre(TheMatchRunningState RS) {
            if (Exhausted(RS)) {
                return TheMatch.TypeOfManoeuvre.CONTROL;
            }
            return TheMatch.TypeOfManoeuvre.RISK;
        }
        public static TheMatch.TypeOfAttack Attack(TheMatchRunningState RS) {
            if (TT.BoolRND()) {
                return TheMatch.TypeOfAttack.TEAM;
            }
            return TheMatch.TypeOfAttack.HERO;
        }
        /// <summary>
        /// The win state is read from Calc's side, so each case takes the opposite boundary from
        /// the opposition's config, e.g. CALC_LOSING uses RiskBoundaryWhenWinning. The opposition
        /// counts as exhausted when the absolute average malus exceeds 1.25 times that boundary: a
        /// boundary of 0.4 gives 0.5, so a malus of -0.6 returns true. If no case matches, the
        /// boundary stays 0 and any nonzero malus returns true.
        /// </summary>
        static bool Exhausted(TheMatchRunningState RS) {
            ClubInstanceConfig C = RS.Opposition.GetConfig();
            float  boundary = 0.0f;
            switch (RS.CurrentWinState) {
                    case TheMatchRunningState.WinState.CALC_LOSING: boundary = C.RiskBoundaryWhenWinning; break;
                    case TheMatchRunningState.WinState.CALC_DISADVANTAGE: boundary = C.RiskBoundaryWhenAdvantage; break;
                    case TheMatchRunningState.WinState.DRAW: boundary = C.RiskBoundaryWhenDraw; break;
                    case TheMatchRunningState.WinState.CALC_ADVANTAGE: boundary = C.RiskBoundaryWhenDisadvantage; break;
                    case TheMatchRunningState.WinState.CALC_WINNING: boundary = C.RiskBoundaryWhenLoosing; break;
            }
            float increment = Mathf.Abs (C.AverageMalus ());
            float tired = boundary * 1.25f;
            return (increment > tired);
        }
    }
}
