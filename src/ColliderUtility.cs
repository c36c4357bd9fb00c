using UnityEngine;

public static class ColliderUtility
{
    /// <summary>
    /// The largest horizontal radius among the colliders under the component, scaled by each
    /// collider's lossyScale; 0 with none.
    /// </summary>
    public static float GetMaxColliderRadius(Component component)
    {
        float max = 0;
        foreach (Collider collider in component.GetComponentsInChildren<Collider>())
        {
            Vector3 scale = collider.transform.lossyScale;
            float flatScale = Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
            float radius = 0;
            if (collider is SphereCollider)
            {
                radius = (collider as SphereCollider).radius * flatScale;
            }
            else if (collider is CapsuleCollider)
            {
                CapsuleCollider capsule = collider as CapsuleCollider;
                // Direction 1 is the Y axis: an upright capsule; lying down, half its length counts.
                radius = (capsule.direction == 1 ? capsule.radius : Mathf.Max(capsule.radius, capsule.height / 2)) * flatScale;
            }
            else if (collider is BoxCollider)
            {
                BoxCollider box = collider as BoxCollider;
                radius = Mathf.Max(box.size.x * Mathf.Abs(scale.x), box.size.z * Mathf.Abs(scale.z)) / 2;
            }

            max = Mathf.Max(max, radius);
        }

        return max;
    }
}
