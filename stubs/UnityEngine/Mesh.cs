// A plain stand-in for the Unity engine's meshes, not the engine: only the members the project calls.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Vector2[] uv { get; set; }
        public Vector2[] uv2 { get; set; }

        // Normals and bounds serve only Unity's renderer, which this stand-in does not have.
        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
