/*
 * Drives the movement of FieldActor objects during a scripted emulation by turning each actor's
 * CurrentLine (action, target actor or grid point, timing override, kick-back flag) into DOTween
 * tweens on the actor's transform and into Ball.I.MoveTo calls. Kicks and shots share one path: a
 * range check, StartActionForCurrentLine, an optional half-way kick-back, and then a ball move
 * whose completion callback calls EndActionForCurrentLine. Shots also pick an outcome, write
 * possession and result state into the EmulatorManager, and report the end through
 * OnEmulatorCompleted. Every tween and delayed call carries the id "EMULATOR", so DOTween's
 * id-based controls can address them as one group.
 */
using System.Collections.Generic;
using DG;
using UnityEngine;
using DG.Debugging;
using DG.Tweening;

using OL;
using DG.DeInspektor.Attributes;

namespace FootballDrama {
	public static class FieldActorPerformer {

		/// <summary>
		/// Plays a chain of out-and-back wiggles, each to a random offset of up to
		/// PlayerMicromoveDelta on x and y. The count is lowered before the recursive call, so 6
		/// gives six wiggles and the call with 0 ends the chain. Nothing starts unless both
		/// a.TweenInactive() and a.LocalTweenInactive() are true.
		/// </summary>
		public static void MicroMove(FieldActor a, int times) {

			Transform t = a.gameObject.transform;

            EmulatorConfiguration ECG = EmulatorManager.I().Config;
			if (!a.TweenInactive()) return;
			if (times == 0) return;

			if (a.LocalTweenInactive()) { // Check if not already moving
				// start is captured once per wiggle, so the return leg restores the exact position
				// and offsets don't build up across wiggles.
				Vector3 start = t.position;
				times--;
				a.localTween =
					t
					.DOMove(
						start + new Vector3(Random.Range(-ECG.PlayerMicromoveDelta, ECG.PlayerMicromoveDelta), Random.Range(-ECG.PlayerMicromoveDelta, ECG.PlayerMicromoveDelta)),
						ECG.PlayerMicromoveTime
					)
					.SetId("EMULATOR")
					.SetEase(Ease.InOutSine)
					.OnComplete(() => {
						a.localTween =
							t
							.DOMove(
								start,
								ECG.PlayerMicromoveTime
							)
							.SetId("EMULATOR")
							.SetEase(Ease.InOutSine)
							.OnComplete(() => {
								MicroMove(a, times);
							});
					});
			} 
		}
		
		/// <summary>
		/// The actor tweens to Target(a), and the line's action ends when the tween completes.
		/// Duration is distance times PlayerRunningRequiredTimePerUnit, replaced by any non-zero
		/// ForceActionToLast, then divided by ReproductionSpeedScale. For example, 4 units at 0.5 s
		/// per unit gives 2 s, or 1 s at a speed scale of 2.
		/// </summary>
		public static void MoveTo(FieldActor a) {
			a.StartActionForCurrentLine();
			Transform t = a.gameObject.transform;

			EmulatorConfiguration ECG = EmulatorManager.I().Config;
			

			Vector3 target = Target(a);
			float duration = Vector3.Distance(target, t.position) * ECG.PlayerRunningRequiredTimePerUnit;

			if (!Mathf.Approximately(a.CurrentLine.ForceActionToLast, 0)) {			
				duration = a.CurrentLine.ForceActionToLast;
			}
			a.IntentTween =
				t
				.DOMove(target, duration / EmulatorManager.I().ReproductionSpeedScale)
				.SetId("EMULATOR")
				.OnComplete(() => a.EndActionForCurrentLine());
			// With KeepBallAtFeet the ball is first snapped 0.05 above the actor and then tweened
			// with the same duration to the same offset above the target, so it travels alongside
			// the actor.
			if (a.CurrentLine.KeepBallAtFeet) { 
				Ball.I.transform.position = t.position + new Vector3(0,0.05f,0);
				a.BallTween =
					Ball.I.transform
					.DOMove(target + new Vector3(0, 0.05f, 0), duration / EmulatorManager.I().ReproductionSpeedScale)
					.SetId("EMULATOR");
			}
	

		}


