using UnityEngine;

public class HostSingleton : MonoBehaviour
{
    private static HostSingleton instance;

    public HostGameManager GameManager { get; private set; }

    public static HostSingleton Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            // Found lazily on first access; may still return null if none is in the scene.
            instance = FindFirstObjectByType<HostSingleton>();

            if (instance == null)
            {
                return null;
            }

            return instance;
        }
    }

    public void CreateHost()
    {
        GameManager = new HostGameManager();
    }
}
