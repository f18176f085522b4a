/*
 * Loads card definitions from a parsed CSV sheet into a static registry keyed by card type name,
 * and gives each card localized texts, stat deltas, images and match-event building. FillUpCards
 * turns each row into a CardType. Rows whose type ends in "_REQUIRES" or "_AMPLIFIED" are not
 * registered. Instead, GenerateState turns them into a TeamMatchState attached to the most
 * recently registered card, so such rows must come after the card they modify. The text accessors
 * read the entry for I18n.CurrentLanguage and return a tagged placeholder when it is absent. The
 * success and failure texts are split on "(C)" into a main line and a commentator line when
 * match-event descriptions are built.
 */
using DG.Debugging;
using OL;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static OL.TT;

namespace FootballDrama
{
    /// <summary>
    /// One card definition, built from one sheet row by FillUpCards and looked up through the
    /// static CardTypes registry.
    /// </summary>
    public class CardType
    {
        /// <summary>
        /// FillUpCards casts the sheet's numeric Category cell straight to this enum, so 0 is
        /// CHAOTIC_BEHAVIOUR and 4 is TRAINING, in declaration order. Reordering or inserting
        /// members changes which sheet value maps to which category. TRAINING also switches Image
        /// and Thumb to a different sprite source.
        /// </summary>
        public enum CardCategory
        {
            CHAOTIC_BEHAVIOUR,
            KARMISH_BEHAVIOUR,
            TECHNICAL,
            STORY,
            TRAINING
        }

        public enum PlayedBy
        {
            COACHES,
            CALLBACK,
            SPECIAL_CARD
        }

        /// <summary>
        /// Shared registry filled by FillUpCards. A later row with the same Type overwrites the
        /// earlier card. Nothing shown here clears it, so a second load adds to or replaces entries
        /// rather than starting fresh.
        /// </summary>
        public static Dictionary<string, CardType> CardTypes = new Dictionary<string, CardType>();

        public string Type;

        /// <summary>
        /// Keyed by language code ("EN", "IT", "FR", "ES", "DE", "RU", "CH", "PT"). SetDesc and
        /// SetExpl write all eight keys, using a "MISSING_" placeholder for blank cells.
        /// Description() and Explanation() therefore reach their own fallback only for a current
        /// language outside these eight.
        /// </summary>
        public Dictionary<string, string> Descriptions;
        public Dictionary<string, string> Explanations;

        public CardType.CardCategory Category;

        public bool IsFormation;

        /// <summary>
        /// Only non-blank cells are stored, so a language can be absent. SuccessDescription() and
        /// FailureDescription() then return their "_MISSING_" fallback.
        /// </summary>
        public Dictionary<string, string> SuccessDescriptions;

        public Dictionary<string, string> FailureDescriptions;

        /// <summary>
        /// Both start as empty TeamMatchState objects and are replaced when a "_AMPLIFIED" or
        /// "_REQUIRES" row follows this card in the sheet.
        /// </summary>
        public TeamMatchState AmplifiedBy;

        public TeamMatchState Requires;

        /// <summary>
        /// Left at the enum's default when the Difficulty cell is blank.
        /// </summary>
        public TT.FinNum Difficulty;
        /// <summary>
        /// Filled by splitting the cell on commas without trimming, so "A, B" yields "A" and " B"
        /// with a leading space. Empty list when the cell is blank.
        /// </summary>
        public List<string> IncompatibleWithCards;

        public string SpecialEpisodeEffectsIfFails;

        public string SpecialEpisodeEffectsIfSucceeds;

