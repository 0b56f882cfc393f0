using UnityEngine;

public class ServerSingleton : MonoBehaviour
{
    private static ServerSingleton instance;

    public ServerGameManager GameManager { get; private set; }

    public static ServerSingleton Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            // Found lazily on first access; may still return null if none is in the scene.
            instance = FindFirstObjectByType<ServerSingleton>();

            if (instance == null)
            {
                return null;
            }

            return instance;
        }
    }

    public void CreateServer()
    {
        GameManager = new ServerGameManager();
    }
}
