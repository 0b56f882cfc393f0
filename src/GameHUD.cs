using System;
using UnityEngine;

/// <summary>
/// Reports the screen width whenever it differs from the last one reported, so also once at the
/// start.
/// </summary>
public class GameHUD : MonoBehaviour
{
    public event Action<int> ResolutionChangedEvent;

    private int lastReportedWidth;

    private void Update()
    {
        if (Screen.width != lastReportedWidth)
        {
            lastReportedWidth = Screen.width;
            ResolutionChangedEvent?.Invoke(lastReportedWidth);
        }
    }
}
