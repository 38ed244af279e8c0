// Stand-in for the ironSource Unity SDK (IronSource, IronSourceEvents, IronSourceError,
// IronSourcePlacement): an ad service; no ads here: no rewarded video or offerwall is ever
// available, and asking to show one reports the failure through IronSourceEvents.
using System;

public class IronSource
{
    private static readonly IronSource _agent = new IronSource();

    public static IronSource Agent
    {
        get { return _agent; }
    }

    /// <summary>
    /// Ignored here; nothing runs in the background to pause.
    /// </summary>
    public void onApplicationPause(bool isPaused) { }

    /// <summary>
    /// Always false, so callers never reach a rewarded video.
    /// </summary>
    public bool isRewardedVideoAvailable()
    {
        return false;
    }

    public bool isOfferwallAvailable()
    {
        return false;
    }

    public void showOfferwall()
    {
        // The failure handler runs synchronously, before showOfferwall returns, with code 509.
        IronSourceEvents.LanzarOfferwallFallido(new IronSourceError(509, "Show Fail - Offerwall is not available"));
    }

    public void getOfferwallCredits()
    {
        // Likewise failed at once: no credits are ever fetched.
        IronSourceEvents.LanzarCreditosFallidos(new IronSourceError(1007, "Offerwall is not available"));
    }
}

public static class IronSourceEvents
{
    // Opened/closed/rewarded events are never raised here (nothing is ever shown).
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onOfferwallOpenedEvent;
    public static event Action onOfferwallClosedEvent;
    public static event Action<IronSourceError> onOfferwallShowFailedEvent;
    public static event Action<IronSourceError> onGetOfferwallCreditsFailedEvent;

    internal static void LanzarOfferwallFallido(IronSourceError error)
    {
        if (onOfferwallShowFailedEvent != null)
            onOfferwallShowFailedEvent(error);
    }

    internal static void LanzarCreditosFallidos(IronSourceError error)
    {
        if (onGetOfferwallCreditsFailedEvent != null)
            onGetOfferwallCreditsFailedEvent(error);
    }
}

public class IronSourceError
{
    private readonly int code;
    private readonly string description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        code = errorCode;
        description = errorDescription;
    }

    public int getCode() { return code; }

    public string getDescription() { return description; }

    public override string ToString()
    {
        return code + " : " + description;
    }
}

public class IronSourcePlacement
{
    private readonly string placementName;
    private readonly string rewardName;
    private readonly int rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName;
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    public string getPlacementName() { return placementName; }

    public string getRewardName() { return rewardName; }

    public int getRewardAmount() { return rewardAmount; }

    public override string ToString()
    {
        return placementName + " : " + rewardName + " : " + rewardAmount;
    }
}
