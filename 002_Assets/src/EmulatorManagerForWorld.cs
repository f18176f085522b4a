/*
 * Drives the in-world presentation of an emulator run and turns its result into match events. The
 * first instance is kept in the static I; any later copy is destroyed, and setup runs the base
 * Setup before hiding the goal effects. OnBallInNet plays the net bounce, camera shake and glitch
 * for any goal-type result. OnEmulatorCompleted resets the stands and the settings click, queues
 * restart events when MissedGoal is set, plays the goal or woodwork effects and hands the stored
 * event back to MatchEventUIWriter. AtEventForCallback and MatchEventForCallback must be assigned
 * by MatchEventEmulator.ShowAnimation before completion, because OnEmulatorCompleted and HitWood
 * read them.
 */
using System.Collections.Generic;
using Colorful;
using DG.DeInspektor.Attributes;
using TMPro;
using UnityEngine;
using DG.Tweening;
using DG.DeAudio;
using OL;

namespace FootballDrama
{
    public class EmulatorManagerForWorld : EmulatorManager
    {

        [DeHeader("Emulator in world"), DeEmptyAlert(true)]
        public Camera EmulatorCamera;

        [DeEmptyAlert(true)]
        public Transform EmulatorWorld;

        [DeEmptyAlert(true)]
        public SpriteRenderer EmulatorMask;

        [DeEmptyAlert(true)]
        public SpriteRenderer NorthGoalNet;

        [DeEmptyAlert(true)]
        public SpriteRenderer SouthGoalNet;

        [DeEmptyAlert(true)]
        public SpriteRenderer Tunnell;

        [DeEmptyAlert(true)]
        public SpriteRenderer Shadow;

        /// <summary>
        /// Records which colour set the attacker currently shows. MatchEventEmulator toggles it
        /// with each ExchangeColors call and compares it with MatchEvent.ConcerningCalc to decide
        /// whether another swap is needed.
        /// </summary>
        public bool EmulatorAttackerIsRed = false;

        /// <summary>
        /// Records the current camera orientation. MatchEventEmulator toggles it with each
        /// RotateCamera call so that it stays equal to whether the attacker is the home side,
        /// except for ENTER_FIELD_DEFENDERS.
        /// </summary>
        public bool EmulatorOrientedNorth = false;

        [DeEmptyAlert(true)]
        public Transform Announcements;

        [DeEmptyAlert(true)]
        public TextMeshPro AnnouncementText;

        [DeHeader("Effects config"), DeEmptyAlert(true), SerializeField]
        Transform EffectGoal;

        [DeEmptyAlert(true), SerializeField]
        Transform EffectGoalLabel;

        [DeEmptyAlert(true), SerializeField]
        SpriteRenderer EffectGoalBadge;

        [DeEmptyAlert(true), SerializeField]
        TextMeshPro EffectGoalLabelText;

        [DeEmptyAlert(true), SerializeField]
        Transform EffectNoGoal;

        [DeEmptyAlert(true)]
        public ParticleSystem EffectGoalParticles;

        /// <summary>
        /// Passed to DOShakePosition in OnBallInNet as the duration, the strength vector built from
        /// the two amplitudes, and the vibrato count.
        /// </summary>
        [DeHeader("Shake config")]
        public float ShakeDuration;
        public float ShakeXAmplitude;
        public float ShakeYAmplitude;
        public int ShakeTimes;

        /// <summary>
        /// Enabled for 0.8 seconds during the goal shake in OnBallInNet.
        /// </summary>
        public Glitch EmulatorcameraFX;

        /// <summary>
        /// Set to the result received by OnEmulatorCompleted before the post-processing switch
        /// runs.
        /// </summary>
        public EmulatorResult LatestAnimatorMessage;

        /// <summary>
        /// Stored by ShowAnimation once the mask has faded in, then forwarded by
        /// OnEmulatorCompleted to MatchEventUIWriter.MessagePostAnimations.
        /// </summary>
        public int AtEventForCallback = 0;

