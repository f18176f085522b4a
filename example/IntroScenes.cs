/*
 * Builds the part lists for the start screen, the settings overlay and the wide-screen side
 * canvases, each as path-keyed entries of component types and string settings. IntroParts and
 * SideCanvasParts return fixed arrays. SettingsParts builds a list and appends its tutorial button
 * last, varying only the close handler and whether that button is wired or hidden. Languages
 * appear twice, in the intro language panel and in the settings panel; each button carries its
 * code both in the object name and in the click argument. Panels shown later start with "alpha=0",
 * some also "inactive".
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The "Intro": the start panel's buttons, the language list (one button per language of the translations, under "LANGUAGE_&lt;code&gt;"),
        /// the warning before a new game replaces a saved one, and the story-state screen Continue shows. Panels shown later start hidden.
        /// </summary>
        static IEnumerable<Thing> IntroParts()
        {
            // Reused for every label below, from the button captions to the warning text and the
            // language names.
            Type[] text = T(typeof(TextMeshProUGUI));
            // Image plus Button for each clickable entry here. MatchParts declares the same pair
            // in the order Button, Image.
            Type[] button = T(typeof(Image), typeof(Button));
            // Some "onClick=" values carry an argument after a space, as in "SetDefaultLanguage
            // EN". A new language needs a LANGUAGE_<code> button whose suffix and argument agree,
            // a Label with the language's own name, and the matching SETTINGS_LANGUAGE_<code> pair
            // in SettingsParts. The story-state entries share paths with DialogueParts, but here
            // the container holds TitleText, StateText and a StoryStateContinue button rather than
            // ContinueButton.
            return new[]
            {
                O("IntroManager", T(typeof(IntroManager))),
                O("IntroManager/OpenClosePanel", T(typeof(CanvasGroup)), "alpha=0"),
                O("IntroManager/NewGameButton", button, "onClick=IntroManager.DoNewGame"),
                O("IntroManager/NewGameButton/NewGameText", text),
                O("IntroManager/ContinueButton", button, "onClick=IntroManager.DoContinue"),
                O("IntroManager/ContinueButton/ContinueText", text),
                O("IntroManager/SingleMatchButton", button, "onClick=IntroManager.DoSingleMatch"),
                O("IntroManager/SingleMatchButton/SingleMatchIntroText", text),
                O("IntroManager/LanguageButton", button, "onClick=IntroManager.DOChooseLanguage"),
                O("IntroManager/LanguageButton/OpenLanguage", text),
                O("IntroManager/LanguagePanel", T(typeof(CanvasGroup)), "alpha=0"),
                O("IntroManager/LanguagePanel/LanguageContainer", T(typeof(CanvasGroup))),
                O("IntroManager/LanguagePanel/LanguageContainer/LANGUAGE_EN", button, "onClick=IntroManager.SetDefaultLanguage EN"),
                O("IntroManager/LanguagePanel/LanguageContainer/LANGUAGE_EN/Label", text, "text=English"),
                O("IntroManager/LanguagePanel/LanguageContainer/LANGUAGE_IT", button, "onClick=IntroManager.SetDefaultLanguage IT"),
                O("IntroManager/LanguagePanel/LanguageContainer/LANGUAGE_IT/Label", text, "text=Italiano"),
                O("IntroManager/LanguagePanel/CloseLanguages", button, "onClick=IntroManager.CloseLaguages"),
                O("IntroManager/WarningPanel", T(typeof(CanvasGroup)), "alpha=0"),
                O("IntroManager/WarningPanel/WarningBox", T(typeof(CanvasGroup)), "alpha=0"),
                O("IntroManager/WarningPanel/WarningBox/WarningText", text),
                O("IntroManager/WarningPanel/WarningBox/Sure", button, "onClick=IntroManager.NewGame"),
                O("IntroManager/WarningPanel/WarningBox/Sure/SureText", text),
                O("IntroManager/WarningPanel/WarningBox/Cancel", button, "onClick=IntroManager.CancelNewGame"),
                O("IntroManager/WarningPanel/WarningBox/Cancel/CancelText", text),
                O("StoryStateManager", T(typeof(StoryStateManager))),
                O("StoryStateManager/Root", T(typeof(CanvasGroup)), "alpha=0", "inactive"),
                O("StoryStateManager/Container", T(), "inactive"),
                O("StoryStateManager/Container/TitleText", text),
                O("StoryStateManager/Container/StateText", text),
                O("StoryStateManager/Container/StoryStateContinue", button, "onClick=StoryStateManager.CloseStoryState"),
                O("StoryStateManager/Container/StoryStateContinue/ContinueText", text),
            };
        }

        /// <summary>
        /// The settings every scene holds, closed at the start: its button, the panel (languages, resolutions, volume, about, restart, quit) and the
        /// about panel. The Intro closes them through IntroManager (which translates its labels again); only the match offers the tutorial again.
        /// </summary>
        static IEnumerable<Thing> SettingsParts(string closeSettings, bool reopenTutorial)
        {
            // Text component set shared by every label in the settings and info panels.
            Type[] text = T(typeof(TextMeshProUGUI));
            // Image plus Button, shared by the settings, close, language and action buttons.
            Type[] button = T(typeof(Image), typeof(Button));
            // The panel's own entry and all its children start from this prefix, so renaming the
            // panel object means changing only this constant. SettingsButton, OutlineBorder,
            // OutlinePanelBorder and InfoPanel sit beside it under SettingsManager and keep
            // literal paths.
            const string panel = "SettingsManager/SettingsPanel";
            // A List rather than an array, so the tutorial entries can be appended after the fixed
            // ones. closeSettings is placed after "onClick=" unchanged, so callers pass the
            // "Owner.Method" form. The resolution arrows pass True for ResolutionLess and False
            // for ResolutionMore. The scroll view's verticalScrollbar setting refers to
            // InfoScrollbar through an "@" path.
            List<Thing> parts = new List<Thing>
            {
                O("SettingsManager/SettingsButton", button, "onClick=SettingsManager.OpenSettings"),
                O("SettingsManager/OutlineBorder", T(typeof(RectTransform), typeof(CanvasGroup)), "alpha=0", "inactive"),
                O("SettingsManager/OutlinePanelBorder", T(typeof(Image))),
                O(panel, T(typeof(CanvasGroup)), "alpha=0"),
                O(panel + "/CloseSettingsButton", button, "onClick=" + closeSettings),
                O(panel + "/LanguageTitle", text),
                O(panel + "/SETTINGS_LANGUAGE_EN", button, "onClick=SettingsManager.ChangeLanguage EN"),
                O(panel + "/SETTINGS_LANGUAGE_EN/Label", text, "text=English"),
                O(panel + "/SETTINGS_LANGUAGE_IT", button, "onClick=SettingsManager.ChangeLanguage IT"),
                O(panel + "/SETTINGS_LANGUAGE_IT/Label", text, "text=Italiano"),
                O(panel + "/VideoResolutionSection", T(typeof(RectTransform))),
                O(panel + "/VideoResolutionSection/VideoResolutionIntro", text),
                O(panel + "/VideoResolutionSection/VideoResolution", text),
                O(panel + "/VideoResolutionSection/ResolutionLess", button, "onClick=SettingsManager.NextResolution True"),
                O(panel + "/VideoResolutionSection/ResolutionMore", button, "onClick=SettingsManager.NextResolution False"),
                O(panel + "/VideoResolutionSection/Apply", T(typeof(RectTransform), typeof(Image), typeof(Button)), "onClick=SettingsManager.ApplySettings"),
                O(panel + "/VideoResolutionSection/Apply/ApplyText", text),
                O(panel + "/AudioIntro", text),
                O(panel + "/AudioSlider", T(typeof(Slider)), "onValueChanged=SettingsManager.AudioChanged"),
                O(panel + "/AudioSlider/AudioOff", T(typeof(Image)), "inactive"),
                O(panel + "/InfoButton", button, "onClick=SettingsManager.OpenInfo"),
                O(panel + "/InfoButton/InfoText", text),
                O(panel + "/ReviewButton", T(typeof(RectTransform), typeof(Image), typeof(Button)), "onClick=SettingsManager.DoReview"),
                O(panel + "/ReviewButton/Review", text),
                O(panel + "/MoreGamesButton", button, "onClick=SettingsManager.MoreGames"),
                O(panel + "/MoreGamesButton/More", text),
                O(panel + "/RestartButton", button, "onClick=SettingsManager.Restart"),
                O(panel + "/RestartButton/RestartText", text),
                O(panel + "/QuitButton", button, "onClick=SettingsManager.Quit"),
                O(panel + "/QuitButton/QuitText", text),
                O("SettingsManager/InfoPanel", T(typeof(CanvasGroup)), "alpha=0"),
                O("SettingsManager/InfoPanel/AboutText", text),
                O("SettingsManager/InfoPanel/InfoScrollView", T(typeof(ScrollRect)), "verticalScrollbar=@SettingsManager/InfoPanel/InfoScrollbar"),
                O("SettingsManager/InfoPanel/InfoScrollbar", T(typeof(Scrollbar))),
                O("SettingsManager/InfoPanel/CloseInfoButton", button, "onClick=SettingsManager.CloseInfo"),
            };
            // The ternary picks exactly one setting. True gives the button the ReopenTutorial
            // click handler; false marks it "inactive" with no handler, so the button is never
            // both wired and hidden.
            parts.Add(O(panel + "/RestoreTutorialButton", button, reopenTutorial ? "onClick=SettingsManager.ReopenTutorial" : "inactive"));
            // The label entry is added in both cases, under the button's path.
            parts.Add(O(panel + "/RestoreTutorialButton/RestoreTutorial", text));
            // The list is returned in insertion order, with the tutorial button and its label
            // last.
            return parts;
        }

        /// <summary>
        /// The side canvases a wide screen shows: the home side (the visitor's block is hidden out of a match), the coach's side (karma, chaos,
        /// cards) and the match log, whose lines are copies of a hidden template line (commentator picture, team colour, text).
        /// </summary>
        static IEnumerable<Thing> SideCanvasParts()
        {
            // Text component set for the team names, the coach values, the log title and the log
            // line text.
            Type[] text = T(typeof(TextMeshProUGUI));
            // Image-only set for the two badge images and the log line's pictures.
            Type[] image = T(typeof(Image));
            // RectTransform-only set for the layout nodes that carry no visible component of their
            // own.
            Type[] rect = T(typeof(RectTransform));
            // Left holds a Home and a Visitor block, each a Badge with its image, plus a name text
            // beside it. Right holds the coach's karma, chaos, state and card count texts and the
            // match log. LogLinePrefab sits beside Root rather than under LogLinesContainer and
            // starts at "alpha=0". Its children carry the CardImage and BackgroundImage tags also
            // used by the card and training templates in MatchParts.
            return new[]
            {
                O("OuterCanvasesManager/Root", T(typeof(CanvasGroup))),
                O("OuterCanvasesManager/Root/Left", rect),
                O("OuterCanvasesManager/Root/Left/Home", rect),
                O("OuterCanvasesManager/Root/Left/Home/Badge", rect),
                O("OuterCanvasesManager/Root/Left/Home/Badge/HomeImage", image),
                O("OuterCanvasesManager/Root/Left/HomeText", text),
                O("OuterCanvasesManager/Root/Left/Visitor", rect),
                O("OuterCanvasesManager/Root/Left/Visitor/Badge", rect),
                O("OuterCanvasesManager/Root/Left/Visitor/Badge/VisitorImage", image),
                O("OuterCanvasesManager/Root/Left/VisitorText", text),
                O("OuterCanvasesManager/Root/Right", rect),
                O("OuterCanvasesManager/Root/Right/CoachWrapper", rect),
                O("OuterCanvasesManager/Root/Right/RightCoachPartTop", rect),
                O("OuterCanvasesManager/Root/Right/RightCoachPartTop/KarmaText", text),
                O("OuterCanvasesManager/Root/Right/RightCoachPartTop/ChaosText", text),
                O("OuterCanvasesManager/Root/Right/RightCoachPartBottom", rect),
                O("OuterCanvasesManager/Root/Right/RightCoachPartBottom/CoachState", text),
                O("OuterCanvasesManager/Root/Right/RightCoachPartBottom/CoachCardsAvailable", text),
                O("OuterCanvasesManager/Root/Right/Commenters", rect),
                O("OuterCanvasesManager/Root/Right/LogTitle", text),
                O("OuterCanvasesManager/Root/Right/MatchLog", rect),
                O("OuterCanvasesManager/Root/Right/MatchLog/LogLinesContainer", rect),
                O("OuterCanvasesManager/LogLinePrefab", T(typeof(RectTransform), typeof(CanvasGroup)), "alpha=0"),
                O("OuterCanvasesManager/LogLinePrefab/Commentator", image, "tag=CardImage"),
                O("OuterCanvasesManager/LogLinePrefab/Background", image, "tag=BackgroundImage"),
                O("OuterCanvasesManager/LogLinePrefab/Line", text),
            };
        }
    }
}
