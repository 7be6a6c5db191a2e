using UnityEngine;

/// <summary>
/// The enums that name a house's parts, and the helpers that wind its quads and place their
/// texture coordinates in the atlas.
/// </summary>
public static class HouseUVs
{
		public enum roofStyle { flat, point, horz, vert, block }

		/// <summary>
		/// A column of the texture atlas.
		/// </summary>
		public enum type { roof, border, window, side, front }

		public enum subType { generic_bottom, generic_middle, generic_roof, border_bottom, border_middle, border_top }

		public enum direction { back, right, front, left }

		/// <summary>
		/// A row of the texture atlas.
		/// </summary>
		public enum skin { ONE, TWO, THREE, FOUR }

		private static readonly int numSkins = System.Enum.GetValues(typeof(skin)).Length;
		private static readonly int numTypes = System.Enum.GetValues(typeof(type)).Length;

		/// <summary>
		/// Writes the two triangles of the quad firstVert .. firstVert + 3, laid out bottom-left,
		/// top-left, top-right, bottom-right as seen from outside. Outward winds them clockwise from
		/// that side, which Unity draws as the front; the other way faces them inward. Every face
		/// shares this layout, so inDirection does not change the winding.
		/// </summary>
		public static int setTri(int firstVert, int currentTri, int[] triPoints, bool outward, direction inDirection)
		{
			int[] order = outward ? new int[] { 0, 1, 2, 0, 2, 3 } : new int[] { 0, 2, 1, 0, 3, 2 };
			for (int i = 0; i < order.Length; i++)
			{
				triPoints[currentTri + i] = firstVert + order[i];
			}
			return currentTri + order.Length;
		}

		/// <summary>
		/// Writes a face's four UVs on the atlas cell of its skin (row) and type (column), each
		/// offset moving its edge of the cell inward by that fraction of the cell.
		/// </summary>
		public static int setUV(int currentUV, Vector2[] UVs, int inSkin, type inType, float bottomOffset, float topOffset, float leftOffset, float rightOffset)
		{
			float cellWidth = 1f / numTypes;
			float cellHeight = 1f / numSkins;
			float left = (int)inType * cellWidth;
			float bottom = inSkin * cellHeight;
			return setCorners(currentUV, UVs, left + leftOffset * cellWidth, bottom + bottomOffset * cellHeight, left + (1f - rightOffset) * cellWidth, bottom + (1f - topOffset) * cellHeight);
		}

		/// <summary>
		/// Writes one face's four UVs in the corner order of its vertices: bottom-left, top-left,
		/// top-right, bottom-right.
		/// </summary>
		internal static int setCorners(int currentUV, Vector2[] UVs, float left, float bottom, float right, float top)
		{
			UVs[currentUV] = new Vector2(left, bottom);
			UVs[currentUV + 1] = new Vector2(left, top);
			UVs[currentUV + 2] = new Vector2(right, top);
			UVs[currentUV + 3] = new Vector2(right, bottom);
			return currentUV + 4;
		}
}
