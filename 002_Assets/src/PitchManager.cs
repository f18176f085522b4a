using System;
using System.Collections.Generic;
using DG.DeAudio;
using DG.DeExtensions;
using DG.DeInspektor.Attributes;
using DG.Debugging;
using DG.Tweening;
using JetBrains.Annotations;
using OL;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama {
    public class PitchManager : MonoBehaviour {
        [SerializeField, DeEmptyAlert] Transform Stadium;
        [SerializeField, DeEmptyAlert] Transform Commenters;
        /// <summary>
        /// Overlay sprite: CoverStadium enables it and UncoverStadium fades it out, then disables
        /// it.
        /// </summary>
        [SerializeField, DeEmptyAlert] SpriteRenderer covering;

        [DeHeader("Pitch UI")]
        [DeEmptyAlert] public TextMeshPro HomePowerText;
        [DeEmptyAlert] public TextMeshPro HomePowerScore;
        [DeEmptyAlert] public Transform HomePowerBadge;
        [DeEmptyAlert] public ParticleSystem HomePowerBadgeParticles;
        [DeEmptyAlert] public TextMeshPro VisitorsPowerText;
        [DeEmptyAlert] public TextMeshPro VisitorsPowerScore;
        [DeEmptyAlert] public Transform VisitorsPowerBadge;
        [DeEmptyAlert] public ParticleSystem VisitorsPowerBadgeParticles;

        [DeEmptyAlert] public SpriteRenderer LiveBackground;
        [DeEmptyAlert] public TextMeshPro LiveBackgroundText;
        [DeEmptyAlert] public Transform PanelEventsContainer;
        [DeEmptyAlert] public Transform ActionSymbols;
        [DeEmptyAlert] public Transform ActionFocus;
        [DeEmptyAlert] public SpriteRenderer BallCircle;
        [DeEmptyAlert] public SpriteRenderer SouthControlArea;
        [DeEmptyAlert] public SpriteRenderer NorthControlArea;
        [DeEmptyAlert] public SpriteRenderer SouthGoalOwner;
        [DeEmptyAlert] public SpriteRenderer NorthGoalOwner;
        [DeEmptyAlert] public SpriteRenderer SouthGoalOwnerEmulator;
        [DeEmptyAlert] public SpriteRenderer NorthGoalOwnerEmulator;

        /// <summary>
        /// Looked up by GetUIConfigForZone; each entry supplies the BallCenter anchor and the four
        /// control-area target transforms for one zone.
        /// </summary>
        public List<FieldZoneUICOnfig> FieldZoneConfig;

        [DeEmptyAlert] public Animator SouthStand;
        [DeEmptyAlert] public TextMeshPro SouthStandChoir;
        [DeEmptyAlert] public Animator NorthStand;
        [DeEmptyAlert] public TextMeshPro NorthStandChoir;

        public Color CalcPossessionColorForControl;
        public Color CalcPossessionColorForBallCircle;
        public Color CalcColorForArea;
        public Color CalcColorForStand;

        public Color OpponentPossessionColorForControl;
        public Color OpponentPossessionColorForBallCircle;
        public Color OppColorForArea;
        public Color OppColorForStand;

        public Color FreeField;

        [DeHeader("Tech areas")]
        [DeEmptyAlert, SerializeField] SpriteRenderer TechAreaSouth;
        [DeEmptyAlert, SerializeField] TextMeshPro TechAreaSouthText;
        [DeEmptyAlert, SerializeField] SpriteRenderer TechAreaNorth;
        [DeEmptyAlert, SerializeField] TextMeshPro TechAreaNorthText;


        /// <summary>
        /// The way ActionFocus currently faces: true means 90 degrees on Z, false means -90. It
        /// starts true and changes only when UpdateFields detects a change of attacking direction.
        /// </summary>
        bool controlIsAttackingNorth;
        /// <summary>
        /// Zone the focus last moved to. UpdateFields compares against it to pick same-place
        /// effects or a move, and measures backward movement from it. It is updated only on a move
        /// to a different zone.
        /// </summary>
        PitchState.FieldZone latestMovedToPosition;
        /// <summary>
        /// Possession from the previous UpdateFields call, written at the end of every call; it
        /// decides between the two same-place effects.
        /// </summary>
        bool latestCalcHasPossession;
        /// <summary>
        /// Captured once in Awake, so the 0.7 wing shrink is always taken from the base scale and
        /// never compounds over repeated wing moves.
        /// </summary>
        Vector3 originalLocalScale;
        public static PitchManager I;

        /// <summary>
        /// The first instance becomes I; any later one logs and destroys its whole GameObject, so
        /// scene references should point at the first.
        /// </summary>
        void Awake () {
            if (I == null) {
                I = this;
                controlIsAttackingNorth = true;
                // Store the initial local scale of the ActionFocus object
                originalLocalScale = ActionFocus.localScale;
            } else {
                Debug.Log ("PitchManager duplicated instance");
                Destroy (this.gameObject);
            }
        }

        /// <summary>
        /// Resets the view for a new match: emulator oriented north with a red attacker, stadium,
        /// commentators and power badges hidden. The last zone is set to SOUTH_CENTRE, so the first
        /// UpdateFields measures direction and sameness from there.
        /// </summary>
        public void Setup (TheMatchRunningState RS) {
            EmulatorManagerForWorld.I.EmulatorOrientedNorth = true;
            EmulatorManagerForWorld.I.EmulatorAttackerIsRed = true;
            Stadium.gameObject.SetActive (false);
            Commenters.gameObject.SetActive (false);
            HomePowerBadge.gameObject.SetActive (false);
            VisitorsPowerBadge.gameObject.SetActive (false);
            latestMovedToPosition = PitchState.FieldZone.SOUTH_CENTRE;

            SetupColors (RS);
        }
        /// <summary>
        /// Weather is created only when the stadium goes from inactive to active, so repeated calls
        /// do not stack weather. Commentators are re-enabled on every call.
        /// </summary>
        public void ActivateStadium (TheMatchRunningState RS) {
            covering.SetAlpha (0.0f);
            if (!Stadium.gameObject.activeSelf) {
                WeatherManager.I.CreateWeather (RS.MatchWeather);
                Stadium.gameObject.SetActive (true);
            }
            Commenters.gameObject.SetActive (true);
        }
        public void CoverStadium () {
            covering.SetAlpha (0.0f);
            covering.gameObject.SetActive (true);
        }
        /// <summary>
        /// The cover fades to alpha 0 over 0.1 seconds. Only after that is it disabled and the
        /// optional callback invoked.
        /// </summary>
        public void UncoverStadium (TheMatchRunningState RS, Action callback = null) {
            ActivateStadium (RS);
            covering.DOFade (0.0f, 0.1f).OnComplete (delegate {
                covering.gameObject.SetActive (false);
                if (callback != null) callback ();
            });
        }
        public void HideStadium () {
            Stadium.gameObject.SetActive (false);
            Commenters.gameObject.SetActive (false);
        }
        /// <summary>
        /// Stands follow home and away, so Calc's colours go on the South stand when Calc is home.
        /// Goals and control areas follow IsCalcHome == IsFirstHalf. For example, Calc at home in
        /// the first half gives South to Calc, and Calc at home in the second half gives North to
        /// Calc. The goal ends therefore swap each half while the stands stay put.
        /// </summary>
        void SetupColors (TheMatchRunningState RS) {
            if (RS.IsCalcHome) {
                ChangeColors (SouthStand, CalcColorForArea, CalcColorForStand, SouthStandChoir);
                ChangeColors (NorthStand, OppColorForArea, OppColorForStand, NorthStandChoir);
            } else {
                ChangeColors (SouthStand, OppColorForArea, OppColorForStand, SouthStandChoir);
                ChangeColors (NorthStand, CalcColorForArea, CalcColorForStand, NorthStandChoir);
            }
            UpdateTechAreas (RS.IsCalcHome);

            if (RS.IsCalcHome == RS.IsFirstHalf ()) {
                SouthGoalOwner.color = TheMatch.I.Config.CalcesterColor;
                NorthGoalOwner.color = TheMatch.I.Config.OppositionColor;
                SouthControlArea.color = CalcColorForArea;
                NorthControlArea.color = OppColorForArea;
            } else {
                SouthGoalOwner.color = TheMatch.I.Config.OppositionColor;
                NorthGoalOwner.color = TheMatch.I.Config.CalcesterColor;
                SouthControlArea.color = OppColorForArea;
                NorthControlArea.color = CalcColorForArea;
            }
        }
        /// <summary>
        /// Tints every child that TT.FindGameObjectsChildrenWithTag returns for TT.FirstImage. Each
        /// one must carry a SpriteRenderer. The choir takes the stand colour with alpha forced to
        /// 0, so the text stays hidden until something fades it in.
        /// </summary>
        void ChangeColors (Animator stand, Color targetColorArea, Color targetColorStand, TextMeshPro choir) {
            var areas = TT.FindGameObjectsChildrenWithTag (stand.gameObject, TT.FirstImage);
            foreach (GameObject go in areas) {
                go.GetComponent<SpriteRenderer> ().color = targetColorArea;
            }
            choir.color = targetColorStand;
            choir.SetAlpha (0.0f);
        }
        /// <summary>
        /// All pitch updates wait for a short stadium pulse, down to 98% over 0.15 seconds and back
        /// over 0.2 seconds. The callback then fires 0.8 seconds after the updates start, whether
        /// or not the tweens started inside have finished.
        /// </summary>
        public void UpdateFields (bool calcHasPossession, bool calcIsGoingNorth, PitchState.FieldZone position, Action callback = null) {
            Vector3 stadiumScale = Stadium.transform.localScale;
            Stadium.transform.DOScale (stadiumScale * 0.98f, 0.15f).OnComplete (delegate {
                Stadium.transform.DOScale (stadiumScale, 0.2f).OnComplete (delegate {
                    UpdateTechAreas (TheMatch.I.RS.IsCalcHome);
                    float shortAnim = 0.3f;
                    float longAnim = 0.8f;
                    float waitBetweenAnims = 0.8f;
                    Color controlColorBallCircle = calcHasPossession ? CalcPossessionColorForBallCircle : OpponentPossessionColorForBallCircle;
                    // The direction the side in possession is attacking. For example, if the
                    // opponent has the ball and Calc goes south, both flags are false, so they are
                    // equal and the result is north.
                    bool towardsNorthInPossession = calcHasPossession == calcIsGoingNorth;

                    // The focus flips only when the attacking direction changes. The rotating flag
                    // blocks a second flip while one is still tweening; in that case only a
                    // warning is logged and controlIsAttackingNorth keeps its old value.
                    if (towardsNorthInPossession != controlIsAttackingNorth) {
                        if (!rotating) {
                            rotating = true;
                            controlIsAttackingNorth = towardsNorthInPossession;

                            Vector3 targetAngle = ActionFocus.transform.localEulerAngles + new Vector3 (0, 0, 180);
                            if (controlIsAttackingNorth) {
                                targetAngle = new Vector3 (0, 0, 90);
                            } else {
                                targetAngle = new Vector3 (0, 0, -90);
                            }
                            ActionFocus.transform.DOLocalRotate (targetAngle, shortAnim).OnComplete (delegate {
                                rotating = false;
                            });                            
                        } else {
                            Delogger.Log ("WARN", "DOUBLE ROTATION CALL");
                        }                        
                    }
                    // Anchors for the target zone; every branch below reads its transforms.
                    FieldZoneUICOnfig current = GetUIConfigForZone (position);
                    bool isWingPosition = false;
                    // A zone counts as a wing only on the side being attacked: the north wings
                    // when heading north, the south wings when heading south.
                    if (towardsNorthInPossession) {
                        isWingPosition = position == PitchState.FieldZone.NORTH_EAST || position == PitchState.FieldZone.NORTH_WEST;
                        SouthControlArea.transform.DOMove (current.SouthSpaceControlTowardsNorth.transform.position, longAnim);
                        SouthControlArea.transform.DOScale (current.SouthSpaceControlTowardsNorth.transform.localScale, longAnim);
                        NorthControlArea.transform.DOMove (current.NorthSpaceControlTowardsNorth.transform.position, longAnim);
                        NorthControlArea.transform.DOScale (current.NorthSpaceControlTowardsNorth.transform.localScale, longAnim);

                    } else {
                        isWingPosition = position == PitchState.FieldZone.SOUTH_EAST || position == PitchState.FieldZone.SOUTH_WEST;
                        SouthControlArea.transform.DOMove (current.SouthSpaceControlTowardsSouth.transform.position, longAnim);
                        SouthControlArea.transform.DOScale (current.SouthSpaceControlTowardsSouth.transform.localScale, longAnim);
                        NorthControlArea.transform.DOMove (current.NorthSpaceControlTowardsSouth.transform.position, longAnim);
                        NorthControlArea.transform.DOScale (current.NorthSpaceControlTowardsSouth.transform.localScale, longAnim);
                    }

                    // Same zone and same possession: the ball does not move, a particle effect
                    // plays, and the circle blinks to transparent white and back. Same zone with a
                    // possession change: a different effect plays and the focus re-centres quickly
                    // over 0.3 seconds.
                    if (latestMovedToPosition == position) {
                        if (latestCalcHasPossession == calcHasPossession) {
                            // The named child is searched under ActionFocus. Its child particle
                            // system's colour-over-lifetime module takes the possession colour;
                            // assigning to the module writes straight through to that particle
                            // system.
                            ParticleSystem.ColorOverLifetimeModule colorOverLifetime = OL.TT.Search (ActionFocus, "FX_SamePlaceSamePossession", true).GetComponent<ParticleSystem> ().GetComponentInChildren<ParticleSystem> ().colorOverLifetime;
                            colorOverLifetime.color = new ParticleSystem.MinMaxGradient (controlColorBallCircle);

                            BallAnimationManager.I.SetAnimationTo (BallAnimationManager.AnimationState.TO_SAME_PLACE_SAME_POSSESSION);

                            BallCircle.DOColor (new Color (1, 1, 1, 0), shortAnim).OnComplete (delegate {
                                BallCircle.DOColor (controlColorBallCircle, shortAnim);
                            });
                        } else {
                            ParticleSystem.ColorOverLifetimeModule colorOverLifetime = OL.TT.Search (ActionFocus, "FX_SamePlaceChangePossession", true).GetComponent<ParticleSystem> ().GetComponentInChildren<ParticleSystem> ().colorOverLifetime;
                            colorOverLifetime.color = new ParticleSystem.MinMaxGradient (controlColorBallCircle);

                            BallAnimationManager.I.SetAnimationTo (BallAnimationManager.AnimationState.TO_SAME_PLACE_CHANGE_POSSESSION);

                            BallCircle.DOColor (controlColorBallCircle, longAnim);

                            MoveActionFocus (current, towardsNorthInPossession, shortAnim);
                        }

                    } else {
                        BallCircle.DOColor (controlColorBallCircle, longAnim);
                        // Backwards means the zone's Y moved against the attacking direction. For
                        // example, heading north with a new Y lower than the last Y counts as
                        // backwards.
                        int latestYPos = PitchState.Position (latestMovedToPosition).Y;
                        int currYPos = PitchState.Position (position).Y;
                        bool goingBackwards = (towardsNorthInPossession && currYPos < latestYPos) || (!towardsNorthInPossession && currYPos > latestYPos);
                        float rotation = 0;
                        bool isCentral = true;
                        // Diagonal zones tilt the focus by 45 degrees on top of the base facing.
                        // For example, attacking north into NORTH_EAST gives 90 + (-45) = 45
                        // degrees.
                        if (position == PitchState.FieldZone.NORTH_EAST || position == PitchState.FieldZone.SOUTH_WEST) {
                            rotation = -45;
                            isCentral = false;
                        } else if (position == PitchState.FieldZone.NORTH_WEST || position == PitchState.FieldZone.SOUTH_EAST) {
                            rotation = 45;
                            isCentral = false;
                        }
                        // Animation priority: a backward move wins over a wing, which wins over a
                        // centre zone (TO_DANGER); anything else plays TO_FORWARD_X.
                        if (goingBackwards) {
                            BallAnimationManager.I.SetAnimationTo (BallAnimationManager.AnimationState.TO_BACK_X);
                        } else if (isWingPosition) {
                            BallAnimationManager.I.SetAnimationTo (BallAnimationManager.AnimationState.TO_WING);
                        } else if (position == PitchState.FieldZone.NORTH_CENTRE || position == PitchState.FieldZone.SOUTH_CENTRE) {
                            BallAnimationManager.I.SetAnimationTo (BallAnimationManager.AnimationState.TO_DANGER);
                        } else {
                            BallAnimationManager.I.SetAnimationTo (BallAnimationManager.AnimationState.TO_FORWARD_X);
                        }
                        latestMovedToPosition = position;

                        float angleZ = controlIsAttackingNorth ? 90 : -90;
                        if (!isCentral) {
                            ActionFocus.transform.DOLocalRotate (new Vector3 (0, 0, angleZ + rotation), shortAnim);

                        } else {
                            // Central zones snap the focus back to the plain 90 or -90 facing, and
                            // the tween also clears rotating when it finishes.
                            Vector3 targetAngle = ActionFocus.transform.localEulerAngles + new Vector3 (0, 0, 180);

                            if (controlIsAttackingNorth) {
                                targetAngle = new Vector3 (0, 0, 90);
                            } else {
                                targetAngle = new Vector3 (0, 0, -90);
                            }

                            ActionFocus.transform.DOLocalRotate (targetAngle, shortAnim).OnComplete (delegate {
                                rotating = false;
                            });                            
                        }
                        MoveActionFocus (current, towardsNorthInPossession, longAnim);
                    }

                    // Recorded on every path, so the next same-zone call compares against this
                    // call's possession.
                    latestCalcHasPossession = calcHasPossession;

                    // Scale down the ActionFocus object if it's wing
                    if (isWingPosition) {
                        ActionFocus.DOScale (originalLocalScale * 0.7f, shortAnim);
                    } else {
                        ActionFocus.localScale = originalLocalScale;
                    }

                    DOVirtual.DelayedCall (waitBetweenAnims, () => {
                        if (callback != null) callback ();
                    });
                });
            });
        }

        /// <summary>
        /// Calc's tech area is South when Calc is home and North otherwise. Unlike goals and
        /// control areas, it ignores the half. It is also refreshed on every UpdateFields.
        /// </summary>
        void UpdateTechAreas (bool calcIsHome) {
            TheMatchRunningState RS = TheMatch.I.RS;
            if (calcIsHome) {
                UpdateTechAreaSprites (RS.LastAdoptedFormationCalc, TechAreaSouth, TechAreaSouthText, RS.CalcLocalMatchState);
                UpdateTechAreaSprites (RS.LastAdoptedFormationOpp, TechAreaNorth, TechAreaNorthText, RS.OppLocalMatchState);

                TechAreaSouth.color = CalcColorForArea;
                TechAreaSouthText.color = CalcColorForStand;
                TechAreaNorth.color = OppColorForArea;
                TechAreaNorthText.color = OppColorForStand;
            } else {
                UpdateTechAreaSprites (RS.LastAdoptedFormationCalc, TechAreaNorth, TechAreaNorthText, RS.CalcLocalMatchState);
                UpdateTechAreaSprites (RS.LastAdoptedFormationOpp, TechAreaSouth, TechAreaSouthText, RS.OppLocalMatchState);

                TechAreaSouth.color = OppColorForArea;
                TechAreaSouthText.color = OppColorForStand;
                TechAreaNorth.color = CalcColorForArea;
                TechAreaNorthText.color = CalcColorForStand;
            }
        }
        /// <summary>
        /// An adopted formation takes priority and shows its translated type. Otherwise the label
        /// compares Karma with Chaos: KARMA when Karma is higher, KAOS when Chaos is higher, and
        /// LIMBO when they are equal.
        /// </summary>
        void UpdateTechAreaSprites ([CanBeNullAttribute] CardType lastFormation, SpriteRenderer TechArea, TextMeshPro TechAreatext, TeamMatchState localMatchState) {
            if (lastFormation != null) {
                TechAreatext.text = I18n.T (lastFormation.Type);
                return;
            }
            if (localMatchState.Karma > localMatchState.Chaos) {
                TechAreatext.text = "KARMA";
                return;
            } else if (localMatchState.Karma < localMatchState.Chaos) {
                TechAreatext.text = "KAOS";
                return;
            }
            TechAreatext.text = "LIMBO";
        }
        /// <summary>
        /// Set while a direction flip is tweening; cleared when that tween or a central re-facing
        /// tween completes.
        /// </summary>
        bool rotating;
        /// <summary>
        /// The target is the zone's BallCenter, shifted along X by half that sprite's width:
        /// positive when heading north, negative when heading south. A width of 2 gives an offset
        /// of ±1. Crowd audio fades in 0.2 seconds after the call, over half the move duration,
        /// e.g. 0.4 seconds for a 0.8-second move.
        /// </summary>
        void MoveActionFocus (FieldZoneUICOnfig current, bool towardsNorthInPossession, float duration, Action callback = null) {
            Vector3 destination = current.BallCenter.transform.position;
            float spriteWidth = current.BallCenter.GetComponent<SpriteRenderer> ().bounds.size.x;

            // Adjust the destination X-coordinate considering the direction of the pitch
            float offset = (towardsNorthInPossession ? 0.5f : -0.5f) * spriteWidth;
            destination += new Vector3 (offset, 0f, 0f);
            DOVirtual.DelayedCall (0.2f, () => {
                DeAudioManager.FadeIn (FVManager.I().Audios.GetAudioByGroup("MATCH_CROWD_SHORT"), duration / 2, true);
            });
            ActionFocus.DOMove (destination, duration).OnComplete (delegate {
                if (callback != null) callback ();
            });
        }

        /// <summary>
        /// Scans the whole list, so when several entries share a zone the last one wins. It returns
        /// null when no entry matches.
        /// </summary>
        public FieldZoneUICOnfig GetUIConfigForZone (PitchState.FieldZone zone) {
            FieldZoneUICOnfig result = null;
            foreach (FieldZoneUICOnfig config in FieldZoneConfig) {
                if (config.Zone == zone) {
                    result = config;
                }
            }
            return result;
        }
        /// <summary>
        /// Recomputes goal and control-area sides from IsFirstHalf, restores the stand colours and
        /// hides the choirs again.
        /// </summary>
        public void SwitchSides (TheMatchRunningState RS) {
            SetupColors (RS);
        }
    }
}
