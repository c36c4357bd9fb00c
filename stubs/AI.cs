// Stand-in for the Unity engine's UnityEngine.AI.NavMeshObstacle: data only, no navmesh is baked.
namespace UnityEngine.AI
{
    public sealed class NavMeshObstacle : Behaviour
    {
        [field: SerializeField]
        public Vector3 size { get; set; } = Vector3.one;

        [field: SerializeField]
        public Vector3 center { get; set; }

        [field: SerializeField]
        public bool carving { get; set; }

        [field: SerializeField]
        public bool carveOnlyStationary { get; set; } = true;
    }
}
