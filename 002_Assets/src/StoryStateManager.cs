/*
 * Shows the screen between story steps, listing the week, Calchester's standing and points,
 * Rocco's karma and chaos, and the cards he holds. It calls back when the player closes it.
 * ShowStoryState stores the callback and fade choice and fills the texts. CloseStoryState clears
 * the callback before invoking it, so it fires once per showing. The static ShowIntro swaps the
 * title to a welcome-back line for one showing.
 */
using System;
using DG.DeInspektor.Attributes;
using OL;
using TMPro;
using UnityEngine;

namespace FootballDrama
{
	/// <summary>
	/// The screen between story steps telling where Rocco stands: week, standing, karma, chaos and cards in hand.
	/// </summary>
	public class StoryStateManager : MonoBehaviour
	{
		/// set when a saved game is resumed: the next state screen welcomes back
		public static bool ShowIntro;

		[DeEmptyAlert]
		public CanvasGroup Root;
		[DeEmptyAlert]
		public RectTransform Container;
		[DeEmptyAlert]
		public TextMeshProUGUI TitleText;
		[DeEmptyAlert]
		public TextMeshProUGUI StateText;
		[DeEmptyAlert]
		public TextMeshProUGUI ContinueText;

		/// <summary>
		/// Set by the first instance's Awake; later duplicates destroy themselves.
		/// </summary>
		public static StoryStateManager I;

		private Action onClosed;
		private bool fadeOutOnClose;

		private void Awake()
		{
			if (I == null)
			{
				I = this;
			}
			else
			{
				Debug.Log("StoryStateManager DUPLICATED!");
				Destroy(gameObject);
			}
		}

		/// <param name="fadeOutOnClose">true where the scene goes on behind the screen, false when a scene change follows</param>
		public void ShowStoryState(bool fadeOutOnClose, Action onClosed)
		{
			this.fadeOutOnClose = fadeOutOnClose;
			this.onClosed = onClosed;
			// Translate runs before ShowIntro is cleared so that the title still reflects it.
			Translate();
			ShowIntro = false;
			StateText.text = DescribeState();

			// Alpha goes back to 1 because a previous close may have faded the group out.
			Root.alpha = 1;
			Root.gameObject.SetActive(true);
			Container.gameObject.SetActive(true);
			FVAudioManager.Play("WHOOSH");
		}

		public void CloseStoryState()
		{
			// A null callback means the screen was already closed, so repeated clicks do nothing.
			if (onClosed == null)
			{
				return;
			}
			Action callback = onClosed;
			onClosed = null;

			FVAudioManager.Play("CLICK");
			Container.gameObject.SetActive(false);
			if (fadeOutOnClose)
			{
				TT.FadeOut(Root, FVManager.I().UISettings.FadeMedium);
			}
			// The callback runs at once rather than after the fade.
			callback();
		}

		public void Translate()
		{
			TitleText.text = I18n.T(ShowIntro ? "STORY_STATE_WELCOME_BACK" : "STORY_STATE_TITLE");
			ContinueText.text = I18n.T("STORY_STATE_CONTINUE");
		}

		private string DescribeState()
		{
			FVManager FVI = FVManager.I();
			// Yields e.g. week 5 of 38 fixtures.
			string state = I18n.T("WEEK_%_/_%", FVI.AtChampionshipWeek.ToString(), FVI.AllFixtures.Count.ToString()) + "\n";

			// The standing and points lines are left out when no standing is found.
			ChampionshipGenerator.Standing standing = ChampionshipGenerator.CurrentStandingOf(ClubInstance.ClubName.Calchester_Assembled);
			if (standing != null)
			{
				state += I18n.T("CHAMPIONSHIP_STANDING_%", standing.Position.ToString()) + "\n" +
					I18n.T("CHAMPIONSHIP_POINTS_%", standing.Points.ToString()) + "\n";
			}

			state += I18n.T("KARMA") + " " + FVI.Rocco.Karma() + "   " + I18n.T("CHAOS") + " " + FVI.Rocco.Chaos() + "\n\n";

			state += I18n.T("CARDS_AVAILABLE");
			foreach (var card in FVI.Rocco.CardInventory)
			{
				// Counts of 0 are skipped, and counts above 1 get a suffix, e.g. " x3".
				if (card.Value > 0)
				{
					state += "\n" + CardType.CardTypes[card.Key].Description() + (card.Value > 1 ? " x" + card.Value : "");
				}
			}
			return state;
		}
	}
}
