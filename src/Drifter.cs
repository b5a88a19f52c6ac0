using UnityEngine;

namespace RaftAdminMenu
{
    // Drifts the object toward a target, giving up after a while or once close.
    public class Drifter : MonoBehaviour
    {
        public Transform target;
        public float speed = 3f;
        float born;
        Rigidbody rb;

        void Start() { rb = GetComponent<Rigidbody>(); born = Time.time; }

        void FixedUpdate()
        {
            // Destroy(this) removes only this component, never the GameObject. It gives up 240
            // seconds after Start or once the target is gone.
            if (target == null || Time.time - born > 240f) { Destroy(this); return; }
            // Height is ignored, so a target above or below still counts as reached within 3 units
            // horizontally.
            Vector3 d = target.position - transform.position; d.y = 0f;
            if (d.magnitude < 3f) { Destroy(this); return; }
            Vector3 dir = d.normalized;
            if (rb != null && !rb.isKinematic)
            {
                // Rigidbody: push it along, with horizontal speed clamped.
                rb.WakeUp();
                // Acceleration mode ignores mass, so every body gains twice speed per second
                // squared.
                rb.AddForce(dir * speed * 2f, ForceMode.Acceleration);
                Vector3 v = rb.velocity; Vector3 hv = new Vector3(v.x, 0f, v.z);
                if (hv.magnitude > speed) { hv = hv.normalized * speed; rb.velocity = new Vector3(hv.x, v.y, hv.z); }
            }
            else
            {
                transform.position += dir * speed * Time.fixedDeltaTime; // kinematic fallback
            }
        }
    }
}
