using UnityEngine;

namespace MinigameBoxes
{
    public class RigidbodyDragger
    {
        // Higher the number, the more bouncy the drag
        //          between the mouse pos and the held piece
        private const float HoldDamping = 0.5f;
            // Lower the number, the more liquidy the drag

        // The force to apply per object mass (kg) to move it
        private const float HoldForce = 20000.0f;

        public Vector2 Offset { get; set; }
        public Rigidbody2D Target { get; set; }

        public void Update(Vector2 worldPosition)
        {
            if (Target == null)
                return;

            // The body is pulled toward the cursor plus Offset, so it keeps the grab offset.
            var mousePosition = (Vector3) (worldPosition + Offset);
            var difference = mousePosition - Target.transform.position;

            //positive = mouse is above or to right of target
            //negative = mouse is below or to left of target

            Target.AddForce(difference*Time.deltaTime*HoldForce*Target.mass);
            // Halving the velocity every frame damps the pull, so the body settles instead of
            // overshooting the cursor.
            Target.velocity *= HoldDamping;
        }
    }
}
