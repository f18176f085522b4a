/*
 * Flies the ball with separate X, Y, scale and rotation tweens for each kick. While the action
 * runs, it maps the ball to a grid point each frame to decide goal or out, and moves the manager's
 * ActionPhase to match. MoveTo takes its duration and easing from a FloatingConfig and picks a
 * bend curve. Its update callbacks handle goalkeeper stops, a late sideways deflection and draw
 * order, and its Y completion runs the roll, bounce or callback ending. Every tween carries the
 * "EMULATOR" id, so EmulatorManager.StopAllActionAndReset can kill them all at once.
 */
using OL;
using System;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using UnityEngine;

namespace FootballDrama {
	public class Ball : MonoBehaviour {
		
		[DeHeader("Configuration","FFFFFFFF","4C7353FF",FontStyle.Bold,11)]
		[DeEmptyAlert()] public ParticleSystem kickParticles;
		[DeEmptyAlert()] public SpriteRenderer Light;
		[DeEmptyAlert()] public BallFloatingConfigConst BallFloatingConfig;
		
		[DeHeader("Computed","000000FF","C7B299FF",FontStyle.Bold,11)]
		public Tweener CurrentTweenY;
		public Tweener CurrentTweenX;
		public Tweener CurrentTweenScale;
		public Vector3 CurrentTarget;
		public Vector3 DefaultScale;
		public BendDirectionConst BendDirection;
		public enum BendDirectionConst { N,S,W,E,NW,NE,SW,SE }
		public FieldActor LastKickedByActor;

		public EmulatorManager.EmulatorResult LastShotResult;
		
		Point currentPoint;
		EmulatorConfiguration cg;
		bool didSetForThisFrame = false;
		bool didEnterballInNet = false;
		
		/// <summary>
		/// The first Ball to wake becomes the shared instance, and later ones leave it unchanged.
		/// </summary>
		public static Ball I;
		void Awake() {
			if(I==null) {
				I = this;
			}
		}
		
		public enum BallFloatingConfigConst {
			UNDEFINED,
			POWER_SHOT,
			ROUND_SHOT,
			CROSS,
			PASS,
			SLOW_ROLL
		}



		public enum BallBendTypeConst {
			NONE,
			TOWARDS_GOAL,
			FURTHER_FROM_GOAL
		}

		protected void Start() 
		{
			// EmulatorManager.I() returns the instance that Setup injects, so Setup must have run
			// before this Start or reading Config fails.
			cg = EmulatorManager.I().Config;
			// Stop, Run and RestoreConfig all restore this captured scale.
			DefaultScale = transform.localScale;
		}

		/// <summary>
		/// Goal is checked before out, and both can match when Y is above 39. At point (14,40),
		/// IsGoal returns true when the action succeeded and no offside applies. Otherwise IsOut
		/// catches that point, because 40 &gt; 39.
		/// </summary>
		void Update() {
			didSetForThisFrame = false;
			
			if(EmulatorManager.I().ActionPhase == EmulatorManager.ActionPhaseConst.RUNNING) {
				SetTileForThisFrame();
				if(IsGoal()) {
					EmulatorManager.I().ActionPhase = EmulatorManager.ActionPhaseConst.GOAL_CELEBRATING;
					// With AutoCloseOnExpiry, closing is left to the expiry timer armed in Run.
					// Otherwise a goal closes the action after Config.DelayOnConclusion.
					if(!EmulatorManager.I().AutoCloseOnExpiry) {
						EmulatorManager.I().FutureActionClose(true);
						return;
					}
					
				} else if(IsOut()) {
					// With InvalidGoalOffside the ball stays visible and the manager gets
					// OnBallInNet instead; otherwise the ball fades and doubles in scale. Either
					// way the close has no extra delay.
					EmulatorManager.I().ActionPhase = EmulatorManager.ActionPhaseConst.REFEREE_STOPPED;
					if(!EmulatorManager.I().InvalidGoalOffside) {
						this.transform.GetComponent<SpriteRenderer>().DOFade(0f,.9f);
						this.transform.DOScale(this.transform.localScale*2,1f);
					}
					if(EmulatorManager.I().InvalidGoalOffside) {
						EmulatorManager.I().OnBallInNet(LastShotResult);
					}
					if(!EmulatorManager.I().AutoCloseOnExpiry) {
						EmulatorManager.I().FutureActionClose(false);
					}
				}
			}
			
		}
		
