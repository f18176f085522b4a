/*
 * Lists the parts of the match scene and supplies two helpers used with it. MatchParts starts with
 * a literal array grouping the managers' objects, panels, buttons and templates, then appends
 * generated entries: a group of six objects for each PitchState.FieldZone name, and twenty
 * pressure, focus, surprise and flash feedback objects for the Opponent and Calc panels. It also
 * appends numbered rows built through Many, most matching the All lists their managers receive,
 * the tutorial panel texts, and sixteen card feedback rows of three objects each. ZoneConfigs
 * builds the FieldZoneConfig setting from the same enum names. Bars gives the three children each
 * action-detail row holds.
 */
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
        /// The match screens of "MatchReport": each manager on its object, its panels holding their texts (hidden ones start transparent), and
        /// the parts its code looks for by tag, by name or in a list, and the templates it copies (cards, trainings, deck rows).
        /// Single references the engine makes by itself are left out.
        /// </summary>
        static IEnumerable<Thing> MatchParts()
        {
            // Shared by every Image-only entry, including the generated pressure, focus and
            // surprise levels and the symbol icons.
            Type[] image = T(typeof(Image));
            // Text component set for every UI label below; the world-space texts on the pitch use
            // TextMeshPro instead.
            Type[] text = T(typeof(TextMeshProUGUI));
            // A CanvasGroup alone, for panels and groups. It is combined with hidden for those
            // whose alpha starts at zero.
            Type[] group = T(typeof(CanvasGroup));
            // Button before Image, the reverse of the pair in IntroScenes. Many clickable panels
            // below spell out CanvasGroup, Button and Image in full instead of using this array.
            Type[] button = T(typeof(Button), typeof(Image));
            // ParticleSystem alone, used for the sparks, the commentators' stars (which start
            // inactive), the stand fireworks and the action-focus effects.
            Type[] fx = T(typeof(ParticleSystem));
            // SpriteRenderer alone, for world-space pieces: the commentators' Whack overlays, the
            // stand banners, the power badges' insides and every zone child except the zone root
            // itself.
            Type[] sprite = T(typeof(SpriteRenderer));
            // Empty settings for the Many calls whose rows need none. The action-detail rows pass
            // a first-image tag instead.
            string[] none = new string[0];
            // Zero alpha for panels shown later. Some entries pair it with "inactive", such as
            // MatchEndPanel, TeamInfoPanel, MatchActionDetailPanel and KarmaChaosWalk. Others,
            // such as MatchPanel or FeedbackPanel, stay active but transparent.
            const string hidden = "alpha=0";
            // The literal array's O calls and the Concat arguments are evaluated when MatchParts
            // is called, but the Select and SelectMany lambdas run only as the result is
            // enumerated. For each zone name Z, the empty part yields "PitchManager/Zones/Z" with
            // no component types, and the other five yield sprite children such as "Z/BallCenter".
            // Side "Calc" with "FocusLevel" gives ".../CalcPanel/FocusLevelCalc" as an image.
            // "FlashFeedbackPowerLabel" ends in "Label", not "Level", so it gets text. Tutorial
            // paths spell "Panel " plus the number, with a space. Keep each All count equal to its
            // Many count, for example 5 coach cards.
            return new[]
            {
                O("TheMatch", T(typeof(TheMatch))),
                O("MatchSceneTester", T(typeof(MatchSceneTester))),
                O("MatchSceneTester/OpenDebug", T(typeof(Button)), "onClick=MatchSceneTester.OpenCloseDebug"),
                O("MatchSceneTester/DebugPanel", T(typeof(RectTransform)), "inactive"),
                O("MatchSceneTester/DebugPanel/TestText", text),
                O("MatchSceneTester/DebugPanel/ManoeuvreOutcomeState", text),
                O("MatchSceneTester/DebugPanel/TutorialState", text),
                O("MatchSceneTester/DebugPanel/TestPitch", T(typeof(Button)), "onClick=MatchSceneTester.TestPitch"),
                O("MatchSceneTester/DebugPanel/EndHalf", T(typeof(Button)), "onClick=MatchSceneTester.EndHalf"),
                O("MatchSceneTester/DebugPanel/EndGame", T(typeof(Button)), "onClick=MatchSceneTester.EndGame"),
                O("MatchSceneTester/DebugPanel/SetTutorial", T(typeof(Button)), "onClick=MatchSceneTester.SetTutorial"),
                O("MatchSceneTester/DebugPanel/SetAdvanceSuccess", T(typeof(Button)), "onClick=MatchSceneTester.SetAdvanceSuccess"),
                O("MatchSceneTester/DebugPanel/LoadIntro", T(typeof(Button)), "onClick=MatchSceneTester.Load Intro"),
                O("MatchSceneTester/DebugPanel/InitiativeDebugButton", T(typeof(Button)), "onClick=MatchSceneTester.OpenCloseInitiativeDebug"),
                O("MatchSceneTester/InitiativeDebug", group, "inactive"),
                O("MatchSceneTester/InitiativeDebug/AI", text),
                O("MatchSceneTester/InitiativeDebug/Factors", text),
                O("MatchSceneTester/InitiativeDebug/Attack", text),
                O("MatchSceneTester/InitiativeDebug/Defence", text),
                O("MatchSceneTester/InitiativeDebug/Results", text),
                O("PlayedCardFeedback", T(typeof(PlayedCardFeedback))),
                O("PlayedCardFeedback/FeedbackPanel", group, hidden),
                O("PlayedCardFeedback/FeedbackPanel/FeedbackIntro", group, "inactive"),
                O("PlayedCardFeedback/FeedbackPanel/FeedbackEffectsRoot", T(typeof(RectTransform))),

                O("MatchUIManager", T(typeof(MatchUIManager), typeof(MatchUIButtonsManager)), "CalcCards=" + All("MatchUIManager/MatchPanel/CoachCard", 5),
                    "ButtonAvailableBackground=#FFFFFF", "ButtonPressed=#B0B0B0", "ButtonAvailableText=#1E2A38", "ButtonPressedText=#FFFFFF", "ButtonRiskNotAvailable=#E05040", "DeckPanel=@MatchDeckBuilder/DeckPanel"),
                O("MatchUIManager/MatchInfoPanel", group),
                O("MatchUIManager/MatchInfoPanel/InfoTitle", text),
                O("MatchUIManager/MatchInfoPanel/InfoTitleWeek", text),
                O("MatchUIManager/MatchInfoPanel/InfoText", text),
                O("MatchUIManager/MatchInfoPanel/InfoOK", T(typeof(CanvasGroup), typeof(Button), typeof(Image)), "onClick=MatchUIManager.CloseInfo"),
                O("MatchUIManager/MatchInfoPanel/InfoOK/InfoOKText", text),
                O("MatchUIManager/CoverIntro", group, "inactive"),
                O("MatchUIManager/CoverIntro/CoverTitleWeek", text),
                O("MatchUIManager/CoverIntro/AtWeek", text),
                O("MatchUIManager/CoverIntro/CoverCoachState", text),
                O("MatchUIManager/MatchPanel", group, hidden),
                O("MatchUIManager/MatchPanel/TopScore", text),
                O("MatchUIManager/MatchPanel/TopTime", text),
                O("MatchUIManager/MatchPanel/SecondHalfWarning", text),
                O("MatchUIManager/MatchPanel/InfoPitchText", text),
                O("MatchUIManager/MatchPanel/OpponentPanel", group),
                O("MatchUIManager/MatchPanel/OpponentPanel/OpponentTeam", text),
                O("MatchUIManager/MatchPanel/OpponentPanel/OpponentBadge", button, "onClick=TeamInfoManager.OpenOppInfo"),
                O("MatchUIManager/MatchPanel/OpponentPanel/OpponentBadgeHasControl", image),
                O("MatchUIManager/MatchPanel/OpponentPanel/OpponentBadgeHasControl/Sparks", fx),
                O("MatchUIManager/MatchPanel/CalcPanel", group),
                O("MatchUIManager/MatchPanel/CalcPanel/CalcTeam", text),
                O("MatchUIManager/MatchPanel/CalcPanel/CalcBadge", button, "onClick=TeamInfoManager.OpenCalcInfo"),
                O("MatchUIManager/MatchPanel/CalcPanel/KarmaChaosOpen", button, "onClick=KarmaKaosWalkManager.OpenKarmaChaos"),
                O("MatchUIManager/MatchPanel/CalcPanel/CalcBadgeHasControl", image),
                O("MatchUIManager/MatchPanel/CalcPanel/CalcBadgeHasControl/Sparks", fx),
                O("MatchUIManager/MatchPanel/ControlGroup", group),
                O("MatchUIManager/MatchPanel/ControlGroup/Control", button, "onClick=TheMatch.ATeamAction False"),
                O("MatchUIManager/MatchPanel/ControlGroup/Control/ControlText", text),
                O("MatchUIManager/MatchPanel/RiskGroup", group),
                O("MatchUIManager/MatchPanel/RiskGroup/Risk", button, "onClick=TheMatch.ATeamAction True"),
                O("MatchUIManager/MatchPanel/RiskGroup/Risk/RiskText", text),
                O("MatchUIManager/MatchPanel/RiskGroup/RiskTooltip", group, hidden),
                O("MatchUIManager/MatchPanel/RiskGroup/RiskTooltip/RiskTooltipText", text),
                O("MatchUIManager/MatchPanel/SpecialGroup", group),
                O("MatchUIManager/MatchPanel/SpecialGroup/Special", button, "onClick=PlayCard.ShowSpecialCards"),
                O("MatchUIManager/MatchPanel/SpecialGroup/Special/SpecialText", text),
                O("MatchUIManager/MainCommenterImage", T(typeof(SpriteRenderer), typeof(WhackCommentators)), "IsMain=true"),
                O("MatchUIManager/MainCommenterImage/Whack", sprite, "tag=" + TT.FirstImage),
                O("MatchUIManager/MainCommenterImage/Stars", fx, "inactive"),
                O("MatchUIManager/ColourCommenterImage", T(typeof(SpriteRenderer), typeof(WhackCommentators))),
                O("MatchUIManager/ColourCommenterImage/Whack", sprite, "tag=" + TT.FirstImage),
                O("MatchUIManager/ColourCommenterImage/Stars", fx, "inactive"),

                O("MatchStatsManager", T(typeof(MatchStatsManager))),
                O("MatchStatsManager/MatchEndPanel", group, hidden, "inactive"),
                O("MatchStatsManager/MatchEndPanel/Title", text),
                O("MatchStatsManager/MatchEndPanel/Score", text),
                O("MatchStatsManager/MatchEndPanel/Feedback", text),
                O("MatchStatsManager/MatchEndPanel/Stats", group),
                O("MatchStatsManager/MatchEndPanel/Stats/HomeTeamGroup", T()),
                O("MatchStatsManager/MatchEndPanel/Stats/HomeTeamGroup/HomeTeam", image),
                O("MatchStatsManager/MatchEndPanel/Stats/HomeTeamGroup/HomeTeamName", text),
                O("MatchStatsManager/MatchEndPanel/Stats/HomeTeamGroup/HomeTeamStats", text),
                O("MatchStatsManager/MatchEndPanel/Stats/VisitorsTeamGroup", T()),
                O("MatchStatsManager/MatchEndPanel/Stats/VisitorsTeamGroup/VisitorsTeam", image),
                O("MatchStatsManager/MatchEndPanel/Stats/VisitorsTeamGroup/VisitorsTeamName", text),
                O("MatchStatsManager/MatchEndPanel/Stats/VisitorsTeamGroup/VisitorsTeamStats", text),
                O("MatchStatsManager/MatchEndPanel/OK", T(typeof(CanvasGroup), typeof(Button), typeof(Image)), "onClick=MatchStatsManager.Ok"),
                O("MatchStatsManager/MatchEndPanel/OK/OkText", text),
                O("MatchStatsManager/MatchEndPanel/OK/ShareText", text),

                O("TrainingManager", T(typeof(TrainingManager))),
                O("TrainingManager/Templates", T(), "inactive"),
                O("TrainingManager/TrainingPanel", T(typeof(RectTransform)), "inactive"),
                O("TrainingManager/TrainingPanel/Intro", group),
                O("TrainingManager/TrainingPanel/Intro/IntroText", text),
                O("TrainingManager/TrainingPanel/Intro/IntroAthleticCondition", text),
                O("TrainingManager/TrainingPanel/Intro/TrainingIntroOK", button, "onClick=TrainingManager.CloseInfo"),
                O("TrainingManager/TrainingPanel/ChoicesPanel", T(typeof(RectTransform))),
                O("TrainingManager/TrainingPanel/ChoicesPanel/Title", text),
                O("TrainingManager/TrainingPanel/ChoicesPanel/TrainingPanelRoot", T(typeof(UICardRoller))),
                O("TrainingManager/TrainingPanel/ChoicesPanel/TrainingPanelRoot/UIManager", T(typeof(UICardRoller))),
                O("TrainingManager/TrainingPanel/FeedbackPanel", group, hidden),
                O("TrainingManager/TrainingPanel/FeedbackPanel/TrainingDescription", text),
                O("TrainingManager/TrainingPanel/FeedbackPanel/Balloon", group),
                O("TrainingManager/TrainingPanel/FeedbackPanel/Balloon/CoachThought", text),
                O("TrainingManager/TrainingPanel/FeedbackPanel/TrainingOK", button, "onClick=TrainingManager.EndTraining"),
                O("TrainingManager/Templates/TrainingTypePrefab", T(typeof(RectTransform), typeof(Image))),
                O("TrainingManager/Templates/TrainingTypePrefab/Description", text),
                O("TrainingManager/Templates/TrainingTypePrefab/Picture", image, "tag=CardImage"),
                O("TrainingManager/Templates/TrainingTypePrefab/Background", image, "tag=BackgroundImage"),
                O("TrainingManager/Templates/TrainingTypePrefab/DoThis", button),
                O("TrainingManager/Templates/TrainingTypePrefab/DoThis/Label", text),

                O("SingleMatchIntro", T(typeof(SingleMatchIntro)), "CardImages=" + All("SingleMatchIntro/Screen/SingleMatchPanel/Row", 5, "/Picture"),
                    "CardLabels=" + All("SingleMatchIntro/Screen/SingleMatchPanel/Row", 5, "/Label"), "CardsRows=" + All("SingleMatchIntro/Screen/SingleMatchPanel/Row", 5)),
                O("SingleMatchIntro/Screen", T(), "inactive"),
                O("SingleMatchIntro/Screen/SingleMatchPanel", group),
                O("SingleMatchIntro/Screen/SingleMatchPanel/Title", text),
                O("SingleMatchIntro/Screen/SingleMatchPanel/Buttons", group),
                O("SingleMatchIntro/Screen/SingleMatchPanel/Buttons/PlayMatch", button, "onClick=SingleMatchIntro.Play"),
                O("SingleMatchIntro/Screen/SingleMatchPanel/Buttons/PlayMatch/OkButton", text),

                O("TeamInfoManager", T(typeof(TeamInfoManager))),
                O("TeamInfoManager/TeamInfoPanel", T(typeof(CanvasGroup), typeof(Button), typeof(Image)), hidden, "inactive", "onClick=TeamInfoManager.CloseTeamInfo"),
                O("TeamInfoManager/TeamInfoPanel/Stadium", text),
                O("TeamInfoManager/TeamInfoPanel/Team", text),
                O("TeamInfoManager/TeamInfoPanel/Manager", text),
                O("TeamInfoManager/TeamInfoPanel/Info", text),

                O("TutorialController", T(typeof(TutorialController)), "Panels=" + All("TutorialController/Root/Panel", 3)),
                O("TutorialController/LargeCovering", T(typeof(CanvasGroup), typeof(Button), typeof(Image)), "onClick=TutorialController.NextOrClose"),
                O("TutorialController/Root", group),
                O("TutorialController/Root/Title", text),
                O("TutorialController/Root/Button", T(typeof(CanvasGroup), typeof(UIButtonDefault), typeof(Image)), "onClick=TutorialController.NextOrClose"),
                O("TutorialController/Root/Button/ButtonText", text),
                O("TutorialController/LateContainer", group, hidden),
                O("TutorialController/LateContainer/LateContainerContents", group),
                O("TutorialController/LateContainer/LateContainerContents/LateCardsText", text),
                O("TutorialController/LateContainer/LateContainerContents/LateClose", button, "onClick=TutorialController.CloseLateFeedback"),

                O("MatchActionDetailManager", T(typeof(MatchActionDetailManager))),
                O("MatchActionDetailManager/MatchActionDetailButton", T(typeof(CanvasGroup), typeof(Button), typeof(Image)), "inactive", "onClick=MatchActionDetailManager.OpenOrClose"),
                O("MatchActionDetailManager/MatchActionDetailPanel", T(typeof(CanvasGroup), typeof(Button), typeof(Image)), hidden, "inactive", "onClick=MatchActionDetailManager.OpenOrClose"),
                O("MatchActionDetailManager/MatchActionDetailPanel/ReasonWhyTitle", text),
                O("MatchActionDetailManager/MatchActionDetailPanel/ReasonWhy", text),
                O("MatchActionDetailManager/MatchActionDetailPanel/CloseButton", T(typeof(RectTransform), typeof(Button), typeof(Image)), "onClick=MatchActionDetailManager.OpenOrClose"),
                O("MatchActionDetailManager/MatchActionDetailPanel/WhyInfo", button, "onClick=MatchActionDetailManager.OpenOrCloseInfo"),
                O("MatchActionDetailManager/MatchActionDetailPanel/Left", T(typeof(RectTransform))),
                O("MatchActionDetailManager/MatchActionDetailPanel/Right", T(typeof(RectTransform))),
                O("MatchActionDetailManager/MatchActionDetailPanel/LeftTeam", T(typeof(UIButtonDefault), typeof(Image))),
                O("MatchActionDetailManager/MatchActionDetailPanel/LeftTeam/Logo", image, "tag=" + TT.FirstImage),
                O("MatchActionDetailManager/MatchActionDetailPanel/RightTeam", T(typeof(UIButtonDefault), typeof(Image))),
                O("MatchActionDetailManager/MatchActionDetailPanel/RightTeam/Logo", image, "tag=" + TT.FirstImage),
                O("MatchActionDetailManager/MatchActionDetailInfo", group, hidden),
                O("MatchActionDetailManager/MatchActionDetailInfo/InfoTitle", text),
                O("MatchActionDetailManager/MatchActionDetailInfo/Rows", T(typeof(RectTransform))),

                O("PlayCard", T(typeof(PlayCard))),
                O("PlayCard/Templates", T(), "inactive"),
                O("PlayCard/CardsContainer", group, hidden),
                O("PlayCard/CardsContainer/CardsContainerTitle", text),
                O("PlayCard/CardsContainer/CoachCommentText", text),
                O("PlayCard/CardsContainer/SpecialCardsContainer", group),
                O("PlayCard/CardsContainer/SpecialCardsContainer/UIManager", T(typeof(UICardRoller))),
                O("PlayCard/CardsContainer/CloseCards", button, "onClick=PlayCard.CloseSpecialCards"),
                O("PlayCard/CardsContainer/CardsInfo", button, "onClick=PlayCard.OpenOrCloseInfo"),
                O("PlayCard/CardsContainer/DrawnFeedback", group, hidden),
                O("PlayCard/CardsContainer/DrawnFeedback/DrawnFeedbackText", text),
                O("PlayCard/CardsContainer/DrawnFeedback/DrawnSuccessLabel", text),
                O("PlayCard/CardsContainer/DrawnFeedback/DrawnFailureLabel", text),
                O("PlayCard/CardsContainer/DrawnFeedback/DrawnPendingLabel", text),
                O("PlayCard/CardsContainer/DrawnFeedback/DrawnOK", button, "onClick=PlayCard.ConfirmedCardFeedbackRead"),
                O("PlayCard/InfoSymbolPanel", group, hidden),
                O("PlayCard/InfoSymbolPanel/InfoTitle", text),
                O("PlayCard/Templates/CardPrefab", T(typeof(RectTransform), typeof(Image))),
                O("PlayCard/Templates/CardPrefab/Description", text),
                O("PlayCard/Templates/CardPrefab/Picture", image, "tag=CardImage"),
                O("PlayCard/Templates/CardPrefab/Background", T(typeof(Image), typeof(UIButtonDefault)), "tag=BackgroundImage"),
                O("PlayCard/Templates/CardPrefab/Available", image, "tag=" + TT.FirstText),
                O("PlayCard/Templates/CardPrefab/Available/DoThis", button, "tag=" + TT.SecondText),
                O("PlayCard/Templates/CardPrefab/Available/DoThis/Label", text),
                O("PlayCard/Templates/CardPrefab/Pending", image, "tag=" + TT.FirstImage, "inactive"),
                O("PlayCard/Templates/CardPrefab/Succeeded", image, "tag=" + TT.SecondImage, "inactive"),
                O("PlayCard/Templates/CardPrefab/Failed", image, "tag=" + TT.ThirdImage, "inactive"),
                O("PlayCard/Templates/CardPrefab/Explain", T(typeof(CanvasGroup), typeof(EventTrigger)), "tag=" + TT.FourthImage, hidden),
                O("PlayCard/Templates/CardPrefab/Explain/ExplainTitle", text),
                O("PlayCard/Templates/CardPrefab/Explain/Explanation", text),
                O("PlayCard/Templates/CardPrefab/Explain/DimensionsTitle", text),
                O("PlayCard/Templates/CardPrefab/Explain/ExplainRow", T()),

                O("PlayCardEffect", T(typeof(PlayCardEffect)), "PositiveEffect=#7ED07E", "NegativeEffect=#E07060", "PlayedEffectRows=" + All("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot/Row", 6),
                    "PlayedEffectImages=" + All("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot/Effect", 6)),
                O("PlayCardEffect/FeedbackContainer", T(typeof(Canvas)), "inactive"),
                O("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot", group),
                O("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot/CardEffectsTitle", text),
                O("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot/CardEffectsLabel", text),
                O("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot/CloserButton", button, "onClick=PlayCardEffect.CloseFeedbackOnCard"),

                O("MatchDeckBuilder", T(typeof(MatchDeckBuilder)), "ExplainSymbols=" + All("MatchDeckBuilder/DeckPanel/Explain/Symbol", 6),
                    "CardRows=" + All("MatchDeckBuilder/DeckPanel/PickedRows/Picked", 5)),
                O("MatchDeckBuilder/Templates", T(), "inactive"),
                O("MatchDeckBuilder/DeckPanel", T(typeof(RectTransform))),
                O("MatchDeckBuilder/DeckPanel/IntroPanel", group, "inactive"),
                O("MatchDeckBuilder/DeckPanel/IntroPanel/IntroPanelContents", group, hidden),
                O("MatchDeckBuilder/DeckPanel/IntroPanel/IntroPanelContents/IntroText", text),
                O("MatchDeckBuilder/DeckPanel/IntroPanel/IntroPanelContents/IntroTextSub", text),
                O("MatchDeckBuilder/DeckPanel/IntroPanel/IntroPanelContents/IntroCloseButton", button, "onClick=MatchDeckBuilder.CloseInfo"),
                O("MatchDeckBuilder/DeckPanel/PickerPanel", T(typeof(RectTransform)), "inactive"),
                O("MatchDeckBuilder/DeckPanel/PickerPanel/PickerTitle", text),
                O("MatchDeckBuilder/DeckPanel/PickerPanel/PickerCardsAvailable", text),
                O("MatchDeckBuilder/DeckPanel/PickerPanel/PickerOK", button, "onClick=MatchDeckBuilder.DoOfferPlay"),
                O("MatchDeckBuilder/DeckPanel/PickerPanel/PickerOK/PickerButtonOkText", text),
                O("MatchDeckBuilder/DeckPanel/PickerPanel/Viewport", T(typeof(RectTransform))),
                O("MatchDeckBuilder/DeckPanel/PickerPanel/Viewport/DeckRowsContainer", T(typeof(RectTransform))),
                O("MatchDeckBuilder/DeckPanel/Explain", group, hidden),
                O("MatchDeckBuilder/DeckPanel/Explain/SmallCard", image, "tag=" + TT.FirstImage),
                O("MatchDeckBuilder/DeckPanel/Explain/ExplainTitle", text),
                O("MatchDeckBuilder/DeckPanel/Explain/Explanation", text),
                O("MatchDeckBuilder/DeckPanel/Explain/DimensionsTitle", text),
                O("MatchDeckBuilder/DeckPanel/Explain/ExplainClose", button, "onClick=MatchDeckBuilder.CloseExplanation"),
                O("MatchDeckBuilder/DeckPanel/PickedRows", T()),
                O("MatchDeckBuilder/DeckPanel/PickedPanel", group, hidden),
                O("MatchDeckBuilder/DeckPanel/PickedPanel/Title", text),
                O("MatchDeckBuilder/DeckPanel/PickedPanel/ButtonsContainer", group),
                O("MatchDeckBuilder/DeckPanel/PickedPanel/ButtonsContainer/Cancel", button, "onClick=MatchDeckBuilder.ClosePicked"),
                O("MatchDeckBuilder/DeckPanel/PickedPanel/ButtonsContainer/Cancel/Label", text),
                O("MatchDeckBuilder/DeckPanel/PickedPanel/ButtonsContainer/Play", button, "onClick=MatchDeckBuilder.DoPlay"),
                O("MatchDeckBuilder/DeckPanel/PickedPanel/ButtonsContainer/Play/Label", text),
                O("MatchDeckBuilder/DeckPanel/MessagePanel", group, hidden),
                O("MatchDeckBuilder/DeckPanel/MessagePanel/MessageText", text),
                O("MatchDeckBuilder/DeckPanel/NoCardsFeedbackPanel", group, hidden),
                O("MatchDeckBuilder/DeckPanel/NoCardsFeedbackPanel/NoCardsFeedbackText", text),
                O("MatchDeckBuilder/Templates/DeckBuilderRowPrefab", T(typeof(RectTransform))),
                O("MatchDeckBuilder/Templates/DeckBuilderCardPrefab", T(typeof(RectTransform), typeof(Image), typeof(Button))),
                O("MatchDeckBuilder/Templates/DeckBuilderCardPrefab/Description", text),
                O("MatchDeckBuilder/Templates/DeckBuilderCardPrefab/Picture", image, "tag=CardImage"),
                O("MatchDeckBuilder/Templates/DeckBuilderCardPrefab/ExplainButton", T(typeof(Image), typeof(UIButtonDefault)), "tag=" + TT.SecondImage),
                O("MatchDeckBuilder/Templates/DeckBuilderCardPrefab/Selected", image, "tag=Specific/CardSelected", "inactive"),

                O("CardHintManager", T(typeof(CardHintManager))),
                O("CardHintManager/HintContainer", T(typeof(CanvasGroup), typeof(Button), typeof(Image)), "inactive", "onClick=CardHintManager.AdvanceOrCloseHint"),
                O("CardHintManager/HintContainer/HintCover", group),
                O("CardHintManager/HintContainer/HintCover/HintCoverTitle", text),
                O("CardHintManager/HintContainer/Question", T(typeof(RectTransform))),
                O("CardHintManager/HintContainer/Question/QuestionText", text),
                O("CardHintManager/HintContainer/Answer", T(typeof(RectTransform))),
                O("CardHintManager/HintContainer/Answer/AnswerText", text),

                O("MatchMessageWriter", T(typeof(MatchMessageWriter), typeof(VoidTapCollector)), "SpeedUpFactor=3"),
                O("MatchMessageWriter/VoidTapImage", button, "onClick=VoidTapCollector.VoidTap"),
                O("MatchMessageWriter/MatchMessageCanvas", T(typeof(Canvas)), "inactive"),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel", group, "inactive"),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/MatchMessageCard", group),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/MatchMessageCard/MessageImageTitle", text),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/MatchMessageCard/CardSuccessOrFailureStamp", group),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/MatchMessageCard/CardSuccessOrFailureStamp/CardSuccessOrFailureStampText", text),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/MessageCardIntro", group),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/MessageCardIntro/MessageCardIntroText", text),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/Commenters", group),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/Commenters/CommentersLocalText", text),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/MatchMessageCloser", button, "onClick=MatchUIManager.CloseMatchMessage"),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/CardEventMessageSprites", T()),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/CardEventMessageSprites/MainCommenter", T(typeof(SpriteRenderer), typeof(Animator))),
                O("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/CardEventMessageSprites/ColorCommenter", T(typeof(SpriteRenderer), typeof(Animator))),

                O("KarmaKaosWalkManager", T(typeof(KarmaKaosWalkManager))),
                O("KarmaKaosWalkManager/KarmaChaosWalk", group, hidden, "inactive"),
                O("KarmaKaosWalkManager/KarmaChaosWalk/KarmaChaosWalkText", text),
                O("KarmaKaosWalkManager/KarmaChaosWalk/KarmaValueGroup", group),
                O("KarmaKaosWalkManager/KarmaChaosWalk/KarmaValueGroup/KarmaValue", text),
                O("KarmaKaosWalkManager/KarmaChaosWalk/ChaosValueGroup", group),
                O("KarmaKaosWalkManager/KarmaChaosWalk/ChaosValueGroup/ChaosValue", text),
                O("KarmaKaosWalkManager/KarmaChaosWalk/KarmaChaosWalkButton", T(typeof(CanvasGroup), typeof(Button), typeof(Image)), "onClick=KarmaChaosWalk.SetActive False"),

                O("WonCardManager", T(typeof(WonCardManager)), "ExplainSymbols=" + All("WonCardManager/WonCardRoot/Card/Explain/Symbol", 6)),
                O("WonCardManager/WonCardRoot", T(typeof(RectTransform))),
                O("WonCardManager/WonCardRoot/Motivation", text),
                O("WonCardManager/WonCardRoot/Card", T(typeof(CanvasGroup), typeof(Button), typeof(Image)), "onClick=WonCardManager.ExplainCard"),
                O("WonCardManager/WonCardRoot/Card/WonCardTitle", text),
                O("WonCardManager/WonCardRoot/Card/Explain", group),
                O("WonCardManager/WonCardRoot/Card/Explain/ExplainTitle", text),
                O("WonCardManager/WonCardRoot/Card/Explain/Explanation", text),
                O("WonCardManager/WonCardRoot/Card/Explain/DimensionsTitle", text),
                O("WonCardManager/WonCardRoot/WonCardOK", button, "onClick=WonCardManager.Ok"),
                O("CardImageZoomer", T(typeof(CardImageZoomer)), "ExplainSymbols=" + All("CardImageZoomer/Symbol", 6)),

                O("PitchManager/ActionFocus", T()),
                O("PitchManager/ActionFocus/FX_SamePlaceSamePossession", fx),
                O("PitchManager/ActionFocus/FX_SamePlaceChangePossession", fx),
                O("PitchManager/SouthStandChoir", T(typeof(TextMeshPro)), "inactive"),
                O("PitchManager/SouthStandChoir/Banner", sprite, "tag=" + TT.SecondImage),
                O("PitchManager/SouthStandChoir/Fireworks", fx),
                O("PitchManager/NorthStandChoir", T(typeof(TextMeshPro)), "inactive"),
                O("PitchManager/NorthStandChoir/Banner", sprite, "tag=" + TT.SecondImage),
                O("PitchManager/NorthStandChoir/Fireworks", fx),
                O("PitchManager/HomePowerBadge", T(), "inactive"),
                O("PitchManager/HomePowerBadge/Inside", sprite, "tag=" + TT.FifthImage),
                O("PitchManager/HomePowerBadge/HomePowerText", T(typeof(TextMeshPro))),
                O("PitchManager/HomePowerBadge/HomePowerScore", T(typeof(TextMeshPro))),
                O("PitchManager/VisitorsPowerBadge", T(), "inactive"),
                O("PitchManager/VisitorsPowerBadge/Inside", sprite, "tag=" + TT.FifthImage),
                O("PitchManager/VisitorsPowerBadge/VisitorsPowerText", T(typeof(TextMeshPro))),
                O("PitchManager/VisitorsPowerBadge/VisitorsPowerScore", T(typeof(TextMeshPro))),
                O("PitchManager/Zones", T()),
            }
            .Concat(Enum.GetNames(typeof(PitchState.FieldZone)).SelectMany(zone => new[] { "", "/BallCenter", "/SouthSpaceControlTowardsNorth",
                "/NorthSpaceControlTowardsNorth", "/SouthSpaceControlTowardsSouth", "/NorthSpaceControlTowardsSouth" }
                .Select(part => O("PitchManager/Zones/" + zone + part, part == "" ? T() : sprite))))
            .Concat(new[] { "Opponent", "Calc" }.SelectMany(side => new[] { "PressureFeedback", "PressureLevel", "FocusFeedback", "FocusLevel",
                "SurpriseFeedback", "SurpriseLevel", "FlashFeedbackStrainLabel", "FlashFeedbackStrain", "FlashFeedbackPowerLabel", "FlashFeedbackPower" }
                .Select(part => O("MatchUIManager/MatchPanel/" + side + "Panel/" + part + side, part.EndsWith("Level") ? image : text))))
            .Concat(Many("SingleMatchIntro/Screen/SingleMatchPanel/Row", 5, group, none, O("Picture", image), O("Label", text)))
            .Concat(Many("MatchUIManager/MatchPanel/CoachCard", 5, image, none))
            .Concat(Many("TutorialController/Root/Panel", 3, group, none, O("Fill", image)))
            .Concat(Enumerable.Range(1, 3).Select(i => O("TutorialController/Root/Panel " + i + "/Text", text, "text=TUT_PANEL_" + i)))
            .Concat(new[] { O("TutorialController/Root/Panel 1/HomeText", text, "text=TUT_HOME"), O("TutorialController/Root/Panel 1/AwayText", text, "text=TUT_AWAY") })
            .Concat(Many("MatchActionDetailManager/MatchActionDetailPanel/Left/Row", 8, image, new[] { "tag=" + TT.FirstImage }, Bars()))
            .Concat(Many("MatchActionDetailManager/MatchActionDetailPanel/Right/Row", 8, image, new[] { "tag=" + TT.FirstImage }, Bars()))
            .Concat(Many("PlayCard/Templates/CardPrefab/Explain/ExplainRow/Symbol", 6, image, none, O("Icon", image, "tag=" + TT.FifthImage)))
            .Concat(Many("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot/Row", 6, T(typeof(CanvasGroup), typeof(Image)), none,
                O("Label", text, "tag=" + TT.FirstText), O("Value", text, "tag=" + TT.SecondText)))
            .Concat(Many("PlayCardEffect/FeedbackContainer/FeedbackContainerRoot/Effect", 6, T(typeof(RectTransform)), none,
                O("Symbol", T(typeof(CanvasGroup), typeof(Image)), "tag=" + TT.FirstImage), O("Badge", image, "tag=" + TT.SecondImage),
                O("Sign", image, "tag=" + TT.ThirdImage), O("Spinner", T(typeof(CanvasGroup), typeof(Animator)), "tag=" + TT.FourthImage)))
            .Concat(Many("MatchDeckBuilder/DeckPanel/Explain/Symbol", 6, group, none, O("Icon", image, "tag=" + TT.SecondImage)))
            .Concat(Many("MatchDeckBuilder/DeckPanel/PickedRows/Picked", 5, T(typeof(RectTransform)), none, O("Line", group, "tag=CardLayoutLine"),
                O("Line/PickedDescription", text), O("Line/Thumb", image, "tag=CardLayoutLineImage")))
            .Concat(Many("WonCardManager/WonCardRoot/Card/Explain/Symbol", 6, group, none, O("Icon", image, "tag=" + TT.SecondImage)))
            .Concat(Many("CardImageZoomer/Symbol", 6, group, none, O("Icon", image, "tag=" + TT.SecondImage)))
            .Concat(new[]
            {
                "DominanceBonusIfSucceeds", "PassingSkillDelta", "AthleticConditionDelta", "KarmaLevelDelta", "ChaosLevelDelta", "TechnicalSkillDelta",
                "TacticalSkillDelta", "StaminaDelta", "AerialDelta", "AttackDelta", "MidfieldDelta", "DefenseDelta", "GoalkeepingDelta",
                "FreeKickPenaltyDelta", "TeamHarmonyDelta", "RobustnessLikelihoodDelta",
            }.Select(row => "PlayedCardFeedback/FeedbackPanel/FeedbackEffectsRoot/" + row).SelectMany(row => new[]
            {
                O(row, group, hidden), O(row + "/Label", text, "tag=CardFeedback/Label"), O(row + "/Value", text, "tag=CardFeedback/Value"),
            }));
        }

        /// <summary>PitchManager.FieldZoneConfig: the nine zones MatchParts puts under PitchManager/Zones</summary>
        static string ZoneConfigs()
        {
            // Joins one "@PitchManager/Zones/<name>" reference per FieldZone name, separated by
            // commas, after "FieldZoneConfig=". For example, names X and Y give
            // "FieldZoneConfig=@PitchManager/Zones/X,@PitchManager/Zones/Y". It uses the same
            // Enum.GetNames call as MatchParts, so the references come in the same order and name
            // the zone roots MatchParts creates with its empty part. Renaming or adding an enum
            // member therefore changes both together. An enum with no members would leave just
            // "FieldZoneConfig=".
            return "FieldZoneConfig=" + string.Join(",", Enum.GetNames(typeof(PitchState.FieldZone)).Select(zone => "@PitchManager/Zones/" + zone));
        }

        /// <summary>A "why this result" row: the dimension's symbol and the two teams' bars</summary>
        static Thing[] Bars()
        {
            // Builds a new array on each call, so the Left and Right row sets in MatchParts each
            // get their own three entries. The row itself receives the first-image tag from
            // MatchParts. Here Symbol takes the second, Opponent the third and Calchester the
            // fourth, so the four tags on one row stay distinct. The names carry no path prefix,
            // like the other child entries handed to Many.
            return new[]
            {
                O("Symbol", T(typeof(Image)), "tag=" + TT.SecondImage),
                O("Opponent", T(typeof(Image)), "tag=" + TT.ThirdImage),
                O("Calchester", T(typeof(Image)), "tag=" + TT.FourthImage),
            };
        }
    }
}
