/*
 * Shows side panels next to the main view on wide screens, and rescales scene content and the
 * camera for desktop or very narrow aspect ratios. Start measures the screen ratio once and sets
 * the static flags. The first Update after SimpleGameManager reports ready runs a one-time setup
 * through the Setuppable. That setup resizes transforms, sprites and the camera, then schedules
 * DoSetupAfterSceneSetups half a second later to fill the panels by Type and fade the root in.
 * After that, in FROM_CURRENT_MATCH mode, Update moves one queued match log into the list every 12
 * seconds of game time.
 */
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Tweening;
using OL;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
	public class OuterCanvasesManager : MonoBehaviour
	{
		/// <summary>
		/// Upper width-to-height bound used only by OutlinePanelBorderActivate; it is slightly
		/// looser than HD, so portrait screens just above 9:16 still count.
		/// </summary>
		public static readonly float HD_UPPER = 0.57f;

		/// <summary>
		/// The 9:16 ratio; screens with a smaller ratio are treated as thinner than HD, and their
		/// sprites are scaled by ScreenRatio / HD.
		/// </summary>
		public static readonly float HD = 0.5625f;

		[SerializeField]
		[DeEmptyAlert(true)]
		private GlobalUISettings Uis;

		[DeHeader("SideContents", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		[SerializeField]
		private OuterCanvasesManager.FillUpType Type;

		[DeHeader("SideContents - left", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		[SerializeField]
		[DeEmptyAlert(true)]
		private Image HomeImage;

		[SerializeField]
		[DeEmptyAlert(true)]
		private Image VisitorImage;

		[SerializeField]
		[DeEmptyAlert(true)]
		private TextMeshProUGUI HomeText;

		[SerializeField]
		[DeEmptyAlert(true)]
		private TextMeshProUGUI VisitorText;

		[DeHeader("SideContents - right", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		[SerializeField]
		[DeEmptyAlert(true)]
		private Transform CoachWrapper;

		[SerializeField]
		[DeEmptyAlert(true)]
		private RectTransform RightCoachPartTop;

		[SerializeField]
		[DeEmptyAlert(true)]
		private RectTransform RightCoachPartBottom;

		[SerializeField]
		[DeEmptyAlert(true)]
		private TextMeshProUGUI KarmaText;

		[SerializeField]
		[DeEmptyAlert(true)]
		private TextMeshProUGUI ChaosText;

		[SerializeField]
		[DeEmptyAlert(true)]
		private TextMeshProUGUI CoachState;

		[SerializeField]
		[DeEmptyAlert(true)]
		private TextMeshProUGUI CoachCardsAvailable;

		[DeHeader("SideContents - right log", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		[SerializeField]
		[DeEmptyAlert(true)]
		private RectTransform Commenters;

		[SerializeField]
		[DeEmptyAlert(true)]
		private RectTransform MatchLog;

		[SerializeField]
		[DeEmptyAlert(true)]
		private TextMeshProUGUI LogTitle;

		[SerializeField]
		[DeEmptyAlert(true)]
		private RectTransform LogLinesContainer;

		[SerializeField]
		[DeEmptyAlert(true)]
		private RectTransform LogLinePrefab;

		[DeHeader("In depth links", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		[DeEmptyAlert(true)]
		public Transform InDepthContainer;

		[DeEmptyAlert(true)]
		public TextMeshProUGUI InDepthTitle;

		[DeEmptyAlert(true)]
		public TextMeshProUGUI InDepthDesc;

		[DeEmptyAlert(true)]
		public Image InDepthImage;

		[DeEmptyAlert(true)]
		public ParticleSystem ImageFX;

		[DeEmptyAlert(true)]
		public AchievementConfig AchievementConfig;

		/// <summary>
		/// Static URL opened by FollowInDepthLink; while it is null, the link does nothing.
		/// </summary>
		public static string LatestAchievementURL;

		[DeHeader("Roots to be resized", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		[SerializeField]
		private Transform[] ToBeResized;

		[SerializeField]
		private Transform[] SpritesToBeResized;

		[SerializeField]
		private Transform[] SpritesToBeResizedAndMovedY;

		[SerializeField]
		private Camera CameraResize;

		[DeHeader("Side canvases root", "FFFFFFFF", "4C7353AA", FontStyle.Bold, 11)]
		[SerializeField]
		[DeEmptyAlert(true)]
		private CanvasGroup Root;

		private Setuppable Setup;

		/// <summary>
		/// Set once in Start as width / height; for example, 1920x1080 gives 1.78, so
		/// SideCanvasesEnabled (ratio &gt; 1.249) is true, while 1080x2400 gives 0.45, so
		/// ThinnerThanHd is true.
		/// </summary>
		public static float ScreenRatio;

		public static bool SideCanvasesEnabled;

		public static bool ThinnerThanHd;

		/// <summary>
		/// Game time of the last log pulled into the list; seeding it in Awake makes the first log
		/// wait 12 seconds after creation.
		/// </summary>
		private float lastPrintedLog;

		public static OuterCanvasesManager I;

		private void Awake()
		{
			if (OuterCanvasesManager.I == null)
			{
				OuterCanvasesManager.I = this;
				this.Setup = Setuppable.NewInstance();
				this.lastPrintedLog = SimpleGameTimeManager.GameElapsedTime;
			}
			else
			{
				Debug.Log("OuterCanvasesManager DUPLICATED!");
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}

		private void Start()
		{
			// These statics are computed once and are not refreshed if the window is resized
			// later. Root starts fully transparent and is active only on wide screens.
			OuterCanvasesManager.ScreenRatio = (float)Screen.width / (float)Screen.height;
			OuterCanvasesManager.SideCanvasesEnabled = (OuterCanvasesManager.ScreenRatio > 1.249);
			OuterCanvasesManager.ThinnerThanHd = (OuterCanvasesManager.ScreenRatio < OuterCanvasesManager.HD);
			this.Root.alpha = 0f;
			this.Root.gameObject.SetActive(OuterCanvasesManager.SideCanvasesEnabled);
		}

		private void Update()
		{
			if (SimpleGameManager.NotReadyYet())
			{
				return;
			}
			// The resize and fill-up block runs while the Setuppable reports setup pending, and is
			// marked completed immediately.
			if (this.Setup.IsToBeSetupped())
			{
				this.Setup.SetupCompleted(false);
				if (this.CameraResize != null)
				{
					// Default camera x and viewport y offset are applied for every aspect ratio;
					// the branches below may then override the x position.
					this.CameraResize.transform.position = new Vector3(1.62f, this.CameraResize.transform.position.y, this.CameraResize.transform.position.z);
					this.CameraResize.rect = new Rect(new Vector2(this.CameraResize.rect.position.x, -0.3f), this.CameraResize.rect.size);
				}
				if (OuterCanvasesManager.SideCanvasesEnabled)
				{
					this.Root.alpha = 0f;
					this.Root.gameObject.SetActive(true);
					Transform[] toBeResized = this.ToBeResized;
					for (int i = 0; i < toBeResized.Length; i++)
					{
						Transform root = toBeResized[i];
						if (root != null)
						{
							// A zero duration applies the uniform scale at once.
							root.DOScale(this.Uis.DesktopReduceBy, 0f);
						}
					}
					this.ReduceSprites(this.Uis.DesktopReduceBy);
					if (this.CameraResize != null)
					{
						// Camera size grows by as much as the content shrank; for example,
						// DesktopReduceBy 0.8 multiplies orthographicSize by 1.2.
						CameraResize.orthographicSize *= 1f + (1f - this.Uis.DesktopReduceBy);
						this.CameraResize.transform.position = new Vector3(1.8f, this.CameraResize.transform.position.y, this.CameraResize.transform.position.z);
					}
				}
				else if (OuterCanvasesManager.ThinnerThanHd)
				{
					// For example, ratio 0.5 gives 0.5 / 0.5625 ≈ 0.889, so sprites shrink to
					// about 89% and camera size is multiplied by about 1.111.
					float reduceBy = OuterCanvasesManager.ScreenRatio / OuterCanvasesManager.HD;
					this.ReduceSprites(reduceBy);
					if (this.CameraResize != null)
					{
						this.CameraResize.orthographicSize *= 1f + (1f - reduceBy);
						this.CameraResize.transform.position = new Vector3(2.1f, this.CameraResize.transform.position.y, this.CameraResize.transform.position.z);
						this.CameraResize.rect = new Rect(new Vector2(this.CameraResize.rect.position.x, -0.3f), this.CameraResize.rect.size);
					}
				}
				if (OuterCanvasesManager.SideCanvasesEnabled)
				{
					// The third argument makes the 0.5 s delay ignore Time.timeScale.
					DOVirtual.DelayedCall(0.5f, new TweenCallback(this.DoSetupAfterSceneSetups), true);
				}
				// Returning here means log updates begin on the next frame at the earliest.
				return;
			}
			// Pulls at most one log per 12 seconds of game time, and only for the current-match
			// layout on wide screens.
			if (OuterCanvasesManager.SideCanvasesEnabled && this.Type == OuterCanvasesManager.FillUpType.FROM_CURRENT_MATCH && this.lastPrintedLog + 12f < SimpleGameTimeManager.GameElapsedTime)
			{
				this.lastPrintedLog = SimpleGameTimeManager.GameElapsedTime;
				this.UpdateMatchLogs();
			}
		}

		/// <summary>
		/// Hides the given border in portrait orientation when width / height is at most 0.57; in
		/// every other case its active state is left as is.
		/// </summary>
		public static void OutlinePanelBorderActivate(GameObject OutlinePanelBorder)
		{
			bool isStandardSplitScreen = (float)Screen.width / (float)Screen.height <= OuterCanvasesManager.HD_UPPER;
			if (Screen.orientation == ScreenOrientation.Portrait & isStandardSplitScreen)
			{
				OutlinePanelBorder.SetActive(false);
			}
		}

		public void DoSetupAfterSceneSetups()
		{
			if (!OuterCanvasesManager.SideCanvasesEnabled)
			{
				return;
			}
			// After a match, championship mode switches to the latest-match layout if a completed
			// match exists; the field keeps the new value for later calls.
			if (Type == OuterCanvasesManager.FillUpType.FROM_CHAMPIONSHIP && FVManager.I().CurrentStoryStep.PostMatch && FVManager.I().LatestCompletedCalcMatch != null)
			{
				Type = OuterCanvasesManager.FillUpType.FROM_LATEST_MATCH;
			}
			switch (Type)
			{
			case OuterCanvasesManager.FillUpType.NO_GAME:
				// Deactivates the object two levels above the visitor image, taking the visitor
				// logo area out of the layout.
				VisitorImage.transform.parent.parent.gameObject.SetActive(false);
				VisitorText.gameObject.SetActive(false);
				HomeText.text = "<size=50>" + I18n.T("CALCHESTER_LEFT_INTRO") + "</size>";
				Commenters.gameObject.SetActive(false);
				this.MatchLog.gameObject.SetActive(false);
				LogTitle.gameObject.SetActive(false);
				CoachWrapper.gameObject.SetActive(true);
				RightCoachPartTop.gameObject.SetActive(true);
				RightCoachPartBottom.gameObject.SetActive(true);
				// Passing true shows "?" instead of karma and chaos values.
				this.UpdateKarmaChaosText(true);
				CoachState.text = I18n.T("COACH_RIGHT_INTRO");
				CoachCardsAvailable.text = "";
				break;
			case OuterCanvasesManager.FillUpType.FROM_CHAMPIONSHIP:
			{
				this.VisitorImage.transform.parent.parent.gameObject.SetActive(false);
				this.VisitorText.gameObject.SetActive(false);
				string teamDescription = this.DescribeTeam(ClubInstance.ClubName.Calchester_Assembled);
				this.HomeText.text = string.Concat(new object[]
				{
					"<b><size=50>",
					ClubInstance.ClubInstances[ClubInstance.ClubName.Calchester_Assembled].DisplayName,
					"</size></b>\n\n",
					teamDescription
				});
				this.Commenters.gameObject.SetActive(false);
				this.MatchLog.gameObject.SetActive(false);
				CoachWrapper.gameObject.SetActive(true);
				RightCoachPartTop.gameObject.SetActive(true);
				RightCoachPartBottom.gameObject.SetActive(true);
				LogTitle.gameObject.SetActive(false);
				CoachState.gameObject.SetActive(false);
				this.UpdateKarmaChaosText(false);
				string cardsAvailable = "";
				// Adds one bulleted line for each card type with a count above zero; with none,
				// only the heading is shown.
				foreach (string key in FVManager.I().Rocco.CardInventory.Keys)
				{
					if (FVManager.I().Rocco.CardInventory[key] > 0)
					{
						cardsAvailable = cardsAvailable + "\n<sprite index=4 color=#708988>" + CardType.CardTypes[key].Description();
					}
				}
				CoachCardsAvailable.text = "<size=37><line-height=25%>" + I18n.T("CARDS_AVAILABLE").ToUpper() + "</size>\n<line-height=90%>" + cardsAvailable;
				break;
			}
			case OuterCanvasesManager.FillUpType.FROM_CURRENT_MATCH:
			{
				TheMatchRunningState rS = TheMatch.I.RS;
				// Home and visitor clubs are chosen by whether the Calc side is at home; the two
				// assignments are always opposite.
				ClubInstance homeClub = rS.IsCalcHome ? rS.Calc : rS.Opposition;
				ClubInstance visitorClub = !rS.IsCalcHome ? rS.Calc : rS.Opposition;
				this.HomeImage.overrideSprite = homeClub.GetConfig().LogoDUO;
				this.VisitorImage.overrideSprite = visitorClub.GetConfig().LogoDUO;
				string homeDescription = this.DescribeTeam(homeClub.ID);
				string homeName = rS.CurrentMatch.Home().DisplayName;
				// Names of 15 characters or fewer get an extra newline, and longer names do not;
				// for example, a 10-character name ends with "\n".
				if (homeName.Length <= 15)
				{
					homeName += "\n";
				}
				// The team description is omitted when FVManager reports a single match.
				this.HomeText.text = string.Concat(new object[]
				{
					"<size=100>",
					rS.CurrentMatch.HomeScore,
					"</size>\n<size=40>",
					homeName,
					"</size>\n",
					(!FVManager.I().SingleMatch) ? ("\n<size=37>" + homeDescription) : ""
				});
				string visitorName = rS.CurrentMatch.Visitors().DisplayName;
				if (visitorName.Length <= 15)
				{
					visitorName += "\n";
				}
				string visitorDescription = this.DescribeTeam(visitorClub.ID);
				this.VisitorText.text = string.Concat(new object[]
				{
					"<size=100>",
					rS.CurrentMatch.VisitorsScore,
					"</size>\n<size=40>",
					visitorName,
					"</size>\n",
					(!FVManager.I().SingleMatch) ? ("\n<size=37>" + visitorDescription + "</size>") : ""
				});
				this.VisitorImage.transform.parent.parent.gameObject.SetActive(true);
				this.VisitorText.gameObject.SetActive(true);
				this.LogTitle.gameObject.SetActive(true);
				this.LogTitle.text = I18n.T("LOGS_TITLE");
				CoachWrapper.gameObject.SetActive(false);
				RightCoachPartTop.gameObject.SetActive(false);
				RightCoachPartBottom.gameObject.SetActive(false);
				CoachState.gameObject.SetActive(false);
				// The commenters panel is shown only before the first summed minute of play;
				// UpdateMatchLogs hides it when the first log arrives.
				if (rS.PlayMinuteSummed() < 1f)
				{
					Commenters.gameObject.SetActive(true);
				}
				this.MatchLog.gameObject.SetActive(true);
				break;
			}
			case OuterCanvasesManager.FillUpType.FROM_LATEST_MATCH:
			{
				// Read without a null check; the redirect above only switches here when this match
				// is non-null.
				Match latestCompletedCalcMatch = FVManager.I().LatestCompletedCalcMatch;
				ClubInstance homeClub = latestCompletedCalcMatch.Home();
				ClubInstance visitorClub = latestCompletedCalcMatch.Visitors();
				this.HomeImage.overrideSprite = homeClub.GetConfig().LogoDUO;
				this.VisitorImage.overrideSprite = visitorClub.GetConfig().LogoDUO;
				string homeDescription = this.DescribeTeam(homeClub.ID);
				string homeName = homeClub.DisplayName;
				if (homeName.Length <= 15)
				{
					homeName += "\n";
				}
				this.HomeText.text = string.Concat(new object[]
				{
					"<size=100>",
					latestCompletedCalcMatch.HomeScore,
					" </size>\n<size=40>",
					homeName,
					"</size>\n\n",
					homeDescription
				});
				string visitorDescription = this.DescribeTeam(visitorClub.ID);
				string visitorName = visitorClub.DisplayName;
				if (visitorName.Length <= 15)
				{
					visitorName += "\n";
				}
				this.VisitorText.text = string.Concat(new object[]
				{
					"<size=100>",
					latestCompletedCalcMatch.VisitorsScore,
					" </size>\n<size=40>",
					visitorName,
					"</size>\n\n",
					visitorDescription
				});
				this.VisitorImage.transform.parent.parent.gameObject.SetActive(true);
				this.VisitorText.gameObject.SetActive(true);
				Commenters.gameObject.SetActive(false);
				this.MatchLog.gameObject.SetActive(false);
				LogTitle.gameObject.SetActive(false);
				CoachState.gameObject.SetActive(false);
				CoachWrapper.gameObject.SetActive(true);
				RightCoachPartTop.gameObject.SetActive(true);
				RightCoachPartBottom.gameObject.SetActive(true);
				this.UpdateKarmaChaosText(false);
				string cardsAvailable = "";
				foreach (string key in FVManager.I().Rocco.CardInventory.Keys)
				{
					if (FVManager.I().Rocco.CardInventory[key] > 0)
					{
						cardsAvailable = cardsAvailable + "\n<sprite index=4 color=#708988>" + CardType.CardTypes[key].Description();
					}
				}
				// The heading line height here is 10%, not the 25% used by the championship
				// layout.
				CoachCardsAvailable.text = "<size=37><line-height=10%>" + I18n.T("CARDS_AVAILABLE").ToUpper() + "</size>\n<line-height=90%>" + cardsAvailable;
				break;
			}
			}
			// Runs for every Type: after a 1 s delay, Root fades to 0.7 alpha over 1 s, with both
			// timings ignoring timeScale.
			DOVirtual.DelayedCall(1f, delegate
			{
				Root.DOFade(0.7f, 1f);
			}, true);
		}

		/// <summary>
		/// Fills the karma and chaos panels, each with a translated label, a large value and an
		/// icon sprite; the values come from the persistent match state of ClubInstance.Calc.
		/// </summary>
		private void UpdateKarmaChaosText(bool useQuestion = false)
		{
			string karma = (!useQuestion) ? ClubInstance.Calc.MatchStatePersistent.Karma.ToString() : "?";
			string chaos = (!useQuestion) ? ClubInstance.Calc.MatchStatePersistent.Chaos.ToString() : "?";
			this.KarmaText.text = string.Concat(new string[]
			{
				"<size=37>",
				I18n.T("KARMA"),
				"</size>\n<size=100>",
				karma,
				"</size><size=100><sprite index=6 color=#4C736D></size>"
			});
			this.ChaosText.text = string.Concat(new string[]
			{
				"<size=37>",
				I18n.T("CHAOS"),
				"</size>\n<size=100>",
				chaos,
				"</size><size=100><sprite index=7 color=#4C736D></size>"
			});
		}

		/// <summary>
		/// Builds a three-part block from translated templates: week (current / total fixtures),
		/// points and position. The size tags are passed in as placeholder values. A club with no
		/// standing shows 0 points and "-" as its position.
		/// </summary>
		private string DescribeTeam(ClubInstance.ClubName club)
		{
			string weekText = "<size=37>" + I18n.T("WEEK_%_/_%", string.Concat(new object[]
			{
				"\n<size=80>",
				FVManager.I().AtChampionshipWeek
			}), string.Concat(new object[]
			{
				FVManager.I().AllFixtures.Count,
				"</size>"
			}));
			ChampionshipGenerator.Standing standing = ChampionshipGenerator.CurrentStandingOf(club);
			return string.Concat(new string[]
			{
				weekText,
				"\n<size=37>",
				I18n.T("CHAMPIONSHIP_POINTS_%", "</size>\n<size=80>" + ((standing != null) ? standing.Points : 0) + "</size>"),
				"\n<size=37>",
				I18n.T("CHAMPIONSHIP_STANDING_%", "</size>\n<size=80>" + ((standing != null) ? standing.Position.ToString() : "-") + "</size>")
			});
		}

		/// <summary>
		/// Each sprite gets a uniform scale equal to its current x scale times reduceBy; for
		/// example, (2,1,1) with 0.5 becomes (1,1,1). The second list is also moved so its world y
		/// is multiplied by reduceBy once scaling completes, pulling it toward y = 0.
		/// </summary>
		private void ReduceSprites(float reduceBy)
		{
			if (this.SpritesToBeResized != null)
			{
				Transform[] spritesToBeResized = this.SpritesToBeResized;
				for (int i = 0; i < spritesToBeResized.Length; i++)
				{
					Transform sprite = spritesToBeResized[i];
					if (sprite != null)
					{
						sprite.DOScale(sprite.localScale.x * reduceBy, 0f);
					}
				}
			}
			if (this.SpritesToBeResizedAndMovedY != null)
			{
				Transform[] spritesToBeResizedAndMovedY = this.SpritesToBeResizedAndMovedY;
				for (int j = 0; j < spritesToBeResizedAndMovedY.Length; j++)
				{
					Transform sprite = spritesToBeResizedAndMovedY[j];
					if (sprite != null)
					{
						sprite.DOScale(sprite.localScale.x * reduceBy, 0f).OnComplete(delegate
						{
							sprite.DOMoveY(sprite.transform.position.y * reduceBy, 0f, false);
						});
					}
				}
			}
		}

		/// <summary>
		/// Dequeues one log per call and inserts a new line at the top of the list. It keeps at
		/// most six lines by removing the last child. The removed child is detached first because
		/// Destroy is deferred to the end of the frame, so childCount drops at once.
		/// </summary>
		public void UpdateMatchLogs()
		{
			if (!OuterCanvasesManager.SideCanvasesEnabled)
			{
				return;
			}
			if (TheMatch.I.RS.Logs.Count > 0)
			{
				this.Commenters.gameObject.SetActive(false);
				MatchLog matchLog = TheMatch.I.RS.Logs.Dequeue();
				RectTransform logLine = UnityEngine.Object.Instantiate<RectTransform>(this.LogLinePrefab, this.LogLinesContainer);
				CanvasGroup canvasGroup = logLine.GetComponent<CanvasGroup>();
				canvasGroup.alpha = 0f;
				TheMatchConfig config = TheMatch.I.Config;
				// The image shows the main or colour commentator, and the background colour shows
				// which side had control for that log.
				TT.FindGameObjectChildWithTag(logLine.gameObject, "CardImage").GetComponent<Image>().overrideSprite = ((!matchLog.IsMainCommenter) ? config.ColourCommentator : config.MainCommentator);
				TT.FindGameObjectChildWithTag(logLine.gameObject, "BackgroundImage").GetComponent<Image>().color = (matchLog.IsCalcControl ? config.CalcesterColor : config.OppositionColor);
				// For example, minute 23 with content "Goal!" gives "23'. Goal!".
				logLine.GetComponentInChildren<TextMeshProUGUI>().text = matchLog.MinuteOfPlay + "'. " + matchLog.Content;
				logLine.SetAsFirstSibling();
				TT.FadeIn(canvasGroup, FVManager.I().UISettings.FadeMedium, false, 2f, 0.5f, 1f, null, null);
				if (this.LogLinesContainer.childCount > 6)
				{
					Transform child = this.LogLinesContainer.GetChild(this.LogLinesContainer.childCount - 1);
					child.SetParent(null);
					child.gameObject.SetActive(false);
					UnityEngine.Object.Destroy(child.gameObject);
				}
			}
		}

		/// <summary>
		/// Opens the stored achievement URL in the system handler; while it is null, the call does
		/// nothing.
		/// </summary>
		public void FollowInDepthLink()
		{
			if (OuterCanvasesManager.LatestAchievementURL != null)
			{
				Application.OpenURL(OuterCanvasesManager.LatestAchievementURL);
			}
		}

		/// <summary>
		/// Content modes for the side panels; DoSetupAfterSceneSetups handles each of the four with
		/// its own layout.
		/// </summary>
		public enum FillUpType
		{
			NO_GAME,
			FROM_CURRENT_MATCH,
			FROM_LATEST_MATCH,
			FROM_CHAMPIONSHIP
		}
	}
}
