/*
 * Scopes a Rigidbody interpolation change: construction saves the current mode and applies the new
 * one, and Dispose puts the saved mode back.
 */
using System;
using UnityEngine;

public class DisposableRigidbodyInterpolation : IDisposable
{
    private Rigidbody rigidbody;
    private RigidbodyInterpolation previousInterpolation;

    public DisposableRigidbodyInterpolation(Rigidbody rigidbody, RigidbodyInterpolation newInterpolation)
    {
        this.rigidbody = rigidbody;
        this.previousInterpolation = this.rigidbody.interpolation;
        this.rigidbody.interpolation = newInterpolation;       
    }

    public void Dispose()
    {
        // Nested scopes must be disposed in reverse order.
        rigidbody.interpolation = previousInterpolation;
    }
}