		// ===[ GET TARGET ]=======================================================================
		private static Vector3 Target(FieldActor a) { 
			if (a.CurrentLine.TargetActor != null) {
				return a.CurrentLine.TargetActor.transform.position;
			} else {
				return VirtualGrid.I.FindPositionAtPoint(new Point(a.CurrentLine.TargetX, a.CurrentLine.TargetY));
			}
		}
		// ===[ GET TARGET ]=======================================================================


		public static void Reach(FieldActor a) { 
			if (!a.TweenInactive()) return;

			EmulatorConfiguration ECG = EmulatorManager.I().Config;
			Transform t = a.gameObject.transform;
			int y = Random.Range(37,39);
			if ((EmulatorManager.I().ConfigToLoad).ToString().ToLower().Contains("penalty")) {
				y = 39;
			}
			int x = VirtualGrid.I.FindPointAtPosition(Ball.I.transform.position).X;
			int ballPointX = 14;
			// A ball column below 10 gives 10 to 14. When TT.Between accepts x with 10 and 18, the
			// result is 13 to 15; otherwise it is 14 to 17.
			if (x < 10) {
				ballPointX = Random.Range(10, 15);
			} else if (TT.Between(x, 10, 18)) {
				ballPointX = Random.Range(13, 16);
			} else {
				ballPointX = Random.Range(14, 18);
			}

			float distance = Vector3.Distance(VirtualGrid.I.FindPositionAtPoint(ballPointX, y), a.transform.position);

			// Goalkeepers use GoalkeeperRunningRequiredTimePerUnitState, which GoalShotIfInRange
			// scales down, and everyone else uses the walking time. The per-unit time multiplied
			// by the distance is then divided by ReproductionSpeedScale.
			a.IntentTween = t
			   .DOMove(VirtualGrid.I.FindPositionAtPoint(ballPointX,y), (a.Type == FieldActor.FieldActorTypeConst.GOALKEEPER ? ECG.GoalkeeperRunningRequiredTimePerUnitState : ECG.PlayerWalkingRequiredTimePerUnit) * distance / EmulatorManager.I().ReproductionSpeedScale)
			   .SetId("EMULATOR")
			   .OnUpdate(()=> {
				   a.UpdateWorldAroundMe();
			   });

		}


		/// <summary>
		/// Starts a kick only when the refreshed BallKickable is true or the line demands a
		/// kick-back; otherwise the line's action is never started.
		/// </summary>
		public static void KickIfInRange(FieldActor a) {
			
			
			a.UpdateWorldAroundMe();

			if (a.BallKickable || a.CurrentLine.DoKickBackBeforeKick) {

				a.StartActionForCurrentLine();
				
				// The ball is stopped before any kick-back or kick, so the ball move starts from
				// rest.
				Ball.I.StopAndReset();
				
				if (a.CurrentLine.DoKickBackBeforeKick) {
					// The kick fires from inside the kick-back, when the actor reaches the
					// half-way point.
					FirstKickBack(a,
						()=>doKick(a)
					);
				} else {
					doKick(a);
				}
			}
		}

		/// <summary>
		/// Launches the ball at Target(a) with a floating config taken from the action. Actions
		/// other than the three listed leave UNDEFINED, and the bend stays NONE. The distance uses
		/// Vector2.Distance, so only x and y count, and distance &gt; 7 is passed as one of
		/// MoveTo's flags. The ball's completion ends the line's action.
		/// </summary>
		private static void doKick(FieldActor a) {

			Vector3 target = Target(a);

			float distance = Vector2.Distance(target, Ball.I.transform.position);
			Ball.BallFloatingConfigConst ballFloatingConfig = Ball.BallFloatingConfigConst.UNDEFINED;
			Ball.BallBendTypeConst BallBendType = Ball.BallBendTypeConst.NONE;

			switch (a.CurrentLine.Action) {
				case FieldActor.Act.REACH_FOR_BALL:
				ballFloatingConfig = Ball.BallFloatingConfigConst.PASS;
				break;
				case FieldActor.Act.KICK_BALL_TO_STRAIGHT:
				ballFloatingConfig = Ball.BallFloatingConfigConst.PASS;
				break;
				case FieldActor.Act.KICK_BALL_TO_ROUND:
				ballFloatingConfig = Ball.BallFloatingConfigConst.ROUND_SHOT;
				break;
			}


			Ball.I.MoveTo(a, ballFloatingConfig, target, BallBendType, false, false, false, distance > 7, 0, a.CurrentLine.ForceActionToLast, false, false, ()=>a.EndActionForCurrentLine());
	
		}

