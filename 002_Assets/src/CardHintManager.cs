/*
 * Runs a two-step captain hint overlay and chooses which unplayed card to recommend. OpenHint
 * shows a cover title, waits, fades the cover and then calls ShowHintDialogue. ShowHintDialogue
 * picks a question by comparing Rocco's Karma with Chaos and allows tapping once that text is
 * done. AdvanceOrCloseHint then takes two taps: the first slides the question up and shows the
 * answer built by GiveHint, the second fades the cover back in and calls MatchStatsManager's
 * FadeStatsOut and EndFirstHalf. The closeHintEnabled flag drops taps while a tween or text reveal
 * is still running.
 */
using System.Collections.Generic;
using DG.Tweening;
using OL;
using TMPro;
using UnityEngine;
using static OL.I18n;

namespace FootballDrama
{
    /// <summary>
    /// Help the user to understand which card he should pick.
    /// </summary>
    public class CardHintManager : MonoBehaviour
    {
        [SerializeField, DG.DeInspektor.Attributes.DeEmptyAlert]
        private CanvasGroup HintContainer;

        [SerializeField, DG.DeInspektor.Attributes.DeEmptyAlert]
        private TextMeshProUGUI HintCoverTitle;

        /// <summary>
        /// Faded in on open, out before the dialogue starts and back in on close, so it hides the
        /// container's contents during both transitions.
        /// </summary>
        [SerializeField, DG.DeInspektor.Attributes.DeEmptyAlert]
        private CanvasGroup HintCover;

        [SerializeField, DG.DeInspektor.Attributes.DeEmptyAlert]
        private RectTransform Question;

        [SerializeField, DG.DeInspektor.Attributes.DeEmptyAlert]
        private TextMeshProUGUI QuestionText;

        [SerializeField, DG.DeInspektor.Attributes.DeEmptyAlert]
        private Transform QuestionTip;

        [SerializeField, DG.DeInspektor.Attributes.DeEmptyAlert]
        private Transform Answer;

        [SerializeField, DG.DeInspektor.Attributes.DeEmptyAlert]
        private TextMeshProUGUI AnswerText;

        [SerializeField, DG.DeInspektor.Attributes.DeEmptyAlert]
        private Transform AnswerTip;

        /// <summary>
        /// Switches AdvanceOrCloseHint from its first step (show answer) to its second (close); it
        /// is set only inside the slide's completion callback and is never reset.
        /// </summary>
        private bool shownAnswer = false;

        // https://www.unitygeek.com/unity_c_singleton/
        public static CardHintManager I;

        /// <summary>
        /// False until a text reveal finishes; each accepted tap clears it again, so taps during a
        /// tween or reveal are ignored.
        /// </summary>
        private bool closeHintEnabled;

        void Awake()
        {
            if (I == null)
            {
                I = this;
                return;
            }

            Debug.Log("CardHintManager DUPLICATED!");
            Destroy(gameObject);
        }

        // Click HINT RELAY
        private bool openHintEnabled = true;

        /// <summary>
        /// Open the consul assistance about cards to play.
        /// Used in LEVEL 5
        /// </summary>
        public void OpenHint()
        {
            // openHintEnabled starts true and is only ever set false, so the overlay opens at most
            // once in the lifetime of this component.
            if (!openHintEnabled)
            {
                return;
            }

            HintCoverTitle.text = T("CAPTAIN_MEET");

            HintContainer.gameObject.SetActive(true);
            HintContainer.alpha = 1;

            // Both dialogue parts start hidden; ShowHintDialogue enables the question and the
            // first tap of AdvanceOrCloseHint enables the answer.
            Question.gameObject.SetActive(false);
            Answer.gameObject.SetActive(false);

            openHintEnabled = false;

            HintCover.gameObject.SetActive(true);
            HintCover.alpha = 1;
            // After 1.5 s the cover fades out over 0.5 s, and only then does the dialogue start,
            // so the question appears about 2 s after opening.
            DOVirtual.DelayedCall(1.5f, () => HintCover.DOFade(0, 0.5f).OnComplete(() => ShowHintDialogue()));
        }

        /// <summary>
        /// Computes captain words and show them in the HintDialogue
        /// </summary>
        private void ShowHintDialogue()
        {
            HintCoverTitle.gameObject.SetActive(false);

            // Ties go to karma: equal Karma and Chaos select the KARMA question key.
            bool karmaOverChaos = FVManager.I().Rocco.Karma() >= FVManager.I().Rocco.Chaos();

            // Show feedback with matter-of-factly words.
            QuestionText.text = "";
            Question.gameObject.SetActive(true);

            var UI = FVManager.I().UISettings;
            // Closing is enabled only by the completion callback, after the extra 1 s set in
            // AdditionalDelayOnCompletionCallback.
            TT.RevealCharacters(new TT.RevealCharactersConfig(QuestionText,
                T(karmaOverChaos ? "CAPTAIN_HINT_QUESTION_KARMA" : "CAPTAIN_HINT_QUESTION_KAOS"),
                UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause)
            {
                AdditionalDelayOnCompletionCallback = 1f,
                CallbackOnCompletionAfterPause = () => closeHintEnabled = true
            }, 0);
        }

