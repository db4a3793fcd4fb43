/*
 * A Scenario subclass that adds a single Camera field.
 */
using UnityEngine;

namespace Jalnetro.Resources
{
    public class GifScenario : Scenario
    {
        public Camera recordCamera;
    }
}
