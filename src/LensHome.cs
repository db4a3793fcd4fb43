using Jalnetro.AR;
using UnityEngine;

/// <summary>
/// The "LensHome" object's script: the host starts the current lens with StartLens, and
/// ClearAllLens (from the host, or from DoubleScenarioPlayer when a scenario bundle is missing)
/// stops it and the scenario players' playback.
/// </summary>
public class LensHome : MonoBehaviour
{
    /// <summary>
    /// UnitySendMessage("LensHome", "StartLens", ""); the argument is not used.
    /// </summary>
    public void StartLens(string arg)
    {
        Singleton.GetInstance().bLensRunNow = true;
    }

    /// <summary>
    /// The argument is not used.
    /// </summary>
    public void ClearAllLens(string arg)
    {
        Singleton.GetInstance().bLensRunNow = false;

        ScenarioPlayer scenarioPlayer = FindObjectOfType<ScenarioPlayer>();
        if (scenarioPlayer != null)
        {
            scenarioPlayer.stopAll();
        }

        DoubleScenarioPlayer doubleScenarioPlayer = FindObjectOfType<DoubleScenarioPlayer>();
        if (doubleScenarioPlayer != null)
        {
            doubleScenarioPlayer.stopAllThings();
        }
    }
}
