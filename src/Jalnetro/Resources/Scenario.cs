using Jalnetro.Characters;
using UnityEngine;

namespace Jalnetro.Resources {
    /// <summary>
    /// A scenario prefab: the animated nodes that a character plays with, and its sound.
    /// </summary>
    public class Scenario : MonoBehaviour {
        /// <summary>
        /// The scenario's sound; CharacterAnimationPlayer.Play starts it. May be null.
        /// </summary>
        public AudioSource audioSource;

        /// <summary>
        /// The animated nodes, each carrying an Animation whose clip is the scenario's clip for
        /// that node. The character is put under the parent of the first one.
        /// </summary>
        public Transform[] animations;

        public CharacterAnimationPlayer animationPlayer;
    }
}
