using DG.Tweening;
using UnityEngine;

namespace FootballDrama
{
	/// Holds the cards the screens instantiate under it (coach's deck, trainings) and lays them out in a row centred on itself.
	public class UICardRoller : MonoBehaviour
	{
		/// space between two cards
		public float Spacing = 20f;
		/// time a card takes to roll in, and the wait before the next one starts
		public float RollTime = 0.4f;
		/// <summary>
		/// Card i starts its roll i * RollDelay after the call.
		/// </summary>
		public float RollDelay = 0.08f;

		/// Lays out the latest count children; when animated they roll in from the right one after the other.
		public void Setup(int count, bool animated = true)
		{
			// A count of zero or less does nothing. count must not exceed childCount, or first is
			// negative and GetChild throws.
			if (count <= 0) { return; }
			int first = transform.childCount - count;
			// All cards are spaced by the first card's width. Example: width 100, Spacing 20 and
			// count 3 give step 120 and targets -120, 0, 120. Each card starts 360 further right.
			float step = ((RectTransform)transform.GetChild(first)).sizeDelta.x + Spacing;
			for (int i = 0; i < count; i++)
			{
				RectTransform card = (RectTransform)transform.GetChild(first + i);
				Vector2 target = new Vector2((i - (count - 1) / 2f) * step, card.anchoredPosition.y);
				if (animated)
				{
					card.anchoredPosition = target + new Vector2(step * count, 0);
					card.DOAnchorPos(target, RollTime).SetDelay(i * RollDelay).SetEase(Ease.OutBack);
				}
				else
				{
					card.anchoredPosition = target;
				}
			}
		}
	}
}
