using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using DG.DeInspektor.Attributes;

namespace FootballDrama
{
    public class DialogueUIElements : MonoBehaviour
    {
        /// <summary>
        /// Feel values that only drive timing and motion; nothing in this class reads them, and the
        /// inspector sets their units and values.
        /// </summary>
        [Header("Feel Config")]
        public float ChoiceFadeInTime;
        public float BeforeFadingInNewBalloon;
        public float FadingInNewBalloon;
        public float AfterFadedInNewCallbackDelay;
        public float SingleBalloonMoveUpTime;
        public float SingleBalloonFadeOutTime;
        public float SingleBalloonFadeOutPerc;
        public float ShakeActorDuration;
        public float IntroFixedDisplay;
        public float IntroFadeoutTime;

        public float BalloonShakeAfterTime;

        [Header("UI Config")]
        public float BalloonTextXMargin;
        public float BalloonShortTextXMargin;
        public float BalloonTextYMargin;

        [Header("Cover")]
        [DeEmptyAlert]
        public CanvasGroup Cover;
        [DeEmptyAlert]
        public Image OutlinePanelBorder;
        
        [Header("Intro external")]
        [DeEmptyAlert]
        public CanvasGroup Introduction;
        [DeEmptyAlert]
        public TextMeshProUGUI IntroductionTitle;
        [DeEmptyAlert]
        public TextMeshProUGUI IntroductionShortDesc;
        [DeEmptyAlert]
        public Image IntroductionImage;
        [DeEmptyAlert]
        public Transform IntroductionCoverMask;
        [DeEmptyAlert]
        public CanvasGroup IntroductionCoverGroup;

        [Header("Core")]
        [DeEmptyAlert]
        public CanvasGroup FullScreenDialogue;
        [DeEmptyAlert]
        public Image ClickCollector;
        [DeEmptyAlert]
        public CanvasGroup DialogueActorsAndBalloons;
        [DeEmptyAlert]
        public Image DialogueContainer;

        [Header("Characters")]
        [DeEmptyAlert]
        public Image FirstActorImage;
        [DeEmptyAlert]
        public TextMeshProUGUI FirstActorName;
        [DeEmptyAlert]
        public Image SecondActorImage;
        [DeEmptyAlert]
        public TextMeshProUGUI SecondActorName;
        public int PixelsToSlideActorIn;

        [Header("Balloons - Base")]
        [DeEmptyAlert]
        public RectTransform BalloonsContainer;
        [DeEmptyAlert]
        public Balloon BalloonPrefab;
        [DeEmptyAlert]
        public Sprite KarmaIcon;
        [DeEmptyAlert]
        public Sprite ChaosIcon;
        [DeEmptyAlert]
        public Sprite NPCIcon;
        
        [Header("Balloons - Variations")]
        [DeEmptyAlert]
        public Sprite BalloonDefaultBackground;
        [DeEmptyAlert]
        public Sprite RigthTipDefaultBackground;
        [DeEmptyAlert]
        public Sprite BalloonCloudBackground;
        [DeEmptyAlert]
        public Sprite RigthTipCloudBackground;
        [DeEmptyAlert]
        public Sprite BalloonEffectBackground;
        [DeEmptyAlert]
        public Sprite RigthTipEffectBackground;
        [DeEmptyAlert]
        public Sprite BalloonWhisperBackground;
        [DeEmptyAlert]
        public Sprite RigthTipWhisperBackground;

        [Header("Choices")]
        [DeEmptyAlert]
        public CanvasGroup ChoicesContainer;
        [DeEmptyAlert]
        public Button[] ChoiceNode;

        [Header("Inventory")]
        [DeEmptyAlert]
        public Transform InventoryRoot;

        [Header("Fullscreen nodes")]
        [DeEmptyAlert]
        public CanvasGroup DialogueIntroduction;
        [DeEmptyAlert]
        public CanvasGroup DialogueIntroductionBackground;
        [DeEmptyAlert]
        public TextMeshProUGUI FullScreenText;
        [DeEmptyAlert]
        public Image OutlineImage;

        [Header("Fullscreen images for nodes")]
        [DeEmptyAlert]
        public CanvasGroup PopupImageContainer;
        [DeEmptyAlert]
        public Image PopupImage;

        [Header("Morale")]
        [DeEmptyAlert]
        public CanvasGroup Morale;
        [DeEmptyAlert]
        public Image Pillar;
        [DeEmptyAlert]
        public TextMeshProUGUI MoraleText;
        [DeEmptyAlert]
        public CanvasGroup MoraleSpecialLayout;
        [DeEmptyAlert]
        public TextMeshProUGUI SpecialLayoutTitleText;
        [DeEmptyAlert]
        public TextMeshProUGUI SpecialLayoutText;

        [Header("Consequences")]
        [DeEmptyAlert]
        public CanvasGroup Consequences;
        [DeEmptyAlert]
        public TextMeshProUGUI ConsequencesTitle;
        [DeEmptyAlert]
        public TextMeshProUGUI ConsequencesText;
        [DeEmptyAlert]
        public Transform ConsequencesCloser;
        [DeEmptyAlert]
        public CanvasGroup ConsequencesCover;

        [Header("Morale")]
        [DeEmptyAlert]
        public Image MoraleBallButton;

        private GlobalUISettings UI;

        /// <summary>
        /// The single shared access point. Only Awake assigns it, and this class never resets it,
        /// so it keeps the first instance to wake even after that instance is destroyed.
        /// </summary>
        public static DialogueUIElements I;

        void Awake ()
        {
            if ( I == null )
                I = this;

            // This runs for every instance. OutlinePanelBorder must be assigned, because reading
            // .gameObject on an empty reference throws and ends Awake at this line.
            OuterCanvasesManager.OutlinePanelBorderActivate(OutlinePanelBorder.gameObject);
        }
    }
}