        /// <summary>
        /// OnEmulatorCompleted and HitWood read ConcerningCalc from this event, so it must be set
        /// before the run completes.
        /// </summary>
        public MatchEvent MatchEventForCallback;

        /// <summary>
        /// When true, OnEmulatorCompleted queues the events that decide who restarts play after the
        /// failed shot and from where.
        /// </summary>
        public bool MissedGoal;

        /// <summary>
        /// Singleton reference assigned by the first Awake; static helpers here and in
        /// MatchEventEmulator reach the scene instance through it.
        /// </summary>
        public static EmulatorManagerForWorld I;

        private void Awake()
        {
            if (I == null)
            {
                I = this;
                WorldSetup();
            } else
            {
                Debug.Log("EmulatorManagerForWorld duplicated instance");
                Destroy(gameObject);
            }
        }

        private void WorldSetup()
        {
            // The base setup runs first. The goal and no-goal effects then start hidden, and
            // EffectGoal and its label are shown again only for a GOAL result.
            Setup();

            EffectGoal.gameObject.SetActive(false);
            EffectGoalLabel.gameObject.SetActive(false);
            var scale1 = EffectGoalLabel.transform.localScale;
            EffectGoalLabel.transform.localScale = scale1;
            EffectNoGoal.gameObject.SetActive(false);
        }

        /// <summary>
        /// Offside and attacking-foul goals count here too, so the net, shake and glitch play even
        /// for a goal that is disallowed. Timeline: the net bounces at 0 s, the shake and glitch
        /// start at 0.2 s, and the glitch turns off at 1.0 s.
        /// </summary>
        public override void OnBallInNet(EmulatorResult result)
        {
            if (result == EmulatorResult.GOAL_BUT_OFFSIDE || result == EmulatorResult.GOAL_BUT_ATTACK_FOUL || result == EmulatorResult.GOAL)
            {
                AnimateNet();
                DOVirtual.DelayedCall(0.2f, () =>
                {
                    // Uses zero randomness, ShakeTimes as vibrato and snapping on, with a linear
                    // ease.
                    EmulatorCamera.DOShakePosition(ShakeDuration, new Vector3(ShakeYAmplitude, ShakeXAmplitude, 0), ShakeTimes, 0, true).SetEase(Ease.Linear);
                    EmulatorcameraFX.enabled = true;
                    DOVirtual.DelayedCall(0.8f, () =>
                    {
                        EmulatorcameraFX.enabled = false;
                    });
                });
            }
        }

        /// <summary>
        /// Reads the running state through the singletons. A NONE result comes from the
        /// close-by-hand timer in ShowAnimation and skips the announcement.
        /// </summary>
        public override void OnEmulatorCompleted(EmulatorResult result)
        {

            var EM = EmulatorManagerForWorld.I;
            var RS = TheMatch.I.RS;
            var UI = FVManager.I().UISettings;

            var pitchState = RS.CurrentPitchState;

            // Re-enables the settings click 2 s later, undoing the TurnOffSettingsClick call in
            // ShowAnimation.
            DOVirtual.DelayedCall(2, () =>
            {
                SettingsManager.TurnOnSettingsClick();
            });

            PitchManager.I.NorthStand.SetInteger("StandState", 0);
            PitchManager.I.SouthStand.SetInteger("StandState", 0);

            // The colour-over-lifetime module is a struct, but assigning through it still updates
            // the particle system, so the tint applies without writing the module back. Reddish
            // marks events concerning Calc and blueish marks the opponent.
            var pcolor = EffectGoalParticles.colorOverLifetime;
            if (MatchEventForCallback.ConcerningCalc)
            {
                pcolor.color = new ParticleSystem.MinMaxGradient(UI.PaleReddish);
            } else
            {
                pcolor.color = new ParticleSystem.MinMaxGradient(UI.PaleBlueish);
            }

            // A failed shot restarts in one of three ways: the ball bounces out to the attack, the
            // defence keeps a ball bounced to it, or otherwise a goalkeeper kick follows.
            if (EM.MissedGoal)
            {
                if (EM.DefenceLosePossession == DefenceLosePossessionType.BOUNCED_TO_ATTACK)
                {
                    MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
                        new MatchEvent(RS.CalcHasPossession, pitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore, true, MatchEventType.Get("BOUNCED_OUT_TO_ATTACK", false), MatchEvent.HowExcitingKind.EXCITING)
                        {
                            BallOwnerStandState = MatchEvent.SupportersState.EXCITED
                        }, RS
                    );
                } else if (EM.DefenceKeepsPossession && EM.AttackLosePossession == AttackLosePossessionType.BOUNCED_TO_DEFENCE)
                {
                    // SwitchControl runs before the event is built, so CalcHasPossession already
                    // names the defending side.
                    RS.SwitchControl();
                    MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
                        new MatchEvent(RS.CalcHasPossession, pitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore, true, MatchEventType.Get("BOUNCED_OUT_TO_DEFENCE", false), MatchEvent.HowExcitingKind.EXCITING), RS
                    );

                } else // Goalkeeper trajectory with possibility of losing ball
                {
                    // The kick belongs to the defending side, so control switches first. The ball
                    // is then placed in the centre zone of the end that side defends: south if it
                    // attacks north, north otherwise.
                    RS.SwitchControl();
                    if (RS.IsControllerTheOneAttackingNorth()) {
                        pitchState.SetCurrentPosition(PitchState.FieldZone.SOUTH_CENTRE);
                    } else {
                        pitchState.SetCurrentPosition(PitchState.FieldZone.NORTH_CENTRE);
                    }

                    MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
                        new MatchEvent(RS.CalcHasPossession, pitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore, true, MatchEventType.Get("GOALKEEPER_KICK", false), MatchEvent.HowExcitingKind.SO_SO), RS
                    );

