using System;
using System.Collections.Generic;
using System.Linq;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FootballDrama.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The match screens of "MatchReport": each manager on its object, and the parts its code looks for by tag, by name or in a list,
        /// and the templates it copies (cards, trainings, deck rows). Single references the engine makes by itself are left out.
        /// </summary>
        static IEnumerable<Thing> MatchParts()
        {
            Type[] image = T(typeof(Image));
            Type[] text = T(typeof(TextMeshProUGUI));
            Type[] group = T(typeof(CanvasGroup));
            Type[] fx = T(typeof(ParticleSystem));
            string[] none = new string[0];
            return new[]
            {
                O("TheMatch", T(typeof(TheMatch))),
                O("MatchStatsManager", T(typeof(MatchStatsManager))),
                O("TrainingManager", T(typeof(TrainingManager))),
                O("TrainingManager/TrainingTypePrefab", T(typeof(RectTransform), typeof(Image))),
                O("TrainingManager/TrainingTypePrefab/Description", text),
                O("TrainingManager/TrainingTypePrefab/Picture", image, "tag=CardImage"),
                O("TrainingManager/TrainingTypePrefab/Background", image, "tag=BackgroundImage"),
                O("TrainingManager/TrainingTypePrefab/DoThis", T(typeof(Button), typeof(Image))),
                O("TrainingManager/TrainingTypePrefab/DoThis/Label", text),
                O("SingleMatchIntro", T(typeof(SingleMatchIntro)), "CardImages=" + All("SingleMatchIntro/Screen/Row", 5, "/Picture"),
                    "CardLabels=" + All("SingleMatchIntro/Screen/Row", 5, "/Label"), "CardsRows=" + All("SingleMatchIntro/Screen/Row", 5)),
                O("SingleMatchIntro/Screen", T(), "inactive"),
                O("SingleMatchIntro/Screen/SingleMatchPanel", group),
                O("MatchUIManager", T(typeof(MatchUIManager), typeof(MatchUIButtonsManager)), "CalcCards=" + All("MatchUIManager/CoachCard", 5)),
                O("MatchUIManager/Control", T(typeof(Button), typeof(Image))),
                O("MatchUIManager/Risk", T(typeof(Button), typeof(Image))),
                O("MatchUIManager/Special", T(typeof(Button), typeof(Image))),
                O("MatchUIManager/CalcBadgeHasControl", image),
                O("MatchUIManager/CalcBadgeHasControl/Sparks", fx),
                O("MatchUIManager/OpponentBadgeHasControl", image),
                O("MatchUIManager/OpponentBadgeHasControl/Sparks", fx),
                O("MatchUIManager/MainCommenterImage", T(typeof(SpriteRenderer), typeof(WhackCommentators)), "IsMain=true"),
                O("MatchUIManager/MainCommenterImage/Whack", T(typeof(SpriteRenderer)), "tag=" + TT.FirstImage),
                O("MatchUIManager/MainCommenterImage/Stars", fx, "inactive"),
                O("MatchUIManager/ColourCommenterImage", T(typeof(SpriteRenderer), typeof(WhackCommentators))),
                O("MatchUIManager/ColourCommenterImage/Whack", T(typeof(SpriteRenderer)), "tag=" + TT.FirstImage),
                O("MatchUIManager/ColourCommenterImage/Stars", fx, "inactive"),
                O("TeamInfoManager", T(typeof(TeamInfoManager))),
                O("TutorialController", T(typeof(TutorialController)), "Panels=" + All("TutorialController/Panel", 3)),
                O("TutorialController/Button", T(typeof(CanvasGroup), typeof(UIButtonDefault), typeof(Image))),
                O("MatchActionDetailManager", T(typeof(MatchActionDetailManager))),
                O("MatchActionDetailManager/Left", T(typeof(RectTransform))),
                O("MatchActionDetailManager/Right", T(typeof(RectTransform))),
                O("MatchActionDetailManager/LeftTeam", T(typeof(UIButtonDefault), typeof(Image))),
                O("MatchActionDetailManager/LeftTeam/Logo", image, "tag=" + TT.FirstImage),
                O("MatchActionDetailManager/RightTeam", T(typeof(UIButtonDefault), typeof(Image))),
                O("MatchActionDetailManager/RightTeam/Logo", image, "tag=" + TT.FirstImage),
                O("PlayCard", T(typeof(PlayCard))),
                O("PlayCard/SpecialCardsContainer", group),
                O("PlayCard/SpecialCardsContainer/UIManager", T(typeof(UICardRoller))),
                O("PlayCard/CardPrefab", T(typeof(RectTransform), typeof(Image))),
                O("PlayCard/CardPrefab/Description", text),
                O("PlayCard/CardPrefab/Picture", image, "tag=CardImage"),
                O("PlayCard/CardPrefab/Background", T(typeof(Image), typeof(UIButtonDefault)), "tag=BackgroundImage"),
                O("PlayCard/CardPrefab/DoThis", T(typeof(Button), typeof(Image)), "tag=" + TT.SecondText),
                O("PlayCard/CardPrefab/DoThis/Label", text),
                O("PlayCard/CardPrefab/Available", image, "tag=" + TT.FirstText),
                O("PlayCard/CardPrefab/Pending", image, "tag=" + TT.FirstImage, "inactive"),
                O("PlayCard/CardPrefab/Succeeded", image, "tag=" + TT.SecondImage, "inactive"),
                O("PlayCard/CardPrefab/Failed", image, "tag=" + TT.ThirdImage, "inactive"),
                O("PlayCard/CardPrefab/Explain", T(typeof(CanvasGroup), typeof(EventTrigger)), "tag=" + TT.FourthImage),
                O("PlayCard/CardPrefab/Explain/ExplainTitle", text),
                O("PlayCard/CardPrefab/Explain/Explanation", text),
                O("PlayCard/CardPrefab/Explain/DimensionsTitle", text),
                O("PlayCard/CardPrefab/Explain/ExplainRow", T()),
                O("PlayCardEffect", T(typeof(PlayCardEffect)), "PlayedEffectRows=" + All("PlayCardEffect/Row", 6), "PlayedEffectImages=" + All("PlayCardEffect/Effect", 6)),
                O("MatchDeckBuilder", T(typeof(MatchDeckBuilder)), "ExplainSymbols=" + All("MatchDeckBuilder/Symbol", 6), "CardRows=" + All("MatchDeckBuilder/Picked", 5)),
                O("MatchDeckBuilder/Explain", group),
                O("MatchDeckBuilder/Explain/SmallCard", image, "tag=" + TT.FirstImage),
                O("MatchDeckBuilder/DeckBuilderRowPrefab", T(typeof(RectTransform))),
                O("MatchDeckBuilder/DeckBuilderCardPrefab", T(typeof(RectTransform), typeof(Image), typeof(Button))),
                O("MatchDeckBuilder/DeckBuilderCardPrefab/Description", text),
                O("MatchDeckBuilder/DeckBuilderCardPrefab/Picture", image, "tag=CardImage"),
                O("MatchDeckBuilder/DeckBuilderCardPrefab/Explain", T(typeof(Image), typeof(UIButtonDefault)), "tag=" + TT.SecondImage),
                O("MatchDeckBuilder/DeckBuilderCardPrefab/Selected", image, "tag=Specific/CardSelected", "inactive"),
                O("MatchDeckBuilder/Cancel", T(typeof(Button), typeof(Image))),
                O("MatchDeckBuilder/Cancel/Label", text),
                O("MatchDeckBuilder/Play", T(typeof(Button), typeof(Image))),
                O("MatchDeckBuilder/Play/Label", text),
                O("CardHintManager", T(typeof(CardHintManager))),
                O("MatchMessageWriter", T(typeof(MatchMessageWriter), typeof(VoidTapCollector)), "SpeedUpFactor=3"),
                O("MatchMessageWriter/MainCommenter", T(typeof(SpriteRenderer), typeof(Animator))),
                O("MatchMessageWriter/ColorCommenter", T(typeof(SpriteRenderer), typeof(Animator))),
                O("KarmaKaosWalkManager", T(typeof(KarmaKaosWalkManager))),
                O("WonCardManager", T(typeof(WonCardManager)), "ExplainSymbols=" + All("WonCardManager/Symbol", 6)),
                O("CardImageZoomer", T(typeof(CardImageZoomer)), "ExplainSymbols=" + All("CardImageZoomer/Symbol", 6)),
                O("MatchSceneTester", T(typeof(MatchSceneTester))),
                O("PitchManager/SouthStandChoir", T(typeof(TextMeshPro)), "inactive"),
                O("PitchManager/SouthStandChoir/Banner", T(typeof(SpriteRenderer)), "tag=" + TT.SecondImage),
                O("PitchManager/SouthStandChoir/Fireworks", fx),
                O("PitchManager/NorthStandChoir", T(typeof(TextMeshPro)), "inactive"),
                O("PitchManager/NorthStandChoir/Banner", T(typeof(SpriteRenderer)), "tag=" + TT.SecondImage),
                O("PitchManager/NorthStandChoir/Fireworks", fx),
                O("PitchManager/HomePowerBadge", T(), "inactive"),
                O("PitchManager/HomePowerBadge/Inside", T(typeof(SpriteRenderer)), "tag=" + TT.FifthImage),
                O("PitchManager/VisitorsPowerBadge", T(), "inactive"),
                O("PitchManager/VisitorsPowerBadge/Inside", T(typeof(SpriteRenderer)), "tag=" + TT.FifthImage),
            }
            .Concat(Many("SingleMatchIntro/Screen/Row", 5, group, none, O("Picture", image), O("Label", text)))
            .Concat(Many("MatchUIManager/CoachCard", 5, image, none))
            .Concat(Many("TutorialController/Panel", 3, group, none, O("Fill", image)))
            .Concat(Enumerable.Range(1, 3).Select(i => O("TutorialController/Panel " + i + "/Text", text, "text=TUT_PANEL_" + i)))
            .Concat(new[] { O("TutorialController/Panel 1/HomeText", text, "text=TUT_HOME"), O("TutorialController/Panel 1/AwayText", text, "text=TUT_AWAY") })
            .Concat(Many("MatchActionDetailManager/Left/Row", 8, image, new[] { "tag=" + TT.FirstImage }, Bars()))
            .Concat(Many("MatchActionDetailManager/Right/Row", 8, image, new[] { "tag=" + TT.FirstImage }, Bars()))
            .Concat(Many("PlayCard/CardPrefab/Explain/ExplainRow/Symbol", 6, image, none, O("Icon", image, "tag=" + TT.FifthImage)))
            .Concat(Many("PlayCardEffect/Row", 6, T(typeof(CanvasGroup), typeof(Image)), none,
                O("Label", text, "tag=" + TT.FirstText), O("Value", text, "tag=" + TT.SecondText)))
            .Concat(Many("PlayCardEffect/Effect", 6, T(typeof(RectTransform)), none, O("Symbol", T(typeof(CanvasGroup), typeof(Image)), "tag=" + TT.FirstImage),
                O("Badge", image, "tag=" + TT.SecondImage), O("Sign", image, "tag=" + TT.ThirdImage),
                O("Spinner", T(typeof(CanvasGroup), typeof(Animator)), "tag=" + TT.FourthImage)))
            .Concat(Many("MatchDeckBuilder/Symbol", 6, group, none, O("Icon", image, "tag=" + TT.SecondImage)))
            .Concat(Many("MatchDeckBuilder/Picked", 5, T(typeof(RectTransform)), none, O("Line", group, "tag=CardLayoutLine"),
                O("Line/Description", text), O("Line/Thumb", image, "tag=CardLayoutLineImage")))
            .Concat(Many("WonCardManager/Symbol", 6, group, none, O("Icon", image, "tag=" + TT.SecondImage)))
            .Concat(Many("CardImageZoomer/Symbol", 6, group, none, O("Icon", image, "tag=" + TT.SecondImage)));
        }

        /// <summary>A "why this result" row: the dimension's symbol and the two teams' bars</summary>
        static Thing[] Bars()
        {
            return new[]
            {
                O("Symbol", T(typeof(Image)), "tag=" + TT.SecondImage),
                O("Opponent", T(typeof(Image)), "tag=" + TT.ThirdImage),
                O("Calchester", T(typeof(Image)), "tag=" + TT.FourthImage),
            };
        }
    }
}
