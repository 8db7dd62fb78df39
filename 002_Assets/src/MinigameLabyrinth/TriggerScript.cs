/*
 * Marks a checkpoint zone: when any collider enters, it passes itself and the entering object to
 * TriggerReachedEvent. It holds the ID, found flag, message and clip that the game sets and reads.
 */
namespace MinigameLabyrinth
{
    using System;

    using UnityEngine;

    public class TriggerScript : MonoBehaviour
    {
        public bool Found;

        public string Message;

        public int TriggerID;

        public AudioClip audio;

        public Action<TriggerScript, GameObject> TriggerReachedEvent;

        private void OnTriggerEnter(Collider other)
        {
            if (this.TriggerReachedEvent != null)
            {
                this.TriggerReachedEvent(this, other.gameObject);
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
