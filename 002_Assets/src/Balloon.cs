/*
 * A speech balloon in the dialogue UI. Setup picks the background and tail sprites from
 * DialogueManager's CurrentLayout, tints them, and shows a tail on at most one side. It also sizes
 * the background to the text and can rebind the shared click collector so clicks advance the
 * dialogue. AddFeedback queues karma, chaos or NPC effects, and Update plays them one at a time as
 * an animated popup. A popup waits while MoveUp is sliding the balloon or while another popup is
 * still running. SetReadAndGetHeight hides the tails, registers the balloon in OldBalloons and
 * returns half its background height. Setup must run before AddFeedback, because Setup creates the
 * queue.
 */
using DG.DeInspektor.Attributes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FootballDrama
{
	public class Balloon : MonoBehaviour
	{
		//	≡≡≡ UI ≡≡≡
		[DeHeader("UI")]
		[DeEmptyAlert]
		public CanvasGroup BalloonGroup;
		[DeEmptyAlert]
		public Image BackgroundImage;
		[DeEmptyAlert]
		public TextMeshProUGUI Content;
		[DeEmptyAlert]
		public Image LeftTail;
		[DeEmptyAlert]
		public Image RightTail;
		
		//	≡≡≡ FIELDS ≡≡≡
		[DeHeader("Feedback")]
		[SerializeField][DeEmptyAlert]
		CanvasGroup Feedback;
		[SerializeField][DeEmptyAlert]
		Image FeedbackBackground;
		[SerializeField][DeEmptyAlert]
		Image FeedbackIcon;
		[SerializeField][DeEmptyAlert]
		TextMeshProUGUI FeedbackText;
		[DeHeader("Computed")]
		public bool Left;
		public bool ShowTail;
		/// <summary>
		/// Created in Setup and null until then; Update checks for null, but AddFeedback does not.
		/// </summary>
		private System.Collections.Generic.Queue<Effect> effects;
		/// <summary>
		/// True while MoveUp's anchor tween runs; Update holds queued popups until the tween
		/// completes.
		/// </summary>
		private bool movingUp;
		/// <summary>
		/// True from the moment a popup is dequeued until its fade-out completes, so only one popup
		/// shows at a time.
		/// </summary>
		private bool showingEffect;
		/// <summary>
		/// Makes the sideways shift in MoveUp happen only on the first call after Setup.
		/// </summary>
		private bool translated;
		private int siblingIndex;

		public void Setup(bool left, bool showTail, Color color, string content, bool addTrigger = true)
		{
			// A layout outside these four cases keeps whatever override sprites the images already
			// had.
			switch (DialogueManager.I.CurrentLayout)
			{
				case DG.Outspoken.TriggerType.LayoutBase:
					BackgroundImage.overrideSprite = DialogueUIElements.I.BalloonDefaultBackground;
					RightTail.overrideSprite = DialogueUIElements.I.RigthTipDefaultBackground;
					LeftTail.overrideSprite = DialogueUIElements.I.RigthTipDefaultBackground;
					break;
				case DG.Outspoken.TriggerType.LayoutCloud:
					BackgroundImage.overrideSprite = DialogueUIElements.I.BalloonCloudBackground;
					RightTail.overrideSprite = DialogueUIElements.I.RigthTipCloudBackground;
					LeftTail.overrideSprite = DialogueUIElements.I.RigthTipCloudBackground;
					break;
				case DG.Outspoken.TriggerType.LayoutEffect:
					BackgroundImage.overrideSprite = DialogueUIElements.I.BalloonEffectBackground;
					RightTail.overrideSprite = DialogueUIElements.I.RigthTipEffectBackground;
					LeftTail.overrideSprite = DialogueUIElements.I.RigthTipEffectBackground;
					break;
				case DG.Outspoken.TriggerType.LayoutWhisper:
					BackgroundImage.overrideSprite = DialogueUIElements.I.BalloonWhisperBackground;
					RightTail.overrideSprite = DialogueUIElements.I.RigthTipWhisperBackground;
					LeftTail.overrideSprite = DialogueUIElements.I.RigthTipWhisperBackground;
					break;
			}	
			// Replacing the queue drops any effects still pending from an earlier Setup.
			effects = new System.Collections.Generic.Queue<Effect>();
			
			Feedback.alpha = 0;
			Feedback.gameObject.SetActive(false);

			Left = left;
			translated = false;
			
			BackgroundImage.color = color;
			LeftTail.color = color;
			RightTail.color = color;

			// Both tails are hidden first, so at most one is shown: the left one if left,
			// otherwise the right, and only when showTail is set.
			LeftTail.gameObject.SetActive(false);
			RightTail.gameObject.SetActive(false);

			if (showTail)
			{
				if (left)
					LeftTail.gameObject.SetActive(true);
				else
					RightTail.gameObject.SetActive(true);
			}

			float rightMargin = DialogueUIElements.I.BalloonTextXMargin;
			// Example: "Ok!" has 3 characters and gets BalloonShortTextXMargin, while any content
			// of 8 characters or more uses BalloonTextXMargin.
			if (content.Length < 8)
			{
				rightMargin = DialogueUIElements.I.BalloonShortTextXMargin;
			}

			OL.TT.FitImageToText(Content, content, rightMargin, DialogueUIElements.I.BalloonTextYMargin, BackgroundImage);

			// The click collector is shared, so its triggers are cleared and a single PointerClick
			// entry is added. Only the most recent balloon set up with addTrigger reports clicks,
			// passing its own transform to GoOnClicked.
			if (addTrigger)
			{
				EventTrigger eti = DialogueUIElements.I.ClickCollector.GetComponent<EventTrigger>();
				eti.triggers.Clear();
				EventTrigger.Entry entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerClick;
				entry.callback.AddListener((data) => { DialogueUIManager.I.GoOnClicked(transform); });
				eti.triggers.Add(entry);
			}
		}

		private void Update()
		{
			// The queue is checked once every five frames, so a new popup can wait up to four
			// frames before it starts.
			if(Time.frameCount % 5 == 0)
			{
				if(!movingUp && !showingEffect && effects!=null && effects.Count > 0)
				{
					showingEffect = true;
					var UI = FVManager.I().UISettings;
					var effect = effects.Dequeue();
					FeedbackText.text = OL.TT.DeltaToString(effect.Value);
					switch(effect.Type)
					{
						case EffectType.CHAOS:
							FeedbackIcon.overrideSprite = DialogueUIElements.I.ChaosIcon;
							break;
						case EffectType.KARMA:
							FeedbackIcon.overrideSprite = DialogueUIElements.I.KarmaIcon;
							break;
						case EffectType.NPC:
							FeedbackIcon.overrideSprite = DialogueUIElements.I.NPCIcon;
							break;
					}
					Feedback.alpha = 0;
					// Tweens tagged FeedbackAnim are killed first, then the popup snaps to scale
					// 0.5 with a zero-length tween.
					DOTween.Kill("FeedbackAnim");
					Feedback.gameObject.SetActive(true);
					// Scale and local position are captured before the animation changes them, and
					// both are restored when the fade-out completes.
					var scale = Feedback.transform.localScale;
					Feedback.transform.DOScale(0.5f, 0).SetId("FeedbackAnim");
					// Timing: after 0.3 s the popup grows for 3 s and fades in, while it rises 1
					// world unit over 1.08 s (1.2 × 0.9). One second after the rise starts it
					// fades out over 0.3 s. Only then is showingEffect cleared, about 1.6 s after
					// dequeue.
					DOVirtual.DelayedCall(0.3f, () => {
						Feedback.transform.DOScale(new Vector3(1.3f,1.3f,0.3f), 3f).SetEase(Ease.OutBack).SetId("FeedbackAnim");
						Feedback.DOFade(1, UI.FadeFast);
						FootballDrama.FVAudioManager.Play("CHOICE_FEEDBACK");
						var position = Feedback.transform.localPosition;
						var timeToGoUp = 1.2f;
						Feedback.transform.DOMoveY(Feedback.transform.position.y + 1.0f, timeToGoUp*0.9f).SetEase(Ease.OutCubic);
						DOVirtual.DelayedCall(1f, () => {
							Feedback.DOFade(0, 0.3f).OnComplete(()=> {
								showingEffect = false;
								Feedback.transform.localPosition = position;
								Feedback.transform.localScale = scale;
							});
						});
					});
				}
			}
		}

		/// <summary>
		/// One queued popup: Type chooses the icon and Value is formatted into the popup text.
		/// </summary>
		public class Effect
		{
			public EffectType Type;
			public int Value;
		}

		public enum EffectType
		{
			KARMA,
			CHAOS,
			NPC
		}

		/// <summary>
		/// Adds h to the anchored y position. The translation applies only once, negated for left
		/// balloons. Content alpha becomes the current alpha × SingleBalloonFadeOutPerc × 0.8, so
		/// repeated calls compound: with a perc of 0.5, an alpha of 1 becomes 0.4, then 0.16.
		/// </summary>
		public void MoveUp(float h, float translation)
		{
			movingUp = true;
			float tx = 0;
			if (!translated)
			{
				translated = true;
				if (Left)
					tx = -translation;
				else
					tx = translation;
			}
			Content.DOFade(Content.color.a * DialogueUIElements.I.SingleBalloonFadeOutPerc*0.8f, DialogueUIElements.I.SingleBalloonFadeOutTime);
			var rect = transform as RectTransform;
			rect.DOAnchorPos(new Vector2(rect.anchoredPosition.x + tx, rect.anchoredPosition.y + h), DialogueUIElements.I.SingleBalloonMoveUpTime).SetEase(Ease.OutQuad).OnComplete(() =>
			{
				movingUp = false;
			});
		}

		public float SetReadAndGetHeight()
		{
			// Half of the background image's height.
			var height = (BackgroundImage.transform as RectTransform).sizeDelta.y/2;
			// A zero-length fade hides each tail at once, and its completion callback also
			// disables the image.
			LeftTail.DOFade(0, 0).OnComplete(()=> { LeftTail.enabled = false; });
			RightTail.DOFade(0, 0).OnComplete(() => { RightTail.enabled = false; });
			DialogueUIManager.I.OldBalloons.Add(this);
			return height;
		}

		/// <summary>
		/// Effects play in the order they are added, once Update finds the balloon idle.
		/// </summary>
		public void AddFeedback(EffectType type, int value)
		{
			var effect = new Effect();
			effect.Type = type;
			effect.Value = value;
			effects.Enqueue(effect);
		}
	}
}
