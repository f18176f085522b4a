/*
 * Builds a debug button panel at Start, except in production builds. The buttons change FVManager
 * state: the next story step, dialogue-skip flags, championship week, Rocco's wallet and
 * inventory, and the auto-match mode. Step buttons fill rows of six. The second row holds toggles
 * and counters, and the third holds auto-match modes and two presets. Each preset advances the
 * week and moves a list of steps into Rocco's experiences before forcing a next step. The public
 * methods all return early in production: one shows or hides the panel, one forces a step, and two
 * fade a plot/character readout in and out.
 */
using DG.DeInspektor.Attributes;
using DG.Tweening;
using FootballDrama;
using OL;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace FootballDrama
{
	public class StoryTestManager : MonoBehaviour
	{
		/// <summary>
		/// Row and button prefabs are cloned and each clone is set active right after, so the
		/// templates themselves can stay inactive.
		/// </summary>
		[DeEmptyAlert]
		[SerializeField]
		RectTransform DebugPanel;
		[DeEmptyAlert]
		[SerializeField]
		RectTransform ButtonsRowRoot;
		[DeEmptyAlert]
		[SerializeField]
		RectTransform ButtonsRowPrefab;
		[DeEmptyAlert]
		[SerializeField]
		RectTransform ButtonsPrefab;

		[DeHeader("Plot")]

		[DeEmptyAlert][SerializeField] CanvasGroup PlotPanel;
		[DeEmptyAlert][SerializeField] TextMeshProUGUI CurrentPlotNode, CurrentCharacters;

		/// <summary>
		/// Target row for newly created buttons, replaced whenever a new row is started.
		/// </summary>
		RectTransform CurrentButtonsRow;

		void Start()
		{
			var FVI = FVManager.I();
			// In production nothing is built, so the panel stays empty.
			if (FVI.Production) return;

			// Enum.GetValues returns values sorted by number, not by declaration, so buttons
			// appear as CAT_DIALOGUE (2), THEME (3)… with COACH_DRAMA (32) near the end.
			var allStoryStepsNames = System.Enum.GetValues(typeof(StoryStepConfig.StepName)).Cast<StoryStepConfig.StepName>();
			var i = 0;
			foreach (var step in allStoryStepsNames)
			{
				if (step == StoryStepConfig.StepName.INTRO || step == StoryStepConfig.StepName.NONE) continue;
				// i counts only buttons actually made, because skipped INTRO and NONE come before
				// the increment. A new row starts at i = 0, 6, 12 and so on, giving six buttons
				// per row.
				if (i % 6 == 0)
				{
					CurrentButtonsRow = Instantiate(ButtonsRowPrefab, ButtonsRowRoot);
					CurrentButtonsRow.gameObject.SetActive(true);
				}
				var button = Instantiate(ButtonsPrefab, CurrentButtonsRow);
				button.gameObject.SetActive(true);
				button.name = step.ToString();
				button.GetComponentInChildren<TextMeshProUGUI>().text = button.name.Replace('_', ' ');
				// Copying the loop variable keeps each click handler tied to its own step.
				var lstep = step;
				// A click forces this step as next and advances the championship by one week. It
				// then finds the counter button by its "addChampDay" name to refresh its label, so
				// that name must stay as set below. PRE_MATCH_JOURNO_MEETING also adds
				// RECORDING_CALL to Rocco's inventory.
				button.GetComponent<Button>().onClick.AddListener(() =>
				{
					SetStoryTo(lstep);
					ChampionshipGenerator.AddToChampionshipWeek(1);
					GameObject.Find("addChampDay").GetComponentInChildren<TextMeshProUGUI>().text = "Champ: " + FVI.AtChampionshipWeek;
					if (lstep == StoryStepConfig.StepName.PRE_MATCH_JOURNO_MEETING)
					{
						FVI.Rocco.Inventory.Add(CardsConfig.InventoryItem.RECORDING_CALL);
					}
				});
				i++;
			}
			// Toggles and counters share one new row with no six-per-row limit.
			CurrentButtonsRow = Instantiate(ButtonsRowPrefab, ButtonsRowRoot);
			CurrentButtonsRow.gameObject.SetActive(true);
			var jumpIntros = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jumpIntros.gameObject.SetActive(true);
			jumpIntros.name = "JumpIntros";
			// The label shows the flag's value at Start. Each click flips the flag and rewrites
			// the label from the new value.
			jumpIntros.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("NO INTROS: {0}", FVI.DialogueJumpIntros);
			jumpIntros.GetComponent<Button>().onClick.AddListener(() =>
			{
				FVI.DialogueJumpIntros = !FVI.DialogueJumpIntros;
				jumpIntros.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("NO INTROS: {0}", FVI.DialogueJumpIntros);
			});

			var jumpFillers = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jumpFillers.gameObject.SetActive(true);
			jumpFillers.name = "JumpFillers";
			jumpFillers.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("NO FILLERS: {0}", FVI.DialogueJumpFillers);
			jumpFillers.GetComponent<Button>().onClick.AddListener(() =>
			{
				FVI.DialogueJumpFillers = !FVI.DialogueJumpFillers;
				jumpFillers.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("NO FILLERS: {0}", FVI.DialogueJumpFillers);
			});

			var jumpNodes = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jumpNodes.gameObject.SetActive(true);
			jumpNodes.name = "JumpIntros";
			jumpNodes.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("JUMP NODES: {0}", FVI.DialogueJumpNodes);
			jumpNodes.GetComponent<Button>().onClick.AddListener(() =>
			{
				FVI.DialogueJumpNodes = !FVI.DialogueJumpNodes;
				jumpNodes.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("JUMP NODES: {0}", FVI.DialogueJumpNodes);
			});

			var jumpTheme = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jumpTheme.gameObject.SetActive(true);
			jumpTheme.name = "JumpIntros";
			jumpTheme.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("JUMP THEME: {0}", FVI.DialogueJumpTheme);
			jumpTheme.GetComponent<Button>().onClick.AddListener(() =>
			{
				FVI.DialogueJumpTheme = !FVI.DialogueJumpTheme;
				jumpTheme.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("JUMP THEME: {0}", FVI.DialogueJumpTheme);
			});

			var jumpPostMatch = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jumpPostMatch.gameObject.SetActive(true);
			jumpPostMatch.name = "JumpPostMatches";
			jumpPostMatch.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("JUMP POST: {0}", FVI.DialogueJumpDramaPress);
			jumpPostMatch.GetComponent<Button>().onClick.AddListener(() =>
			{
				FVI.DialogueJumpDramaPress = !FVI.DialogueJumpDramaPress;
				jumpPostMatch.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("JUMP POST: {0}", FVI.DialogueJumpDramaPress);
			});

			// The step buttons above look this button up by this name.
			var addChampDay = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			addChampDay.gameObject.SetActive(true);
			addChampDay.name = "addChampDay";
			addChampDay.GetComponentInChildren<TextMeshProUGUI>().text = "Champ: " + FVI.AtChampionshipWeek;
			addChampDay.GetComponent<Button>().onClick.AddListener(() =>
			{
				ChampionshipGenerator.AddToChampionshipWeek(1);
				addChampDay.GetComponentInChildren<TextMeshProUGUI>().text = "Champ: " + FVI.AtChampionshipWeek;
			});

			var addFourCoins = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			addFourCoins.gameObject.SetActive(true);
			addFourCoins.name = "addFourCoins";
			addFourCoins.GetComponentInChildren<TextMeshProUGUI>().text = "$: " + FVI.Rocco.WalletFromNotLosses;
			addFourCoins.GetComponent<Button>().onClick.AddListener(() =>
			{
				// Each click adds 3 to the wallet and shows the new total.
				FVI.Rocco.WalletFromNotLosses += 3;
				addFourCoins.GetComponentInChildren<TextMeshProUGUI>().text = "$: " + FVI.Rocco.WalletFromNotLosses;
			});

			// Only added when a WonCardManager instance exists at Start.
			if (WonCardManager.I != null)
			{
				var wonCard = Instantiate(ButtonsPrefab, CurrentButtonsRow);
				wonCard.gameObject.SetActive(true);
				wonCard.name = "woncard";
				wonCard.GetComponentInChildren<TextMeshProUGUI>().text = "won card";
				wonCard.GetComponent<Button>().onClick.AddListener(() =>
				{
					// Random.Range with integers excludes the upper bound, so the index is 0 to 9.
					// CardTypes must hold at least ten entries.
					WonCardManager.I.WonCard("test", CardType.CardTypes.Values.ToList()[Random.Range(0, 10)], null);
				});
			}

			// Third row: auto-match modes written to DialogueJumpMatch, followed by the two
			// presets.
			CurrentButtonsRow = Instantiate(ButtonsRowPrefab, ButtonsRowRoot);
			CurrentButtonsRow.gameObject.SetActive(true);

			var jump = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jump.gameObject.SetActive(true);
			jump.name = "autoPlayGamesLoss";
			jump.GetComponentInChildren<TextMeshProUGUI>().text = "AUTO LOSE";
			jump.GetComponent<Button>().onClick.AddListener(() =>
			{
				FVI.DialogueJumpMatch = FVState.JumpedMatchResult.JUMP_LOSING;
			});

			jump = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jump.gameObject.SetActive(true);
			jump.name = "autoPlayGamesWin";
			jump.GetComponentInChildren<TextMeshProUGUI>().text = "AUTO WIN";
			jump.GetComponent<Button>().onClick.AddListener(() =>
			{
				FVI.DialogueJumpMatch = FVState.JumpedMatchResult.JUMP_WINNING;
			});

			jump = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jump.gameObject.SetActive(true);
			jump.name = "autoPlayGamesRnd";
			jump.GetComponentInChildren<TextMeshProUGUI>().text = "AUTO RND";
			jump.GetComponent<Button>().onClick.AddListener(() =>
			{
				FVI.DialogueJumpMatch = FVState.JumpedMatchResult.JUMP_RANDOM;
			});

			jump = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jump.gameObject.SetActive(true);
			jump.name = "autoPlayGamesRnd";
			jump.GetComponentInChildren<TextMeshProUGUI>().text = "NO AUTO";
			jump.GetComponent<Button>().onClick.AddListener(() =>
			{
				FVI.DialogueJumpMatch = FVState.JumpedMatchResult.DO_NOT_JUMP;
			});

			// The mid-season preset advances eight weeks, turns on theme, intro and post-match
			// skipping, and marks six early steps as experienced. It sets Silvio to accepted
			// corruption and forces POST_MATCH as the next step.
			jump = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jump.gameObject.SetActive(true);
			jump.name = "halfGame";
			jump.GetComponentInChildren<TextMeshProUGUI>().text = "TO HALF GAME";
			jump.GetComponent<Button>().onClick.AddListener(() =>
			{
				ChampionshipGenerator.AddToChampionshipWeek(8);
				FVI.DialogueJumpTheme = true;
				FVI.DialogueJumpIntros = true;
				FVI.DialogueJumpDramaPress = true;
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.CAT_DIALOGUE);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.ROCCOS_STORY);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.MEET_LADY);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.MEET_PRESIDENT);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.WHAT_IS_FOOTBALL);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.MEET_SILVIO);
				FVI.Silvio.Corruption = Dealer.CorruptionState.MET_ACCEPTED_CORRUPTION;
				FVManager.I().ForceNextStep = StoryStepConfig.StepName.POST_MATCH;
			});

			jump = Instantiate(ButtonsPrefab, CurrentButtonsRow);
			jump.gameObject.SetActive(true);
			jump.name = "postBetGame";
			jump.GetComponentInChildren<TextMeshProUGUI>().text = "POST BET";
			jump.GetComponent<Button>().onClick.AddListener(() =>
			{
				// DialogueJumpMatch is read before the other changes and written back after them,
				// so the auto-match mode chosen earlier is kept.
				var savedJumpMatch = FVI.DialogueJumpMatch;

				// Advances nine weeks. The wallet is set to exactly 30, not increased. Fillers are
				// skipped as well, and eight steps plus SILVIO_DEAL are marked experienced before
				// MATCH is forced next.
				ChampionshipGenerator.AddToChampionshipWeek(9);
				FVI.Splatter.FixMatchDealResult = FifaPresident.FixMatchDealConst.MAYBE_DEAL;
				FVI.Rocco.Inventory.Add(CardsConfig.InventoryItem.RECORDING_CALL);
				FVI.Rocco.Inventory.Add(CardsConfig.InventoryItem.SPLATTER_BET_RECEIPT);
				FVI.Rocco.WalletFromNotLosses = 30;
				FVI.DialogueJumpMatch = savedJumpMatch;
				FVI.DialogueJumpTheme =  true;
				FVI.DialogueJumpIntros = true;
				FVI.DialogueJumpFillers = true;
				FVI.DialogueJumpDramaPress = true;
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.CAT_DIALOGUE);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.ROCCOS_STORY);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.MEET_LADY);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.MEET_PRESIDENT);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.WHAT_IS_FOOTBALL);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.MEET_SILVIO);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.SPLATTER_CALL);
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.PRE_MATCH_JOURNO_MEETING);
				FVI.Silvio.Corruption = Dealer.CorruptionState.MET_ACCEPTED_CORRUPTION;
				FVI.Rocco.MoveToExperiences(StoryStepConfig.StepName.SILVIO_DEAL);
				FVManager.I().ForceNextStep = StoryStepConfig.StepName.MATCH;
			});
		}

		public void OpenCloseDebug()
		{
			if (FVManager.I().Production) return;
			DebugPanel.gameObject.SetActive(!DebugPanel.gameObject.activeSelf);
		}

		public void SetStoryTo(StoryStepConfig.StepName step)
		{
			if (FVManager.I().Production) return;
			FVManager.I().ForceNextStep = step;
		}

		public void OpenPlotStatePanel()
		{
			var FVI = FVManager.I();
			if (FVI.Production) return;
			// Fills the readout from PlotManager's debug text and Boris's and Rocco's current
			// state before fading it in.
			CurrentPlotNode.text = PlotManager.DebugPlot();
			CurrentCharacters.text =
				string.Format("Boris:  {0}\n", FVI.Boris.Expectations) +
				string.Format("Rocco: results {0}\n", FVI.Rocco.Last4Results) +
				FVI.Rocco.DebugString;
			PlotPanel.FadeIn(0.5f, false, 2, 0.5f, 1);
		}

		public void ClosePlotStatePanel()
		{
			if (FVManager.I().Production) return;
			PlotPanel.FadeOut(0.5f);
		}
	}
}
