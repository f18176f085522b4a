using DG.DeAudio;
using UnityEngine.SceneManagement;

namespace FootballDrama
{
  public static class SceneChanger
  {
    /// <summary>
    /// Loads the scene named after a PlotManager.Scene. The music fades out, as each scene brings its own back,
    /// unless it must go on into the next scene (the ending).
    /// </summary>
    public static void ChangeScene(string sceneName, bool fadeOutMusic = true)
    {
      if (fadeOutMusic)
      {
        // The fade is only started; the scene loads right away without waiting for it to finish.
        FVAudioManager.FadeOut(DeAudioGroupId.Music, FVManager.I().UISettings.FadeFast);
      }
      SceneManager.LoadScene(sceneName);
    }
  }
}