        /// <summary>
        /// Tap on the hint relay, can open advice on cards to play.
        /// </summary>
        public void AdvanceOrCloseHint()
        {
            if (!closeHintEnabled)
            {
                return;
            }

            // Cleared at once, so a second tap during the 0.7 s slide or the answer reveal is
            // dropped.
            closeHintEnabled = false;

            var UI = FVManager.I().UISettings;
            if (!shownAnswer)
            {
                QuestionTip.gameObject.SetActive(false);
                // The answer is computed and shown only when the slide completes, and shownAnswer
                // flips there, so no tap can reach the close branch before the answer exists.
                Question.DOLocalMoveY(Question.rect.y + 600, 0.7f, false)
                    .SetEase(Ease.OutQuad)
                    .OnComplete(() =>
                    {
                        AnswerText.text = "";
                        Answer.gameObject.SetActive(true);
                        shownAnswer = true;
                        TT.RevealCharacters(new TT.RevealCharactersConfig(AnswerText, GiveHint(TheMatch.I.RS),
                                UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause)
                            {CallbackOnCompletionAfterPause = () => closeHintEnabled = true}, 0);
                    });
            }
            else
            {
                // The close branch leaves closeHintEnabled false, so later taps do nothing.
                HintCover.DOFade(1, UI.FadeSlow)
                    .OnComplete(() =>
                    {
                        HintContainer.gameObject.SetActive(false);
                    });

                // The stats fade and EndFirstHalf start right away, without waiting for the cover
                // fade to finish.
                MatchStatsManager.I.FadeStatsOut();
                MatchStatsManager.I.EndFirstHalf();
            }
        }

