/*
 * Keeps one persistent instance, reachable through I, that forwards haptic impact and error
 * notification requests to HapticManager's static methods.
 */
using UnityEngine;

public class PlatformHapticManager : MonoBehaviour
{
    public static PlatformHapticManager I;

    void Awake()
    {
        if (I == null)
        {
            I = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void TriggerImpactLight() 
    {
        HapticManager.TriggerImpactLight();
    }

    public void TriggerImpactMedium() 
    {
        HapticManager.TriggerImpactMedium();
    }

    public void TriggerImpactHeavy() 
    {
        HapticManager.TriggerImpactHeavy();
    }

    public void TriggerNotificationError() 
    {
        HapticManager.TriggerNotificationError();
    }
}
