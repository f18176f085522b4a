/*
 * Drives one actor on the pitch through its ordered list of configured lines while the emulator's
 * action phase is RUNNING. In each frame, Update moves to the next line once the current line's
 * state has ended or was never ready. It starts the line either directly or through
 * FieldActorPerformer, depending on the action, and ends it once ForceActionToLast, scaled by
 * reproduction speed, has passed. For continuous actions it also calls a per-frame performer.
 * Start registers the actor with the emulator and caches the configuration that
 * UpdateWorldAroundMe needs, and the first Update subscribes to phase changes so that a goal
 * celebration stops all tweens. ResetForRestart clears line progress for a new run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using OL;
using DG.DeInspektor.Attributes;

namespace FootballDrama
{
    public class FieldActor : MonoBehaviour
    {

        [HideInInspector]
        public FieldActorData Data;

        /// <summary>
        /// Editable
        /// </summary>
        [DeHeader("Actor config", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        public string Name;
        public string ShirtNumber;

        public Vector2 GameGoalStartPosition;

        public FieldActorTypeConst Type;

        public bool Attacking;


        /// <summary>
        /// Editable - the tasks assigned to the actor
        /// </summary>
        [DeHeader("Lines config", "FFFFFFFF", "4C7353FF", FontStyle.Bold, 11)]
        public List<FieldActorConfigLine> EditorLines = new List<FieldActorConfigLine>();

        /// <summary>
        /// Computed - the task he's currently pursuing
        /// </summary>
        [DeHeader("Computed - Current Line", "000000FF", "C7B299FF", FontStyle.Bold, 11)]
        [Multiline]
        public string CurrentLineDebug;

        /// <summary>
        /// Index into EditorLines of the current line; -1 means no line has been taken yet, so the
        /// first advance lands on 0.
        /// </summary>
        int AtCurrentLine;
        [NonSerialized]
        public FieldActorConfigLine CurrentLine;

        State CurrentLineState;
        /// <summary>
        /// Game time at which the current line was started; Update compares it against
        /// ForceActionToLast.
        /// </summary>
        public float CurrentLineStartedAt = 0;

        /// <summary>
        /// Computed - the world around him
        /// </summary>
        [DeHeader("Computed - World around", "000000FF", "C7B299FF", FontStyle.Bold, 11)]
        public bool BallKickable;
        public bool BallBeyondMeTowardsGoal;

        /// <summary>
        /// Computed - the actor state
        /// </summary>
        [DeHeader("Computed - State", "000000FF", "C7B299FF", FontStyle.Bold, 11)]

        public Setuppable Setup;

        /// <summary>
        /// Tweens owned by this actor; StopAnyMovement kills and clears all three.
        /// </summary>
        public Tweener IntentTween;
        public Tweener localTween;
        public Tweener BallTween;

        /// <summary>
        /// Cached in Start, so UpdateWorldAroundMe must not run before Start.
        /// </summary>
        EmulatorConfiguration ECG;

        public FieldActorConfigLine LastLoggedLine;

        void Awake()
        {
            DoSetup();
        }

        void DoSetup()
        {
            // A fresh Setuppable makes the next Update treat the actor as not yet set up, so it
            // subscribes to phase changes again.
            Setup = Setuppable.NewInstance();

            ResetForRestart();
        }


        public void ResetForRestart()
        {
            CurrentLine = null;
            CurrentLineState = null;
            CurrentLineStartedAt = 0;

            // Set to -1 so that the next advance in Update starts from the first line.
            AtCurrentLine = -1;
            CurrentLineDebug = "No CurrentLine";
        }


        // Use this for initialization
        void Start()
        {
            ECG = EmulatorManager.I().Config;

            EmulatorManager.I().AllActors.Add(this);
        }

        // Update is called once per frame
        void Update()
        {
            if (Setup.IsToBeSetupped())
            {
                Setup.SetupCompleted();
                // Unsubscribing first keeps the handler registered at most once when ResetAction
                // makes this block run again.
                EmulatorManager.EmulationStateChanged -= EmulationStateChanged;
                EmulatorManager.EmulationStateChanged += EmulationStateChanged;
            }
            if (EmulatorManager.I().ActionPhase != EmulatorManager.ActionPhaseConst.RUNNING)
            {
                return;
            }

            // Losing the current line restarts the list from the top.
            if (CurrentLine == null)
            {
                AtCurrentLine = -1;
            }

            // Advances only while lines remain after the current one. Once the last line is
            // reached, it stays current even after it ends, and no further line is taken.
            if (EditorLines.Count > 0 && AtCurrentLine < EditorLines.Count - 1)
            {
                // A new line is taken only when there is no state yet, the state is not ready, or
                // the line has ended; a running line blocks advancing.
                if (CurrentLineState == null || CurrentLineState.IsNotReady() || CurrentLineState.IsEnded())
                {
                    AtCurrentLine++;
                    CurrentLine = EditorLines[AtCurrentLine];
                    CurrentLineState = State.NewInstance();
                    CurrentLineState.SetupCompleted();
                }
            }

            // A zero ForceActionToLast means no time limit. The limit is divided by the
            // reproduction speed scale: with ForceActionToLast 4 and a scale of 2, the line ends
            // once 2 units of game time have passed since it started.
            if (CurrentLine != null && CurrentLineState.IsRunning() && !Mathf.Approximately(CurrentLine.ForceActionToLast, 0f)
                        && SimpleGameTimeManager.GameElapsedTime - CurrentLineStartedAt > CurrentLine.ForceActionToLast / EmulatorManager.I().ReproductionSpeedScale)
            {
                
                EndActionForCurrentLine();
                return;
            }


                // Stay, mark, unmark and reach start here at once, while move, kick and shot
                // actions are handed to FieldActorPerformer with this actor.
                if (CurrentLine != null && CurrentLineState.IsReadyToRun())
            {
                switch (CurrentLine.Action) {
                    case Act.STAY:
                        StartActionForCurrentLine();
                        break;

                    case Act.MARK:
                        StartActionForCurrentLine();
                        break;
                    case Act.UNMARK:
                        StartActionForCurrentLine();
                        break;

                    case Act.GO_TO:
                            FieldActorPerformer.MoveTo(this);
                        break;

                    case Act.REACH_FOR_BALL:
                        StartActionForCurrentLine();
                        break;

                    case Act.KICK_BALL_TO_STRAIGHT:
                        FieldActorPerformer.KickIfInRange(this);
                        break;

                    case Act.KICK_BALL_TO_ROUND:
                        FieldActorPerformer.KickIfInRange(this);
                        break;

                    case Act.SHOT_TO_GOAL_POWER:
                            FieldActorPerformer.GoalShotIfInRange(this);
                            break;
                        case Act.SHOT_TO_GOAL_PRECISION:
                            FieldActorPerformer.GoalShotIfInRange(this);
                            break;
                        case Act.SHOT_TO_GOAL_ROUND:
                            FieldActorPerformer.GoalShotIfInRange(this);
                            break;
                }	
            }
            // Only these four actions get a per-frame performer call while running; stay calls
            // MicroMove with an argument of 1.
            if (CurrentLineState != null && CurrentLineState.IsRunning())
            {
                switch (CurrentLine.Action) {
                    case Act.STAY:
                        FieldActorPerformer.MicroMove(this, 1);
                        break;
                    
                    case Act.MARK:
                        FieldActorPerformer.Mark(this) ;
                        break;
                    case Act.UNMARK:
                        FieldActorPerformer.Unmark(this);
                        break;

                    case Act.REACH_FOR_BALL:
                        FieldActorPerformer.Reach(this);
                        break;
                }
            }
            if (CurrentLine == null) {
                CurrentLineDebug = "No CurrentLine";
            } else {
                // Mirrors the line index, action and state into the multiline inspector field for
                // debugging.
                CurrentLineDebug = "AtCurrentLine " + AtCurrentLine + "\nCurrentLine " + CurrentLine.Action + "\nState " + CurrentLineState;
            }
        }

        public void StartActionForCurrentLine()
        {
            CurrentLineState.Run();
            // The start time comes from game time, so the forced-duration check in Update measures
            // from this point.
            CurrentLineStartedAt = SimpleGameTimeManager.GameElapsedTime;
        }

        public void EndActionForCurrentLine()
        {
            // Movement stops even if the state is not running; the state moves to ended only when
            // it was running.
            StopAnyMovement();
            if (CurrentLineState.IsRunning())
            {
                CurrentLineState.End();
            }
        }

        void EmulationStateChanged()
        {
            // Only GOAL_CELEBRATING acts here. Tweens are killed before the celebration so earlier
            // movement does not run alongside it, while other phases return without doing
            // anything.
            if (EmulatorManager.I().ActionPhase != EmulatorManager.ActionPhaseConst.RUNNING)
            {
                if (EmulatorManager.I().ActionPhase == EmulatorManager.ActionPhaseConst.GOAL_CELEBRATING)
                {
                    StopAnyMovement();
                    FieldActorPerformer.CelebrateGoalPlayer(this);
                    return;
                }
                else if (EmulatorManager.I().ActionPhase == EmulatorManager.ActionPhaseConst.REFEREE_STOPPED)
                {
                    return;
                }
                else
                {
                    return;
                }
            }
        }


        public void StopAnyMovement()
        {
            if (localTween != null)
            {
                localTween.Kill();
                localTween = null;
            }
            if (IntentTween != null)
            {
                if (IntentTween.IsActive())
                {
                    IntentTween.Kill();
                }
                IntentTween = null;
            }

            if (BallTween != null)
            {
                if (BallTween.IsActive())
                {
                    BallTween.Kill();
                }
                BallTween = null;
            }
        }

        public bool TweenInactive()
        {
            // True when there is no intent tween, when it has been killed, or when it has
            // finished.
            return IntentTween == null || !IntentTween.IsActive() || IntentTween.IsComplete();
        }

        public bool LocalTweenInactive()
        {
            return localTween == null || !localTween.IsActive() || localTween.IsComplete();
        }

        void OnDestroy()
        {
            // The event is static, so without this step the handler would stay registered after
            // the actor is destroyed.
            EmulatorManager.EmulationStateChanged -= EmulationStateChanged;
        }

        public void UpdateWorldAroundMe()
        {
            float distToBall = Vector3.Distance(transform.position, Ball.I.transform.position);
            // With DeltaBallKickable 0.5, a ball 0.4 away is kickable and one exactly 0.5 away is
            // not.
            BallKickable =distToBall < ECG.DeltaBallKickable;

            // True when the ball lies ahead of the actor along +y by more than one ball diameter:
            // with a diameter of 0.3 and the actor at y 1.0, a ball at y 1.4 gives true and one at
            // y 1.2 gives false.
            BallBeyondMeTowardsGoal = Ball.I.transform.position.y - transform.position.y > ECG.BallColliderDiameter;
        }

        /// <summary>
        /// Inspector button that reruns setup, which clears line progress and makes the next Update
        /// subscribe again.
        /// </summary>
        [DeMethodButton]
        public void ResetAction()
        {
            DoSetup();
        }

        public enum Scope { ALL, ON_FAIL, ON_SUCCESS };
        public enum Act {
                                    STAY, 
                                    MARK, 
                                    UNMARK, 
                                    GO_TO, 
                                    REACH_FOR_BALL,
            KICK_BALL_TO_STRAIGHT,
                                    KICK_BALL_TO_ROUND,
                                    SHOT_TO_GOAL_POWER,
                                    SHOT_TO_GOAL_PRECISION,
                                    SHOT_TO_GOAL_ROUND
                                };

        /////////////////////////////////
        [Serializable]
        public class FieldActorConfigLine
        {

            public string
                Name;

            public Act
                Action;

            
            public int
                TargetX,
                TargetY;

            public FieldActor
                TargetActor;

            [HideInInspector]
            public string
                TargetActorId;

            public bool
                KeepBallAtFeet;
            public bool
                DoKickBackBeforeKick;
            /// <summary>
            /// Maximum time a running line may last before Update forces it to end; 0 disables the
            /// limit.
            /// </summary>
            public float
                ForceActionToLast;

            /// <summary>
            /// MemberwiseClone is shallow, so TargetActor and other references are shared with the
            /// original. Only TargetActorId is rewritten, to the given actor's Name, or to null
            /// when no actor is passed.
            /// </summary>
            public FieldActorConfigLine Clone(FieldActor targetActor = null)
            {
                FieldActorConfigLine clone = (FieldActorConfigLine)this.MemberwiseClone();

                if (targetActor != null)
                {
                    clone.TargetActorId = targetActor.Name;
                }
                else
                {
                    clone.TargetActorId = null;
                }
                return clone;
            }
        }

        public enum FieldActorTypeConst {	GOALKEEPER,
                        PLAYER,
                        REFEREE,
                        ASSISTANT_REFEREE_NORTH,
                        ASSISTANT_REFEREE_SOUTH
                     }
        
    }
}