		/// <summary>
		/// The grid lookup happens once per frame; Update clears didSetForThisFrame before anything
		/// else reads currentPoint.
		/// </summary>
		void SetTileForThisFrame() {
			if(didSetForThisFrame) return;
			currentPoint = VirtualGrid.I.FindPointAtPosition(this.transform.position);
			didSetForThisFrame = true;
		}
		
		bool IsOut() {
			SetTileForThisFrame();
			// Out means beyond row 39 or outside columns 1 to 27. For example, X 0, X 28 or Y 40
			// are all out.
			return (currentPoint.Y > 39 || currentPoint.X < 1 || currentPoint.X > 27);
		}
		
		public bool IsGoal() {
			SetTileForThisFrame();
			bool inNet = (currentPoint.Y >= 39 && TT.Between(currentPoint.X,12,16, true));
			// Only the first in-net frame after each kick notifies the manager and fades Light;
			// MoveTo resets didEnterballInNet.
			if(inNet&&!didEnterballInNet) {
				didEnterballInNet = true;
				EmulatorManager.I().OnBallInNet(LastShotResult);
				Light.DOFade(0f,FVManager.I().UISettings.FadeMedium);
			}
			// A ball in the net still reports no goal when the action failed or offside applies,
			// so Update may then treat it as out.
			if(!EmulatorManager.I().ActionSuccessful || EmulatorManager.I().InvalidGoalOffside) {
				return false;
			}
			
			return inNet;
		}

