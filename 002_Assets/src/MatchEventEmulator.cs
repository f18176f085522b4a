/*
 * Prepares and starts one emulator run for a match event and decides which emulator action a shot
 * becomes. GetActionForEvent maps the attack type, pending set piece and initiative outcome to an
 * ActionGroup. ShowAnimation turns the event's group into a concrete config through
 * GetEmulatorByGroup and aligns the camera and team colours with the attacker. It then runs a
 * chain of fade callbacks that load the config, store the event on EmulatorManagerForWorld and
 * start the run. Orientation and colour state live in EmulatorOrientedNorth and
 * EmulatorAttackerIsRed, which are toggled together with RotateCamera and ExchangeColors so that
 * each call flips only what differs.
 */
using DG.DeExtensions;
using DG.DeAudio;
using DG.Tweening;
using OL;
using System;
using System.Collections.Generic;
using UnityEngine;
using static FootballDrama.EmulatorManager;

namespace FootballDrama
{

    public static class MatchEventEmulator
    {

        /// <summary>
        /// Collects the names of every config whose Group string equals the enum name, for example
        /// CORNER_LEFT_TEAM, and lets EmulatorActionsShown choose among them.
        /// </summary>
        public static string GetEmulatorByGroup(EmulatorConfiguration.ActionGroup group)
        {
            var candidates = new List<string>();
            foreach (ActionConfigAsset a in EmulatorManager.I().AllConfigs)
            {
                if (a.Group == group.ToString())
                {
                    candidates.Add(a.Name);
                }
            }
            return FVManager.I().EmulatorActionsShown.GetMostFresh(candidates, true);
        }

