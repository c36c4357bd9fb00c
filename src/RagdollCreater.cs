/*
 * Editor helper, run from the component's context menu, that fits a capsule collider on parrent
 * reaching out to child and makes sure parrent has a Rigidbody, reusing either component if
 * present. Nothing happens unless both transforms are set.
 */
using UnityEngine;

public class RagdollCreater : MonoBehaviour
{
    [SerializeField] private Transform parrent;
    [SerializeField] private Transform child;
    private const float radiusCoefficient = 0.2f;


    [ContextMenu("Connect Capsule Method")]
    void ConnectCapsule()
    {
        if (parrent != null && child != null)
        {
            CapsuleCollider cc = parrent.GetComponent<CapsuleCollider>();
            if (cc == null)
            {
                cc = parrent.gameObject.AddComponent<CapsuleCollider>();
            }
            // Child position in parrent's local space, so the capsule lies along one of parrent's
            // own axes.
            Vector3 size = parrent.InverseTransformPoint(child.position);
            Debug.Log("ConnectCapsule " + size);

            // The axis is the one the child lies farthest along, either way, e.g. a leg pointing
            // down; the height is that distance.
            float max = Mathf.Max(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z));
            
            // Example: child at local (0, -0.4, 0.05) gives direction 1 (Y), height 0.4, radius
            // 0.08 and center (0, -0.2, 0); on a tie the lowest axis wins.
            for (int i = 0; i < 3; i++)
            {
                if (max == Mathf.Abs(size[i]))
                {
                    cc.direction = i;
                    cc.height = max;
                    cc.radius = cc.height*radiusCoefficient;
                    Vector3 vec = Vector3.zero;
                    vec[i] = size[i] / 2;
                    cc.center = vec;
                    break;
                }
            }

            Rigidbody rb = parrent.GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb = parrent.gameObject.AddComponent<Rigidbody>();
            }
        }
    }
}
