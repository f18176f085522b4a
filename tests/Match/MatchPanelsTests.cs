/*
 * Opens the match's side panels by tapping and checks each one against the running state RS: team
 * info in an away match, karma and chaos, the why-this-result breakdown, bored supporters' chants,
 * a penalty message, weather and the speed-up taps. Most tests start from SingleMatch, with the
 * first half running and the buttons waiting; the away test builds its own match after moving the
 * championship week. Panel texts are awaited with Until before they are read, since they fill in
 * over several frames.
 */
using System.Linq;
using OL;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static FootballDrama.Tests.MatchReport.Game;

namespace FootballDrama.Tests.MatchReport
{
    /// <summary>What the player opens or sees around the actions: team info, karma/chaos, "why this result", chants, weather, speed-up, messages</summary>
    [Collection(EngineCollection.Name)]
    public class MatchPanelsTests : OwnMachine
    {
        /// <summary>Calchester away: the team info shows each team its own possession</summary>
        [Fact]
        public void TeamInfoShowsCalchestersOwnPossessionInAnAwayMatch()
        {
            FVManager FVI = Boot();
            // FindIndex gives the zero-based first week in which Calchester is the second entry of
            // a match, and adding 1 turns it into the week number that makes Calchester the away
            // side.
            FVI.AtChampionshipWeek = 1 + FVI.AllFixtures.FindIndex(week => week.Any(match => match[1] == ClubInstance.ClubName.Calchester_Assembled));
            Object.FindObjectOfType<IntroManager>().DoSingleMatch();
            Until(() => TheMatch.I != null && TheMatch.I.InfoMatch.IsRunning());
            Tap("InfoOK");
            Until(() => Shown("PlayMatch"));
            Tap("PlayMatch");
            Until(Ready);
            Assert.False(RS.IsCalcHome);
            // At most 30 actions run until the two teams' turns in control differ, so the
            // possession figure cannot be an even split that would hide which team's share is
            // shown.
            for (int i = 0; i < 30 && RS.CalcLocalMatchState.TurnsInControl == RS.OppLocalMatchState.TurnsInControl; i++)
            {
                Act();
            }
            Until(Ready);
            Tap("CalcBadge");
            Until(() => Text("TeamInfoManager/TeamInfoPanel/Info").Contains(I18n.T("MATCH_SURPRISE_EXT")));
            // The possession line is the second line of the info text.
            string possession = Text("TeamInfoManager/TeamInfoPanel/Info").Split('\n')[1];
            // The int cast truncates the share: 3 turns out of 7 gives 42.857, shown as 42%. The
            // turns differ, so the sum is never zero.
            int calc = (int)(100f * RS.CalcLocalMatchState.TurnsInControl / (RS.CalcLocalMatchState.TurnsInControl + RS.OppLocalMatchState.TurnsInControl));
            Assert.EndsWith(" " + calc + "%", possession);
            Assert.Contains(ClubInstance.Calc.DisplayName, Text("TeamInfoManager/TeamInfoPanel/Team"));
            Tap("TeamInfoPanel");
            Until(() => !Shown("TeamInfoManager/TeamInfoPanel"));
        }

        [Fact]
        public void TheKarmaChaosPanelAndTheWhyThisResultPanelOpenOnTap()
        {
            FVManager FVI = SingleMatch();
            Tap("KarmaChaosOpen");
            // The walk text names the coach's current trait; waiting for it proves the panel has
            // been filled.
            Until(() => Text("KarmaKaosWalkManager/KarmaChaosWalk/KarmaChaosWalkText") == I18n.T("COACH_" + FVI.Rocco.GetCurrentTrait()));
            Assert.Contains(RS.CalcLocalMatchState.Karma.ToString(), Text("KarmaKaosWalkManager/KarmaChaosWalk/KarmaValueGroup/KarmaValue"));
            Assert.Contains(RS.CalcLocalMatchState.Chaos.ToString(), Text("KarmaKaosWalkManager/KarmaChaosWalk/ChaosValueGroup/ChaosValue"));
            Tap("KarmaChaosWalkButton");
            // Nothing is waited for here, so the close button must hide the panel in the same
            // frame.
            Assert.False(Shown("KarmaKaosWalkManager/KarmaChaosWalk"));

            // A right-hand action gives a latest result, which the detail button then explains.
            Act(true);
            Until(() => Shown("MatchActionDetailButton"));
            Tap("MatchActionDetailButton");
            Until(() => Text("MatchActionDetailManager/MatchActionDetailPanel/ReasonWhy") == I18n.T("WHY_LATEST_RESULT"));
            Sprite calcLogo = ClubInstance.Calc.GetConfig().Logo;
            // Calchester's logo is on the left when it is at home in the first half or away in the
            // second; equal flags mean left.
            string calcSide = RS.IsCalcHome == RS.IsFirstHalf() ? "LeftTeam" : "RightTeam";
            Assert.Same(calcLogo, GameObject.Find("MatchActionDetailManager/MatchActionDetailPanel/" + calcSide + "/Logo").GetComponent<Image>().overrideSprite);
            // Three seconds let the bars finish filling before they are read.
            EngineLoop.Advance(3f);
            Image calcBar = GameObject.Find("MatchActionDetailManager/MatchActionDetailPanel/Right/Row 2/Calchester").GetComponent<Image>();
            // The bar fills to attack over 3, so attack 2 gives 0.667; the comparison uses three
            // decimals.
            Assert.Equal((int)RS.CalcLocalMatchState.Attack / 3f, calcBar.fillAmount, 3);
            Tap("MatchActionDetailPanel");
            Until(() => !Shown("MatchActionDetailManager/MatchActionDetailPanel"));
        }

