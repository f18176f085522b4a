/*
 * Drives the training step of a match through three UI stages: an intro showing the athletic
 * condition, a shuffled set of training cards to pick from, and a feedback panel describing the
 * chosen card. Control runs from ShowInfoAndtrainingOptions to CloseInfo, which waits, fades the
 * intro and then calls ShowOptions. Each option button calls ApplyTraining, and EndTraining closes
 * the panel and passes the chosen card to PlayCardEffect before the match's training phase ends.
 * latestTrainingUsed carries the picked card from ApplyTraining to EndTraining, and
 * closeTrainingEnabled keeps EndTraining blocked until the feedback text has finished.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using DG.DeInspektor.Attributes;

using OL;

namespace FootballDrama {
    public class TrainingManager : MonoBehaviour {

        #region components

        //INTRO
        [DeHeader("Intro", order = 11, fontStyle = FontStyle.Bold, backgroundColor ="4C7353AA", textColor = "FFFFFFFF")]
        [DeEmptyAlert(canBeEmpty = true)]
        public CanvasGroup Intro;
        [DeEmptyAlert(canBeEmpty = true)] public TextMeshProUGUI IntroText;
        [DeEmptyAlert(canBeEmpty = true)] public TextMeshProUGUI IntroAthleticCondition;

        //SELECT
        [DeHeader("Pick", order = 11, fontStyle = FontStyle.Bold, backgroundColor = "4C7353AA", textColor = "FFFFFFFF")]
        public RectTransform TrainingPanel; // attive sempre
        public UICardRoller TrainingPanelRoot;
        public TextMeshProUGUI Title;
        public RectTransform ChoicesPanel;
        public RectTransform TrainingTypePrefab;
        public UICardRoller UIManager;
        public Sprite BeerBackground;
        public CanvasGroup Cover;

        //result
        [DeHeader("Feedback", order = 11, fontStyle = FontStyle.Bold, backgroundColor = "4C7353AA", textColor = "FFFFFFFF")]
        public CanvasGroup FeedbackPanel;
        public CanvasGroup Balloon;
        public Image ResultingTrainingImage;
        public Image ResultingBackgroundTrainingImage;
        public RectTransform ResultingTrainingObject;
        public Sprite BackgroundTrainingDefault;
        public Sprite BackgroundTrainingBeer;
        public TextMeshProUGUI TrainingDescription;
        public TextMeshProUGUI CoachThought; // la azione eseguita (se il giocatore è influenzato)

        #endregion components

        #region private_fields

        /// <summary>
        /// Set by ApplyTraining and read by EndTraining, so EndTraining depends on a training
        /// having been applied first.
        /// </summary>
        private CardType latestTrainingUsed;
        /// <summary>
        /// Turns true only after both feedback texts have been revealed, and is reset to false
        /// whenever the intro is shown again.
        /// </summary>
        private bool closeTrainingEnabled = false;

        #endregion private_fields


        #region singleton_method

        public static TrainingManager I;

        /// <summary>
        /// The first instance to wake becomes the shared I. Any later copy destroys its own
        /// GameObject.
        /// </summary>
        private void Awake() {
            if (I == null) {
                I = this;
            } else {
                Debug.Log("TrainingManager DUPLICATED!");
                GameObject.Destroy(gameObject);
            }
        }

        #endregion

        #region public_methods

        public void ShowInfoAndtrainingOptions() {
            // Locks EndTraining again so that a leftover click cannot close the new session before
            // its feedback has been shown.
            closeTrainingEnabled = false;

            MatchUIManager.I.PanelTransitionIn();
            TrainingPanel.gameObject.SetActive(true);

            Intro.alpha = 1;
            IntroText.text = "";
            ResultingTrainingObject.transform.DOScale(0.75f, 0.15f);

            string intro = "";
            var RS = TheMatch.I.RS;
            var msgBase = "LAST_TRAINING".T();
            // A condition of 0 or below gives the bad message and a value that Betweenf(1, 2)
            // accepts gives the medium one. Any other value, such as 3, gives the good one.
            if (RS.Calc.MatchStatePersistent.AthleticCondition <= 0) {
                intro = "ATHLETIC_CONDITIONS_BAD".T();
            } else if (RS.Calc.MatchStatePersistent.AthleticCondition.Betweenf(1, 2)) {
                intro = "ATHLETIC_CONDITIONS_MEDIUM".T();
            } else {
                intro = "ATHLETIC_CONDITIONS_GOOD".T();
            }
            IntroAthleticCondition.text = intro;

            TT.RevealCharactersConfig confIntro = new TT.RevealCharactersConfig(IntroText, msgBase, FVManager.I().UISettings.TextCharWriteSpeedFast, 0);
            TT.RevealCharacters(confIntro);
        }

        public void CloseInfo() {
            MatchUIManager.I.PanelTransitionOut();
            // Waits the medium fade duration after the transition out before fading the intro.
            // ShowOptions runs as the fade's completion callback.
            DOVirtual.DelayedCall(FVManager.I().UISettings.FadeMedium, () => {
                TT.FadeOut(Intro, 0, ShowOptions);
            });
        }

        private void ShowOptions() {
            MatchUIManager.I.PanelTransitionIn();
            Title.text = "PICK_TRAINING".T();
            //Populate Training Panel
            int countTraining = 0;
            // The TRAINING cards come in a random order after the shuffle. One prefab is
            // instantiated under UIManager for each card.
            var all = CardType.GetAllCardsOfCategory(CardType.CardCategory.TRAINING);
            //Next line shuffle the list
            all.Shuffle();
            foreach (var tr in all) {
                var tPrefabInstance = Instantiate(TrainingTypePrefab, UIManager.transform);
                //image
                TT.FindGameObjectChildWithTag(tPrefabInstance.gameObject, "CardImage").GetComponent<Image>().overrideSprite = tr.Image();
                // The beer training also gets its own background, which matches the special case
                // in ApplyTraining.
                if (tr.Type == "TRAIN_BEER") {
                    TT.FindGameObjectChildWithTag(tPrefabInstance.gameObject, "BackgroundImage").GetComponent<Image>().overrideSprite = BeerBackground;
                }
                var btn = tPrefabInstance.GetComponentInChildren<Button>();
                tPrefabInstance.GetComponentInChildren<TextMeshProUGUI>().text = tr.Description();
                // Copying the type into a local keeps each listener bound to its own card when the
                // button is clicked later.
                string appliedType = tr.Type;
                btn.GetComponentInChildren<TextMeshProUGUI>().text = "DO_THIS".T();
                btn.onClick.AddListener(() => { I.ApplyTraining(appliedType); });
                countTraining++;
            }
            MatchUIManager.I.PanelTransitionIn();
            DOVirtual.DelayedCall(FVManager.I().UISettings.FadeMedium, () => {
                TrainingPanelRoot.gameObject.SetActive(true);
            });
            
            // The roller is told how many cards were created, which equals the number of TRAINING
            // cards returned above.
            UIManager.Setup(countTraining, false);
        }

        public void ApplyTraining(string name) {
            var UI = FVManager.I().UISettings;

            //calcolo effetti
            ChoicesPanel.gameObject.SetActive(false);
            // The card's effect is applied to the local match state as soon as it is picked,
            // before any feedback animation runs.
            latestTrainingUsed = CardType.CardTypes[name];
            TheMatch.I.RS.CalcLocalMatchState.SuccessfullyApplyCard(latestTrainingUsed);

            Sprite img = TheMatch.I.EventsConfig.GetSpriteForTrainingCard(name);

            //personalizza
            ResultingTrainingImage.overrideSprite = img;
            if(name=="TRAIN_BEER") {
                ResultingBackgroundTrainingImage.overrideSprite = BackgroundTrainingBeer;
            } else {
                ResultingBackgroundTrainingImage.overrideSprite = BackgroundTrainingDefault;
            }

            TrainingDescription.text = "";
            CoachThought.text = "";
            Balloon.alpha = 0;

            //mostra pannello
            ResultingTrainingObject.transform.DOScale(0.95f, 0.4f).SetEase(Ease.OutExpo).OnComplete(() => {
                ResultingTrainingObject.transform.DOScale(0.9f, 0.3f);
            });

            // After the feedback panel fades in, the quoted description is typed out. Once it
            // finishes, the balloon fades in and the coach's thought is typed slowly, and
            // closeTrainingEnabled turns true only at the end of that text.
            TT.FadeInCallback(FeedbackPanel, UI.FadeMedium, () => {
                TT.RevealCharactersConfig confIntro = new TT.RevealCharactersConfig(TrainingDescription, "\"" + latestTrainingUsed.Description() + "\"", UI.TextCharWriteSpeedFast, 0) {
                    CallbackOnCompletionAfterPause = () => {
                        Balloon.DOFade(1, UI.FadeFast);
                        Balloon.transform.DOPunchScale(new Vector3(0.1f, 0.1f), 0.2f, 4, 0.2f);
                        TT.RevealCharacters(new TT.RevealCharactersConfig(CoachThought, latestTrainingUsed.SuccessDescription(false), UI.TextCharWriteSpeedSlow, UI.TextCharInducedPause) {
                            CallbackOnCompletionAfterPause = () => {
                                closeTrainingEnabled = true;
                                Balloon.transform.DOPunchScale(new Vector3(0.15f, 0.15f), 0.2f, 4, 0.2f).SetEase(Ease.OutExpo);
                            }
                        });
                    }
                };
                TT.RevealCharacters(confIntro);

            });
        }

        public void EndTraining() {
            // Ignored until the feedback sequence in ApplyTraining has finished.
            if (!closeTrainingEnabled) return;
            TrainingPanel.gameObject.SetActive(false);
            FVManager.I().Audios.GetAudioByName("CLICK").Play();
            PlatformHapticManager.I.TriggerImpactLight();
            // The match's training phase ends only from this callback, after the card effect
            // feedback has been shown.
            PlayCardEffect.I.FeedbackOnCard(latestTrainingUsed, () => {
                TheMatch.I.Training.End();
            }, "TRAINING_EFFECT".T());
        }

        #endregion public_methods

    }

}
