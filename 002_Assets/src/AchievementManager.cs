/*
 * Records each achievement once through LocalAndCloudSaveLoad under an "ACHIEVEMENT_" key. The
 * first time one is unlocked, it fills the side canvas's in-depth panel from AchievementConfig and
 * plays its effect. A single instance, reached through the static I, survives scene loads.
 */
using OL;
using UnityEngine;

namespace FootballDrama
{
  /// <summary>
  /// Keeps the achievements unlocked across games, and shows each new one in depth on the side canvas.
  /// </summary>
  public class AchievementManager : MonoBehaviour
  {
    public static AchievementManager I;

    private void Awake()
    {
      if (I == null)
      {
        I = this;
        DontDestroyOnLoad(gameObject);
      }
      else
      {
        Debug.Log("AchievementManager DUPLICATED!");
        Destroy(gameObject);
      }
    }

    public void UnlockAchievement(string id)
    {
      // A key that is already saved returns at once, so a repeated unlock neither saves nor shows
      // anything again.
      if (LocalAndCloudSaveLoad.KeyExists("ACHIEVEMENT_" + id))
      {
        return;
      }
      LocalAndCloudSaveLoad.I.SaveString("ACHIEVEMENT_" + id, id);
      Debug.Log("Achievement unlocked: " + id);

      OuterCanvasesManager outer = OuterCanvasesManager.I;
      // The key is saved before these checks, so the achievement still counts as unlocked when no
      // panel can be shown.
      if (outer == null || outer.AchievementConfig == null)
      {
        return;
      }
      AchievementConfig.Achievement achievement = outer.AchievementConfig.Get(id);
      if (achievement == null)
      {
        return;
      }
      outer.InDepthTitle.text = I18n.T(achievement.Title);
      outer.InDepthDesc.text = I18n.T(achievement.Description);
      outer.InDepthImage.overrideSprite = achievement.Image;
      OuterCanvasesManager.LatestAchievementURL = achievement.URL;
      outer.InDepthContainer.gameObject.SetActive(true);
      outer.ImageFX.Play();
    }
  }
}