        /// <summary>
        /// Scores every positive attribute delta of every card still unplayed in Calcester's deck
        /// and names the best card. It ranks by defence weighting when Calcester is currently
        /// winning and by attack weighting otherwise.
        /// </summary>
        public static string GiveHint(TheMatchRunningState RS)
        {
            TeamMatchState CalcLocalMatchState = RS.CalcLocalMatchState;
            TeamMatchState OppLocalMatchState = RS.OppLocalMatchState;

            CardType bestChoice = null;
            string advice = "";

            // 1. Create a list of all attribute values that would help Calcio.
            // 2. If Calcio is giving up to the opponents attacks, then focus on possible help
            //     for all kinds of opponent's offenses.
            // 3. If Calcio is dominating the defense, then focus on helping Calcio to win
            //     with attacks (and not to lose starting from a defensive mood).
            //
            // We now have a name and a description for the best card out of it.
            List<Desiderata> possibleDesiderata = new List<Desiderata>();

            // Find a possible card
            foreach (CardType ct in RS.CalcesterGameDeck)
            {
                // Cards already played this session are skipped, so a played card is not suggested
                // again.
                if (RS.CardsPlayedInThisSession.Contains(ct)) continue;

                // Adds one Desiderata per positive delta, so a card that raises three attributes
                // yields three entries. Each entry carries both teams' current value of that
                // attribute plus an attack and a defence weight.
                if ((int) ct.AerialDelta > 0)
                {
                    possibleDesiderata.Add(
                        AddDesiderata(ct, CalcLocalMatchState.Aerial, OppLocalMatchState.Aerial, 2, 0));
                }

                if ((int) ct.AttackDelta > 0)
                {
                    possibleDesiderata.Add(
                        AddDesiderata(ct, CalcLocalMatchState.Attack, OppLocalMatchState.Attack, 3, 0));
                }

                if ((int) ct.FreeKickPenaltyDelta > 0)
                {
                    possibleDesiderata.Add(AddDesiderata(ct, CalcLocalMatchState.FreeKickPenalty,
                        OppLocalMatchState.FreeKickPenalty, 2, 0));
                }

                if ((int) ct.GoalkeepingDelta > 0)
                {
                    possibleDesiderata.Add(
                        AddDesiderata(ct, CalcLocalMatchState.Goalkeeping, OppLocalMatchState.Goalkeeping, 0, 2));
                }

                if ((int) ct.MidfieldDelta > 0)
                {
                    possibleDesiderata.Add(
                        AddDesiderata(ct, CalcLocalMatchState.Midfield, OppLocalMatchState.Midfield, 1, 1));
                }

                if ((int) ct.StaminaDelta > 0)
                {
                    possibleDesiderata.Add(
                        AddDesiderata(ct, CalcLocalMatchState.Stamina, OppLocalMatchState.Stamina, 1, 1));
                }

                if ((int) ct.TacticalSkillDelta > 0)
                {
                    possibleDesiderata.Add(AddDesiderata(ct, CalcLocalMatchState.TacticalSkill,
                        OppLocalMatchState.TacticalSkill, 1, 1));
                }

                if ((int) ct.AthleticConditionDelta > 0)
                {
                    // AthleticCondition is cast to int explicitly, so this call uses the int
                    // overload of AddDesiderata.
                    possibleDesiderata.Add(AddDesiderata(ct, (int) CalcLocalMatchState.AthleticCondition,
                        (int) OppLocalMatchState.AthleticCondition, 1, 1));
                }

                if ((int) ct.DefenseDelta > 0)
                {
                    possibleDesiderata.Add(
                        AddDesiderata(ct, CalcLocalMatchState.Defense, OppLocalMatchState.Defense, 0, 3));
                }

                if ((int) ct.TeamHarmonyDelta > 0)
                {
                    possibleDesiderata.Add(
                        AddDesiderata(ct, CalcLocalMatchState.TeamHarmony, OppLocalMatchState.TeamHarmony, 0, 3));
                }
            }

            // When no entry qualifies, the result stays the NONE_OK text when winning and the
            // NONE_KO text otherwise.
            if (RS.CurrentMatch.CalcResult() == Match.ResultType.VICTORY)
            {
                // Case defence
                advice = T("CAPTAIN_HINT_NONE_OK");

                // Calculate
                int currentScore = 0;
                Desiderata bestDefenceDesiderata = null;
                // Strict > keeps the first entry on ties, so deck order breaks them; scores of 0
                // or below never qualify because currentScore starts at 0.
                foreach (Desiderata d in possibleDesiderata)
                {
                    if (d.DefenceScore() > currentScore)
                    {
                        bestDefenceDesiderata = d;
                        currentScore = d.DefenceScore();
                    }
                }

                // Example: opponent Defense 6, Calcester Defense 5 and defence weight 3 give 6 - 5
                // + 3 = 4 > 1, so that card is chosen unless a later entry scores higher.
                if (bestDefenceDesiderata != null && currentScore > 1)
                {
                    // 1 would mean: attributes would be the same
                    bestChoice = bestDefenceDesiderata.Card;
                }
            }
            else if (RS.CurrentMatch.CalcResult() != Match.ResultType.VICTORY)
            {
                // Case attack
                advice = T("CAPTAIN_HINT_NONE_KO");

                // Calculate
                int currentScore = 0;
                Desiderata bestAttackDesiderata = null;
                foreach (Desiderata d in possibleDesiderata)
                {
                    if (d.AttackScore() > currentScore)
                    {
                        bestAttackDesiderata = d;
                        currentScore = d.AttackScore();
                    }
                }

                // Example: Calcester Attack 7 against the opponent's 6 with weight 3 gives 6 - 7 +
                // 3 = 2 and qualifies; Stamina 4 vs 4 with weight 1 gives 1 and fails the > 1
                // test.
                if (bestAttackDesiderata != null && currentScore > 1)
                {
                    // 1 would mean: attributes would be the same
                    bestChoice = bestAttackDesiderata.Card;
                }
            }

            if (bestChoice != null)
            {
                // The chosen card's Description() is passed with the CAPTAIN_HINT_%% key and
                // replaces the fallback advice.
                advice = T("CAPTAIN_HINT_%%", bestChoice.Description());
            }

            return advice;
        }

        /// <summary>
        /// Pairs a card with one attribute's two values. Both scores grow as the opponent gets
        /// further ahead in that attribute, plus a fixed weight for the attack or defence view.
        /// </summary>
        private class Desiderata
        {
            public CardType Card;
            public int CalcPower;
            public int OppPower;
            public int AttackAdditionalValue;
            public int DefenceAdditionalValue;

            public int AttackScore()
            {
                return OppPower - CalcPower + AttackAdditionalValue;
            }

            public int DefenceScore()
            {
                return OppPower - CalcPower + DefenceAdditionalValue;
            }
        }

        /// <summary>
        /// Converts the TT.FinNum values with their explicit int conversion and forwards them to
        /// the int overload.
        /// </summary>
        private static Desiderata AddDesiderata(CardType cardType, TT.FinNum calcPower, TT.FinNum oppPower,
            int attackAdditionalValue, int defenceAdditionalValue)
        {
            return AddDesiderata(cardType, (int) calcPower, (int) oppPower, attackAdditionalValue,
                defenceAdditionalValue);
        }

        /// <summary>
        /// Only builds the object; the caller adds it to the list.
        /// </summary>
        private static Desiderata AddDesiderata(CardType cardType, int calcPower, int oppPower,
            int attackAdditionalValue, int defenceAdditionalValue)
        {
            return new Desiderata()
            {
                Card = cardType,
                CalcPower = calcPower,
                OppPower = oppPower,
                AttackAdditionalValue = attackAdditionalValue,
                DefenceAdditionalValue = defenceAdditionalValue
            };
        }
    }
}