		/// <summary>
		/// Shot counterpart of KickIfInRange, with doShot as the final step.
		/// </summary>
		public static void GoalShotIfInRange(FieldActor a) {

			a.UpdateWorldAroundMe();
			EmulatorConfiguration ECG = EmulatorManager.I().Config;

			if (a.BallKickable || a.CurrentLine.DoKickBackBeforeKick) {

				a.StartActionForCurrentLine();
				Ball.I.StopAndReset();
				// Cuts the goalkeeper time per unit that Reach reads to 40% of its current value
				// on every started shot. The value lives on the shared config, so two shots leave
				// 16% of the original.
				ECG.GoalkeeperRunningRequiredTimePerUnitState = ECG.GoalkeeperRunningRequiredTimePerUnitState * 0.4f;

				if (a.CurrentLine.DoKickBackBeforeKick) {
					FirstKickBack(a,
						()=>doShot(a)
					);
				} else {
					doShot(a);
				}
						
			}
		}

		/// <summary>
		/// LastShotResult is reset to NONE here and overwritten below by the chosen outcome. The
		/// floating config and bend come from the shot action, and only the round shot bends, with
		/// FURTHER_FROM_GOAL.
		/// </summary>
		private static void doShot(FieldActor a) {

			Ball.I.LastShotResult = EmulatorManager.EmulatorResult.NONE;
			Transform t = a.gameObject.transform;
			Ball.BallFloatingConfigConst ballFloatingConfig = Ball.BallFloatingConfigConst.UNDEFINED;
			Ball.BallBendTypeConst BallBendType = Ball.BallBendTypeConst.NONE;

			switch (a.CurrentLine.Action) {
				case FieldActor.Act.SHOT_TO_GOAL_POWER:
				ballFloatingConfig = Ball.BallFloatingConfigConst.POWER_SHOT;
				break;
				case FieldActor.Act.SHOT_TO_GOAL_PRECISION:
				ballFloatingConfig = Ball.BallFloatingConfigConst.PASS;
				break;
				case FieldActor.Act.SHOT_TO_GOAL_ROUND:
				ballFloatingConfig = Ball.BallFloatingConfigConst.ROUND_SHOT;
				BallBendType = Ball.BallBendTypeConst.FURTHER_FROM_GOAL;
				break;
			}


			if (EmulatorManager.I().ActionSuccessful) {
				

				// The successful shot aims at row 40 in a column on the other side of column 14.
				// An actor at column 15 aims at 12 or 13, and one at column 10 aims at 14, 15 or
				// 16.
				int x = 0;
				if (VirtualGrid.I.FindPointAtPosition(t.position).X >= 14) {
					x = Random.Range(12, 14);
				} else {
					x = Random.Range(14, 17);
				}
				Point startPoint = VirtualGrid.I.FindPointAtPosition(Ball.I.transform.position);
				// Grid distance from the ball's point to the aim point; a value above 7 is passed
				// as a flag to MoveTo.
				float distance = startPoint.Distance(new Point(x, 40));


				Ball.I.StopAndReset();
				// An offside goal plays a different crowd sound and records GOAL_BUT_OFFSIDE,
				// while a valid goal delays its cheer by 0.7 s.
				if(EmulatorManager.I().InvalidGoalOffside) {
					FVAudioManager.Play("CROWD_ILLUSION_DELUSION");
					Ball.I.LastShotResult = EmulatorManager.EmulatorResult.GOAL_BUT_OFFSIDE;
				} else {
					DOVirtual.DelayedCall(0.7f,
						() => FVAudioManager.Play("CROWD_EXPLOSION")
					);
					Ball.I.LastShotResult = EmulatorManager.EmulatorResult.GOAL;
				}
				Ball.I.MoveTo(a, ballFloatingConfig, VirtualGrid.I.FindPositionAtPoint(x,40), BallBendType, false, true, distance > 7, false, 0, a.CurrentLine.ForceActionToLast, false, false,
					()=>{
						a.EndActionForCurrentLine();

						Delogger.Log(a,"Technically is goal");
						// GoalAnimated lets the goal report go out only while the flag is unset,
						// so later completions don't report again.
						if (!EmulatorManager.I().GoalAnimated) { 
							EmulatorManager.I().GoalAnimated = true;
							if(EmulatorManager.I().InvalidGoalOffside) {
								EmulatorManager.I().OnEmulatorCompleted(EmulatorManager.EmulatorResult.GOAL_BUT_OFFSIDE);
							} else {
								EmulatorManager.I().OnEmulatorCompleted(EmulatorManager.EmulatorResult.GOAL);
							}
						}
					}
				);
			} else { 
				EmulatorManager.EmulatorResult result = EmulatorManager.EmulatorResult.NONE;

				EmulatorManager EM = EmulatorManager.I();

				// If the defence does not keep possession, the weighted table holds only rebounds
				// (goalkeeper 3, crossbar 1, post 1.5), and possession is marked as bouncing to
				// the attack. Otherwise the table also holds outs and a goalkeeper grab.
				if (!EM.DefenceKeepsPossession) {
					
					result = TT.GetRandomWeightObject<EmulatorManager.EmulatorResult>(new Dictionary<EmulatorManager.EmulatorResult, float>() {
						{EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED, 3},
						{EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR, 1},
						{EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_POST, 1.5f }
					});
					EM.DefenceLosePossession = EmulatorManager.DefenceLosePossessionType.BOUNCED_TO_ATTACK;
				} else {
					result = TT.GetRandomWeightObject<EmulatorManager.EmulatorResult>(new Dictionary<EmulatorManager.EmulatorResult, float>() {
						{EmulatorManager.EmulatorResult.NO_GOAL_OUT_WIDE, 5},
						{EmulatorManager.EmulatorResult.NO_GOAL_OUT_WIDE_ROW_Z, 3},
						{EmulatorManager.EmulatorResult.NO_GOAL_OUT_ABOVE_CROSSBAR, 3},
						{EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_CROSSBAR, 1},
						{EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_POST, 1.5f },
						{EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_GRABBED, 3},
						{EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED, 3},
						{EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR, 1},
						{EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_POST, 1.5f }
					});
					EM.DefenceLosePossession = EmulatorManager.DefenceLosePossessionType.NONE;
				}


				// Cleared before the switch, so outcomes that don't set it leave NONE.
				EM.AttackLosePossession = EmulatorManager.AttackLosePossessionType.NONE;

				// Wide shots land in a fixed column: 17 when the shooter is at column 14 or
				// beyond, else 11. Both lie just outside the columns 12 and 16 used for post hits.
				int rangeMin, rangeMax;
				if (VirtualGrid.I.FindPointAtPosition(t.position).X >= 14) {
					rangeMin = 17;
					rangeMax = 17;
				} else {
					rangeMin = 11;
					rangeMax = 11;
				}
				
				

				switch (result) { 

					// ------------------ OUTS ------------------
					case (EmulatorManager.EmulatorResult.NO_GOAL_OUT_WIDE):
						EM.AttackLosePossession = EmulatorManager.AttackLosePossessionType.OUT;
						failShot(a, EmulatorManager.EmulatorResult.NO_GOAL_OUT_WIDE, ballFloatingConfig, BallBendType, rangeMin, rangeMax, false, false, 0, 1.5f);
					break;
					case (EmulatorManager.EmulatorResult.NO_GOAL_OUT_WIDE_ROW_Z):
						EM.AttackLosePossession = EmulatorManager.AttackLosePossessionType.OUT;
						failShot(a, EmulatorManager.EmulatorResult.NO_GOAL_OUT_WIDE_ROW_Z, ballFloatingConfig, BallBendType, rangeMin, rangeMax, true, false, 0, 1.5f);
					break;
					case (EmulatorManager.EmulatorResult.NO_GOAL_OUT_ABOVE_CROSSBAR):
						EM.AttackLosePossession = EmulatorManager.AttackLosePossessionType.OUT;
						// Shots over the crossbar land anywhere from column 13 to 15, because
						// failShot adds one to the upper bound.
						failShot(a, EmulatorManager.EmulatorResult.NO_GOAL_OUT_ABOVE_CROSSBAR, ballFloatingConfig, BallBendType, 13, 15, true, false, 0, 1.5f);
					break;

					case (EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_CROSSBAR):
						EM.AttackLosePossession = EmulatorManager.AttackLosePossessionType.OUT;
						// A crossbar hit also gets a random x deviation of up to 3 either way and
						// a target multiplier of 2.
						failShot(a, EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_CROSSBAR, ballFloatingConfig, BallBendType, 13, 15, true, false, Random.Range(-3f,3f), 2);
					break;

					case (EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_POST):
						EM.AttackLosePossession = EmulatorManager.AttackLosePossessionType.OUT;
						// The deviation's sign follows the post: column 12 gets -5 to 0 and column
						// 16 gets 0 to 5.
						int post = 0;
						float xDeviation = 0;
						if (TT.BoolRND()) {
							post = 12;
							xDeviation = Random.Range(-5.0f, 0.0f);
						} else {
							post = 16;
							xDeviation = Random.Range(0.0f, 5.0f);
						}
						failShot(a, EmulatorManager.EmulatorResult.NO_GOAL_OUT_HIT_POST, ballFloatingConfig, BallBendType, post, post, true, false, xDeviation, 2);
					break;

					// ------------------ BOUNCE GOALKEEPER ------------------
					case (EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED):
						// The goalkeeper's current column becomes the target, at row 38 instead of
						// the default 39, with goOnTop false and bounceFromEnd set.
						Point gkPoint = VirtualGrid.I.FindPointAtPosition(EmulatorManager.I().GDefender.transform.position);
						if (EM.DefenceKeepsPossession) {
							EM.AttackLosePossession = EmulatorManager.AttackLosePossessionType.BOUNCED_TO_DEFENCE;
						} else {
							EM.DefenceLosePossession = EmulatorManager.DefenceLosePossessionType.BOUNCED_TO_ATTACK;
						}
						failShot(a, EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED, ballFloatingConfig, BallBendType, gkPoint.X, gkPoint.X, true, true, 0, 1, 38, false);
					break;

					// ------------------ GRABBED ------------------
					case (EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_GRABBED):
						EM.AttackLosePossession = EmulatorManager.AttackLosePossessionType.GRABBED;
						Point gkPointGrab = VirtualGrid.I.FindPointAtPosition(EmulatorManager.I().GDefender.transform.position);
						// Uses the same kind of target as the bounce, but stopOnGoalkeeper is set
						// and bounceFromEnd is not.
						failShot(a, EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_GRABBED, ballFloatingConfig, BallBendType, gkPointGrab.X, gkPointGrab.X, true, false, 0, 1, 38, false, true);
					break;

					
					// ------------------ BOUNCE CROSSBAR ------------------
					case (EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR):
						if (EM.DefenceKeepsPossession) {
							EM.AttackLosePossession = EmulatorManager.AttackLosePossessionType.BOUNCED_TO_DEFENCE;
						} else {
							EM.DefenceLosePossession = EmulatorManager.DefenceLosePossessionType.BOUNCED_TO_ATTACK;
						}
						// The crossbar rebound targets columns 13 to 15 at row 39, with
						// bounceFromEnd set.
						failShot(a, EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_CROSSBAR, ballFloatingConfig, BallBendType, 13, 15, true, true, 0, 1, 39, false);
					break;

					
					// ------------------ BOUNCE POST ------------------
					case (EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_POST):
						// One of the two post columns, 12 or 16, is picked through TT.BoolRND.
						int bouncedPost = 0;
						if (TT.BoolRND()) {
							bouncedPost = 12;
						} else {
							bouncedPost = 16;
						}
						if (EM.DefenceKeepsPossession) {
							EM.AttackLosePossession = EmulatorManager.AttackLosePossessionType.BOUNCED_TO_DEFENCE;
						} else {
							EM.DefenceLosePossession = EmulatorManager.DefenceLosePossessionType.BOUNCED_TO_ATTACK;
						}
						failShot(a, EmulatorManager.EmulatorResult.NO_GOAL_BOUNCED_POST, ballFloatingConfig, BallBendType, bouncedPost, bouncedPost, true, true, 0, 1, 39, false);
					break;

				}

			}
		}