        /// <summary>
        /// Each delta is set through TT.GetFromSheet only when its cell is non-blank, otherwise it
        /// keeps its default. GetAlteredDimensions treats a delta whose int cast is 0 as unchanged.
        /// </summary>
        public TT.RelativeFinNum DominanceBonusIfSucceeds;
        public TT.RelativeFinNum PassingSkillDelta;
        public TT.RelativeFinNum AthleticConditionDelta;
        public TT.RelativeFinNum KarmaLevelDelta;
        public TT.RelativeFinNum ChaosLevelDelta;
        public TT.RelativeFinNum TechnicalSkillDelta;
        public TT.RelativeFinNum TacticalSkillDelta;
        public TT.RelativeFinNum StaminaDelta;
        public TT.RelativeFinNum AerialDelta;
        public TT.RelativeFinNum AttackDelta;
        public TT.RelativeFinNum MidfieldDelta;
        public TT.RelativeFinNum DefenseDelta;
        public TT.RelativeFinNum GoalkeepingDelta;
        public TT.RelativeFinNum FreeKickPenaltyDelta;
        public TT.RelativeFinNum TeamHarmonyDelta;
        public TT.RelativeFinNum RobustnessLikelihoodDelta;
        /// <summary>
        /// A plain int read with int.Parse. Neither GenerateState nor GetAlteredDimensions includes
        /// it.
        /// </summary>
        public int ElapsedTimeSpecialContributionDelta;

        /// <summary>
        /// Returns the description for the current language. Example: a current language "XX" on
        /// card "PRESS" returns "Descriptions_MISSING_XX_PRESS".
        /// </summary>
        public string Description()
        {
            if (Descriptions.ContainsKey(I18n.CurrentLanguage))
            {
                return Descriptions[I18n.CurrentLanguage];
            }
            else
            {
                return "Descriptions_MISSING_" + I18n.CurrentLanguage + "_" + Type;
            }
        }

        /// <summary>
        /// Same lookup as Description() against Explanations, with an "Explanations_MISSING_"
        /// fallback.
        /// </summary>
        public string Explanation()
        {
            if (Explanations.ContainsKey(I18n.CurrentLanguage))
            {
                return Explanations[I18n.CurrentLanguage];
            }
            else
            {
                return "Explanations_MISSING_" + I18n.CurrentLanguage + "_" + Type;
            }
        }

        /// <summary>
        /// With checkColour true the returned text always contains the "(C)" marker that
        /// FillUpSuccessDescription splits on. Text lacking it gets "(C)..." appended, so "Great
        /// save" becomes "Great save(C)...". The missing-language fallback already ends with the
        /// marker.
        /// </summary>
        public string SuccessDescription(bool checkColour = true)
        {
            if (SuccessDescriptions.ContainsKey(I18n.CurrentLanguage))
            {
                string res = SuccessDescriptions[I18n.CurrentLanguage];
                if (checkColour && res.IndexOf("(C)") < 0)
                {
                    res = res + "(C)...";
                    // Logged on every call, not once per card. FillUpSuccessDescription calls this
                    // accessor up to three times.
                    Delogger.Log("Missing commentator part", I18n.CurrentLanguage + "_" + Type);
                }
                return res;
            }
            else
            {
                return "SuccessDescription_MISSING_" + I18n.CurrentLanguage + "_" + Type + "(C)...";
            }
        }

