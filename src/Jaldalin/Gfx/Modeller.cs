using System.Collections.Generic;
using UnityEngine;

namespace Jaldalin.Gfx {

	/// <summary>
	/// Builds the flat meshes the anims draw with: rectangles given by their four corners, each
	/// made of two triangles with six vertices of its own, so every rectangle has its own six UVs
	/// (top-left, top-right, bottom-left, then top-right, bottom-right, bottom-left).
	/// </summary>
	public class Modeller {

		// MODELLER PROPERTIES ----------------------------------------------------------------------

		/// <summary>
		/// Subtracted from every corner, so a pivot of half the size centres the mesh on its
		/// GameObject.
		/// </summary>
		private Vector3 pivot;
		private List<Vector3> vertices;
		private List<Vector2> uvs;

		// MODELLER CONSTRUCTORS --------------------------------------------------------------------

		public Modeller(Vector3 pivot) {
			this.pivot = pivot;
			vertices = new List<Vector3>();
			uvs = new List<Vector2>();
		}

		// MODELLER INTERFACE METHODS ---------------------------------------------------------------

		/// <summary>
		/// Adds a rectangle showing the whole texture.
		/// </summary>
		public void addRectangle(Vector3 topLeft, Vector3 topRight, Vector3 bottomLeft, Vector3 bottomRight) {
			addRectangle(topLeft, topRight, bottomLeft, bottomRight, new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(0f, 0f), new Vector2(1f, 0f));
		}

		/// <summary>
		/// Adds a rectangle as the triangles top-left, top-right, bottom-left and top-right,
		/// bottom-right, bottom-left (clockwise seen from the camera).
		/// </summary>
		public void addRectangle(Vector3 topLeft, Vector3 topRight, Vector3 bottomLeft, Vector3 bottomRight,
			Vector2 uvTopLeft, Vector2 uvTopRight, Vector2 uvBottomLeft, Vector2 uvBottomRight) {
			vertices.Add(topLeft);
			vertices.Add(topRight);
			vertices.Add(bottomLeft);
			vertices.Add(topRight);
			vertices.Add(bottomRight);
			vertices.Add(bottomLeft);
			uvs.Add(uvTopLeft);
			uvs.Add(uvTopRight);
			uvs.Add(uvBottomLeft);
			uvs.Add(uvTopRight);
			uvs.Add(uvBottomRight);
			uvs.Add(uvBottomLeft);
		}

		/// <summary>
		/// The UVs of all rectangles added so far, six a rectangle in the order they were added.
		/// </summary>
		public Vector2[] getUVs() {
			return uvs.ToArray();
		}

		/// <summary>
		/// Makes a mesh of all rectangles. The corners are given with y as the up axis; axis names
		/// the world axis that up is put on (Y keeps them in the x-y plane, Z lays them on the x-z
		/// plane, X stands them on the z-y plane).
		/// </summary>
		public Mesh createMesh(string name, Axis axis) {
			Vector3[] meshVertices = new Vector3[vertices.Count];
			int[] triangles = new int[vertices.Count];
			for (int i = 0; i < vertices.Count; i++) {
				Vector3 v = new Vector3(vertices[i].x - pivot.x, vertices[i].y - pivot.y, vertices[i].z - pivot.z);
				if (axis == Axis.Z) {
					v = new Vector3(v.x, v.z, v.y);
				} else if (axis == Axis.X) {
					v = new Vector3(v.z, v.y, v.x);
				}
				meshVertices[i] = v;
				triangles[i] = i;
			}
			Mesh mesh = new Mesh();
			mesh.name = name;
			mesh.vertices = meshVertices;
			mesh.uv = uvs.ToArray();
			mesh.triangles = triangles;
			return mesh;
		}

		/// <summary>
		/// A single w by h rectangle (in units) showing the whole texture, centred on its origin.
		/// </summary>
		public static Mesh createMesh(string name, float w, float h, Axis axis) {
			Modeller modeller = new Modeller(new Vector3(w / 2f, h / 2f, 0f));
			modeller.addRectangle(new Vector3(0f, h, 0f), new Vector3(w, h, 0f), new Vector3(0f, 0f, 0f), new Vector3(w, 0f, 0f));
			return modeller.createMesh(name, axis);
		}
	}

}
