// Stand-in for the engine's Mesh and Graphics: meshes keep their data; Graphics draws nothing.
namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			normals = new Vector3[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public void Optimize()
		{
		}

		/// <summary>
		/// Empty, and the stub keeps no bounds; the engine computes the mesh's bounds from its
		/// vertices.
		/// </summary>
		public void RecalculateBounds()
		{
		}
	}

	public static class Graphics
	{
		public static void DrawMeshNow( Mesh mesh, Vector3 position, Quaternion rotation )
		{
		}

		public static void DrawMeshNow( Mesh mesh, Matrix4x4 matrix )
		{
		}

		public static void DrawMesh( Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties )
		{
		}
	}
}
