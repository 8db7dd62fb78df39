/*
 * Passes the object's 2D collision and trigger entries to delegate fields, handing itself to each
 * handler. grabLocked stops dragging, and Start clears it on every new instance.
 */
using System;
using UnityEngine;

namespace MinigameBoxes
{
    public class PlayObject : MonoBehaviour
    {
        public Action<PlayObject, Collision2D> CollisionEvent;
        public Action<PlayObject, Collider2D> TriggerEvent;

        public bool grabLocked;

        private void OnCollisionEnter2D(Collision2D other)
        {
            if (CollisionEvent != null)
                CollisionEvent(this, other);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (TriggerEvent != null)
                TriggerEvent(this, other);
        }

        private void Start()
        {
            grabLocked = false;
        }

        private void Update()
        {
        }
    }
}