                    // The kick lands in MIDFIELD_MIDFIELD or in the midfield zone on the keeper's
                    // half. For example, from NORTH_CENTRE the candidates are MIDFIELD_MIDFIELD
                    // and MIDFIELD_NORTH, and whichever TT.Shuffle puts first becomes the new
                    // position.
                    var possibilities = new List<PitchState.FieldZone> {
                    PitchState.FieldZone.MIDFIELD_MIDFIELD
                };

                if (pitchState.CurrentPosition() == PitchState.FieldZone.NORTH_CENTRE)
                {
                    possibilities.Add(PitchState.FieldZone.MIDFIELD_NORTH);
                } else
                {
                    possibilities.Add(PitchState.FieldZone.MIDFIELD_SOUTH);
                }
                TT.Shuffle(possibilities);
                pitchState.SetCurrentPosition(possibilities[0]);
                // A uniform draw is compared with the likelihood, so a chance of 0.3 loses the
                // ball on about three kicks in ten. In that case control switches back to the
                // attackers before the event is queued.
                if (Random.Range(0f, 1f) < TheMatch.I.Likelyhoods.ChanceOfLosingBallFromGoalkeeperKick())
                {
                    RS.SwitchControl();
                    MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
                        new MatchEvent(RS.CalcHasPossession, pitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore, true, MatchEventType.Get("GOALKEEPER_KICK_LOST_BALL", false), MatchEvent.HowExcitingKind.EXCITING), RS
                    );
                } else
                {
                    MatchEventBuilder.MakeEventHappenAndAddToDisplayQueue(
                        new MatchEvent(RS.CalcHasPossession, pitchState.CurrentPosition(), RS.CurrentMatch.HomeScore, RS.CurrentMatch.VisitorsScore, true, MatchEventType.Get("GOALKEEPER_KICK_AFTER", false), MatchEvent.HowExcitingKind.SO_SO), RS
                    );
                }
            }
        }

            // Post-processing behaviour
            LatestAnimatorMessage = result;
            // All four woodwork results, crossbar or post, bouncing back or going out, are counted
            // through HitWood. The goalkeeper results need no effect here.
            switch (result)
            {
                case EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR:
                    HitWood();
                    break;

                case EmulatorResult.NO_GOAL_BOUNCED_POST:
                    HitWood();
                    break;

                case EmulatorResult.NO_GOAL_OUT_HIT_CROSSBAR:
                    HitWood();
                    break;

                case EmulatorResult.NO_GOAL_OUT_HIT_POST:
                    HitWood();
                    break;

                case EmulatorResult.GOAL:
                    // The goal label pops from 0.1 to scale 3 over FadeSlow, holds for 1 s,
                    // shrinks back over FadeFast and is then hidden. EffectGoal itself is hidden
                    // by the delayed call at the end of this method.
                    EffectGoal.gameObject.SetActive(true);
                    EffectGoalLabel.gameObject.SetActive(true);
                    var small = new Vector3(0.1f, 0.1f, 1);
                    EffectGoalLabel.localScale = small;
                    if (MatchEventForCallback.ConcerningCalc) {
                        EffectGoalBadge.color = UI.PaleReddish;
                    } else {
                        EffectGoalBadge.color = UI.PaleBlueish;
                    }
                    // The badge fades to 0.7 alpha over 0.2 s, tinted by the same Calc or opponent
                    // rule as the particles.
                    EffectGoalBadge.DOFade(0.7f, 0.2f);
                    EffectGoalLabel.DOScale(3, UI.FadeSlow).SetEase(Ease.InOutBack).OnComplete(() =>
                    {
                        DOVirtual.DelayedCall(1, () =>
                        {
                            EffectGoalLabel.DOScale(small, UI.FadeFast).SetEase(Ease.InBack).OnComplete(() => {
                                EffectGoalLabel.gameObject.SetActive(false);
                            });
                        });
                    });
                    // The text is filled in during the same frame the label is activated.
                    EffectGoalLabelText.text = I18n.T("GOAL");

                    break;

                case EmulatorResult.NO_GOAL_GOALKEEPER_GRABBED:
                    break;

                case EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED:
                    break;
            }

            LatestResult = result;

            VoidTapCollector.RestoreScale();
            SettingsManager.I.ThreeDObjectsInInnerSpace();

            // Passes the event index and match event stored by ShowAnimation back to the UI writer
            // once the scene is restored.
            MatchEventUIWriter.MessagePostAnimations(AtEventForCallback, MatchEventForCallback, TheMatch.I.RS, true);

            // A NONE result writes no announcement. Other results look up a key built from the
            // enum name, so GOAL gives ANNOUNCEMENT_GOAL.
            if (result != EmulatorResult.NONE)
            {
                AnnouncementText.text = "";
                AnnouncementText.color = UI.Yellowish;
                TT.RevealCharactersConfig annConfig = new TT.RevealCharactersConfig(AnnouncementText, I18n.T("ANNOUNCEMENT_" + result), UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause);
                TT.RevealCharacters(annConfig, 0);
            }
            // Cleanup timeline: emulator audio fades at 0.4 s, and the goal and no-goal effects
            // are hidden at 3.4 s after completion.
            DOVirtual.DelayedCall(0.4f, () =>
            {
                FVAudioManager.FadeOutGroup(DeAudioGroupId.EmulatorEffects);
                SettingsManager.I.ThreeDObjectsInInnerSpace();
                DOVirtual.DelayedCall(3, () =>
                {
                    EffectGoal.gameObject.SetActive(false);
                    EffectNoGoal.gameObject.SetActive(false);
                });
            });
        }

        /// <summary>
        /// Only the north net is bounced: its X scale goes to 0.4 over 0.5 s and yoyos back, taking
        /// 1 s in total.
        /// </summary>
        void AnimateNet()
        {
            NorthGoalNet.transform.DOScaleX(0.4f, 0.5f).SetLoops(2, LoopType.Yoyo);
        }

        /// <summary>
        /// Counts a woodwork hit toward Calc's match state when the stored event concerns Calc, and
        /// toward the opponent's otherwise.
        /// </summary>
        static void HitWood()
        {
            if (EmulatorManagerForWorld.I.MatchEventForCallback.ConcerningCalc)
            {
                TheMatch.I.RS.CalcLocalMatchState.NumberOfWoods++;
            } else
            {
                TheMatch.I.RS.OppLocalMatchState.NumberOfWoods++;
            }
        }
    }
}
