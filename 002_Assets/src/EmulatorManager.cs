/*
 * Abstract base that runs one scripted action. Setup injects the static instance and loads every
 * ActionConfigAsset. RestoreConfig copies a preset onto the manager and positions actors and ball.
 * Run resets state, sets SETUP, moves to RUNNING after 0.1 s and arms expiry timers. Ball's Update
 * then moves the phase and calls FutureActionClose, which sets COMPLETED and fires currentCallback
 * once. Subclasses supply OnEmulatorCompleted and OnBallInNet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using DG.Debugging;
using UnityEngine;

namespace FootballDrama {
	public abstract class EmulatorManager : MonoBehaviour {

		// note: some naming discrepancies bc an originally single layer was then split
		
		// debug
		
		public string DebugString;
		
		// setup
		
		public EmulatorConfiguration Config;
		
		public Transform Field;
		
		public enum ActionPhaseConst { SETUP, PAUSED, RUNNING, GOAL_CELEBRATING, REFEREE_STOPPED, COMPLETED }

		
		// not persisted in store (by hand)
		
		[DeHeader("Set by hand","FFFFFFFF","4C7353FF",FontStyle.Bold,11)]
		public bool ActionSuccessful;
		public bool DefenceKeepsPossession;
		public FieldActor GAttacker;
		public FieldActor GDefender;
		
		// persisted in store (from current config)
		[DeHeader("From current config","FFFFFFFF","4C7353FF",FontStyle.Bold,11)]
		public string Group;
		public FieldActor.Act SucceedOnSuccess;
		public float ExpiryTime;
		public float ReproductionSpeedScale;
		public bool TurnOffBallSpot;
		public bool InvalidGoalOffside; // new R47 rule
		public bool AutoCloseOnExpiry; // new R47 rule
		
		[DeHeader("Computed","FFFFFFFF","9F9F9FFF",FontStyle.Bold,11)]
		public List<FieldActor> AllActors;
		public bool GoalAnimated;
		
		public enum AttackLosePossessionType { NONE, OUT, BOUNCED_TO_DEFENCE, ATTACK_FOUL, GRABBED }
		public AttackLosePossessionType AttackLosePossession;

		public enum DefenceLosePossessionType { NONE, BOUNCED_TO_ATTACK }
		public DefenceLosePossessionType DefenceLosePossession;
		
		public enum EmulatorResult { NONE, GOAL, SELF_GOAL_DEFENDER, SELF_GOAL_KEEPER, GOAL_BUT_OFFSIDE, GOAL_BUT_ATTACK_FOUL, NO_GOAL_OUT_WIDE, NO_GOAL_OUT_WIDE_ROW_Z, NO_GOAL_OUT_ABOVE_CROSSBAR, NO_GOAL_OUT_HIT_CROSSBAR, NO_GOAL_OUT_HIT_POST, NO_GOAL_GOALKEEPER_GRABBED, NO_GOAL_GOALKEEPER_BOUNCED, NO_GOAL_BOUNCED_CROSSBAR, NO_GOAL_BOUNCED_POST }
		public EmulatorResult LatestResult;

		// debug only
		[DeHeader("Debug","FFFFFFFF","9F9F9FFF",FontStyle.Bold,11)]
		public string ConfigToLoad;
		
		public abstract void OnEmulatorCompleted(EmulatorResult result);
		public abstract void OnBallInNet(EmulatorResult result);

		
		
		

		public string ActionPhaseDebug;
		/// <summary>
		/// Only a real change of phase raises EmulationStateChanged and updates ActionPhaseDebug;
		/// setting the same phase again does nothing.
		/// </summary>
		public ActionPhaseConst ActionPhase { 
			get { 
				return actionPhase; 
			} 
			set { 
				if(actionPhase!=value) {
					actionPhase=value;
					EmulationStateChanged();
					ActionPhaseDebug=actionPhase.ToString();
				}
			} 
		}
		ActionPhaseConst actionPhase;

		/// <summary>
		/// The event starts with an empty handler, so raising it in the setter needs no null check.
		/// </summary>
		public static event Action EmulationStateChanged = ()=>{};

		protected Action currentCallback;

		
		
		/// <summary>
		/// I() returns whatever Setup last assigned, and null before any Setup.
		/// </summary>
		public static EmulatorManager I() {
			return injectedInstance;
		}
		protected bool debugPanelOpen = false;

		protected string[] aFilePaths;

		public ActionConfigAsset[] AllConfigs;
		
		public void Setup() {
			Config.GoalkeeperRunningRequiredTimePerUnitState = Config.GoalkeeperRunningRequiredTimePerUnit;
			injectedInstance = this;
			AllActors = new List<FieldActor>();
			// Loads every ActionConfigAsset under that Resources folder into AllConfigs.
			AllConfigs = Resources.LoadAll("Emulator/DirectorConfigs",typeof(ActionConfigAsset)).Cast<ActionConfigAsset>().ToArray();
		}

		public void Run(bool actionSuccessful, bool defenceKeepsPossession) {
			SettingsManager.TurnOffSettingsClick();
			var c = I().Config;
			c.GoalkeeperRunningRequiredTimePerUnitState = c.GoalkeeperRunningRequiredTimePerUnit;
			VoidTapCollector.RestoreScale(); // removes the current scaling bug by hw redraw
			Ball.I.transform.localScale = Ball.I.DefaultScale;
			GoalAnimated = false;
			// The reset must come before the new delayed calls below; otherwise its
			// DOTween.Kill("EMULATOR") would cancel them too.
			StopAllActionAndReset();
			ActionPhase = ActionPhaseConst.SETUP;
			ActionSuccessful = actionSuccessful;
			DefenceKeepsPossession = defenceKeepsPossession;
			LatestResult = EmulatorResult.NONE;
			// Ball's goal and out checks start only once this 0.1 s delay sets RUNNING.
			DOVirtual.DelayedCall(0.1f,()=>{
				ActionPhase = ActionPhaseConst.RUNNING;
			}).SetId("EMULATOR");
			
			// AutoCloseOnExpiry closes after ExpiryTime regardless of outcome. Otherwise
			// ExpiryTime 0 arms a 12 s watchdog that acts only if still RUNNING. A nonzero
			// ExpiryTime without auto close arms no timer.
			if(AutoCloseOnExpiry) {
				DOVirtual.DelayedCall(ExpiryTime,()=>{
					FutureActionClose(false);
				}).SetId("EMULATOR");
			} else if(Mathf.Approximately(ExpiryTime,0)) { // forced exception
				DOVirtual.DelayedCall(12f,()=>{
					if(ActionPhase==ActionPhaseConst.RUNNING) {
						Delogger.Log("EmManager Run","EXCEPTION watchdog forced closure");
						if(EmulatorManagerForWorld.I != null) EmulatorManagerForWorld.I.OnEmulatorCompleted(EmulatorResult.NONE);
						FutureActionClose(false); // put two times, this one for GOALKEEPER CAUGHT exception
					}
				}).SetId("EMULATOR");
			}
		}

		[DeMethodButton]
		public void TestCurrent() {
			Run(ActionSuccessful,DefenceKeepsPossession);
		}

		[DeMethodButton("RestoreByHand")]
		public void RestoreConfig() {
			this.StopAllActionAndReset();
			RestoreConfig(Resources.Load("Emulator/DirectorConfigs/"+ConfigToLoad) as ActionConfigAsset);
			ActionSuccessful = true; // this is used for QUICK ADJUST by hand mode ONLY when editing
		}

		public void StopAllActionAndReset() {
			// This kills every tween and delayed call tagged "EMULATOR", including Run's pending
			// calls. FutureActionClose's call has no id and survives.
			DOTween.Kill("EMULATOR");
			ActionPhase = ActionPhaseConst.SETUP;
			LatestResult = EmulatorResult.NONE;
			AttackLosePossession = AttackLosePossessionType.NONE;
			DefenceLosePossession = DefenceLosePossessionType.NONE;
			foreach(FieldActor actor in AllActors) {
				if(actor != null) {
					actor.StopAnyMovement();
					actor.ResetForRestart();
				}
			}
			Ball.I.Stop();
		}

		
		public void FutureActionClose(bool doDelayOnConclusion) {
			// The third argument makes the delay ignore Time.timeScale. currentCallback is cleared
			// after it runs, so each assignment fires at most once.
			DOVirtual.DelayedCall(doDelayOnConclusion ? Config.DelayOnConclusion : 0f,()=>{
				ActionPhase = ActionPhaseConst.COMPLETED;
				if(currentCallback!=null) {
					currentCallback();
					currentCallback = null;
				}
			},true);
		}

		/// <summary>
		/// Finds the manager by the GameObject name "EmulatorManager" and copies the preset's
		/// fields onto it. Each Players entry is JSON for FieldActorData, matched to a scene object
		/// by FieldActorName; entries with no match are skipped.
		/// </summary>
		public static void RestoreConfig(ActionConfigAsset config) {
			var m = GameObject.Find("EmulatorManager");
			if(m==null) {
				return; // return silently because old gs game
			}
			var mgr = m.GetComponent<EmulatorManager>();
			mgr.ConfigToLoad = config.Name;
			mgr.SucceedOnSuccess = config.SucceedOnSuccess;
			mgr.Group = config.Group;
			mgr.AutoCloseOnExpiry = config.AutoCloseOnExpiry;
			mgr.ExpiryTime = config.ExpiryTime;
			mgr.ReproductionSpeedScale = config.ReproductionSpeedScale;
			mgr.TurnOffBallSpot = config.TurnOffBallSpot;
			mgr.InvalidGoalOffside = config.InvalidGoalOffside;
			foreach(var a in config.Players) {
				
				var data = JsonUtility.FromJson<FieldActorData>(a);
				
				var go = GameObject.Find(data.FieldActorName);
				if(go==null) continue;
				var actor = go.GetComponent<FieldActor>();
				actor.Data = data;
				actor.EditorLines = new List<FieldActor.FieldActorConfigLine>();
				foreach(var l in actor.Data.Lines) { // not a this. iteration as we need a copy to overwrite the version in memory
					// Each line is cloned, and TargetActor is resolved by the name in
					// TargetActorId; an unfound name leaves it null.
					var copy = l.Clone();
					if(!string.IsNullOrEmpty(l.TargetActorId)) { // referenced actor
						copy.TargetActor = GameObject.Find(l.TargetActorId)?.GetComponent<FieldActor>();
					} else {
						copy.TargetActor = null;
					}
					actor.EditorLines.Add(copy);
				}
				actor.transform.position = data.PositionForJson;
				
			}
			
			
			// The ball is found by tag, returned to DefaultScale and full alpha. Its Light is
			// hidden or shown at full alpha per TurnOffBallSpot.
			var ball = GameObject.FindGameObjectWithTag("Specific/BallPosition").transform;
			ball.position = config.BallPosition;
			ball.localScale = ball.GetComponent<Ball>().DefaultScale;
			ball.GetComponent<SpriteRenderer>().SetAlpha(1f);
			var ballInstance = ball.GetComponent<Ball>();
			if(config.TurnOffBallSpot) {
				ballInstance.Light.gameObject.SetActive(false);
			} else {
				ballInstance.Light.gameObject.SetActive(true);
				ballInstance.Light.SetAlpha(1f);
			}
		}
		
		
		static EmulatorManager injectedInstance = null;
	}
}
