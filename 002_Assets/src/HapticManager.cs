// Stand-in for the native haptics plugin (a device bridge): off a phone there is no vibration motor, so each call is ignored.
// In the global namespace like its only caller, PlatformHapticManager.
public static class HapticManager
{
    /// <summary>
    /// All four triggers have empty bodies, so callers get neither feedback nor an error.
    /// </summary>
    public static void TriggerImpactLight()
    {
    }

    public static void TriggerImpactMedium()
    {
    }

    public static void TriggerImpactHeavy()
    {
    }

    public static void TriggerNotificationError()
    {
    }
}
