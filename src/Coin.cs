/*
 * Base for collectable coins: each subclass defines what Collect does and returns, using the value
 * and renderer toggle kept here.
 */
using Unity.Netcode;
using UnityEngine;

public abstract class Coin : NetworkBehaviour
{
    protected int coinValue = 10;

    [SerializeField] private MeshRenderer meshRenderer;

    public bool alreadyCollected;

    public abstract int Collect();

    public void SetValue(int value)
    {
        coinValue = value;
    }

    protected void Show(bool show)
    {
        meshRenderer.enabled = show;
    }

}