		/// <summary>
		/// Sends the ball to a miss point and finishes the emulation when it arrives. The column is
		/// drawn from rangeMin to rangeMax inclusive, so equal bounds fix it. The grid point's
		/// world position is multiplied by targetMultiplier, which scales it from the world origin,
		/// so 1.5 moves a point at (2, 4) to (3, 6). On arrival the callback ends the action,
		/// reports the result, then sets the phase to COMPLETED.
		/// </summary>
		private static void failShot(FieldActor a, EmulatorManager.EmulatorResult result, Ball.BallFloatingConfigConst ballFloatingConfig, Ball.BallBendTypeConst BallBendType, int rangeMin, int rangeMax, bool expand, bool bounceFromEnd, float xDeviation = 0, float targetMultiplier = 1, int Y = 39, bool goOnTop = true, bool stopOnGoalkeeper = false) {
			
			Ball.I.LastShotResult = result;
			int outPointX = Random.Range(rangeMin,rangeMax+1);
			Ball.I.StopAndReset();
			FVAudioManager.Play("CROWD_MISSED_CHANCE");
			// The last flag before the callback is true only for NO_GOAL_GOALKEEPER_BOUNCED.
			Ball.I.MoveTo(a, ballFloatingConfig, VirtualGrid.I.FindPositionAtPoint(outPointX, Y) * targetMultiplier, BallBendType, goOnTop, false, expand, bounceFromEnd,xDeviation,a.CurrentLine.ForceActionToLast, stopOnGoalkeeper, result == EmulatorManager.EmulatorResult.NO_GOAL_GOALKEEPER_BOUNCED,
				()=> { 
					a.EndActionForCurrentLine();
					EmulatorManager.I().OnEmulatorCompleted(result);
					EmulatorManager.I().ActionPhase = EmulatorManager.ActionPhaseConst.COMPLETED;
				}
			);
		}


