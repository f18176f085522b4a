/*
 * Singleton that drives Outspoken dialogues. RunDialogue subscribes once to the notifier events,
 * waits for Outspoken setup, loads the dialogue and hands it to DialogueUIManager. Trigger events
 * set CurrentLayout, which Balloon.Setup reads. Enter events record the node in DialogueUIManager,
 * then either auto-advance it or display it. NextStep and NextChoice clear per-node OutVar values
 * before advancing, and the End event unloads the dialogue, ends the UI and raises DialogueEnded.
 */
using DG.DeInspektor.Attributes;
using DG.Outspoken;
using DG.Tweening;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FootballDrama
{
	public class DialogueManager : MonoBehaviour
	{
		public TriggerType CurrentLayout;
		[Header("Debug state at update")]
		[TextArea(4, 15)]
		public string DialogueManagerDebug;
		/// <summary>
		/// Static so it outlives one instance; the registered instance clears it in OnDestroy so a
		/// new manager subscribes again.
		/// </summary>
		public static bool SubscribedToOutspokenStepEvents = false;

		public static DialogueManager I;

		/// <summary>
		/// A static field rather than the property, so LoadDialogue can assign it through out; C#
		/// cannot pass a property as an out argument.
		/// </summary>
		static DG.Outspoken.Dialogue currentDialogue;
		public Dialogue CurrentDialogue { 
			get {
					return currentDialogue;
				} 
			set {
					currentDialogue = value;
				} 
			}

		public bool ReadyToStartDialogue;
		System.Action endOfDialogueCallback;
		/// <summary>
		/// Starts with an empty handler, so raising it with no subscribers does not throw.
		/// </summary>
		public event Action DialogueEnded = () => { };
		/// <summary>
		/// Lets NextStep advance past the last node only once per dialogue; it is reset when each
		/// dialogue loads.
		/// </summary>
		private bool alreadyClosedLast = false;

		private void Awake()
		{
			if (I == null) {
				I = this;
				I.CurrentDialogue = null;
			} else {
				Debug.Log("DialogueManager DUPLICATED!");
				Destroy(gameObject);
			}
		}

		//	≡≡≡ DIALOGUE ≡≡≡
		public void RunDialogue(DialogueReference dialogueName)
		{
			StartCoroutine(SetupDialogue(dialogueName));
		}

		IEnumerator SetupDialogue(DialogueReference dialogueName)
		{
			if (!SubscribedToOutspokenStepEvents)
			{
				OutspokenNotifier.OnDialogueStep += OnDialogueStep;
				OutspokenNotifier.OnTrigger += OnDialogueTrigger;
				SubscribedToOutspokenStepEvents = true;
			}
			// Polls once per frame until Outspoken reports it is set up.
			while(!FVManager.I().OutspokenSetup_2.IsSetupped())
			{
				yield return null;
			}
			alreadyClosedLast = false;
			yield return OutspokenManager.LoadDialogue(dialogueName.guid, out currentDialogue);
			DialogueUIManager.I.SetupDialogueUI(CurrentDialogue);
		}

		void OnDialogueTrigger(TriggerType currentLayout, string actionString)
		{
			CurrentLayout = currentLayout;
		}

		public void EnterCurrentNode(DG.Outspoken.DialogueNode node)
		{
			// Auto-advances every node that is neither Text nor Choice. In non-production with
			// DialogueJumpNodes on, it also skips Text nodes that have a next node, so the final
			// text node is still displayed.
			if ((node.type != DG.Outspoken.DialogueNodeType.Text && node.type != DG.Outspoken.DialogueNodeType.Choice) ||
				(node.type == DG.Outspoken.DialogueNodeType.Text && FVManager.I().DialogueJumpNodes && !FVManager.I().Production && node.HasNext()) )
			{
				// The 0.1 s delay runs the audio and advance outside the current step
				// notification.
				DOVirtual.DelayedCall(0.1f, () =>
				{
					DialogueUIManager.I.LatestLayoutValueNotChoiceNode = CurrentLayout;
					DialogueUIManager.I.PlayNodeAudios();
					NextStep();
				});
			}
			else
			{
				// Choice nodes leave LatestLayoutValueNotChoiceNode untouched, so it keeps the
				// layout of the last non-choice node.
				if (node.type != DG.Outspoken.DialogueNodeType.Choice)
				{
					DialogueUIManager.I.LatestLayoutValueNotChoiceNode = CurrentLayout;
				}
				DialogueUIManager.I.DisplayNodeContents();
			}
		}

		

		void OnDialogueStep(DialogueNodeStepType stepType, Dialogue dialogue, DialogueNode node)
		{
			switch (stepType)
			{
				case DialogueNodeStepType.Enter:
					DialogueUIManager.I.LatestNode = node;
					DialogueUIManager.I.LatestNodeActorGuid = node.actorGuid;
					DialogueUIManager.I.LatestNodeParsedTexts = node.parsedContents;
					EnterCurrentNode(node);
					break;
				case DialogueNodeStepType.End:
					OnDialogueEnd(dialogue);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Does nothing without a current node. On the last node, only the first call advances, so
		/// repeated clicks after the end do not call Next again.
		/// </summary>
		public void NextStep()
		{
			var currNode = CurrentDialogue.GetCurrNode();
			if (currNode == null)
				return;
			if (!currNode.HasNext())
			{
				if (alreadyClosedLast)
					return;
				alreadyClosedLast = true;
			}
			ResetNodeLocalVars();
			CurrentDialogue.Next();
		}

		private static void ResetNodeLocalVars()
		{
			OutVar.IntroBackgroundType = null;
			OutVar.IsThought = false;
			OutVar.RoccoBlink = false;
			OutVar.ImageColor = null;
			OutVar.LoadImageBefore = null;
			OutVar.LoadImageAfter = null;
			OutVar.AudioBG = null;
			OutVar.AudioFX = null;
			OutVar.AudioFXTwo = null;
			// Cloud, Effect and Whisper revert to Base after each step, so they last one node
			// unless retriggered.
			if (I.CurrentLayout == TriggerType.LayoutCloud || I.CurrentLayout == TriggerType.LayoutEffect || I.CurrentLayout == TriggerType.LayoutWhisper)
			{
				I.CurrentLayout = TriggerType.LayoutBase;
			}
		}

		public void NextChoice(int index)
		{
			ResetNodeLocalVars();
			// index selects the branch passed to Outspoken's Next.
			CurrentDialogue.Next(index);
		}

		void OnDialogueEnd(Dialogue dialogue)
		{
			CloseDialogues(dialogue);
		}

		public void CloseDialogues(Dialogue dialogue)
		{
			// Unloads by the guid of the passed dialogue, but only when a current dialogue is set;
			// ending the UI and raising DialogueEnded always happen.
			if (CurrentDialogue != null)
			{
				OutspokenManager.UnloadDialogue(dialogue.guid);
			}
			DialogueUIManager.I.EndDialogue();
			DialogueEnded();
		}

		//	≡≡≡ DEBUG ≡≡≡
		[DeMethodButton]
		public void NextDebug()
		{
			CurrentDialogue.Next();
		}

		private void OnDestroy()
		{
			// Only the registered instance clears the flag; every instance removes its handlers.
			if (I == this)
				SubscribedToOutspokenStepEvents = false;
			OutspokenNotifier.OnDialogueStep -= OnDialogueStep;
			OutspokenNotifier.OnTrigger -= OnDialogueTrigger;
		}
	}
}
