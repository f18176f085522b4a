/*
 * Loads press-conference questions and their answer options from a CSV sheet and picks a question
 * that fits the current game state. `FillUpPressQuestionTypes` rebuilds the static
 * `PressQuestionTypes` list from the rows. Consecutive rows with the same English question become
 * options of one question, and each option carries localized texts, stat effects and unlocked
 * cards. `AskQuestion` refreshes the coach's situation, keeps the questions whose conditions hold,
 * and returns one at random after a shuffle. It throws if no question fits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using OL;

namespace FootballDrama {
    public class PressQuestionType {
        public Dictionary<string, string> Question;
        /// <summary>
        /// A null `Result` or `Last4Results` means the question does not filter on that condition.
        /// </summary>
        private Match.ResultType? Result;
        private CoachBase.ChampionshipPhase ValidFor;
        private CoachBase.Last4ResultsAggregate? Last4Results;
        private TT.FinNum  TopRelationshipCompatible;
        public List<PressQuestionOption> Options;
        /// <summary>
        /// Shared catalogue, replaced entirely on each call to `FillUpPressQuestionTypes`.
        /// </summary>
        public static List<PressQuestionType> PressQuestionTypes;

        public static void FillUpPressQuestionTypes(string csv) {
            PressQuestionTypes = new List<PressQuestionType>();
            List<List<string>> CSVList = TT.ParseCSV(csv);
            // Holds the last English question text seen, so rows that repeat it, or leave it
            // blank, add options to the same question instead of creating a new one.
            string CompareWithMe = "";
            PressQuestionType PressQuestionType = null;
            foreach (List<string> Line in CSVList) {
                // Columns are read by fixed position: 4 conditions, then 4 question languages, 4
                // choice languages, 4 effects, 4 press-report languages and the card list, 21 in
                // all. A shorter row throws out of range.
                int CSVIndex = 0;
                string Result = Line[CSVIndex++];
                string ValidFor = Line[CSVIndex++];
                string Last4Results = Line[CSVIndex++];
                string TopRelationshipCompatible = Line[CSVIndex++];
                string QuestionEn = Line[CSVIndex++];
                string QuestionIt = Line[CSVIndex++];
                string QuestionFr = Line[CSVIndex++];
                string QuestionEs = Line[CSVIndex++];
                string ChoiceEn = Line[CSVIndex++];
                string ChoiceIt = Line[CSVIndex++];
                string ChoiceFr = Line[CSVIndex++];
                string ChoiceEs = Line[CSVIndex++];
                string RelationshipWithPress = Line[CSVIndex++];
                string RelationshipWithPresident = Line[CSVIndex++];
                string Karma = Line[CSVIndex++];
                string Chaos = Line[CSVIndex++];
                string PressReportEn = Line[CSVIndex++];
                string PressReportIt = Line[CSVIndex++];
                string PressReportFr = Line[CSVIndex++];
                string PressReportEs = Line[CSVIndex++];
                string CardsUnlocked = Line[CSVIndex++];
                // A row with both an empty English question and an empty English choice is skipped
                // entirely.
                if (!String.IsNullOrEmpty(QuestionEn.Trim()) || !String.IsNullOrEmpty(ChoiceEn.Trim())) {
                    // A new question starts only when the English question is non-empty and
                    // differs from the previous one. For example, rows "Q1/A", "Q1/B", "/C",
                    // "Q2/D" give Q1 with options A, B and C, then Q2 with option D.
                    if (!String.IsNullOrEmpty(QuestionEn.Trim()) && CompareWithMe != QuestionEn) {
                        CompareWithMe = QuestionEn;
                        PressQuestionType = new PressQuestionType();
                        PressQuestionType.Question = new Dictionary<string, string>();
                        // Any value of 3 or more leaves `Result` null, so the question matches
                        // every result. For example, "0" to "2" become a `ResultType`, while "3"
                        // means any.
                        int ResultInt = int.Parse(Result);
                        if (ResultInt < 3) {
                            PressQuestionType.Result = (Match.ResultType)ResultInt;
                        }
                        PressQuestionType.ValidFor = (CoachBase.ChampionshipPhase)int.Parse(ValidFor);
                        int Last4ResultsInt = int.Parse(Last4Results);
                        // The same cut-off applies here: 3 or more leaves `Last4Results` unset.
                        if (Last4ResultsInt < 3) {
                            PressQuestionType.Last4Results = (CoachBase.Last4ResultsAggregate)Last4ResultsInt;
                        }
                        PressQuestionType.TopRelationshipCompatible = (OL.TT.FinNum)int.Parse(TopRelationshipCompatible);
                        PressQuestionType.Question["EN"] = QuestionEn.Trim();
                        PressQuestionType.Question["IT"] = QuestionIt.Trim();
                        PressQuestionType.Question["FR"] = QuestionFr.Trim();
                        PressQuestionType.Question["ES"] = QuestionEs.Trim();
                        PressQuestionType.Options = new List<PressQuestionOption>();
                        PressQuestionTypes.Add(PressQuestionType);
                    }
                    PressQuestionOption PressQuestionOption = new PressQuestionOption();
                    PressQuestionOption.CardsUnlocked = new List<string>();
                    PressQuestionOption.Option = new Dictionary<string, string>();
                    PressQuestionOption.Option["EN"] = ChoiceEn.Trim();
                    PressQuestionOption.Option["IT"] = ChoiceIt.Trim();
                    PressQuestionOption.Option["FR"] = ChoiceFr.Trim();
                    PressQuestionOption.Option["ES"] = ChoiceEs.Trim();
                    PressQuestionOption.PressReport = new Dictionary<string, string>();
                    PressQuestionOption.PressReport["EN"] = PressReportEn.Trim();
                    PressQuestionOption.PressReport["IT"] = PressReportIt.Trim();
                    PressQuestionOption.PressReport["FR"] = PressReportFr.Trim();
                    PressQuestionOption.PressReport["ES"] = PressReportEs.Trim();
                    PressQuestionType.Options.Add(PressQuestionOption);
                    // An empty effect cell becomes `RelativeFinNum.Zero` rather than being parsed.
                    if (!String.IsNullOrEmpty(RelationshipWithPress.Trim())) {
                        PressQuestionOption.RelationshipWithPressEffect = TT.GetFromSheet(RelationshipWithPress);
                    } else {
                        PressQuestionOption.RelationshipWithPressEffect = TT.RelativeFinNum.Zero;
                    }
                    if (!String.IsNullOrEmpty(RelationshipWithPresident.Trim())) {
                        PressQuestionOption.RelationshipWithPresidentEffect = TT.GetFromSheet(RelationshipWithPresident);
                    } else {
                        PressQuestionOption.RelationshipWithPresidentEffect = TT.RelativeFinNum.Zero;
                    }
                    if (!String.IsNullOrEmpty(Karma.Trim())) {
                        PressQuestionOption.KarmaEffect = TT.GetFromSheet(Karma);
                    } else {
                        PressQuestionOption.KarmaEffect = TT.RelativeFinNum.Zero;
                    }
                    if (!String.IsNullOrEmpty(Chaos.Trim())) {
                        PressQuestionOption.ChaosEffect = TT.GetFromSheet(Chaos);
                    } else {
                        PressQuestionOption.ChaosEffect = TT.RelativeFinNum.Zero;
                    }
                    if (!String.IsNullOrEmpty(CardsUnlocked.Trim())) {
                        // Card ids are comma-separated and trimmed one by one. For example, " a, b
                        // " gives ["a", "b"].
                        string[] ArrayOfCards = CardsUnlocked.Trim().Split(',');
                        foreach (string CardUnlocked in ArrayOfCards) {
                            PressQuestionOption.CardsUnlocked.Add(CardUnlocked.Trim());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// `Rocco.UpdateSituation()` runs first so that the phase and last-four aggregate read by
        /// `SatisfiesCurrentState` are current. The match result is computed once and shared by all
        /// checks.
        /// </summary>
        public static PressQuestionType AskQuestion() {
            FVManager.I().Rocco.UpdateSituation();
            Match.ResultType CurrentResult = FVManager.I().LatestCompletedCalcMatch.CalcResult();
            List<PressQuestionType> PossiblePicks = new List<PressQuestionType>();
            foreach (PressQuestionType Opt in PressQuestionTypes) {
                if (Opt.SatisfiesCurrentState(CurrentResult)) {
                    PossiblePicks.Add(Opt);
                }
            }
            if (PossiblePicks.Count > 0) {
                // Shuffling and taking the first item gives an equally random pick among the
                // matching questions. Note that `TT.Shuffle` reorders the candidate list, not the
                // static catalogue.
                TT.Shuffle(PossiblePicks);
                return PossiblePicks[0];
            } else {
                throw new System.Exception("No question fitting current situation");
            }
        }
        private bool SatisfiesCurrentState(Match.ResultType currentResult) {
            // A set `Result` must equal the latest match result.
            if (Result != null && Result != currentResult) {
                return false;
            }
            // `all_time` questions skip the phase check; any other phase must equal the coach's
            // current phase.
            if (ValidFor != CoachBase.ChampionshipPhase.all_time) {
                if (ValidFor != FVManager.I().Rocco.CurrentChampionshipPhase) {
                    return false;
                }
            }
            // The question's aggregate acts as a threshold on the enum's int value. For example, a
            // question stored with 2 fails while the coach's aggregate is 1, but passes at 2 or
            // above.
            if (Last4Results != null && (int)Last4Results.Value > (int)FVManager.I().Rocco.Last4Results) {
                return false;
            }
            // The press relationship with the coach is compared as an int against the question's
            // limit. For example, a limit of 2 rejects a relationship of 3 and accepts 0 to 2.
            if ((int)TopRelationshipCompatible < (int)FVManager.I().Press.RelationshipWithCoach) {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// One answer row: its localized label, its four stat effects, its localized press report and
    /// the card ids it unlocks.
    /// </summary>
    public class PressQuestionOption {
        public Dictionary<string, string> Option;
        public TT.RelativeFinNum RelationshipWithPressEffect;
        public TT.RelativeFinNum RelationshipWithPresidentEffect;
        public TT.RelativeFinNum KarmaEffect;
        public TT.RelativeFinNum ChaosEffect;
        public Dictionary<string, string> PressReport;
        public List<string> CardsUnlocked;
    }
}
