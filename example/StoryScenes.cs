/*
 * Describes the objects of two scenes, "PostMatch" and "PlotEvents", as sequences of Thing. Each
 * entry gives a slash-separated path under the scene's root object, a list of component types and
 * option strings such as onClick bindings written "Type.Method", tags and "inactive". Each scene
 * method lists its own root and panels, then appends the results-and-standings entries from
 * ResultsAndStandingsParts, passing the root name and the standings back button's call. The roots'
 * settings strings (ResultsRows from RowsOf, and StandingsRows) repeat the row paths and counts
 * used by those shared entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The week's results and the standings (ResultsAndStandingManager on the object "at"): the panels, their buttons, and the rows
        /// whose parts the code finds by tag. A standings row holds its 5 numbers (won, draw, lost, goal difference, points) in this order.
        /// "backToResults" is the standings' back button's call: only "PostMatch" sets FocusedWeek, so "PlotEvents" names a week.
        /// </summary>
        static IEnumerable<Thing> ResultsAndStandingsParts(string at, string backToResults)
        {
            // The three lists feed the row children and the labels; row, a CanvasGroup alone, is
            // what each results and club row itself carries.
            Type[] text = T(typeof(TextMeshProUGUI));
            Type[] image = T(typeof(Image));
            Type[] row = T(typeof(CanvasGroup));
            string[] none = new string[0];
            // The listed panels come first, then Many is given ResultsPanel/Result with 5 and
            // StandingsPanel/Club with 10. In a results row each of the five parts has its own
            // tag: home name and logo First, away name and logo Second, score ThirdText. In a club
            // row all five number texts share ThirdText, and only the Star image, which starts
            // inactive, uses SecondImage.
            return new[]
            {
                O(at + "/OutlinePanelBorder", T(typeof(Image), typeof(CanvasGroup))),
                O(at + "/ResultsPanel", T(typeof(CanvasGroup))),
                O(at + "/ResultsPanel/ResultsTitle", text),
                O(at + "/ResultsPanel/ResultsCurrentWeek", text),
                O(at + "/ResultsPanel/ResultsLeftWeek", T(typeof(Button)), "onClick=ResultsAndStandingManager.PreviousWeek"),
                O(at + "/ResultsPanel/ResultsRightWeek", T(typeof(Button)), "onClick=ResultsAndStandingManager.NextWeek"),
                O(at + "/ResultsPanel/ToStandingsButton", T(typeof(CanvasGroup), typeof(Button)), "onClick=ResultsAndStandingManager.OpenStandings"),
                O(at + "/ResultsPanel/ToStandingsButton/ToStandings", text),
                O(at + "/StandingsPanel", T(typeof(CanvasGroup))),
                O(at + "/StandingsPanel/StandingsTitle", text),
                O(at + "/StandingsPanel/StandingsCurrentWeek", text),
                O(at + "/StandingsPanel/StandingsWon", text),
                O(at + "/StandingsPanel/StandingsDraw", text),
                O(at + "/StandingsPanel/StandingsLost", text),
                O(at + "/StandingsPanel/StandingsGoal", text),
                O(at + "/StandingsPanel/StandingsPoints", text),
                O(at + "/StandingsPanel/Buttons", T(typeof(CanvasGroup))),
                O(at + "/StandingsPanel/Buttons/BackToResultsButton", T(typeof(Button)), "onClick=ResultsAndStandingManager." + backToResults),
                O(at + "/StandingsPanel/Buttons/BackToResultsButton/BackToResults", text),
                O(at + "/StandingsPanel/Buttons/ToPressButton", T(typeof(Button)), "onClick=ResultsAndStandingManager.NextStep"),
                O(at + "/StandingsPanel/Buttons/ToPressButton/ToPress", text),
            }
            .Concat(Many(at + "/ResultsPanel/Result", 5, row, none, O("HomeName", text, "tag=" + TT.FirstText),
                O("HomeLogo", image, "tag=" + TT.FirstImage), O("AwayName", text, "tag=" + TT.SecondText),
                O("AwayLogo", image, "tag=" + TT.SecondImage), O("Score", text, "tag=" + TT.ThirdText)))
            .Concat(Many(at + "/StandingsPanel/Club", 10, row, none, O("ClubName", text, "tag=" + TT.FirstText),
                O("ClubLogo", image, "tag=" + TT.FirstImage), O("Star", image, "tag=" + TT.SecondImage, "inactive"),
                O("Won", text, "tag=" + TT.ThirdText), O("Draw", text, "tag=" + TT.ThirdText), O("Lost", text, "tag=" + TT.ThirdText),
                O("Goals", text, "tag=" + TT.ThirdText), O("Points", text, "tag=" + TT.ThirdText)));
        }

        /// <summary>
        /// Both scene roots get their ResultsRows setting here; the StandingsRows setting beside it
        /// is written out inline in each scene with the club path and 10.
        /// </summary>
        static string RowsOf(string at)
        {
            // The path and the 5 repeat those given to Many for the results rows in
            // ResultsAndStandingsParts; for "PostMatchSceneManager" this is "ResultsRows="
            // followed by All's result for "PostMatchSceneManager/ResultsPanel/Result" and 5.
            return "ResultsRows=" + All(at + "/ResultsPanel/Result", 5);
        }

        /// <summary>"PostMatch": the results and standings after the match, then the press conference's Gazzettino page</summary>
        static IEnumerable<Thing> PostMatchParts()
        {
            Type[] text = T(typeof(TextMeshProUGUI));
            Type[] image = T(typeof(Image));
            // at is both the root object's name and the prefix of every other path here, and it is
            // handed on to ResultsAndStandingsParts so the shared panels sit under the same root.
            const string at = "PostMatchSceneManager";
            // page ends in a slash, so child names are appended directly: page + "GazzettinoTitle"
            // gives
            // "PostMatchSceneManager/PressConferencePanel/PressConferenceFeedback/GazzettinoTitle".
            const string page = at + "/PressConferencePanel/PressConferenceFeedback/";
            // The root carries three manager components and the settings
            // NextStepCode=STANDINGS_TO_PRESS, ResultsRows and StandingsRows. The standings back
            // button here calls OpenResults with nothing after it, and GoToPresident is the one
            // button on the feedback page.
            return new[]
            {
                O(at, T(typeof(PostMatchSceneManager), typeof(ResultsAndStandingManager), typeof(PressConferenceManager)),
                    "NextStepCode=STANDINGS_TO_PRESS", RowsOf(at), "StandingsRows=" + All(at + "/StandingsPanel/Club", 10)),
                O(at + "/PressConferencePanel", T(typeof(CanvasGroup))),
                O(at + "/PressConferencePanel/PressConferenceFeedback", T(typeof(CanvasGroup))),
                O(page + "GazzettinoTitle", text),
                O(page + "PressConferenceFeedbackTitle", text),
                O(page + "PressConferenceFeedbackText", text),
                O(page + "CalcNews", text),
                O(page + "PressConferenceFeedbackLeftText", text),
                O(page + "PressConferenceFeedbackLeftImage", image),
                O(page + "RightTitleText", text),
                O(page + "RightText", text),
                O(page + "PressConferenceFeedbackRightBottomLeftText", text),
                O(page + "PressConferenceFeedbackRightBottomLeftImage", image),
                O(page + "PressConferenceFeedbackRightBottomRightText", text),
                O(page + "PressConferenceFeedbackRightBottomRightImage", image),
                O(page + "GoToPresident", T(typeof(Button)), "onClick=PressConferenceManager.GoToPresident"),
            }.Concat(ResultsAndStandingsParts(at, "OpenResults"));
        }

        /// <summary>
        /// "PlotEvents", the game over: the final standings, the ending's tableau and text, the song with its balloons (the copied
        /// template and the lines it shows), the credits and the restart panel
        /// </summary>
        static IEnumerable<Thing> PlotEventsParts()
        {
            Type[] text = T(typeof(TextMeshProUGUI));
            Type[] sprite = T(typeof(SpriteRenderer));
            // button pairs CanvasGroup with Button for the three buttons directly under the root
            // (PlaySongButton, OpenAboutButton, RestartPanelOpener); the restart panel's own
            // buttons carry Button without a CanvasGroup.
            Type[] button = T(typeof(CanvasGroup), typeof(Button));
            // The root carries PlotEventsManager and ResultsAndStandingManager but no
            // PressConferenceManager and no NextStepCode setting, unlike the PostMatch root.
            const string at = "PlotEventsManager";
            // song ends in a slash like page in PostMatchParts, so song + "Splatter" gives
            // "PlotEventsManager/SongContainer/Splatter".
            const string song = at + "/SongContainer/";
            // BalloonTexts is a JSON array built by hand. Each line becomes
            // {"Key":line,"Duration":3,"Color":{...}}, and these are joined by commas, so the four
            // lines give four objects, the first with Key "They had nothing". Lines go in
            // unescaped, so a line holding a double quote or backslash would not give valid JSON.
            // The back button's call becomes "onClick=ResultsAndStandingManager.OpenResultsAtWeek
            // 18".
            return new[]
            {
                O(at, T(typeof(PlotEventsManager), typeof(ResultsAndStandingManager)), RowsOf(at), "StandingsRows=" + All(at + "/StandingsPanel/Club", 10),
                    "BalloonTexts=json:[" + string.Join(",", new[] { "They had nothing", "but a ball and a town", "and a cat on the bench", "and Splatter fell down" }
                        .Select(line => "{\"Key\":\"" + line + "\",\"Duration\":3,\"Color\":{\"r\":1,\"g\":0.85,\"b\":0.3,\"a\":1}}")) + "]"),
                O(at + "/GameOverGroup", T()),
                O(at + "/GameOverGroup/GameOverText", text),
                O(at + "/GameOverGroup/WhyGameOverText", text),
                O(at + "/GameOverGroup/CalchesterBadge", T(typeof(Image))),
                O(at + "/GameOverGroup/TownView", T()),
                O(at + "/GameOverGroup/TownView/LadyOutline", T()),
                O(at + "/GameOverGroup/Marseille", T()),
                O(at + "/GameOverGroup/Marseille/LadyLegs", T()),
                O(at + "/GameOverGroup/CelebrateChampionship", T()),
                O(at + "/GameOverGroup/Desperate", T()),
                O(at + "/GameOverGroup/Desperate/LadyLegsDesperate", T()),
                O(at + "/PlaySongButton", button, "inactive", "onClick=PlotEventsManager.PlaySong"),
                O(at + "/OpenAboutButton", button, "onClick=PlotEventsManager.About"),
                O(at + "/AboutPanel", T(typeof(CanvasGroup))),
                O(at + "/AboutPanel/ScrollView", T(typeof(ScrollRect))),
                O(at + "/AboutPanel/ScrollView/ScrollViewContent", T(typeof(RectTransform))),
                O(at + "/AboutPanel/ScrollView/ScrollViewContent/AboutText", text),
                O(at + "/AboutPanel/ScrollView/ScrollViewContent/ThankYouText", text),
                O(at + "/RestartPanelOpener", button, "inactive", "onClick=PlotEventsManager.OpenRestartPanel"),
                O(at + "/RestartPanel", T(typeof(CanvasGroup))),
                O(at + "/RestartPanel/Restart", T(typeof(RectTransform), typeof(Button)), "onClick=PlotEventsManager.DoRestart"),
                O(at + "/RestartPanel/Restart/RestartText", text),
                O(at + "/RestartPanel/Quit", T(typeof(Button)), "onClick=PlotEventsManager.DoQuit"),
                O(at + "/RestartPanel/Quit/QuitText", text),
                O(at + "/RestartPanel/MoreGames", T(typeof(Button))),
                O(at + "/RestartPanel/CloseRestart", T(typeof(Button)), "onClick=PlotEventsManager.CloseRestartPanel"),
                O(at + "/RestartPanel/MoreGames/MoreGamesText", text),
                O(at + "/SongContainer", T(), "inactive"),
                O(song + "CellElements", T()),
                O(song + "Splatter", sprite),
                O(song + "BalloonContainer", T()),
                O(song + "Light", sprite),
                O(song + "Highlight", sprite),
                O(song + "Dust", T(typeof(ParticleSystem))),
                O(song + "SplatterCover", sprite),
                O(song + "Outside", sprite),
                O(at + "/Templates", T(), "inactive"),
                O(at + "/Templates/BalloonPrefab", sprite),
                O(at + "/Templates/BalloonPrefab/Lyrics", T(typeof(TextMeshPro))),
                O(at + "/Templates/BalloonPrefab/Pin", sprite, "tag=" + TT.SecondImage),
            }.Concat(ResultsAndStandingsParts(at, "OpenResultsAtWeek 18"));
        }
    }
}
