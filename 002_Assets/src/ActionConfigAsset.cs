/*
 * Holds one emulator action preset as an asset. EmulatorManager.RestoreConfig copies its fields
 * onto the manager, parses each Players entry as FieldActorData JSON and places the ball at
 * BallPosition.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FootballDrama {
	public class ActionConfigAsset : ScriptableObject {
		public string Name;
		public string Group;
		public FieldActor.Act SucceedOnSuccess;
		public float ReproductionSpeedScale;
		public float ExpiryTime;
		public bool InvalidGoalOffside; // new R47 rule
		public bool AutoCloseOnExpiry; // new R47 rule
		
		public Vector3 BallPosition;
		public bool TurnOffBallSpot;
		
		public List<string> Players = new List<string>();
	}
}
