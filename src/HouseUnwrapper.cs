using UnityEngine;

/// <summary>
/// Receives HouseBit's UnwrapMesh message and fills the mesh's lightmap UVs.
/// </summary>
public class HouseUnwrapper : MonoBehaviour
{
    /// <summary>
    /// Gives every face a cell of its own in a square grid over 0..1, its four vertices taking
    /// the cell's corners in the order HouseUVs.setUV uses.
    /// </summary>
    public void UnwrapMesh(Mesh inMesh)
    {
        // HouseBit builds each face from four vertices of its own.
        int numFaces = inMesh.vertices.Length / 4;
        int cellsInRow = (int)System.Math.Ceiling(System.Math.Sqrt(numFaces));

        Vector2[] lightmapUVs = new Vector2[inMesh.vertices.Length];
        int currentUV = 0;
        for (int face = 0; face < numFaces; face++)
        {
            // Each edge is divided out on its own, so the last cell ends at exactly 1.
            int column = face % cellsInRow;
            int row = face / cellsInRow;
            currentUV = HouseUVs.setCorners(currentUV, lightmapUVs, (float)column / cellsInRow, (float)row / cellsInRow, (float)(column + 1) / cellsInRow, (float)(row + 1) / cellsInRow);
        }
        inMesh.uv2 = lightmapUVs;
    }
}
