/*
 * Lists the parts of the dialogue scenes as one sequence of path-keyed entries. Each entry names
 * an object's component types and its string settings, such as "inactive", "alpha=0", "tag=..." or
 * "onClick=Owner.Method argument". DialogueParts starts from a literal array holding the managers,
 * the introduction card, the two actor images, the tap collector, the three choices, the inventory
 * items, the morale and consequences panels and the special-layout roots. It then appends
 * generated entries: the special-layout images and texts, picked by name, the three layout choice
 * nodes, the won card with six symbols, and the inventory, zoomer and story-state managers.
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
        /// The story's dialogue scenes ("Dialogues" and "Theme"): the intro card, the actors, the balloons (BalloonPrefab and its parts come from the
        /// null-field rule), the tap collector under them, the choices, the popup image, the ending panels, the special layouts and the won card.
        /// Panels shown later start hidden, as in the scene file.
        /// </summary>
        static IEnumerable<Thing> DialogueParts()
        {
            // One array instance stands for the text component set in every text entry below. That
            // includes the entries built inside the Select lambdas, which capture this local and
            // read it only when the sequence is enumerated.
            Type[] text = T(typeof(TextMeshProUGUI));
            // Shared the same way by the Image-only entries. The special-layout selector falls
            // back to it for every part whose name lacks "Text", such as
            // "OutlineSpecialPanelDivider1" or "ChoiceLayout/ChoiceLeftTail".
            Type[] image = T(typeof(Image));
            // The O calls in the literal arrays run when DialogueParts is called, but LINQ defers
            // the lambdas in the Concat chain until the caller enumerates the result. Layout names
            // get two prefixes: "ZoomTextLeft" becomes "ZoomInLayout/ZoomTextLeft", then
            // "SpecialLayoutManager/SpecialLayout/ZoomInLayout/ZoomTextLeft", and it gets text
            // because the name contains "Text" (case-sensitive). Range(1, 3) yields 1, 2, 3, so i
            // = 2 gives "ChoiceNode (2)" with "ChoiceClicked 1". That is the same zero-based index
            // the ChoicesContainer's node (2) passes. The won card's All and Many share a prefix
            // and the count 6.
            return new[]
            {
                O("DialoguesSceneManager", T(typeof(DialoguesSceneManager))),
                O("DialogueManager", T(typeof(DialogueManager), typeof(DialogueAudioManager))),
                O("DialogueUIManager", T(typeof(DialogueUIManager))),
                O("DialogueUIElements", T(typeof(DialogueUIElements)), "ChoiceFadeInTime=0.5", "BeforeFadingInNewBalloon=0.3", "FadingInNewBalloon=0.3",
                    "AfterFadedInNewCallbackDelay=0.3", "SingleBalloonMoveUpTime=0.3", "SingleBalloonFadeOutTime=0.3", "SingleBalloonFadeOutPerc=0.5",
                    "ShakeActorDuration=0.1", "IntroFixedDisplay=2", "IntroFadeoutTime=1", "BalloonShakeAfterTime=8", "BalloonTextXMargin=40",
                    "BalloonShortTextXMargin=60", "BalloonTextYMargin=30", "PixelsToSlideActorIn=600"),
                O("DialogueUIElements/Introduction", T(typeof(CanvasGroup)), "inactive"),
                O("DialogueUIElements/Introduction/IntroductionCoverGroup", T(typeof(CanvasGroup), typeof(Image), typeof(Button)), "onClick=DialogueUIManager.CloseIntro"),
                O("DialogueUIElements/Introduction/IntroductionCoverGroup/IntroductionImage", image),
                O("DialogueUIElements/Introduction/IntroductionCoverGroup/IntroductionTitle", text),
                O("DialogueUIElements/Introduction/IntroductionCoverGroup/IntroductionShortDesc", text),
                O("DialogueUIElements/FirstActorImage", T(typeof(Image), typeof(Animator))),
                O("DialogueUIElements/FirstActorImage/Blinker", image, "tag=" + TT.FirstImage),
                O("DialogueUIElements/FirstActorImage/Smoke", image, "tag=" + TT.SecondImage),
                O("DialogueUIElements/SecondActorImage", T(typeof(Image), typeof(Animator))),
                O("DialogueUIElements/ClickCollector", T(typeof(Image), typeof(EventTrigger))),
                O("DialogueUIElements/PopupImageContainer", T(typeof(CanvasGroup), typeof(Animator)), "inactive"),
                O("DialogueUIElements/ChoicesContainer", T(typeof(CanvasGroup)), "inactive"),
                O("DialogueUIElements/ChoicesContainer/ChoiceNode (1)", T(typeof(Image), typeof(Button)), "onClick=DialogueUIManager.ChoiceClicked 0"),
                O("DialogueUIElements/ChoicesContainer/ChoiceNode (1)/Text", text),
                O("DialogueUIElements/ChoicesContainer/ChoiceNode (2)", T(typeof(Image), typeof(Button)), "onClick=DialogueUIManager.ChoiceClicked 1"),
                O("DialogueUIElements/ChoicesContainer/ChoiceNode (2)/Text", text),
                O("DialogueUIElements/ChoicesContainer/ChoiceNode (3)", T(typeof(Image), typeof(Button)), "onClick=DialogueUIManager.ChoiceClicked 2"),
                O("DialogueUIElements/ChoicesContainer/ChoiceNode (3)/Text", text),
                O("DialogueUIElements/InventoryRoot", T()),
                O("DialogueUIElements/InventoryRoot/RECORDING_CALL", image, "inactive"),
                O("DialogueUIElements/InventoryRoot/SPLATTER_BET_RECEIPT", image, "inactive"),
                O("DialogueUIElements/DialogueIntroduction", T(typeof(CanvasGroup)), "alpha=0", "inactive"),
                O("DialogueUIElements/DialogueIntroduction/FullScreenText", text),
                O("DialogueUIElements/Morale", T(typeof(CanvasGroup)), "inactive"),
                O("DialogueUIElements/Morale/MoraleText", text),
                O("DialogueUIElements/Morale/MoraleSpecialLayout", T(typeof(CanvasGroup)), "inactive"),
                O("DialogueUIElements/Morale/MoraleSpecialLayout/SpecialLayoutTitleText", text),
                O("DialogueUIElements/Morale/MoraleSpecialLayout/SpecialLayoutText", text),
                O("DialogueUIElements/Morale/MoraleBallButton", T(typeof(Image), typeof(Button)), "inactive", "onClick=DialogueUIManager.MoraleRead"),
                O("DialogueUIElements/Consequences", T(typeof(CanvasGroup)), "inactive"),
                O("DialogueUIElements/Consequences/ConsequencesTitle", text),
                O("DialogueUIElements/Consequences/ConsequencesText", text),
                O("DialogueUIElements/Consequences/ConsequencesCloser", T(typeof(CanvasGroup), typeof(Image), typeof(Button), typeof(ButtonBall)), "inactive",
                    "onClick=DialogueUIManager.ConsequencesRead"),
                O("DialogueUIElements/Consequences/ConsequencesCloser/Highlight", image, "tag=" + TT.SecondImage),
                O("SpecialLayoutManager", T(typeof(SpecialLayoutManager))),
                O("SpecialLayoutManager/SpecialLayout", T(), "inactive"),
                O("SpecialLayoutManager/SpecialLayout/ZoomInLayout", T(), "inactive"),
                O("SpecialLayoutManager/SpecialLayout/ZoomInLayout/CloseSpecial", T(typeof(Image), typeof(Button)), "onClick=SpecialLayoutManager.CloseSpecial"),
                O("SpecialLayoutManager/SpecialLayout/ChoiceLayout", T(), "inactive"),
                O("SpecialLayoutManager/SpecialLayout/ZoomInLayout/LayoutZoomIn", T(typeof(CanvasGroup))),
            }
            .Concat(new[] { "OutlineSpecialPanel", "OutlineSpecialPanelDivider1", "OutlineSpecialPanelDivider2" }
                .Concat(new[] { "ZoomBackground", "ZoomLeftActor", "ZoomLeftTail", "ZoomRightActor", "ZoomRigthTail", "ZoomTextLeft", "ZoomTextRight",
                    "ZoomBackgroundCoverUpGradient", "ZoomBackgroundCoverUpFill", "LayoutZoomIn/ZoomInBackground", "LayoutZoomIn/ZoomInLeftActor",
                    "LayoutZoomIn/ZoomInRightActor", "LayoutZoomIn/ZoomInText" }.Select(part => "ZoomInLayout/" + part))
                .Concat(new[] { "ChoiceQuestionBackground", "ChoiceQuestionLeftActor", "ChoiceQuestionTextLeft", "ChoiceQuestionRightActor",
                    "ChoiceQuestionTextRight", "ChoiceBackground", "ChoiceLeftActor", "ChoiceLeftTail", "ChoiceRightTail" }.Select(part => "ChoiceLayout/" + part))
                .Select(part => O("SpecialLayoutManager/SpecialLayout/" + part, part.Contains("Text") ? text : image)))
            .Concat(Enumerable.Range(1, 3).SelectMany(i => new[]
            {
                O("SpecialLayoutManager/SpecialLayout/ChoiceLayout/ChoiceNode (" + i + ")", T(typeof(CanvasGroup), typeof(Image), typeof(Button)),
                    "onClick=DialogueUIManager.ChoiceClicked " + (i - 1)),
                O("SpecialLayoutManager/SpecialLayout/ChoiceLayout/ChoiceNode (" + i + ")/Text", text),
            }))
            .Concat(new[]
            {
                O("WonCardManager", T(typeof(WonCardManager)), "ExplainSymbols=" + All("WonCardManager/Symbol", 6)),
                O("WonCardManager/WonCardIntro", T(typeof(CanvasGroup)), "inactive"),
                O("WonCardManager/OkButton", T(typeof(Image), typeof(Button)), "onClick=WonCardManager.Ok"),
                O("WonCardManager/ExplainButton", T(typeof(Image), typeof(Button)), "onClick=WonCardManager.ExplainCard"),
            })
            .Concat(Many("WonCardManager/Symbol", 6, T(typeof(CanvasGroup)), new string[0], O("Icon", image, "tag=" + TT.SecondImage)))
            .Concat(new[]
            {
                O("InventoryUIManager", T(typeof(InventoryUIManager))),
                O("CardImageZoomer", T(typeof(CardImageZoomer))),
                O("StoryStateManager", T(typeof(StoryStateManager))),
                O("StoryStateManager/Root", T(typeof(CanvasGroup)), "alpha=0", "inactive"),
                O("StoryStateManager/Container", T(), "inactive"),
                O("StoryStateManager/Container/ContinueButton", T(typeof(Image), typeof(Button)), "onClick=StoryStateManager.CloseStoryState"),
            });
        }
    }
}
