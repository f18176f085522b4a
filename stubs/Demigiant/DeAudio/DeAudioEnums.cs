// Stand-in for DG.DeAudio's enums (Demigiant DeAudio): the project's own audio group ids and what a fade out does at its end.
namespace DG.DeAudio
{
    /// <summary>The game's audio groups; data (AudioConfiguration) writes them as these numbers</summary>
    public enum DeAudioGroupId
    {
        Master = 0,
        Music = 1,
        UI = 2,
        BACKGROUND = 3,
        Ambience = 4,
        EmulatorEffects = 5,
        Sfx_Crowd = 6,
        Sfx_MatchCrowd = 7,
        Supporters = 8,
        CrowdChants = 9,
        Vca_Music = 10
    }

    /// <summary>What happens to the faded sources when a fade out ends</summary>
    public enum FadeBehaviour
    {
        Pause,
        Stop
    }
}
