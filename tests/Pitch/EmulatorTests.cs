/*
 * Plays match actions through the pitch emulator and checks the outcome. AttackWith forces an
 * attack with a chosen outcome. The tests then wait with Pitch.Until for the emulator to run,
 * report a result and close, and for the commentary to show the event, which Stated checks against
 * the commentary rows for that event type. Other tests check the pure mapping from attack type,
 * set piece and outcome to an action group, and the pitch overview's focus, goal colours and
 * weather. Tester tests run each shipped config, and BallAt steps one frame to see how a ball
 * position ends an action.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static FootballDrama.EmulatorManager;
using Group = FootballDrama.EmulatorConfiguration.ActionGroup;
using Zone = FootballDrama.PitchState.FieldZone;

namespace FootballDrama.Tests.Pitch
{
    /// <summary>The pitch emulator: match actions played on the mini-pitch, the group picked for an attack, the pitch overview, the tester</summary>
    [Collection(EngineCollection.Name)]
    public class EmulatorTests : OwnMachine
    {
        /// <summary>Calchester in possession in the opponents' box: the next action is an attack with the outcome forced</summary>
        static void AttackWith(TheMatchRunningState RS, InitiativeHandler.InitiativeOutcome outcome)
        {
            // Possession goes to Calchester and any pending set piece is cleared, so the plain
            // attack groups are picked.
            RS.CalcHasPossession = true;
            RS.SetPending = TheMatchRunningState.SetPiecePending.NONE;
            // The ball goes to the centre zone of whichever end Calchester attacks, north or
            // south.
            RS.CurrentPitchState.SetCurrentPosition(RS.IsControllerTheOneAttackingNorth() ? Zone.NORTH_CENTRE : Zone.SOUTH_CENTRE);
            TheMatch.I.InitiativeOutcomeForcedForDebug = outcome;
            // Starts the team action, which picks the forced outcome instead of rolling one.
            TheMatch.I.ATeamAction(false);
        }

        /// <summary>The commentary shows the event's text, and that text is one of the commentary rows of that kind (Calchester attacking)</summary>
        static bool Stated(MatchEvent me, string kind, TheMatchRunningState RS)
        {
            // Both sides must match: the commentary line shown must equal the event's text, and
            // that text must equal one of the type's descriptions once its placeholders are filled
            // in. Calchester fills the ball-controller placeholder and the opposition fills the
            // other one, so the check only passes for a Calchester attack.
            return MatchUIManager.I.CommentatorMessage.text == me.GetContent() && MatchEventType.Get(kind).Descriptions.Any(d => d.MainDescription()
                .Replace("BALL_CONTROLLER_TEAM", RS.Calc.CommentaryName).Replace("BALL_NONCONTROLLER_TEAM", RS.Opposition.CommentaryName) == me.GetContent());
        }

        [Fact]
        public void AnAttackPlaysItsActionOnTheMiniPitchAndTheCommentaryStatesTheResult()
        {
            TheMatchRunningState RS = Pitch.Match();
            EmulatorManagerForWorld EM = EmulatorManagerForWorld.I;
            // The total goals before the attack, so that exactly one goal can be checked for
            // later.
            int goals = RS.CurrentMatch.HomeScore + RS.CurrentMatch.VisitorsScore;

            AttackWith(RS, InitiativeHandler.InitiativeOutcome.GOAL_TEAM);
            Assert.True(Pitch.Until(() => EM.EmulatorWorld.gameObject.activeSelf && EM.ActionPhase == ActionPhaseConst.RUNNING));
            // A forced GOAL_TEAM outcome loads this config.
            Assert.Equal("GoalTeam_01", EM.ConfigToLoad);
            Vector3 start = Ball.I.transform.position;
            Assert.True(Pitch.Until(() => EM.LatestResult != EmulatorResult.NONE));
            Assert.Equal(EmulatorResult.GOAL, EM.LatestResult);
            OL.Point net = VirtualGrid.I.FindPointAtPosition(Ball.I.transform.position);
            // The ball ends between x 12 and 16 at y 39 or higher, which is the same goal mouth
            // that the BallAt test counts as a goal. It must also have moved from where it
            // started.
            Assert.True(net.Y >= 39 && net.X >= 12 && net.X <= 16 && Ball.I.transform.position != start);
            Assert.Equal(goals + 1, RS.CurrentMatch.HomeScore + RS.CurrentMatch.VisitorsScore);
            MatchEvent goal = EM.MatchEventForCallback;
            Assert.True(Pitch.Until(() => Stated(goal, "GOAL_TEAM", RS)));
            Assert.True(Pitch.Until(() => !EM.EmulatorWorld.gameObject.activeSelf));
            // Waits for the pitch to be ready before the next attack is forced.
            Assert.True(Pitch.Until(Pitch.Ready, 60));

            AttackWith(RS, InitiativeHandler.InitiativeOutcome.NO_GOAL);
            // The event is caught while the action is still running, before any result is set.
            Assert.True(Pitch.Until(() => EM.ActionPhase == ActionPhaseConst.RUNNING && EM.LatestResult == EmulatorResult.NONE));
            MatchEvent miss = EM.MatchEventForCallback;
            Assert.False(miss.EmulatorSuccessfull);
            EmulatorResult[] kinds = miss.EmulatorDefenceKeepsPossession
                ? Enum.GetValues<EmulatorResult>().Where(r => r.ToString().StartsWith("NO_GOAL")).ToArray()
                : new[] { EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED, EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR, EmulatorResult.NO_GOAL_BOUNCED_POST };
            Assert.True(Pitch.Until(() => EM.LatestResult != EmulatorResult.NONE));
            Assert.Contains(EM.LatestResult, kinds);
            string[] queued = RS.CreateATeamsActionIfNeeded().MatchEvents.Select(e => e.Type.Name).ToArray();
            // The queued follow-up depends on who lost the ball. A defence bounce to the attack
            // gives BOUNCED_OUT_TO_ATTACK, an attack bounce to the defence gives
            // BOUNCED_OUT_TO_DEFENCE, and otherwise a GOALKEEPER_KICK is queued.
            Assert.Contains(EM.DefenceLosePossession == DefenceLosePossessionType.BOUNCED_TO_ATTACK ? "BOUNCED_OUT_TO_ATTACK"
                : EM.AttackLosePossession == AttackLosePossessionType.BOUNCED_TO_DEFENCE ? "BOUNCED_OUT_TO_DEFENCE" : "GOALKEEPER_KICK", queued);
            // Calchester keeps possession only if the ball bounced back to the attack or the
            // keeper's kick lost the ball.
            Assert.Equal(queued.Contains("BOUNCED_OUT_TO_ATTACK") || queued.Contains("GOALKEEPER_KICK_LOST_BALL"), RS.CalcHasPossession);
            // For a miss, the name of the emulator result is the commentary event type that Stated
            // checks.
            Assert.True(Pitch.Until(() => Stated(miss, EM.LatestResult.ToString(), RS)));
            // The miss leaves the score as it was after the goal.
            Assert.Equal(goals + 1, RS.CurrentMatch.HomeScore + RS.CurrentMatch.VisitorsScore);
            Assert.True(Pitch.Until(() => !EM.EmulatorWorld.gameObject.activeSelf));
            Assert.True(Pitch.Until(Pitch.Ready, 60));
        }

        [Fact]
        public void AnAttackGetsTheActionGroupOfItsSetPiece()
        {
            // A bare state object is enough, because the group depends only on the set piece
            // fields set here, the attack type and the outcome.
            TheMatchRunningState RS = ScriptableObject.CreateInstance<TheMatchRunningState>();
            Func<TheMatch.TypeOfAttack, InitiativeHandler.InitiativeOutcome, Group> pick = (attack, outcome) => MatchEventEmulator.GetActionForEvent(attack, RS, outcome);
            var hero = TheMatch.TypeOfAttack.HERO;
            var team = TheMatch.TypeOfAttack.TEAM;
            var noGoal = InitiativeHandler.InitiativeOutcome.NO_GOAL;

            RS.SetPending = TheMatchRunningState.SetPiecePending.CORNER;
            RS.CornerIsRight = true;
            // For corners, the side picks LEFT or RIGHT, and a hero or team attack picks SOLO or
            // TEAM.
            Assert.Equal(new[] { Group.CORNER_RIGHT_SOLO, Group.CORNER_RIGHT_TEAM }, new[] { pick(hero, noGoal), pick(team, noGoal) });
            RS.CornerIsRight = false;
            Assert.Equal(new[] { Group.CORNER_LEFT_SOLO, Group.CORNER_LEFT_TEAM }, new[] { pick(hero, noGoal), pick(team, noGoal) });
            // An OFFSIDE outcome gives GOAL_OFFSIDE, even with a corner still pending.
            Assert.Equal(Group.GOAL_OFFSIDE, pick(team, InitiativeHandler.InitiativeOutcome.OFFSIDE));
            RS.SetPending = TheMatchRunningState.SetPiecePending.PENALTY;
            // For penalties, a hero miss gives PENALTY and a team goal gives PENALTY_SLOW.
            Assert.Equal(new[] { Group.PENALTY, Group.PENALTY_SLOW }, new[] { pick(hero, noGoal), pick(team, InitiativeHandler.InitiativeOutcome.GOAL_TEAM) });
            RS.SetPending = TheMatchRunningState.SetPiecePending.FREE_KICK;
            Assert.Equal(new[] { Group.FREE_KICK_GOALSHOT, Group.FREE_KICK_TEAM_GOALSHOT }, new[] { pick(hero, noGoal), pick(team, noGoal) });
            RS.SetPending = TheMatchRunningState.SetPiecePending.NONE;
            // With no set piece, a hero goal gives GOAL_SOLO and a team miss still gives
            // GOAL_TEAM.
            Assert.Equal(new[] { Group.GOAL_SOLO, Group.GOAL_TEAM }, new[] { pick(hero, InitiativeHandler.InitiativeOutcome.GOAL_HERO), pick(team, noGoal) });
        }

        [Fact]
        public void ThePitchOverviewFollowsTheBallAndSwitchesSidesAtHalfTime()
        {
            TheMatchRunningState RS = Pitch.Match();
            PitchManager pitch = PitchManager.I;
            Transform centre = pitch.GetUIConfigForZone(Zone.NORTH_CENTRE).BallCenter;
            // The north centre ball centre is moved to a known spot, so the focus position can be
            // predicted.
            centre.position = new Vector3(0.5f, 4f, 0f);
            bool done = false;
            pitch.UpdateFields(true, true, Zone.MIDFIELD_NORTH);
            // The first move goes to midfield, so the move to the centre is a real change of zone.
            EngineLoop.Advance(2);
            // The callback sets done when the focus move finishes. The test waits at most 3 for
            // it.
            pitch.UpdateFields(true, true, Zone.NORTH_CENTRE, () => done = true);
            Assert.True(Pitch.Until(() => done, 3));
            // The focus ends half the sprite's width to the right of the ball centre. With the
            // centre at (0.5, 4, 0) and a sprite 1 wide, it ends at (1, 4, 0).
            Assert.Equal(centre.position + new Vector3(centre.GetComponent<SpriteRenderer>().bounds.size.x / 2, 0f, 0f), pitch.ActionFocus.position);
            Assert.Equal((int)BallAnimationManager.AnimationState.TO_DANGER, BallAnimationManager.I.BallAnimator.GetInteger("GamePlayState"));
            // a wing turns the focus 45 degrees off the way the team in possession goes (north 90, south -90), after another wing or a flip too
            pitch.UpdateFields(true, true, Zone.NORTH_EAST);
            EngineLoop.Advance(2);
            pitch.UpdateFields(true, true, Zone.NORTH_WEST);
            EngineLoop.Advance(2);
            // North attacking (90) turned 45 degrees gives 135.
            Assert.Equal(135f, pitch.ActionFocus.localEulerAngles.z, 0.5f);
            pitch.UpdateFields(false, true, Zone.SOUTH_EAST);
            EngineLoop.Advance(2);
            // With false, the team in possession goes south (-90). Turned 45 degrees this gives
            // -45, which is read back as 315 because local Euler angles lie between 0 and 360.
            Assert.Equal(315f, pitch.ActionFocus.localEulerAngles.z, 0.5f);

            Color calc = TheMatch.I.Config.CalcesterColor;
            // The south goal shows Calchester's colour exactly when Calchester is home, and the
            // second half swaps it.
            Assert.Equal(RS.IsCalcHome, pitch.SouthGoalOwner.color == calc);
            MatchHalfTimeEvents.CreateStartSecondHalfEvent();
            Assert.Equal(!RS.IsCalcHome, pitch.SouthGoalOwner.color == calc);

            WeatherManager.I.CreateWeather(TheMatchRunningState.Weather.STORM);
            // A storm makes rain with at most 1500 particles and no snow. Snow then replaces the
            // rain.
            Assert.Equal(1500, GameObject.Find("PitchManager/RainParticles").GetComponent<ParticleSystem>().main.maxParticles);
            Assert.Null(GameObject.Find("PitchManager/SnowParticles"));
            WeatherManager.I.CreateWeather(TheMatchRunningState.Weather.SNOWING);
            Assert.NotNull(GameObject.Find("PitchManager/SnowParticles"));
            Assert.Null(GameObject.Find("PitchManager/RainParticles"));
        }

        [Fact]
        public void TheTesterHasAButtonPerConfigThatRunsItAndLogsTheResult()
        {
            EmulatorManagerWithTester tester = Pitch.Tester();
            // One button per config, named after it and in the same order.
            Assert.Equal(tester.AllConfigs.Select(c => c.Name), tester.ConfigButtonPanel.Cast<Transform>().Select(button => button.name));
            tester.SetSuccess();
            // The label shows success turned on for the configs run below.
            Assert.Equal("GOAL True", tester.SuccessButtonText.text);
            var log = new System.IO.StringWriter();
            var console = Console.Out;
            // Completion is reported through Console output, so the output is captured to a
            // StringWriter and restored in the finally block.
            Console.SetOut(log);
            try
            {
                foreach (ActionConfigAsset config in tester.AllConfigs)
                {
                    Assert.True(UnityEngine.EventSystems.EventSystem.Click(GameObject.Find(config.Name)));
                    Assert.Equal(config.Name, tester.ConfigToLoad);
                    // Clicking loads the config and places Attacker1 at the position of its first
                    // player entry.
                    Assert.Equal(JsonUtility.FromJson<FieldActorData>(config.Players[0]).PositionForJson, GameObject.Find("Attacker1").transform.position);
                    tester.TestCurrent();
                    // ENTER_FIELD groups are not shots and log no completion line. For them the
                    // EndsWith below checks against an empty string.
                    bool shot = !config.Group.StartsWith("ENTER_FIELD");
                    // Passing config.Name as the message names the config whose run timed out.
                    Assert.True(Pitch.Until(() => (!shot || log.ToString().Contains("OnEmulatorCompleted")) && tester.ActionPhase == ActionPhaseConst.COMPLETED, 13), config.Name);
                    // Offside configs must end with GOAL_BUT_OFFSIDE, and other shots with a plain
                    // GOAL.
                    Assert.EndsWith(shot ? config.InvalidGoalOffside ? "OnEmulatorCompleted GOAL_BUT_OFFSIDE" : "OnEmulatorCompleted GOAL" : "", log.ToString().Trim());
                    Assert.DoesNotContain("watchdog", log.ToString());
                    // The log is cleared so each config's checks only see its own run.
                    log.GetStringBuilder().Clear();
                }
                tester.SetSuccess();
                tester.SetPossession();
                Assert.Equal("DKP True", tester.KeepButtonText.text);
                tester.TestCurrent();
                // After the second SetSuccess, the last config loaded must now end in some
                // NO_GOAL_ result.
                Assert.True(Pitch.Until(() => log.ToString().Contains("OnEmulatorCompleted NO_GOAL_"), 13));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void AnActionWhoseLineAimsAtAnActorNotOnThePitchIsRestoredAndPlayed()
        {
            EmulatorManagerWithTester tester = Pitch.Tester();
            ActionConfigAsset shipped = tester.AllConfigs.First(c => c.Players.Any(p => p.Contains("\"TargetActorId\":\"Attacker3\"")));
            // A copy is edited, so the shipped asset stays as it is.
            ActionConfigAsset config = UnityEngine.Object.Instantiate(shipped);
            // Every line aimed at Attacker3 now aims at Attacker4, the actor that the test's name
            // says is not on the pitch.
            config.Players = shipped.Players.Select(p => p.Replace("\"TargetActorId\":\"Attacker3\"", "\"TargetActorId\":\"Attacker4\"")).ToList();
            // The ball starts at zero, so the assert can tell that RestoreConfig moved it.
            Ball.I.transform.position = Vector3.zero;
            EmulatorManager.RestoreConfig(config);
            Assert.Equal(config.BallPosition, Ball.I.transform.position);
            tester.TestCurrent();
            // Despite the missing target, the action still runs to COMPLETED within 13.
            Assert.True(Pitch.Until(() => tester.ActionPhase == ActionPhaseConst.COMPLETED, 13));
        }

        /// <summary>The ball at a grid point while an action runs: what the next frame makes of it (a goal is celebrated, an out is stopped and closed)</summary>
        static ActionPhaseConst BallAt(EmulatorManagerWithTester tester, int x, int y, bool successful, bool offside = false)
        {
            // Sets up a running action with the given success and offside flags. It then puts the
            // ball on grid point (x, y), steps one frame and returns the phase that frame leaves.
            tester.ActionSuccessful = successful;
            tester.InvalidGoalOffside = offside;
            tester.ActionPhase = ActionPhaseConst.RUNNING;
            Ball.I.transform.position = VirtualGrid.I.FindPositionAtPoint(x, y);
            EngineLoop.Step();
            return tester.ActionPhase;
        }

        [Fact]
        public void TheBallIsAGoalBetweenThePostsOnTheGoalLineAndOutBeyondTheLines()
        {
            EmulatorManagerWithTester tester = Pitch.Tester();
            // A successful action with the ball between x 12 and 16 on y 39 or 40 is a goal.
            Assert.Equal(ActionPhaseConst.GOAL_CELEBRATING, BallAt(tester, 12, 39, true));
            Assert.Equal(ActionPhaseConst.GOAL_CELEBRATING, BallAt(tester, 16, 40, true));
            // Without success, the ball in the goal mouth is not counted and the action keeps
            // running.
            Assert.Equal(ActionPhaseConst.RUNNING, BallAt(tester, 14, 39, false));
            // x 11 is just outside the post, so the ball stays in play.
            Assert.Equal(ActionPhaseConst.RUNNING, BallAt(tester, 11, 39, true));
            // x 17 on y 40 is past the post and beyond the line, so the action ends.
            Assert.Equal(ActionPhaseConst.COMPLETED, BallAt(tester, 17, 40, true));
            // An offside goal ends the action rather than being celebrated.
            Assert.Equal(ActionPhaseConst.COMPLETED, BallAt(tester, 14, 40, true, offside: true));
            // x 0 and x 28 are out. x 1 and x 27 are still in play, even at y 38 or y 0.
            Assert.Equal(ActionPhaseConst.COMPLETED, BallAt(tester, 0, 20, true));
            Assert.Equal(ActionPhaseConst.COMPLETED, BallAt(tester, 28, 20, true));
            Assert.Equal(ActionPhaseConst.RUNNING, BallAt(tester, 1, 38, true));
            Assert.Equal(ActionPhaseConst.RUNNING, BallAt(tester, 27, 0, true));
        }

        [Fact]
        public void EveryGroupTheMatchAsksForHasAConfigAndTheShownOneIsRemembered()
        {
            EmulatorManagerWithTester tester = Pitch.Tester();
            // NONE and EXIT_FIELD are the only groups left out.
            foreach (Group group in Enum.GetValues<Group>().Where(g => g != Group.NONE && g != Group.EXIT_FIELD))
            {
                string name = MatchEventEmulator.GetEmulatorByGroup(group);
                // Single fails unless exactly one config has the returned name, and that config's
                // Group must equal the enum's name.
                Assert.Equal(group.ToString(), tester.AllConfigs.Single(c => c.Name == name).Group);
                // After the lookup, the config's entry in the emulator memory reads 1, so asking
                // for a group records its config as shown.
                Assert.Equal(1f, FVManager.I().EmulatorActionsShown.EpisodeCurrentMemory(name));
            }
        }
    }
}
