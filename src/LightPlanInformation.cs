/*
 * Holds a serializable lighting plan: a name, details and the image bytes.
 */
using System;

/// <summary>
/// 灯光方案
/// </summary>
[Serializable]
public class LightPlanInformation
{
    public string PlanName, PlanDetails;
    public byte[] PlanImage;

    public LightPlanInformation(string planName, string planDetails, byte[] planImage)
    {
        PlanName = planName; PlanDetails = planDetails;
        // A null image becomes an empty array, so the constructor never leaves PlanImage null.
        PlanImage = planImage ?? new byte[0];
    }
}
