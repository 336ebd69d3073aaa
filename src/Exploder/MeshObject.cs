/*
 * Data for one mesh in the exploder: its mesh, material, transform and parent, position, rotation
 * and scale, source objects, options, a distance ratio and an id.
 */
using UnityEngine;

namespace Exploder
{
    struct MeshObject
    {
        public ExploderMesh mesh;
        public Material material;
        public ExploderTransform transform;
        public Transform parent;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale;
        public GameObject original;
        public ExploderOption option;
        public GameObject skinnedOriginal;
        public GameObject bakeObject;
        public float distanceRatio;
        public int id;
    }
}
