/*
 * A floating score popup that rises 0.5 units per second and grows 1% per frame. Its alpha drops
 * 0.9 per second, so from full opacity it lasts about 1.1 seconds before it destroys itself.
 */
using UnityEngine;

namespace MinigameBoxes
{
    public class ScoreFX : MonoBehaviour
    {
        private Color currentColor;

        private TextMesh textMesh;
        public string text = string.Empty;

        private void Start()
        {
            textMesh = GetComponent<TextMesh>();
            currentColor = textMesh.color;
        }

        private void Update()
        {
            // Copied every frame, so text can be set right after Instantiate, before Start runs.
            textMesh.text = text;

            var alpha = currentColor.a - 0.9f*Time.deltaTime;
            transform.position += Vector3.up*Time.deltaTime*0.5f;
            currentColor = new Color(currentColor.r, currentColor.g, currentColor.b, alpha);
            textMesh.color = currentColor;
            transform.localScale = transform.localScale*1.01f;
            if (currentColor.a <= 0)
                Destroy(gameObject);
        }
    }
}
