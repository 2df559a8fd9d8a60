/*
 * Turns a mesh inside out at startup by negating every normal and reversing each triangle's
 * winding in all submeshes. It then gives the flipped mesh to the object's MeshCollider so
 * collisions match the new surface.
 */
using UnityEngine;

namespace SVoidBarnacle
{
    [RequireComponent(typeof(MeshFilter))]
    public class ReverseNormals : MonoBehaviour
    {

        void Start()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null)
            {
                Mesh mesh = filter.mesh;

                Vector3[] normals = mesh.normals;
                for (int i = 0; i < normals.Length; i++)
                    normals[i] = -normals[i];
                mesh.normals = normals;

                for (int m = 0; m < mesh.subMeshCount; m++)
                {
                    int[] triangles = mesh.GetTriangles(m);
                    for (int i = 0; i < triangles.Length; i += 3)
                    {
                        // Swapping the first two indices of a triangle reverses its winding, so
                        // the face that was culled becomes the visible one; for example (0,1,2)
                        // becomes (1,0,2).
                        int temp = triangles[i + 0];
                        triangles[i + 0] = triangles[i + 1];
                        triangles[i + 1] = temp;
                    }
                    mesh.SetTriangles(triangles, m);
                }
            }

            this.GetComponent<MeshCollider>().sharedMesh = filter.mesh;
        }

    }
}
