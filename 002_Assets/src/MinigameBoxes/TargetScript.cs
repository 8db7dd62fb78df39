/*
 * Passes trigger entries to a delegate; with no handler attached, nothing happens.
 */
using System;
using UnityEngine;

namespace MinigameBoxes
{
    public class TargetScript : MonoBehaviour
    {
        public Action<Collider2D> TriggerEvent;

        private void Start()
        {
        }


        private void Update()
        {
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (TriggerEvent != null)
                TriggerEvent(other);
        }
    }
}
