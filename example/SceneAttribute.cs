using System;

namespace Example
{
    /// <summary>Marks a static method that builds, in code, the objects of the Unity scene of that name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SceneAttribute : Attribute
    {
        public readonly string name;

        public SceneAttribute(string name) { this.name = name; }
    }

    /// <summary>Marks a static method that registers asset bundles with the engine (Unity's asset build).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class BundlesAttribute : Attribute { }
}
