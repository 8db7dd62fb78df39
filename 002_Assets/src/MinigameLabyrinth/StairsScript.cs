/*
 * Moves whatever enters this trigger collider to the target's position and rotation. The move
 * happens inside the FadeOut callback, while the screen is dark, and is followed by a fade back
 * in.
 */
namespace MinigameLabyrinth
{
    using UnityEngine;

    public class StairsScript : MonoBehaviour
    {
        public Transform target;

        private void OnTriggerEnter(Collider other)
        {
            // Any collider that enters is moved, not only the player.
            var oldPos = other.gameObject.transform.position;
            MonoSingleton<Global>.Instance.FadeOut(
                () =>
                    {
                        other.gameObject.transform.position = this.target.position;
                        other.gameObject.transform.rotation = this.target.rotation;
                        MonoSingleton<Global>.Instance.FadeIn(null);
                    });
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
