using System;
using UnityEngine;

/// <summary>
/// The start: a dedicated server where the graphics device is null (a headless build), a host
/// otherwise, named by -name NAME on the command line.
/// </summary>
public class Bootstrap : MonoBehaviour
{
    private void Start()
    {
        if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null)
        {
            ServerSingleton.Instance.CreateServer();
            ServerSingleton.Instance.GameManager.StartServer();
        }
        else
        {
            HostSingleton.Instance.CreateHost();

            UserData userData = new UserData
            {
                userName = GetCommandLineValue("-name"),
                teamIndex = -1
            };
            HostSingleton.Instance.GameManager.StartHost(userData);
        }
    }

    private static string GetCommandLineValue(string option)
    {
        string[] args = Environment.GetCommandLineArgs();
        int index = Array.IndexOf(args, option);

        if (index < 0 || index + 1 >= args.Length)
        {
            return null;
        }

        return args[index + 1];
    }
}