		/// <summary>
		/// Moves the actor half-way toward the ball with an accelerating ease, calls
		/// actualKickCallback, then eases back to the start. The callback runs while the actor
		/// stands at the half-way point, so doShot's column checks see that position. The return
		/// tween replaces the approach in IntentTween.
		/// </summary>
		public static void FirstKickBack(FieldActor a, System.Action actualKickCallback) { 


			EmulatorConfiguration ECG = EmulatorManager.I().Config;
			Transform t = a.gameObject.transform;
			Vector3 start = t.position;
			a.IntentTween = a.transform
				.DOMove(start + (((Ball.I.transform.position) - (start))/2),ECG.PlayerBounceGoTime)
				.SetId("EMULATOR")
				.SetEase(Ease.InCirc)
				.OnComplete(()=> { 
					actualKickCallback();
					a.IntentTween = t
						.DOMove(start,ECG.PlayerBounceBackTime)
						.SetId("EMULATOR")
						.SetEase(Ease.OutCirc);
				});
		}


		/// <summary>
		/// Stops any movement, then sends referees to fixed points: (12, 18) for the referee and
		/// (28, 21) for the north assistant, while the south assistant targets its own current
		/// point. The scorer wiggles six times, and other attacking players walk to the scorer
		/// after 1 s and wiggle five times. All other actors walk back to their start position
		/// after 3.5 s.
		/// </summary>
		public static void CelebrateGoalPlayer(FieldActor a) { 

			EmulatorConfiguration ECG = EmulatorManager.I().Config;
			Transform t = a.gameObject.transform;

			a.StopAnyMovement();

			if (a.Type == FieldActor.FieldActorTypeConst.REFEREE || a.Type == FieldActor.FieldActorTypeConst.ASSISTANT_REFEREE_NORTH || a.Type == FieldActor.FieldActorTypeConst.ASSISTANT_REFEREE_SOUTH) {
				Point point = VirtualGrid.I.FindPointAtPosition(t.position);
				if (a.Type == FieldActor.FieldActorTypeConst.REFEREE) {
					point = new Point(12, 18);
				} else if (a.Type == FieldActor.FieldActorTypeConst.ASSISTANT_REFEREE_NORTH) {
					point = new Point(28, 21);
				}
				Vector3 p = VirtualGrid.I.FindPositionAtPoint(point);
				float distance = Vector2.Distance(t.position, p);
				a.IntentTween = t
					.DOMove(p, ECG.RefereeWalkingRequiredTimePerUnit * distance)
					.SetId("EMULATOR");
			} else if (a.Attacking && a.Type == FieldActor.FieldActorTypeConst.PLAYER) { 
				
				FieldActor scorer = Ball.I.LastKickedByActor;
				if (scorer == a) {
					MicroMove(a,6);
					return;
				}
				// The distance is measured now, but the scorer's position is read when the delayed
				// call fires, so the walk time reflects the gap at the start of the celebration.
				float distance = Vector2.Distance(scorer.transform.position, t.position);
				DOVirtual.DelayedCall(1, ()=> { 
					// Each axis gets an offset between a quarter and three quarters of the ball
					// collider diameter, multiplied by TT.PosOrNegRND().
					float deviationX = TT.PosOrNegRND() * Random.Range(ECG.BallColliderDiameter / 4, ECG.BallColliderDiameter * 0.75f);
					float deviationY = TT.PosOrNegRND() * Random.Range(ECG.BallColliderDiameter/4, ECG.BallColliderDiameter * 0.75f);
					a.IntentTween = t
					.DOMove(scorer.transform.position + new Vector3(deviationX, deviationY), distance * ECG.PlayerWalkingRequiredTimePerUnit)
					.SetId("EMULATOR")
					.OnComplete(() => {
						FieldActorPerformer.MicroMove(a,5);
					});
				}).SetId("EMULATOR");
			} else { 
				DOVirtual.DelayedCall(3.5f, () => {
					// The start position is truncated to int grid coordinates, and the walk uses
					// half the normal time per unit.
					Vector3 p = VirtualGrid.I.FindPositionAtPoint((int)a.GameGoalStartPosition.x, (int)a.GameGoalStartPosition.y);
					float distance = Vector2.Distance(p, t.position);
					a.IntentTween = t
					.DOMove(p, distance * ECG.PlayerWalkingRequiredTimePerUnit/2)
					.SetId("EMULATOR")
					.SetEase(Ease.InSine);
				}).SetId("EMULATOR");
			}
		}


