using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FootballDrama.Example
{
    public static partial class Scenes
    {
        /// <summary>The field actors every action config names (Emulator/DirectorConfigs)</summary>
        static readonly string[] FieldActors = { "Attacker1", "Attacker2", "Attacker3", "Defender1", "Defender2", "Defender3", "Goalkeeper", "Referee" };

        /// <summary>
        /// The emulator's mini-pitch: the manager at the origin with its grid, and under "pitch" the field actors (each with a border and a
        /// circle tagged for the colour swap of MatchEventEmulator) and the ball; the manager's attacker and keeper are Attacker1 and Goalkeeper
        /// </summary>
        static IEnumerable<Thing> EmulatorParts(Type manager, string pitch, params string[] settings)
        {
            yield return O("EmulatorManager", T(manager, typeof(VirtualGrid)), settings.Concat(new[] { "GAttacker=@" + pitch + "Attacker1", "GDefender=@" + pitch + "Goalkeeper" }).ToArray());
            if (pitch != "")
            {
                yield return O(pitch.TrimEnd('/'), T());
            }
            foreach (string name in FieldActors)
            {
                string type = name == "Goalkeeper" ? "GOALKEEPER" : name == "Referee" ? "REFEREE" : "PLAYER";
                yield return O(pitch + name, T(typeof(FieldActor), typeof(SpriteRenderer)), "Name=" + name, "Type=" + type, "Attacking=" + name.StartsWith("Attacker"));
                yield return O(pitch + name + "/Border", T(typeof(SpriteRenderer)), "tag=PlayerBorder");
                yield return O(pitch + name + "/Circle", T(typeof(SpriteRenderer)), "tag=PlayerCircle");
            }
            yield return O(pitch + "Ball", T(typeof(SpriteRenderer), typeof(Ball)), "tag=Specific/BallPosition");
        }

        /// <summary>The emulator in "MatchReport": the mini-pitch inside EmulatorWorld (shown only while an action plays), the announcement
        /// and the goal effects, each text inside the part that shows and hides it</summary>
        static IEnumerable<Thing> EmulatorWorld()
        {
            return EmulatorParts(typeof(EmulatorManagerForWorld), "EmulatorManager/EmulatorWorld/")
                .Concat(new[]
                {
                    O("EmulatorManager/Announcements", T(), "inactive"),
                    O("EmulatorManager/Announcements/AnnouncementText", T(typeof(TMPro.TextMeshPro))),
                    O("EmulatorManager/EffectGoal", T()),
                    O("EmulatorManager/EffectGoal/EffectGoalBadge", T(typeof(SpriteRenderer))),
                    O("EmulatorManager/EffectGoal/EffectGoalParticles", T(typeof(ParticleSystem))),
                    O("EmulatorManager/EffectGoalLabel", T()),
                    O("EmulatorManager/EffectGoalLabel/EffectGoalLabelText", T(typeof(TMPro.TextMeshPro))),
                });
        }

        /// <summary>The pitch overview's animated parts: the stands (their particles played by the stand animations' events) and the ball
        /// focus animator with its effects (played by the ball animations' events)</summary>
        static IEnumerable<Thing> PitchParts()
        {
            return new[]
            {
                O("PitchManager/SouthStand", T(typeof(Animator), typeof(StandAnimationEventHandler))),
                O("PitchManager/NorthStand", T(typeof(Animator), typeof(StandAnimationEventHandler))),
                O("PitchManager/BallAnimator", T(typeof(Animator), typeof(BallAnimationEventHandler)), "Fxs=@PitchManager/BallAnimator/Sparks,@PitchManager/BallAnimator/Trail"),
                O("PitchManager/BallAnimator/Sparks", T(typeof(ParticleSystem))),
                O("PitchManager/BallAnimator/Trail", T(typeof(ParticleSystem))),
            };
        }

        /// <summary>The editor's emulator tester: a button per config in ConfigButtonPanel; its debug panel starts closed (Start opens it)</summary>
        static IEnumerable<Thing> EmulatorTester()
        {
            return EmulatorParts(typeof(EmulatorManagerWithTester), "", "ConfigButtonPrefab=prefab:Emulator/ConfigButtonPrefab")
                .Concat(new[] { O("EmulatorManager/DebugPanel", T(), "inactive"), O("EmulatorManager/ConfigButtonPanel", T()) });
        }
    }
}
