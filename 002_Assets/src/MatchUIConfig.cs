/*
 * Holds inspector-assigned references to the match screen's canvas elements and scene objects, so
 * other code can reach them through one component; it has no logic of its own. Fields are grouped
 * under DeHeader captions: global panels and intro, the opponent side, score and commentary info,
 * the Calcester side, commenter sprites and animators, and an emulator cover. Every field carries
 * DeEmptyAlert, so the inspector flags a slot that has been left unassigned.
 */
using System.Collections.Generic;
using DG.DeInspektor.Attributes;
using DG.DemiLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public class MatchUIConfig : MonoBehaviour
    {
        #region Header      ////////////////////////////////////////////////////
        /// <summary>
        /// Canvas elements for the match panel, the info panel and the pre-match intro. The
        /// CanvasGroup fields let a whole panel be faded or made non-interactive as one unit
        /// through its alpha and raycast settings.
        /// </summary>
        [DeHeader("Global UI")]
        [DeEmptyAlert] public RectTransform DeckPanel;
        [DeEmptyAlert] public CanvasGroup MatchPanel;  
        [DeEmptyAlert] public CanvasGroup MatchInfoPanel;  
        [DeEmptyAlert] public TextMeshProUGUI InfoTitle;  
        [DeEmptyAlert] public TextMeshProUGUI InfoTitleWeek; 
        [DeEmptyAlert] public TextMeshProUGUI CoverTitleWeek; 
        [DeEmptyAlert] public CanvasGroup CoverIntro;  
        [DeEmptyAlert] public TextMeshProUGUI AtWeek; 
        [DeEmptyAlert] public TextMeshProUGUI CoverCoachState; 
        [DeEmptyAlert] public TextMeshProUGUI InfoText; 
        [DeEmptyAlert] public CanvasGroup InfoOK; 
        [DeEmptyAlert] public TextMeshProUGUI InfoOKText; 		
        [DeEmptyAlert] public Image IntroHome;
        [DeEmptyAlert] public Image IntroVisitors;
        [DeEmptyAlert] public Image IntroHomePin;
        [DeEmptyAlert] public Image IntroVisitorsPin;
        [DeEmptyAlert] public CanvasGroup OpenClosePanel;
        #endregion
        #region Header      ////////////////////////////////////////////////////  
        /// <summary>
        /// Opponent side of the match UI, matching the Calcester group further down: a feedback
        /// text and a fill image for each of pressure, focus and surprise. The strain and power
        /// flashes each have a label, a value text and a background image.
        /// </summary>
        [DeHeader("Opponent")]
        [DeEmptyAlert] public CanvasGroup OpponentPanel;  
        [DeEmptyAlert] public TextMeshProUGUI OpponentTeam;  
        [DeEmptyAlert] public Image OpponentBadge;  
        [DeEmptyAlert] public Image OpponentBadgeHasControl;  
        [DeEmptyAlert] public TextMeshProUGUI PressureFeedbackOpponent;  
        [DeEmptyAlert] public Image PressureLevelOpponent;  
        [DeEmptyAlert] public TextMeshProUGUI FocusFeedbackOpponent;  
        [DeEmptyAlert] public Image FocusLevelOpponent;  
        [DeEmptyAlert] public TextMeshProUGUI SurpriseFeedbackOpponent;  
        [DeEmptyAlert] public Image SurpriseLevelOpponent;  
        [DeEmptyAlert] public TextMeshProUGUI FlashFeedbackStrainLabelOpponent;
        [DeEmptyAlert] public TextMeshProUGUI FlashFeedbackStrainOpponent;  
        [DeEmptyAlert] public Image FlashFeedbackStrainBackgroundOpponent; 
        [DeEmptyAlert] public TextMeshProUGUI FlashFeedbackPowerLabelOpponent;
        [DeEmptyAlert] public TextMeshProUGUI FlashFeedbackPowerOpponent;  
        [DeEmptyAlert] public Image FlashFeedbackPowerBackgroundOpponent; 
        #endregion
        #region Header      ////////////////////////////////////////////////////  
        /// <summary>
        /// Score and clock texts at the top, the pitch info text, and the images used for
        /// commenting tips, cover and background.
        /// </summary>
        [DeHeader("Info")]
        [DeEmptyAlert] public TextMeshProUGUI TopScore;  
        [DeEmptyAlert] public TextMeshProUGUI TopTime;  
        [DeEmptyAlert] public TextMeshProUGUI InfoPitchText;  
        [DeEmptyAlert] public Image CommentersInfoTip1; 
        [DeEmptyAlert] public Image CommentersInfoTip2;  
        [DeEmptyAlert] public Image CommentingCover;  
        [DeEmptyAlert] public Image CommentingBackground;  
        [DeEmptyAlert] public TextMeshProUGUI SecondHalfWarning;  
        #endregion          ////////////////////////////////////////////////////
        
        #region Header ////////////////////////////////////////////////////  
        /// <summary>
        /// Player side of the match UI. It has every slot the opponent group has, plus an extra
        /// glow image for the strain flash, three card sprites and the CalcCards image list.
        /// </summary>
        [DeHeader("Calcester")]
        [DeEmptyAlert] public CanvasGroup CalcPanel;  
        [DeEmptyAlert] public TextMeshProUGUI CalcTeam;  
        [DeEmptyAlert] public Image CalcBadge; 
        [DeEmptyAlert] public Image CalcBadgeHasControl;  
        [DeEmptyAlert] public TextMeshProUGUI PressureFeedbackCalc;  
        [DeEmptyAlert] public Image PressureLevelCalc;  
        [DeEmptyAlert] public TextMeshProUGUI FocusFeedbackCalc;  
        [DeEmptyAlert] public Image FocusLevelCalc;  
        [DeEmptyAlert] public TextMeshProUGUI SurpriseFeedbackCalc;  
        [DeEmptyAlert] public Image SurpriseLevelCalc;  
        [DeEmptyAlert] public TextMeshProUGUI FlashFeedbackStrainLabelCalc;
        [DeEmptyAlert] public TextMeshProUGUI FlashFeedbackStrainCalc;  
        [DeEmptyAlert] public Image FlashFeedbackStrainBackgroundCalc; 
        [DeEmptyAlert] public Image FlashFeedbackStrainBackgroundCalcGlow; 
        [DeEmptyAlert] public TextMeshProUGUI FlashFeedbackPowerLabelCalc;
        [DeEmptyAlert] public TextMeshProUGUI FlashFeedbackPowerCalc;  
        [DeEmptyAlert] public Image FlashFeedbackPowerBackgroundCalc; 
        /// <summary>
        /// Three sprites kept ready for the CalcCards images. The list length is set in the
        /// inspector, and nothing in this class ties a sprite to a particular card.
        /// </summary>
        [DeEmptyAlert] public Sprite CardPlayed;
        [DeEmptyAlert] public Sprite CardFailed;
        [DeEmptyAlert] public Sprite CardSuccessfull;
        [DeEmptyAlert] public List<Image> CalcCards;
        #endregion ////////////////////////////////////////////////////  
        #region Header      ////////////////////////////////////////////////////  
        /// <summary>
        /// World-space objects rather than canvas elements. SpriteRenderer and TextMeshPro draw in
        /// the scene and are placed by scene transforms, unlike the TextMeshProUGUI and Image
        /// fields above.
        /// </summary>
        [DeHeader("Match top message")]
        [DeEmptyAlert] public SpriteRenderer MainCommenterImage;  
        [DeEmptyAlert] public Animator MainCommenterAnimator;  
        [DeEmptyAlert] public SpriteRenderer ColourCommenterImage;  
        [DeEmptyAlert] public Animator ColourCommenterAnimator;  
        #endregion          ////////////////////////////////////////////////////

        #region Header      ////////////////////////////////////////////////////  
        [DeHeader("Commentator message")]
        [DeEmptyAlert] public SpriteRenderer CommentatorMessagePanel;  
        /// <summary>
        /// Uses TextMeshPro rather than TextMeshProUGUI, so it draws in world space like the
        /// SpriteRenderer panel behind it.
        /// </summary>
        [DeEmptyAlert] public TextMeshPro CommentatorMessage;  
        #endregion          ////////////////////////////////////////////////////

        #region Header      ////////////////////////////////////////////////////  
        [DeHeader("Match bottom message")]
        [DeEmptyAlert] public Transform BottomCommenters;  
        [DeEmptyAlert] public Animator BottomMainCommenterAnimator;  
        #endregion          ////////////////////////////////////////////////////

        #region Header      ////////////////////////////////////////////////////  
        /// <summary>
        /// Sits in a region with no DeHeader caption, so the inspector shows it under the previous
        /// caption, Match bottom message.
        /// </summary>
        [DeEmptyAlert] public CanvasGroup EmulatorCover;  
        #endregion          ////////////////////////////////////////////////////
    }
}
