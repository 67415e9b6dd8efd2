/*
 * A drawn line body that holds colliders taken from the Spawner, which must be returned through
 * ClearColliders before the line is disabled. Init resets its pose and motion for reuse. A line
 * that falls below y -20 returns its colliders and then itself to the Spawner.
 */
using System.Collections.Generic;
using UnityEngine;
using Five;

namespace Water
{
    public class Line : MonoBehaviour
    {
        public Rigidbody2D rb;
        public LineRenderer lineRenderer;
        public List<BoxCollider2D> colliders = new List<BoxCollider2D>(50);

        void Start()
        {
            lineRenderer.sortingLayerName = "Line";
        }

        public void Init()
        {
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = 0;
        }

        public void ClearColliders()
        {
            // Without a Spawner the list is left as it is, so the check in OnDisable will report
            // it.
            if (Spawner.Instance != null)
            {
                for (int i = 0; i < colliders.Count; i++)
                    Spawner.Instance.UnSpawn(colliders[i].gameObject);
                colliders.Clear();
            }
        }

        private void OnDisable()
        {
            if (colliders.Count > 0 || transform.childCount > 0)
            {
                Debug.LogError("ClearColliders must be called before destroying lines");
            }

            // Empties the rendered points so a reused line starts blank.
            lineRenderer.positionCount = 0;
        }

        void Update()
        {
            if (rb.position.y < -20)
            {
                this.ClearColliders();
                Spawner.Instance.UnSpawn(gameObject);
            }
        }
    }
}
