using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh scene: the stand-in's state is global, as the engine's.</summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest() { Debug.Quiet = true; Host.NewScene(); }
    public virtual void Dispose() { Host.NewScene(); }

    protected static GameObject Make(string name, Vector3 position = default, Transform parent = null)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.position = position;
        return g;
    }
}