        /// <summary>Bored supporters chant one of their songs, and not the same one again while they remember it</summary>
        [Fact]
        public void BoredSupportersChantAndDoNotRepeatTheSameSong()
        {
            SingleMatch();
            string stand = RS.IsCalcHome ? "PitchManager/SouthStandChoir" : "PitchManager/NorthStandChoir";
            string[] songs = { "SUPPORTERS_NO_GOAL_1", "SUPPORTERS_NO_GOAL_2", "SUPPORTERS_NO_GOAL_3" };
            // Boredom at 2 makes MaybeDoSomething start a chant and reset boredom to 0.
            RS.BoredomLevel = 2f;
            BoredomManager.MaybeDoSomething();
            Until(() => Text(stand) != "");
            // Single finds which of the three songs is on the stand's text; it fails if the text
            // matches none of them.
            string first = songs.Single(song => I18n.T(song) == Text(stand));
            Assert.Equal(0f, RS.BoredomLevel);
            Assert.Equal((int)MatchEvent.SupportersState.FROM_BOREDOM, (RS.IsCalcHome ? PitchManager.I.SouthStand : PitchManager.I.NorthStand).GetInteger("StandState"));
            RS.BoredomLevel = 2f;
            BoredomManager.MaybeDoSomething();
            // Boredom is raised again and the wait lasts until the choir text changes; repeating
            // the same song ends in a timeout.
            Until(() => Text(stand) != I18n.T(first));
            Assert.Contains(songs, song => song != first && I18n.T(song) == Text(stand));
        }

        /// <summary>A full-screen event closes by itself once told, also when it has no colour commentary</summary>
        [Fact]
        public void AFullScreenEventWithoutColourCommentaryClosesByItself()
        {
            SingleMatch();
            MatchEvent penalty = new MatchEvent(RS.CalcHasPossession, RS.CurrentPitchState.CurrentPosition(), RS.CurrentMatch.HomeScore,
                RS.CurrentMatch.VisitorsScore, false, MatchEventType.Get("IS_PENALTY"), MatchEvent.HowExcitingKind.EXCITING);
            MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(penalty, RS);
            // WriteUp gets the event's content and null, so the message carries no colour
            // commentary.
            penalty.WriteUp(penalty.GetContent(), null);
            MatchEventUIWriter.UpdateUIAndDoCallbacks();
            Until(() => Text("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/Commenters/CommentersLocalText") == penalty.GetContent());
            Assert.Equal(I18n.T("IS_PENALTY"), Text("MatchMessageWriter/MatchMessageCanvas/MatchMessagePanel/MatchMessageCard/MessageImageTitle"));
            // With no tap at all, the message canvas must close and the buttons come back within
            // 30 game seconds.
            Until(() => !Shown("MatchMessageWriter/MatchMessageCanvas") && Ready(), 30f);
        }

        [Fact]
        public void TappingTheVoidOrACommentatorSpeedsTheMatchUpForAWhile()
        {
            SingleMatch();
            WeatherManager.I.CreateWeather(TheMatchRunningState.Weather.SNOWING);
            // Snow shows its cover and its particles, and leaves the rain cover hidden.
            Assert.True(Shown("PitchManager/SnowCover") && Shown("PitchManager/SnowParticles") && !Shown("PitchManager/RainCover"));
            Tap("VoidTapImage");
            // A tap on the void sets the time scale to the collector's speed-up factor, and within
            // 10 game seconds it is back to 1.
            Assert.Equal(MatchMessageWriter.I.GetComponent<VoidTapCollector>().SpeedUpFactor, Time.timeScale);
            Until(() => Time.timeScale == 1f, 10f);
            // A tap on a commentator ends the typing at once.
            Object.FindObjectsOfType<WhackCommentators>().First().OnMouseUp();
            Assert.True(MatchUIManager.I.EndTyping);
        }
    }
}
