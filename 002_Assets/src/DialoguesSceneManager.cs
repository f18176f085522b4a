/*
 * Drives the dialogue scene. Awake keeps a single instance with a one-shot Setuppable. Start shows
 * the story-state root with its container hidden and listens for DialogueEnded. Once the game is
 * ready, Update runs its setup branch: it ensures a story step exists and then starts that step's
 * dialogue, either directly or after the story state is shown. In the editor outside production,
 * it rebuilds VarDebug from Outspoken's global and local variables every two seconds.
 */
using OL;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FootballDrama
{
	public class DialoguesSceneManager : MonoBehaviour
	{
		[SerializeField][Multiline(40)]
		string VarDebug;
		float lastUpdatedDebug;

		//	≡≡≡ SETUP ≡≡≡
		Setuppable Setup;

		//	≡≡≡ INSTANCE ≡≡≡
		public static DialoguesSceneManager I;

		private void Awake()
		{
			if (I == null)
			{
				I = this;
				Setup = OL.Setuppable.NewInstance();
			}
			else
			{
				Debug.Log("DialoguesSceneManager DUPLICATED!");
				Destroy(gameObject);
			}
		}

		private void Start()
		{
			StoryStateManager.I.Root.alpha = 1;
			StoryStateManager.I.Container.gameObject.SetActive(false);
			StoryStateManager.I.Root.gameObject.SetActive(true);
			DialogueManager.I.DialogueEnded += OnDialogueEnd;
		}

		void Update()
		{
			if (OL.SimpleGameManager.NotReadyYet())
			{
				return;
			}
			var FVI = FVManager.I();
			// The setup is marked complete before its work runs.
			if (Setup.IsToBeSetupped())
			{
				Setup.SetupCompleted();

				// With no story step chosen, CAT_DIALOGUE is set and run as the default.
				if (FVI.CurrentStoryStep == null)
				{
					FVI.SetStoryStep(StoryStepConfig.StepName.CAT_DIALOGUE);
					FVI.CurrentStoryStep.Run();
				}
				if (FVI.CurrentStoryStep.ShowStateBefore)
				{
					// The dialogue starts only in the callback, after the story state has been
					// shown.
					StoryStateManager.I.ShowStoryState(true, () =>
					{
						DialogueManager.I.RunDialogue(FVI.CurrentStoryStep.Dialogue);
					});
				}
				else
				{
					StoryStateManager.I.Root.gameObject.SetActive(false);
					DialogueManager.I.RunDialogue(FVI.CurrentStoryStep.Dialogue);
				}
			}
			// Throttled to one refresh per two seconds of game time.
			if(Application.isEditor && !FVI.Production && Time.time - lastUpdatedDebug > 2f)
			{
				if(DialogueManager.I != null)
				{
					lastUpdatedDebug = Time.time;
					VarDebug = "";
					var variables = DG.Outspoken.OutspokenManager.currVars;
					foreach (var item in variables.globalVars)
					{
						string id = item.id;
						// Ids starting with "+" are written as separator lines instead of values.
						if(id.StartsWith("+"))
						{
							VarDebug += "\n-------------\n";
							continue;
						}
						VarDebug += id + " = " + DG.Outspoken.OutspokenVars.GetString(item.id) + "\n";
					}
					if(DialogueManager.I.CurrentDialogue != null)
					{
						VarDebug += "\n-------------\nLOCAL\n";
						foreach(var id in DialogueManager.I.CurrentDialogue.localVars.ids)
						{
							VarDebug += id + " = " + DialogueManager.I.CurrentDialogue.localVars.GetValue(id) + "\n";
						}
					}

				}
			}
		}

		private void OnDialogueEnd()
		{
			
		}
		
		private void OnDisable()
		{
			// Removes the handler added in Start.
			DialogueManager.I.DialogueEnded -= OnDialogueEnd;
		}
	}
}