		/// <summary>
		/// If the actor is farther than PlayerIsMarkedDistance from the target actor, it moves half
		/// the gap, timed by the full distance. At distance 6 and 0.2 s per unit, that is 3 units
		/// in 1.2 s, and repeated calls halve the gap until it falls within the marked distance.
		/// Without a target, the method only records the line in LastLoggedLine.
		/// </summary>
		public static void Mark(FieldActor a) {

			EmulatorConfiguration ECG = EmulatorManager.I().Config;

			Transform t = a.gameObject.transform;
			if (!a.TweenInactive()) return;
			if (a.CurrentLine.TargetActor == null) {
				if (a.CurrentLine!=a.LastLoggedLine) {
					a.LastLoggedLine = a.CurrentLine;
				}
				return;
			} else {
				float distance = Vector3.Distance(t.position, a.CurrentLine.TargetActor.transform.position);
				if (distance > ECG.PlayerIsMarkedDistance) { 
					a.IntentTween = t
						.DOMove(t.position + ((a.CurrentLine.TargetActor.transform.position - t.position) / 2), ECG.PlayerMarkingRequiredTimePerUnit * distance)
						.SetId("EMULATOR");
				}
			}
		}

		/// <summary>
		/// Acts only within 0.3 units of the target actor. jump is the point half the gap away on
		/// the far side. It is passed with the actor's position and random x and y angles in ±90 to
		/// TT.RotatePointAroundPivot. The move happens only if the result lies within
		/// PlayerUnkmarkingMaxDistance, and it is timed at 0.2 times the running time per unit
		/// whatever the distance.
		/// </summary>
		public static void Unmark(FieldActor a) {

			EmulatorConfiguration ECG = EmulatorManager.I().Config;

			Transform t = a.gameObject.transform;
			if (!a.TweenInactive()) return;
			if (a.CurrentLine.TargetActor == null) {
				if (a.CurrentLine!=a.LastLoggedLine) {
					a.LastLoggedLine = a.CurrentLine;
				}
				return;
			} else {

				if(Vector3.Distance(t.position, a.CurrentLine.TargetActor.transform.position) > 0.3f) {
					return;
				}

				Vector3 jump = t.position - ((a.CurrentLine.TargetActor.transform.position - t.position) / 2);
				Vector3 rotatedPoint = TT.RotatePointAroundPivot(jump, t.position, new Vector3(Random.Range(-90f, 90f), Random.Range(-90f, 90f), 0f));
				if (Vector3.Distance(rotatedPoint, t.position) < ECG.PlayerUnkmarkingMaxDistance) { 
					a.IntentTween = t
					.DOMove(rotatedPoint, ECG.PlayerRunningRequiredTimePerUnit * 0.2f)
					.SetId("EMULATOR");
				}
			

			}

		}


	}
}