        /// <summary>
        /// Nothing loads until the UI cover has faded in, and the run starts only once the emulator
        /// mask is opaque. OnEmulatorCompleted later releases the settings lock taken here.
        /// </summary>
        public static void ShowAnimation(int atEvent, MatchEvent me, TheMatchRunningState RS)
        {

            var UI = FVManager.I().UISettings;
            var EM = EmulatorManagerForWorld.I;

            MatchUIManager.I.CommentatorMessage.SetAlpha(0);
            MatchUIManager.I.CommentatorMessagePanel.SetAlpha(0);
            // Parks the events panel at Y 10 so that it can slide down to 3 after the run starts.
            PitchManager.I.PanelEventsContainer.transform.SetY(10);

            EM.EmulatorMask.SetAlpha(0);
            EM.EmulatorMask.gameObject.SetActive(true);
            PitchManager.I.ActionSymbols.gameObject.SetActive(false);

            // Attacker is home or visitor?
            var attackerIsHome = true;
            // The home side attacks opposite ways in the two halves. If Calc attacks while at home
            // in the first half or away in the second, the result is true; an opponent attack
            // negates the comparison.
            if (me.ConcerningCalc)
            {
                attackerIsHome = (RS.IsCalcHome == RS.IsFirstHalf());
            } else
            {
                attackerIsHome = !(RS.IsCalcHome == RS.IsFirstHalf());
            }

            // For facade animation (ENTER_FIELD), DON'T 
            if (attackerIsHome != EM.EmulatorOrientedNorth && me.EmulatorAnimation != EmulatorConfiguration.ActionGroup.ENTER_FIELD_DEFENDERS)
            {
                RotateCamera(EM);
                EM.EmulatorOrientedNorth = !(EM.EmulatorOrientedNorth);
            }

            // For facade animation (ENTER_FIELD), attacker is always INGAME-defender because this outcome is always bad for them!
            if (me.EmulatorAnimation == EmulatorConfiguration.ActionGroup.ENTER_FIELD_DEFENDERS)
            {
                // For ENTER_FIELD_DEFENDERS the swap depends only on Calc being away, not on the
                // current EmulatorAttackerIsRed value.
                if (!RS.IsCalcHome)
                {
                    ExchangeColors();
                    EM.EmulatorAttackerIsRed = !EM.EmulatorAttackerIsRed;
                }
            } else
            // Assume: me.ConcerningCalc is Calc attack
            if (me.ConcerningCalc != EM.EmulatorAttackerIsRed)
            {
                ExchangeColors();
                EM.EmulatorAttackerIsRed = !EM.EmulatorAttackerIsRed;
            }

            MatchUIManager.I.EmulatorSpotLight.gameObject.SetActive(true);
            MatchUIManager.I.EmulatorSpotLight.DOFade(0, 1);
            EM.Announcements.gameObject.SetActive(true);

            MatchUIManager.I.MatchUICover.FadeInCallback(UI.FadeFast, () =>
            {
                MatchActionDetailManager.I.MatchActionDetailButton.alpha = 0;
                MatchUIManager.I.MatchUIBorder.DOFade(0, 0.15f);
                MatchUIManager.I.EmulatorSpotLight.DOFade(1, 1);

                // With a tunnel, the tunnel snaps to Y scale 0.2 and grows to 3.5 in 0.3 s, and
                // the shadow is hidden. Without one, the tunnel fades and shrinks to 0.2 while the
                // shadow is shown.
                if (me.EmulatorHasTunnel)
                {
                    EM.Tunnell.transform.DOScaleY(0.2f, 0).OnComplete(() =>
                    {
                        EM.Tunnell.transform.DOScaleY(3.5f, 0.3f);
                    });

                    EM.Shadow.gameObject.SetActive(false);
                } else
                {
                    EM.Tunnell.DOFade(0, 0.5f);
                    EM.Tunnell.transform.DOScaleY(0.2f, 0.5f);
                    EM.Shadow.gameObject.SetActive(true);
                }

                // Clears the pending set piece. GetActionForEvent reads this value, so any choice
                // it makes for this event has to come before this point.
                RS.SetPending = TheMatchRunningState.SetPiecePending.NONE;

                EM.EmulatorWorld.gameObject.SetActive(true);
                SettingsManager.I.ThreeDObjectsInOuterSpace();
                // The config name is stored before the camera is enabled and RestoreConfig is
                // called.
                EmulatorManager.I().ConfigToLoad = GetEmulatorByGroup(me.EmulatorAnimation);

                EM.EmulatorCamera.gameObject.SetActive(true);
                EmulatorManager.I().RestoreConfig();

                FVAudioManager.FadeIn(DeAudioGroupId.EmulatorEffects);
                FVAudioManager.Play("EMULATOR", false);

                // The camera starts zoomed in by 0.8x with a tunnel, or zoomed out by 1.5x without
                // one, and eases back. For example, size 5 starts at 4 or 7.5 and returns to 5
                // over 0.5 s.
                float prevOrtho = EmulatorManagerForWorld.I.EmulatorCamera.orthographicSize;
                EmulatorManagerForWorld.I.EmulatorCamera.orthographicSize = me.EmulatorHasTunnel ? prevOrtho * 0.8f : prevOrtho * 1.5f;
                EmulatorManagerForWorld.I.EmulatorCamera.DOOrthoSize(prevOrtho, 0.5f).SetEase(Ease.OutSine);

                EM.EmulatorMask.DOFade(1, 0.3f).SetEase(Ease.OutExpo).OnComplete(() =>
                {

                    // Stored before Run so that OnEmulatorCompleted and HitWood can read the
                    // event.
                    EmulatorManagerForWorld.I.AtEventForCallback = atEvent;
                    EmulatorManagerForWorld.I.MatchEventForCallback = me;
                    // Close-by-hand events end on a timer that reports NONE after ExpiryTime. In
                    // jump-to-match builds outside production the timer fires at once.
                    if (me.EmulatorAnimationCloseByHand)
                    {
                        if (FVManager.I().MatchJumpToMatch && !FVManager.I().Production)
                        {
                            EmulatorManager.I().ExpiryTime = 0;
                        }
                        DOVirtual.DelayedCall(EmulatorManager.I().ExpiryTime, () =>
                        {
                            EmulatorManagerForWorld.I.OnEmulatorCompleted(EmulatorResult.NONE);
                        });
                    }
                    SettingsManager.TurnOffSettingsClick();
                    SettingsManager.I.CloseSettings();

                    EmulatorManagerForWorld.I.Run(me.EmulatorSuccessfull, me.EmulatorDefenceKeepsPossession);

                    if (!TT.IsNullOrWhitespace(me.EmulatorAnnouncement))
                    {
                        // The event's announcement is revealed using the slow write speed and
                        // induced pause values, each multiplied by three.
                        var announceConfig = new TT.RevealCharactersConfig(EM.AnnouncementText, me.EmulatorAnnouncement, UI.TextCharWriteSpeedSlow * 3, UI.TextCharInducedPause * 3);
                        TT.RevealCharacters(announceConfig, 0);
                    }

                    PitchManager.I.LiveBackground.SetAlpha(0);
                    PitchManager.I.LiveBackgroundText.SetAlpha(0);

                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        // Half a second later the events panel slides from Y 10 to 3 and then
                        // settles at 3.2. The live background pulses to half alpha five times
                        // using DOTween's default restart loop.
                        PitchManager.I.PanelEventsContainer.transform.DOMoveY(3, 0.5f, false).SetEase(Ease.OutExpo).OnComplete(() =>
                        {
                            PitchManager.I.PanelEventsContainer.transform.DOMoveY(3.2f, 0.5f, false);
                        });

                        PitchManager.I.LiveBackground.gameObject.SetActive(true);
                        PitchManager.I.LiveBackground.DOFade(0.5f, UI.FadeSlow).SetLoops(5);
                        PitchManager.I.LiveBackgroundText.DOFade(1, UI.FadeSlow);
                    });
                });
            });
        }

        /// <summary>
        /// Swaps the two sides' colours in three places: the goal-owner sprites, the GAttacker and
        /// GDefender markers, and every player in AllActors. AllActors must hold at least one
        /// attacking and one defending player, or the colour lookups below fail on null.
        /// </summary>
        static void ExchangeColors()
        {
            FieldActor attacker = null;
            FieldActor defender = null;

            // Stadium goal colors
            SpriteRenderer home = PitchManager.I.SouthGoalOwnerEmulator;
            Color homecolor = home.color;
            home.color = PitchManager.I.NorthGoalOwnerEmulator.color;
            PitchManager.I.NorthGoalOwnerEmulator.color = homecolor;

            // Single teams color
            var attackerBorder = EmulatorManager.I().GAttacker.gameObject.FindGameObjectChildWithTag("PlayerBorder").GetComponent<SpriteRenderer>();
            var attackerCircle = EmulatorManager.I().GAttacker.gameObject.FindGameObjectChildWithTag("PlayerCircle").GetComponent<SpriteRenderer>();
            var defenderBorder = EmulatorManager.I().GDefender.gameObject.FindGameObjectChildWithTag("PlayerBorder").GetComponent<SpriteRenderer>();
            var defenderCircle = EmulatorManager.I().GDefender.gameObject.FindGameObjectChildWithTag("PlayerCircle").GetComponent<SpriteRenderer>();

            var attackerBorderColor = attackerBorder.color;
            var attackerCircleColor = attackerCircle.color;
            var defenderBorderColor = defenderBorder.color;
            var defenderCircleColor = defenderCircle.color;

            attackerBorder.color = defenderBorderColor;
            attackerCircle.color = defenderCircleColor;
            defenderBorder.color = attackerBorderColor;
            defenderCircle.color = attackerCircleColor;

            // Mass team colors
            foreach (FieldActor actor in EmulatorManager.I().AllActors)
            {
                if (actor.Type == FieldActor.FieldActorTypeConst.PLAYER)
                {
                    if (actor.Attacking)
                    {
                        attacker = actor;
                    } else
                    {
                        defender = actor;
                    }
                    if (attacker != null && defender != null)
                    {
                        break;
                    }
                }
            }

            var attackerBorderMass = attacker.gameObject.FindGameObjectChildWithTag("PlayerBorder").GetComponent<SpriteRenderer>();
            var attackerCircleMass = attacker.gameObject.FindGameObjectChildWithTag("PlayerCircle").GetComponent<SpriteRenderer>();
            var defenderBorderMass = defender.gameObject.FindGameObjectChildWithTag("PlayerBorder").GetComponent<SpriteRenderer>();
            var defenderCircleMass = defender.gameObject.FindGameObjectChildWithTag("PlayerCircle").GetComponent<SpriteRenderer>();

            // Colours are copied into locals first, so repainting the sampled actors in the next
            // loop does not change the values given to the others.
            Color attackerBorderAf = attackerBorderMass.color;
            Color attackerCircleAf = attackerCircleMass.color;
            Color defenderBorderAf = defenderBorderMass.color;
            Color defenderCircleAf = defenderCircleMass.color;

            foreach (FieldActor actor in EmulatorManager.I().AllActors)
            {
                if (actor.Type == FieldActor.FieldActorTypeConst.PLAYER)
                {
                    if (actor.Attacking)
                    {
                        actor.gameObject.FindGameObjectChildWithTag("PlayerBorder").GetComponent<SpriteRenderer>().color = defenderBorderAf;
                        actor.gameObject.FindGameObjectChildWithTag("PlayerCircle").GetComponent<SpriteRenderer>().color = defenderCircleAf;
                    } else
                    {
                        actor.gameObject.FindGameObjectChildWithTag("PlayerBorder").GetComponent<SpriteRenderer>().color = attackerBorderAf;
                        actor.gameObject.FindGameObjectChildWithTag("PlayerCircle").GetComponent<SpriteRenderer>().color = attackerCircleAf;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the camera across X = 0 and negates its Z roll. For example, x 2 with roll 30
        /// becomes x -2 with roll -30, and a second call restores the original; this is why the
        /// caller toggles EmulatorOrientedNorth along with it.
        /// </summary>
        static void RotateCamera(EmulatorManagerForWorld EM)
        {
            var cameraPosition = EM.EmulatorCamera.transform.position;
            EM.EmulatorCamera.transform.position = new Vector3(-cameraPosition.x, cameraPosition.y, cameraPosition.z);

            EM.EmulatorCamera.transform.eulerAngles = new Vector3(EM.EmulatorCamera.transform.eulerAngles.x, EM.EmulatorCamera.transform.eulerAngles.y, - EM.EmulatorCamera.transform.eulerAngles.z);
        }

        /// <summary>
        /// Emulator action generator rules. 
        /// </summary>
        public static EmulatorConfiguration.ActionGroup GetActionForEvent(TheMatch.TypeOfAttack attack, TheMatchRunningState RS, InitiativeHandler.InitiativeOutcome outcome)
        {
            // Precedence runs as follows: offside wins, then a pending corner, then a pending
            // penalty, then a free kick or open play. HERO attacks map to the SOLO, PENALTY or
            // FREE_KICK_GOALSHOT groups, and other attacks to TEAM, PENALTY_SLOW or
            // FREE_KICK_TEAM_GOALSHOT. NONE is never returned, because every path assigns a group.
            var action = EmulatorConfiguration.ActionGroup.NONE;

            if(outcome == InitiativeHandler.InitiativeOutcome.OFFSIDE)
            {
                return EmulatorConfiguration.ActionGroup.GOAL_OFFSIDE;
            }

            // Use *setpieces* what *team* can control over.
            if (RS.SetPending == TheMatchRunningState.SetPiecePending.CORNER)
            {
                if (attack == TheMatch.TypeOfAttack.HERO)
                {
                    // For example, a non-HERO attack with a right corner pending gives
                    // CORNER_RIGHT_TEAM.
                    if (RS.CornerIsRight)
                    {
                        action = EmulatorConfiguration.ActionGroup.CORNER_RIGHT_SOLO;
                    }
                    else
                    {
                        action = EmulatorConfiguration.ActionGroup.CORNER_LEFT_SOLO; 
                    }
                } else
                {
                    if (RS.CornerIsRight)
                    {
                        action = EmulatorConfiguration.ActionGroup.CORNER_RIGHT_TEAM;
                    }
                    else
                    {
                        action = EmulatorConfiguration.ActionGroup.CORNER_LEFT_TEAM;
                    }
                }
                return action;
            }

            // Use *setpieces* what *team* can control over.
            if (RS.SetPending == TheMatchRunningState.SetPiecePending.PENALTY)
            {
                if (attack == TheMatch.TypeOfAttack.HERO)
                {
                     action = EmulatorConfiguration.ActionGroup.PENALTY;
                } else
                {
                    action = EmulatorConfiguration.ActionGroup.PENALTY_SLOW;
                }
                return action;
            }

            // Outside corners and penalties, a pending free kick gives a FREE_KICK group, and
            // otherwise a plain goal shot is chosen.
            if (attack == TheMatch.TypeOfAttack.HERO)
            {
                // Subset when there's a SetPiece pending, via *player* HERO attack, do free kick
                if (RS.SetPending == TheMatchRunningState.SetPiecePending.FREE_KICK)
                {
                    action = EmulatorConfiguration.ActionGroup.FREE_KICK_GOALSHOT;
                } else
                {
                    action = EmulatorConfiguration.ActionGroup.GOAL_SOLO;
                }
            } else
            {
                if (RS.SetPending == TheMatchRunningState.SetPiecePending.FREE_KICK)
                {
                    action = EmulatorConfiguration.ActionGroup.FREE_KICK_TEAM_GOALSHOT;
                } else
                {
                    action = EmulatorConfiguration.ActionGroup.GOAL_TEAM;
                }
            }

            return action;
        }
    }
}