        /// <summary>
        /// Mirrors SuccessDescription over FailureDescriptions, with the same marker rule and
        /// logging.
        /// </summary>
        public string FailureDescription(bool checkColour = true)
        {
            if (FailureDescriptions.ContainsKey(I18n.CurrentLanguage))
            {
                string res = FailureDescriptions[I18n.CurrentLanguage];
                if (checkColour && res.IndexOf("(C)") < 0)
                {
                    res = res + "(C)...";
                    Delogger.Log("Missing commentator part", I18n.CurrentLanguage + "_" + Type);
                }
                return res;
            }
            else
            {
                return "FailureDescriptions_MISSING_" + I18n.CurrentLanguage + "_" + Type + "(C)...";
            }
        }
        /// <summary>
        /// Each parsed line must have at least 55 columns in the fixed order read below (index 0 is
        /// Type, 17 is Category, 54 is ElapsedTime). A shorter line throws an out-of-range
        /// exception. Cards are registered in sheet order, and modifier rows attach to whichever
        /// card was registered last.
        /// </summary>
        public static void FillUpCards(string csv)
        {
            List<List<string>> parsedCSV = TT.ParseCSV(csv);

            CardType lastLoadedCardType = null;

            foreach (List<string> line in parsedCSV)
            {
                // Column cursor. Each ++c reads the next column, so inserting or removing a sheet
                // column shifts every field after it.
                int c = 0;

                string val_Type = line[c];
                string val_Description_EN = line[++c];
                string val_Description_IT = line[++c];
                string val_Description_FR = line[++c];
                string val_Description_ES = line[++c];
                string val_Description_DE = line[++c];
                string val_Description_RU = line[++c];
                string val_Description_CH = line[++c];
                string val_Description_PT = line[++c];
                string val_Explanation_EN = line[++c];
                string val_Explanation_IT = line[++c];
                string val_Explanation_FR = line[++c];
                string val_Explanation_ES = line[++c];
                string val_Explanation_DE = line[++c];
                string val_Explanation_RU = line[++c];
                string val_Explanation_CH = line[++c];
                string val_Explanation_PT = line[++c];
                string val_Category = line[++c];
                string val_SuccessDescription_EN = line[++c];
                string val_SuccessDescription_IT = line[++c];
                string val_SuccessDescription_FR = line[++c];
                string val_SuccessDescription_ES = line[++c];
                string val_SuccessDescription_DE = line[++c];
                string val_SuccessDescription_RU = line[++c];
                string val_SuccessDescription_CH = line[++c];
                string val_SuccessDescription_PT = line[++c];
                string val_FailureDescription_EN = line[++c];
                string val_FailureDescription_IT = line[++c];
                string val_FailureDescription_FR = line[++c];
                string val_FailureDescription_ES = line[++c];
                string val_FailureDescription_DE = line[++c];
                string val_FailureDescription_RU = line[++c];
                string val_FailureDescription_CH = line[++c];
                string val_FailureDescription_PT = line[++c];
                string val_Difficulty = line[++c];
                string val_IncompatibleWithCards = line[++c];
                string val_SpecialEpisodeEffectIfFails = line[++c];
                string val_SpecialEpisodeEffectIfSucceeds = line[++c];
                string val_BonusToDominanceForTeamIfSucceed = line[++c];
                string val_PassingSkill_delta = line[++c];
                string val_AthleticCondition_delta = line[++c];
                string val_KarmaLevel_delta = line[++c];
                string val_ChaosLevel_delta = line[++c];
                string val_TechnicalSkill_delta = line[++c];
                string val_TacticalSkill_delta = line[++c];
                string val_Stamina_delta = line[++c];
                string val_Aerial_delta = line[++c];
                string val_Attack_delta = line[++c];
                string val_Midfield_delta = line[++c];
                string val_Defense_delta = line[++c];
                string val_Goalkeeping_delta = line[++c];
                string val_FreeKickPenalty_delta = line[++c];
                string val_TeamHarmony_delta = line[++c];
                string val_Robustness_Likelihood_delta = line[++c];
                string val_ElapsedTime_Delta = line[++c];

                // Rows with a blank Type or Category are skipped entirely and do not change
                // lastLoadedCardType. A modifier row after a blank line still attaches to the card
                // before the blank line.
                if (!TT.IsNullOrWhitespace(val_Type.Trim()) &&
                    !TT.IsNullOrWhitespace(val_Category.Trim())
                )
                {

                    // Collections and states are created up front. This means accessors,
                    // SetDesc-style helpers and later modifier rows always find objects, even when
                    // the related cells are blank.
                    CardType row = new CardType
                    {
                        Type = val_Type,
                        IncompatibleWithCards = new List<string>(),
                        Requires = new TeamMatchState(),
                        AmplifiedBy = new TeamMatchState(),
                        Descriptions = new Dictionary<string, string>(),
                        Explanations = new Dictionary<string, string>(),
                        SuccessDescriptions = new Dictionary<string, string>(),
                        FailureDescriptions = new Dictionary<string, string>()
                    };
                    // Case-insensitive prefix test: "formation_442" and "FORMATION_433" both set
                    // IsFormation.
                    row.IsFormation = val_Type.ToUpper().StartsWith("FORMATION");
                    // int.Parse throws FormatException on a non-numeric cell. The value is not
                    // range-checked, so "7" yields an enum value that matches no named category
                    // and no GetAllCardsOfCategory query.
                    row.Category = (CardCategory)int.Parse(val_Category);

                    // SetDesc and SetExpl receive the type name to build a per-card placeholder.
                    // SetSucc and SetFail do not, so they leave missing languages absent.
                    SetDesc(val_Description_EN, "EN", row, val_Type);
                    SetDesc(val_Description_IT, "IT", row, val_Type);
                    SetDesc(val_Description_FR, "FR", row, val_Type);
                    SetDesc(val_Description_ES, "ES", row, val_Type);
                    SetDesc(val_Description_DE, "DE", row, val_Type);
                    SetDesc(val_Description_RU, "RU", row, val_Type);
                    SetDesc(val_Description_CH, "CH", row, val_Type);
                    SetDesc(val_Description_PT, "PT", row, val_Type);
                    SetExpl(val_Explanation_EN, "EN", row, val_Type);
                    SetExpl(val_Explanation_IT, "IT", row, val_Type);
                    SetExpl(val_Explanation_FR, "FR", row, val_Type);
                    SetExpl(val_Explanation_ES, "ES", row, val_Type);
                    SetExpl(val_Explanation_DE, "DE", row, val_Type);
                    SetExpl(val_Explanation_RU, "RU", row, val_Type);
                    SetExpl(val_Explanation_CH, "CH", row, val_Type);
                    SetExpl(val_Explanation_PT, "PT", row, val_Type);
                    SetSucc(val_SuccessDescription_EN, "EN", row);
                    SetSucc(val_SuccessDescription_IT, "IT", row);
                    SetSucc(val_SuccessDescription_FR, "FR", row);
                    SetSucc(val_SuccessDescription_ES, "ES", row);
                    SetSucc(val_SuccessDescription_DE, "DE", row);
                    SetSucc(val_SuccessDescription_RU, "RU", row);
                    SetSucc(val_SuccessDescription_CH, "CH", row);
                    SetSucc(val_SuccessDescription_PT, "PT", row);
                    SetFail(val_FailureDescription_EN, "EN", row);
                    SetFail(val_FailureDescription_IT, "IT", row);
                    SetFail(val_FailureDescription_FR, "FR", row);
                    SetFail(val_FailureDescription_ES, "ES", row);
                    SetFail(val_FailureDescription_DE, "DE", row);
                    SetFail(val_FailureDescription_RU, "RU", row);
                    SetFail(val_FailureDescription_CH, "CH", row);
                    SetFail(val_FailureDescription_PT, "PT", row);

                    // The blank test uses the trimmed text but parses the raw cell. int.Parse's
                    // default style accepts surrounding whitespace.
                    if (!String.IsNullOrEmpty(val_Difficulty.Trim()))
                    {
                        row.Difficulty = (FinNum)int.Parse(val_Difficulty);
                    }

                    if (!String.IsNullOrEmpty(val_IncompatibleWithCards.Trim()))
                    {
                        row.IncompatibleWithCards = val_IncompatibleWithCards.Split(',').ToList();
                    }

                    // Copied as-is, including empty or whitespace-only cells.
                    row.SpecialEpisodeEffectsIfFails = val_SpecialEpisodeEffectIfFails;
                    row.SpecialEpisodeEffectsIfSucceeds = val_SpecialEpisodeEffectIfSucceeds;

                    // Each optional numeric cell below follows the same pattern: skip when blank,
                    // otherwise convert through TT.GetFromSheet.
                    if (!String.IsNullOrEmpty(val_BonusToDominanceForTeamIfSucceed.Trim()))
                    {
                        row.DominanceBonusIfSucceeds = TT.GetFromSheet(val_BonusToDominanceForTeamIfSucceed);
                    }

                    if (!String.IsNullOrEmpty(val_PassingSkill_delta.Trim()))
                    {
                        row.PassingSkillDelta = TT.GetFromSheet(val_PassingSkill_delta);
                    }
                    if (!String.IsNullOrEmpty(val_PassingSkill_delta.Trim()))
                    {
                        row.PassingSkillDelta = TT.GetFromSheet(val_PassingSkill_delta);
                    }

                    if (!String.IsNullOrEmpty(val_AthleticCondition_delta.Trim()))
                    {
                        row.AthleticConditionDelta = TT.GetFromSheet(val_AthleticCondition_delta);
                    }
                    if (!String.IsNullOrEmpty(val_KarmaLevel_delta.Trim()))
                    {
                        row.KarmaLevelDelta = TT.GetFromSheet(val_KarmaLevel_delta);
                    }
                    if (!String.IsNullOrEmpty(val_ChaosLevel_delta.Trim()))
                    {
                        row.ChaosLevelDelta = TT.GetFromSheet(val_ChaosLevel_delta);
                    }

                    if (!String.IsNullOrEmpty(val_TechnicalSkill_delta.Trim()))
                    {
                        row.TechnicalSkillDelta = TT.GetFromSheet(val_TechnicalSkill_delta);
                    }
                    if (!String.IsNullOrEmpty(val_TacticalSkill_delta.Trim()))
                    {
                        row.TacticalSkillDelta = TT.GetFromSheet(val_TacticalSkill_delta);
                    }
                    if (!String.IsNullOrEmpty(val_Stamina_delta.Trim()))
                    {
                        row.StaminaDelta = TT.GetFromSheet(val_Stamina_delta);
                    }
                    if (!String.IsNullOrEmpty(val_Aerial_delta.Trim()))
                    {
                        row.AerialDelta = TT.GetFromSheet(val_Aerial_delta);
                    }
                    if (!String.IsNullOrEmpty(val_Attack_delta.Trim()))
                    {
                        row.AttackDelta = TT.GetFromSheet(val_Attack_delta);
                    }
                    if (!String.IsNullOrEmpty(val_Midfield_delta.Trim()))
                    {
                        row.MidfieldDelta = TT.GetFromSheet(val_Midfield_delta);
                    }
                    if (!String.IsNullOrEmpty(val_Defense_delta.Trim()))
                    {
                        row.DefenseDelta = TT.GetFromSheet(val_Defense_delta);
                    }
                    if (!String.IsNullOrEmpty(val_Goalkeeping_delta.Trim()))
                    {
                        row.GoalkeepingDelta = TT.GetFromSheet(val_Goalkeeping_delta);
                    }
                    if (!String.IsNullOrEmpty(val_FreeKickPenalty_delta.Trim()))
                    {
                        row.FreeKickPenaltyDelta = TT.GetFromSheet(val_FreeKickPenalty_delta);
                    }
                    if (!String.IsNullOrEmpty(val_TeamHarmony_delta.Trim()))
                    {
                        row.TeamHarmonyDelta = TT.GetFromSheet(val_TeamHarmony_delta);
                    }
                    if (!String.IsNullOrEmpty(val_Robustness_Likelihood_delta.Trim()))
                    {
                        row.RobustnessLikelihoodDelta = TT.GetFromSheet(val_Robustness_Likelihood_delta);
                    }
                    if (!String.IsNullOrEmpty(val_ElapsedTime_Delta.Trim()))
                    {
                        row.ElapsedTimeSpecialContributionDelta = int.Parse(val_ElapsedTime_Delta);
                    }

                    // A modifier row is attached by position, not by name. "X_REQUIRES" placed
                    // after card "Y" sets Y.Requires. Because modifier rows never become
                    // lastLoadedCardType, rows "PRESS", "PRESS_REQUIRES" and "PRESS_AMPLIFIED"
                    // give PRESS both states.
                    if (row.Type.EndsWith("_REQUIRES"))
                    {
                        lastLoadedCardType.Requires = row.GenerateState();
                    }
                    else if (row.Type.EndsWith("_AMPLIFIED"))
                    {
                        lastLoadedCardType.AmplifiedBy = row.GenerateState();
                    }
                    else
                    {
                        // Only ordinary cards enter the registry and become the target for
                        // following modifier rows.
                        CardTypes[val_Type] = row;
                        lastLoadedCardType = row;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the trimmed text only when it is non-empty after trimming, so a language key
        /// stays absent for blank cells.
        /// </summary>
        private static void SetSucc(string success, string lang, CardType t)
        {
            if (!string.IsNullOrEmpty(success.Trim()))
            {
                t.SuccessDescriptions[lang] = success.Trim();
            }
        }

        /// <summary>
        /// Same rule as SetSucc, writing to FailureDescriptions.
        /// </summary>
        private static void SetFail(string fail, string lang, CardType t)
        {
            if (!string.IsNullOrEmpty(fail.Trim()))
            {
                t.FailureDescriptions[lang] = fail.Trim();
            }
        }

        /// <summary>
        /// Always writes the language key, either the trimmed text or
        /// "MISSING_&lt;lang&gt;_&lt;name&gt;". Example: a blank IT cell on "PRESS" stores
        /// "MISSING_IT_PRESS".
        /// </summary>
        private static void SetDesc(string description, string lang, CardType t, string name)
        {
            if (!TT.IsNullOrWhitespace(description.Trim()))
            {
                t.Descriptions[lang] = description.Trim();
            }
            else
            {
                t.Descriptions[lang] = "MISSING_" + lang + "_" + name;
            }
        }

        /// <summary>
        /// Same rule as SetDesc, writing to Explanations.
        /// </summary>
        private static void SetExpl(string expl, string lang, CardType t, string name)
        {
            if (!TT.IsNullOrWhitespace(expl.Trim()))
            {
                t.Explanations[lang] = expl.Trim();
            }
            else
            {
                t.Explanations[lang] = "MISSING_" + lang + "_" + name;
            }
        }

        /// <summary>
        /// Converts this row's deltas into a TeamMatchState for Requires or AmplifiedBy. Passing,
        /// technical, tactical, stamina, aerial and the four positional values are cast to FinNum.
        /// Athletic condition, karma and chaos are cast to int. Dominance, free-kick, harmony,
        /// robustness and elapsed-time values are not carried over.
        /// </summary>
        private TeamMatchState GenerateState()
        {
            return new TeamMatchState
            {
                PassingSkill = (FinNum)this.PassingSkillDelta,
                AthleticCondition = (int)this.AthleticConditionDelta,
                Karma = (int)this.KarmaLevelDelta,
                Chaos = (int)this.ChaosLevelDelta,
                TechnicalSkill = (FinNum)this.TechnicalSkillDelta,
                TacticalSkill = (FinNum)this.TacticalSkillDelta,
                Stamina = (FinNum)this.StaminaDelta,
                Aerial = (FinNum)this.AerialDelta,
                Attack = (FinNum)this.AttackDelta,
                Midfield = (FinNum)this.MidfieldDelta,
                Defense = (FinNum)this.DefenseDelta,
                Goalkeeping = (FinNum)this.GoalkeepingDelta
            };
        }

        /// <summary>
        /// Builds a map from delta field name to value, containing only deltas whose int cast is
        /// non-zero. A card whose only non-zero delta is AttackDelta returns one entry keyed
        /// "AttackDelta". A card with no deltas returns an empty map.
        /// ElapsedTimeSpecialContributionDelta is never included.
        /// </summary>
        public Dictionary<string, RelativeFinNum> GetAlteredDimensions()
        {
            Dictionary<string, RelativeFinNum> byDimensionName = new Dictionary<string, RelativeFinNum>();
            if ((int)this.DominanceBonusIfSucceeds != 0)
            {
                byDimensionName["DominanceBonusIfSucceeds"] = this.DominanceBonusIfSucceeds;
            }
            if ((int)this.PassingSkillDelta != 0)
            {
                byDimensionName["PassingSkillDelta"] = this.PassingSkillDelta;
            }
            if ((int)this.AthleticConditionDelta != 0)
            {
                byDimensionName["AthleticConditionDelta"] = this.AthleticConditionDelta;
            }
            if ((int)this.KarmaLevelDelta != 0)
            {
                byDimensionName["KarmaLevelDelta"] = this.KarmaLevelDelta;
            }
            if ((int)this.ChaosLevelDelta != 0)
            {
                byDimensionName["ChaosLevelDelta"] = this.ChaosLevelDelta;
            }
            if ((int)this.TechnicalSkillDelta != 0)
            {
                byDimensionName["TechnicalSkillDelta"] = this.TechnicalSkillDelta;
            }
            if ((int)this.TacticalSkillDelta != 0)
            {
                byDimensionName["TacticalSkillDelta"] = this.TacticalSkillDelta;
            }
            if ((int)this.StaminaDelta != 0)
            {
                byDimensionName["StaminaDelta"] = this.StaminaDelta;
            }
            if ((int)this.AerialDelta != 0)
            {
                byDimensionName["AerialDelta"] = this.AerialDelta;
            }
            if ((int)this.AttackDelta != 0)
            {
                byDimensionName["AttackDelta"] = this.AttackDelta;
            }
            if ((int)this.MidfieldDelta != 0)
            {
                byDimensionName["MidfieldDelta"] = this.MidfieldDelta;
            }
            if ((int)this.DefenseDelta != 0)
            {
                byDimensionName["DefenseDelta"] = this.DefenseDelta;
            }
            if ((int)this.GoalkeepingDelta != 0)
            {
                byDimensionName["GoalkeepingDelta"] = this.GoalkeepingDelta;
            }
            if ((int)this.FreeKickPenaltyDelta != 0)
            {
                byDimensionName["FreeKickPenaltyDelta"] = this.FreeKickPenaltyDelta;
            }
            if ((int)this.TeamHarmonyDelta != 0)
            {
                byDimensionName["TeamHarmonyDelta"] = this.TeamHarmonyDelta;
            }
            if ((int)this.RobustnessLikelihoodDelta != 0)
            {
                byDimensionName["RobustnessLikelihoodDelta"] = this.RobustnessLikelihoodDelta;
            }
            return byDimensionName;
        }


        public int ComputeOverallScore()
        {
            return 0;
        }


        public float ComputeStateCompatibility(TeamMatchState persistedMatchState, List<CardType> deck)
        {
            return 0f;
        }

        /// <summary>
        /// Builds a MatchEventType named after the card, with fixed intensity Three, a 1.5-minute
        /// duration and BreaksUpAction set. It must be called before FillUpSuccessDescription or
        /// FillUpFailureDescription, which add to the Descriptions list created here.
        /// </summary>
        public MatchEventType GenerateEventType()
        {
            MatchEventType met = new MatchEventType
            {
                Name = Type,
                Intensity = TT.FinNum.Three,
                DurationInMinutes = 1.5f,
                BreaksUpAction = true
            };

            // Set after the initializer so it copies the duration just assigned, giving ExtraTime
            // 1.5.
            met.ExtraTime = met.DurationInMinutes;

            // Starts empty. Each FillUp call appends one entry.
            met.Descriptions = new List<MatchEventDescription>();

            return met;
        }


        /// <summary>
        /// Appends one MatchEventDescription for the current language only. Text before the first
        /// "(C)" becomes the main line and text after it the commentator line, both trimmed.
        /// "BALL_CONTROLLER_TEAM" is replaced with TheMatch.I.RS.Calc.CommentaryName read at call
        /// time. Example: "BALL_CONTROLLER_TEAM scores (C) What a goal" gives main "&lt;name&gt;
        /// scores" and commentator "What a goal".
        /// </summary>
        public void FillUpSuccessDescription(MatchEventType met)
        {
            MatchEventDescription med = new MatchEventDescription();

            met.Descriptions.Add(med);

            int colour = this.SuccessDescription(true).IndexOf("(C)");

            string main, commentator;

            if (colour > -1)
            {
                main = this.SuccessDescription(true).Substring(0, colour).Trim();
                // Skips the three marker characters. When the marker was appended by
                // SuccessDescription, the commentator line is "...".
                commentator = this.SuccessDescription(true).Substring(colour + "(C)".Length).Trim();

                main = main.Replace("BALL_CONTROLLER_TEAM", TheMatch.I.RS.Calc.CommentaryName);
                commentator = commentator.Replace("BALL_CONTROLLER_TEAM", TheMatch.I.RS.Calc.CommentaryName);

                med.AddDescription(I18n.CurrentLanguage, main, commentator);
            }
            else
            {

                // Reached only when the text has no marker. The whole text becomes the main line
                // and the commentator part is passed as null.
                main = this.SuccessDescription(true);
                main = main.Replace("BALL_CONTROLLER_TEAM", TheMatch.I.RS.Calc.CommentaryName);

                med.AddDescription(I18n.CurrentLanguage, main, null);
            }
        }

        /// <summary>
        /// Mirrors FillUpSuccessDescription using FailureDescription. It adds its own new entry
        /// rather than reusing one added by the success variant.
        /// </summary>
        public void FillUpFailureDescription(MatchEventType met)
        {
            MatchEventDescription med = new MatchEventDescription();

            met.Descriptions.Add(med);

            int colour = this.FailureDescription(true).IndexOf("(C)");

            string main, commentator;

            if (colour > -1)
            {
                main = this.FailureDescription(true).Substring(0, colour).Trim();
                // As in the success path, an appended marker leaves "..." as the commentator line.
                commentator = this.FailureDescription(true).Substring(colour + "(C)".Length).Trim();

                main = main.Replace("BALL_CONTROLLER_TEAM", TheMatch.I.RS.Calc.CommentaryName);
                commentator = commentator.Replace("BALL_CONTROLLER_TEAM", TheMatch.I.RS.Calc.CommentaryName);

                med.AddDescription(I18n.CurrentLanguage, main, commentator);
            }
            else
            {

                main = this.FailureDescription(true);
                main = main.Replace("BALL_CONTROLLER_TEAM", TheMatch.I.RS.Calc.CommentaryName);

                med.AddDescription(I18n.CurrentLanguage, main, null);
            }
        }

        /// <summary>
        /// Both sprite sources are looked up by the card's Type. TRAINING cards use
        /// TheMatch.I.EventsConfig and every other category uses FVManager.I().CardImages.
        /// </summary>
        public Sprite Image()
        {
            if (this.Category == CardCategory.TRAINING)
            {
                return TheMatch.I.EventsConfig.GetSpriteForTrainingCard(this.Type);
            }
            else
            {
                return FVManager.I().CardImages.GetSpriteForCard(this.Type);
            }
        }
        /// <summary>
        /// TRAINING cards return the same sprite as Image(), since only non-training cards have a
        /// separate thumbnail lookup.
        /// </summary>
        public Sprite Thumb()
        {
            if (this.Category == CardCategory.TRAINING)
            {
                return TheMatch.I.EventsConfig.GetSpriteForTrainingCard(this.Type);
            }
            else
            {
                return FVManager.I().CardImages.GetThumbForCard(this.Type);
            }
        }

        /// <summary>
        /// Scans the whole registry and returns a new list each call, in the dictionary's
        /// enumeration order. Returns an empty list when no card has the category.
        /// </summary>
        public static List<CardType> GetAllCardsOfCategory(CardCategory category)
        {
            List<CardType> all = new List<CardType>();
            foreach (CardType ct in CardType.CardTypes.Values)
            {
                if (ct.Category == category)
                {
                    all.Add(ct);
                }
            }
            return all;
        }

        /// <summary>
        /// Collects the type names of every card in the category and lets
        /// cardsGained.GetMostFresh(ids, true) choose one, then looks that name up in the registry.
        /// The chosen id must be a registry key. Any other id throws KeyNotFoundException, and a
        /// null id throws ArgumentNullException.
        /// </summary>
        public static CardType GetCardByCategory(CardType.CardCategory optionCardUnlockedCategory, Memory cardsGained)
        {
            List<String> ids = new List<String>();
            foreach (CardType ct in CardType.CardTypes.Values)
            {
                if (ct.Category == optionCardUnlockedCategory)
                {
                    ids.Add(ct.Type);
                }
            }
            String cardId = cardsGained.GetMostFresh(ids, true);
            return CardTypes[cardId];
        }
    }

}