		public void MoveTo(FieldActor KickedBy, BallFloatingConfigConst currentIntentBallFloatingConfig, Vector3 target, BallBendTypeConst bend, bool goOnTop, bool rollAroundEnd = false, bool alsoResize = false, bool bounceFromEnd = false, float xDeviation = 0f, float forcedDuration = 0f, bool stopOnGoalkeeper = false, bool bounceOnGoalkeeper = false, Action callback = null) {
			
			FVAudioManager.Play("BALL_KICK_1", false);
			if(kickParticles!=null) {
				kickParticles.Play();
			}

			didEnterballInNet = false;
			LastKickedByActor = KickedBy;
			CurrentTweenY = null; // to remove any residual left from flow interruptions or halts
			CurrentTarget = target;
			// Get returns null for a name with no BallSpeeds entry, and floatingConfig is read
			// below without a check, so each value passed needs an entry.
			EmulatorConfiguration.FloatingConfig floatingConfig = EmulatorManager.I().Config.Get(currentIntentBallFloatingConfig);
			BallFloatingConfig = currentIntentBallFloatingConfig;
			// This holds the world distance to the target, not a time; it is multiplied by
			// TimeRequestedPerUnit below.
			float currentIntentDuration = Mathf.Abs(Vector3.Distance(CurrentTarget, this.transform.position));
			// Starting at column 14 or less counts as forwards, and the two bend types swap
			// OutBend and InBend across that column.
			bool forwards = VirtualGrid.I.FindPointAtPosition(this.transform.position).X<=14;

			var easeX = floatingConfig.Easing;

			AnimationCurve curveX = null;
			switch(bend) {
			case BallBendTypeConst.FURTHER_FROM_GOAL:
				if(forwards) {
					curveX = cg.OutBend;
				} else {
					curveX = cg.InBend;
				}
				break;
			case BallBendTypeConst.TOWARDS_GOAL:
				if(forwards) {
					curveX = cg.InBend;
				} else {
					curveX = cg.OutBend;
				}
				break;
			default:
				break;
			}
			
			
			// Example: distance 4 with TimeRequestedPerUnit 0.5 gives 2 s. A nonzero
			// forcedDuration replaces that, and a ReproductionSpeedScale of 2 then halves it to 1
			// s.
			float forcedDurationAdjusted = currentIntentDuration * floatingConfig.TimeRequestedPerUnit;
			if(!Mathf.Approximately(forcedDuration,0f)) {
				forcedDurationAdjusted = forcedDuration;
			}
			forcedDurationAdjusted /= EmulatorManager.I().ReproductionSpeedScale;
			
			
			
			// A chosen bend curve replaces the config easing for X only; Y always uses
			// floatingConfig.Easing.
			if(curveX!=null) CurrentTweenX = transform.DOMoveX(CurrentTarget.x,forcedDurationAdjusted).SetEase(curveX).SetId("EMULATOR"); 
			else CurrentTweenX = transform.DOMoveX(CurrentTarget.x,forcedDurationAdjusted).SetEase(easeX).SetId("EMULATOR");
			
			
			// deviation should only be done when close to the goal
			if(!Mathf.Approximately(xDeviation,0f)) {
				// Once the ball's Y is within 0.1 of row 39's Y, the X tween restarts toward
				// target.x + xDeviation over half the duration. Zeroing xDeviation makes this
				// happen once; it also punches the goalkeeper or triggers a heavy haptic.
				CurrentTweenX.OnUpdate(()=>{ // strange and inelegant, but it works
					var didStart = Mathf.Abs(transform.position.y - VirtualGrid.I.FindPositionAtPoint(14,39).y) < 0.1f;
					if(!Mathf.Approximately(xDeviation,0f) && didStart) {
						CurrentTweenX.Kill(); 
						CurrentTweenX = transform.DOMoveX(CurrentTarget.x+xDeviation,forcedDurationAdjusted/2f).SetEase(easeX).SetId("EMULATOR");
						xDeviation = 0f;
						if(bounceOnGoalkeeper) {
							EmulatorManager.I().GDefender.transform.DOPunchScale(new Vector3(.5f,.5f),1f,5,1f).SetId("EMULATOR");
						} else {
							PlatformHapticManager.I.TriggerImpactHeavy();
						}
					} // only deflect or (actually instead of) stop when near target
				});
			} else {
				// hasBounced is local to this call, so within 0.2 units of GDefender only one stop
				// or bounce runs per kick. When both flags are set, the stop branch wins.
				bool hasBounced = false;
				CurrentTweenX.OnUpdate(()=>{ // strange and inelegant, but it works
					if((stopOnGoalkeeper||bounceOnGoalkeeper) && Vector3.Distance(transform.position,EmulatorManager.I().GDefender.transform.position) < 0.2f) {
						if(!hasBounced && stopOnGoalkeeper) {
							hasBounced = true;
							EmulatorManager.I().GDefender.transform.DOPunchScale(new Vector3(.1f,.1f),.5f,10,1f).SetId("EMULATOR");
							CurrentTweenX.Kill();
						}
						if(!hasBounced && bounceOnGoalkeeper) {
							hasBounced = true;
							CurrentTweenX.Kill();
							EmulatorManager.I().GDefender.transform.DOPunchScale(new Vector3(.5f,.5f),1f,5,1f).SetId("EMULATOR");
						}
					} // only deflect or (actually instead of) stop when near target
				});
			}

			
			if (alsoResize) {
				// The scale grows by a random 1.1 to 1.5 over half the flight and yoyos back, so
				// two loops span the whole flight.
				CurrentTweenScale = transform.DOScale(transform.localScale * UnityEngine.Random.Range(1.1f,1.5f), forcedDurationAdjusted/2).SetLoops (2, LoopType.Yoyo).SetId("EMULATOR");
				Ball.I.GetComponent<SpriteRenderer>().sortingOrder = 9999;
			}
			transform.DORotate(transform.eulerAngles+new Vector3(0,0,100), forcedDurationAdjusted,RotateMode.Fast).SetId("EMULATOR");
			// The Y tween's completion decides the ending: it resets the draw order, then either
			// rolls toward the net, bounces, or calls back at once. Each path invokes callback
			// last.
			CurrentTweenY = transform.DOMoveY(CurrentTarget.y,forcedDurationAdjusted).SetId("EMULATOR").SetEase(floatingConfig.Easing).OnComplete(()=>{
				GetComponent<SpriteRenderer>().sortingOrder = 1;
				if(rollAroundEnd) { // do not put rollAround's kill under a stopOnGoalkeeper routine as it will clash with configuration
					var netPos = VirtualGrid.I.FindPositionAtPoint(14,40);
					// The roll covers one seventh of the way toward grid point (14,40) in 0.5 s.
					this.CurrentTarget = this.transform.position+(netPos-this.transform.position)/7;
					this.transform.DOMove(this.CurrentTarget,.5f).SetId("EMULATOR").OnComplete(()=>{
						if(callback!=null) callback();
					});
				} else if(bounceFromEnd) {
					PlatformHapticManager.I.TriggerImpactHeavy();
					// The offset points from CurrentTarget toward the world origin, and its length
					// is capped at a random 0.7 to 1.0.
					var jitter = Vector3.ClampMagnitude(-CurrentTarget,UnityEngine.Random.Range(.7f,1.0f));
					var bounceTarget = this.transform.position + jitter;
					var mgr = EmulatorManager.I();
					// A possession change replaces the jitter with a spot near a player of the
					// side that gains the ball.
					if(mgr.AttackLosePossession == EmulatorManager.AttackLosePossessionType.BOUNCED_TO_DEFENCE) {
						bounceTarget = this.FindNearest(false);
					} else if(mgr.DefenceLosePossession == EmulatorManager.DefenceLosePossessionType.BOUNCED_TO_ATTACK) {
						bounceTarget = this.FindNearest(true);
					}
					this.transform.DOMove(bounceTarget,1.2f).SetId("EMULATOR").SetEase(Ease.OutBack).OnComplete(()=>{
						if(callback!=null) callback();
					});
				} else {
					if(callback!=null) callback();
				}
			});
			// Near GDefender, stopOnGoalkeeper runs onComplete by hand before killing, so the
			// ending logic still fires; clearing the flag keeps it to one run. goOnTop raises the
			// draw order once 30% of Y has elapsed.
			CurrentTweenY.OnUpdate(()=>{ // strange and inelegant, but it works
				if(stopOnGoalkeeper && Vector3.Distance(transform.position,EmulatorManager.I().GDefender.transform.position) < 0.1f) {
					stopOnGoalkeeper = false;
					this.CurrentTweenY.onComplete();
					this.CurrentTweenY.Kill();
				}
				if(goOnTop && this.CurrentTweenY.ElapsedPercentage()>.3f) {
					GetComponent<SpriteRenderer>().sortingOrder = 9999;
					goOnTop = false;
				} // go above players bin
			});
				
				
		}
		
		
		/// <summary>
		/// Tracks the nearest player of the given side and a runner-up, then picks one by
		/// TT.BoolRND with up to 0.1 random offset. Example: A at 3 then B at 5 gives min A; second
		/// starts as A, equals min, so B replaces it. At least one matching player is needed,
		/// because minActor's position is read.
		/// </summary>
		Vector3 FindNearest(bool attackers) {
			var mgr = EmulatorManager.I();
			var minD = float.MaxValue;
			FieldActor minActor = null; FieldActor secondMinActor = null;
			foreach(FieldActor actor in mgr.AllActors) {
				if(actor.Attacking==attackers && actor.Type == FieldActor.FieldActorTypeConst.PLAYER) {
					var d = Vector3.Distance(this.transform.position,actor.transform.position);
					if(d < minD) {
						if(minActor!=null) {
							secondMinActor = minActor;
						}
						minActor = actor;
						if(secondMinActor==null) secondMinActor = minActor;
						minD = d;
					} else if(secondMinActor!=null) {
						var d2 = Vector3.Distance(this.transform.position,secondMinActor.transform.position);
						if(d < d2 || secondMinActor==minActor) {
							secondMinActor = actor;
						}
					}
				}
			}
			return (TT.BoolRND() ? minActor.transform.position : secondMinActor.transform.position) + new Vector3(UnityEngine.Random.Range(-0.1f,0.1f),UnityEngine.Random.Range(-0.1f,0.1f),0f);
		}
		
		public void StopAndReset() {
			Stop();
		}
		/// <summary>
		/// Kills only the X, Y and scale tweens and restores DefaultScale; CurrentTweenScale keeps
		/// its reference. Rotation and the other "EMULATOR" tweens are left to the manager's kill
		/// by id.
		/// </summary>
		public void Stop() {
			if(CurrentTweenX!=null) CurrentTweenX.Kill();
			if(CurrentTweenY!=null) CurrentTweenY.Kill();
			if(CurrentTweenScale!=null) CurrentTweenScale.Kill();
			transform.localScale = DefaultScale;
			CurrentTweenX = null;
			CurrentTweenY = null;
		}
	}
}
