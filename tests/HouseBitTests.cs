/*
 * xUnit checks of HouseBit that run without the engine. Each test puts a HouseBit on a fresh stub
 * GameObject, sets its public fields, calls updateAll through Built and reads the mesh back from
 * the MeshFilter. The helpers turn that mesh into values that can be compared: Format gives
 * vectors as short invariant strings, Normal gives a triangle's facing, and AssertNoSpareVertices
 * ties the mesh's size to the counts HouseBit keeps. The tests cover vertex counts, roof shapes,
 * atlas and lightmap UVs, winding and the edge handles.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class HouseBitTests
{
    static HouseBit NewHouse()
    {
        return new GameObject("House").AddComponent<HouseBit>();
    }

    static Mesh Built(HouseBit house)
    {
        house.updateAll();
        return house.GetComponent<MeshFilter>().mesh;
    }

    static string Format(Vector3 v)
    {
        // Invariant culture keeps the decimal point a dot on any machine, and 0.## rounds to two
        // places and drops trailing zeros, so 2.40 reads as 2.4.
        return string.Format(CultureInfo.InvariantCulture, "({0:0.##},{1:0.##},{2:0.##})", v.x, v.y, v.z);
    }

    /// <summary>
    /// Takes the cross product of the triangle's two edges from its first vertex. For a triangle
    /// wound clockwise as seen from outside, which is how HouseUVs.setTri winds outward faces, the
    /// result points out of the house. Its length is twice the triangle's area, so the tests read
    /// only its sign.
    /// </summary>
    static Vector3 Normal(Mesh mesh, int tri)
    {
        Vector3 a = mesh.vertices[mesh.triangles[tri * 3]];
        Vector3 u = mesh.vertices[mesh.triangles[tri * 3 + 1]] - a;
        Vector3 v = mesh.vertices[mesh.triangles[tri * 3 + 2]] - a;
        return new Vector3(u.y * v.z - u.z * v.y, u.z * v.x - u.x * v.z, u.x * v.y - u.y * v.x);
    }

    // The mesh holds just what HouseBit counted, and every vertex belongs to a triangle.
    static void AssertNoSpareVertices(HouseBit house, Mesh mesh)
    {
        Assert.Equal(house.lastNumVerts, mesh.vertices.Length);
        Assert.Equal(house.lastNumTris * 3, mesh.triangles.Length);
        // If the sorted distinct indices equal 0..n-1, no vertex is left out and no index runs
        // past the array.
        Assert.Equal(Enumerable.Range(0, mesh.vertices.Length), mesh.triangles.Distinct().OrderBy(i => i));
    }

    [Fact]
    public void UpdateAll_builds_the_default_house_and_a_rebuild_replaces_its_mesh()
    {
        HouseBit house = NewHouse();
        Mesh mesh = Built(house);

        // 46 faces, each with four vertices and two triangles, give 184 vertices and 92 triangles.
        Assert.Equal(184, mesh.vertices.Length);
        Assert.Equal(92 * 3, mesh.triangles.Length);
        Assert.Equal(184, mesh.uv.Length);
        Assert.Equal((46, 92, 184), (house.lastNumFaces, house.lastNumTris, house.lastNumVerts));
        // The collider is handed the very same Mesh object, not a copy.
        Assert.Same(mesh, house.GetComponent<MeshCollider>().sharedMesh);
        // Walls end at 1 + 0.2 + 1 + 0.2 and the bottom border hangs to -0.2.
        Assert.Equal(2.4f, mesh.vertices.Max(v => v.y), 4);
        Assert.Equal(-0.2f, mesh.vertices.Min(v => v.y), 4);

        Mesh rebuilt = Built(house);
        Assert.NotSame(mesh, rebuilt);
        // The old mesh compares equal to null because it has been destroyed. The stub only flags
        // it, so its name can still be read on the next line, and it must match the new mesh's
        // name.
        Assert.True(mesh == null);
        Assert.Equal(mesh.name, rebuilt.name);

        // With DISABLE_UPDATES set, updateAll leaves the mesh as it was, even though numSegments
        // changed.
        house.DISABLE_UPDATES = true;
        house.numSegments = 5;
        Assert.Same(rebuilt, Built(house));
    }

    /// <summary>
    /// The last case asks for zero segments, which HouseBit raises to one. Its 16 vertices make
    /// four faces of four vertices each.
    /// </summary>
    [Theory]
    [InlineData(2, true, true, true, true, true, 184)]
    [InlineData(3, true, true, true, true, true, 248)]
    [InlineData(3, false, true, false, true, false, 100)]
    [InlineData(2, true, false, true, false, true, 132)]
    [InlineData(1, false, false, true, true, true, 72)]
    [InlineData(0, true, false, false, false, false, 16)]
    public void Ring_counts_follow_segments_and_borders(int segments, bool middle, bool bottom, bool top, bool hasBottom, bool hasRoof, int verts)
    {
        HouseBit house = NewHouse();
        house.numSegments = segments;
        house.hasMiddleBorders = middle;
        house.hasBottomBorder = bottom;
        house.hasTopBorder = top;
        house.hasBottom = hasBottom;
        house.hasRoof = hasRoof;
        Mesh mesh = Built(house);

        Assert.Equal(verts, mesh.vertices.Length);
        Assert.Equal(Math.Max(segments, 1), house.numSegments);
        AssertNoSpareVertices(house, mesh);
    }

    /// <summary>
    /// A flat roof stays at 2.4 with an outer ring reaching out to 1.04. Every other style rises to
    /// 2.8: a single apex, a ridge along z, a ridge along x, or a raised square.
    /// </summary>
    [Theory]
    [InlineData(HouseUVs.roofStyle.flat, 2.4f, "(-1,2.4,-1) (-1,2.4,1) (-1.04,2.4,-1.04) (-1.04,2.4,1.04) (1,2.4,-1) (1,2.4,1) (1.04,2.4,-1.04) (1.04,2.4,1.04)")]
    [InlineData(HouseUVs.roofStyle.point, 2.8f, "(0,2.8,0)")]
    [InlineData(HouseUVs.roofStyle.horz, 2.8f, "(0,2.8,-1) (0,2.8,1)")]
    [InlineData(HouseUVs.roofStyle.vert, 2.8f, "(-1,2.8,0) (1,2.8,0)")]
    [InlineData(HouseUVs.roofStyle.block, 2.8f, "(-1,2.8,-1) (-1,2.8,1) (1,2.8,-1) (1,2.8,1)")]
    public void Each_roof_style_shapes_the_top_of_the_house(HouseUVs.roofStyle style, float height, string topVertices)
    {
        HouseBit house = NewHouse();
        house.roofStyle = style;
        Mesh mesh = Built(house);

        Assert.Equal(height, mesh.vertices.Max(v => v.y), 4);
        // Vertices within 0.001 of the expected top are formatted, deduplicated and sorted
        // ordinally, so the string lists the roof's top points in the same order however HouseBit
        // wrote them.
        string[] top = mesh.vertices.Where(v => v.y > height - 0.001f).Select(Format).Distinct().OrderBy(s => s, StringComparer.Ordinal).ToArray();
        Assert.Equal(topVertices, string.Join(" ", top));
    }

    [Theory]
    [InlineData(HouseUVs.roofStyle.flat)]
    [InlineData(HouseUVs.roofStyle.point)]
    [InlineData(HouseUVs.roofStyle.horz)]
    [InlineData(HouseUVs.roofStyle.vert)]
    [InlineData(HouseUVs.roofStyle.block)]
    public void Each_roof_style_fills_exactly_the_mesh_it_counts(HouseUVs.roofStyle style)
    {
        HouseBit house = NewHouse();
        house.roofStyle = style;

        AssertNoSpareVertices(house, Built(house));
    }

    [Fact]
    public void SetSkin_reskins_every_face_into_its_atlas_row_and_rebuilds()
    {
        HouseBit house = NewHouse();
        Mesh mesh = Built(house);

        // Skin 2 is THREE, which is atlas row 2, so every UV must land in 0.5..0.75 of the four
        // rows of 0.25.
        house.setSkin(2);

        Mesh reskinned = house.GetComponent<MeshFilter>().mesh;
        Assert.NotSame(mesh, reskinned);
        Assert.Equal(HouseUVs.skin.THREE, house.middleLeftSkin);
        Assert.All(reskinned.uv, uv => Assert.InRange(uv.y, 0.5f, 0.75f));
    }

    [Fact]
    public void SetUV_places_a_face_in_its_skin_row_and_type_column_less_the_offsets()
    {
        Vector2[] uvs = new Vector2[8];

        // Worked through: left 0.6 + 0.25·0.2 = 0.65, right 0.6 + (1 − 0.5)·0.2 = 0.7, bottom 0.25
        // + 0.1·0.25 = 0.275, top 0.25 + (1 − 0.2)·0.25 = 0.45. Writing from index 4 returns 8.
        Assert.Equal(8, HouseUVs.setUV(4, uvs, (int)HouseUVs.skin.TWO, HouseUVs.type.side, 0.1f, 0.2f, 0.25f, 0.5f));

        // Cell: columns of 0.2 (five types), rows of 0.25 (four skins); side is column 3, TWO row 1.
        string corners = string.Join(" ", uvs.Skip(4).Select(uv => string.Format(CultureInfo.InvariantCulture, "({0:0.###},{1:0.###})", uv.x, uv.y)));
        Assert.Equal("(0.65,0.275) (0.65,0.45) (0.7,0.45) (0.7,0.275)", corners);

        // The offsets crop the walls alone: the bottom border (after the 4-vertex cap) fills its whole cell.
        HouseBit house = NewHouse();
        house.bottomOffset = house.topOffset = house.leftOffset = house.rightOffset = 0.1f;
        Mesh mesh = Built(house);
        // An x of 0.2 or 0.4 marks the edges of the border column, and a y of 0 or 0.25 marks the
        // row of skin ONE. These 48 UVs are twelve faces, and none of them is cropped.
        Assert.All(mesh.uv.Skip(4).Take(48), uv => { Assert.Contains(uv.x, new[] { 0.2f, 0.4f }); Assert.Contains(uv.y, new[] { 0f, 0.25f }); });
    }

    [Fact]
    public void Faces_are_wound_outward_with_the_bottom_cap_down_and_the_roof_cap_up()
    {
        Mesh mesh = Built(NewHouse());
        int tris = mesh.triangles.Length / 3;

        // The first two triangles must face down and the last two must face up.
        Assert.True(Normal(mesh, 0).y < 0 && Normal(mesh, 1).y < 0);
        Assert.True(Normal(mesh, tris - 1).y > 0 && Normal(mesh, tris - 2).y > 0);
        for (int tri = 0; tri < tris; tri++)
        {
            Vector3 normal = Normal(mesh, tri);
            // Triangles with any vertical component are skipped. A wall's horizontal normal must
            // point away from the vertical axis through the origin, which the default house
            // surrounds.
            if (Math.Abs(normal.y) > 1e-4f) continue;
            Vector3 a = mesh.vertices[mesh.triangles[tri * 3]];
            Assert.True(normal.x * a.x + normal.z * a.z > 0, "wall triangle " + tri + " faces inward");
        }
    }

    [Fact]
    public void Edge_handles_move_both_corners_and_their_world_forms_follow_the_transform()
    {
        HouseBit house = NewHouse();
        house.transform.position = new Vector3(10f, 0f, 5f);

        house.frontPos = new Vector3(0f, 0f, 3f);
        house.leftPosInverse = new Vector3(8f, 0f, 6f);

        // In local form, leftPosInverse (8,0,6) minus the position (10,0,5) is (-2,0,1), which
        // moves both left corners to x = -2. frontPos puts both front corners at z = 3.
        Assert.Equal("(-2,0,3) (1,0,3) (-2,0,-1) (1,0,-1)", string.Join(" ", new[] { house.frontBottomLeft, house.frontBottomRight, house.backBottomLeft, house.backBottomRight }.Select(Format)));
        // (9.5,0,8) is the new front edge's midpoint (-0.5,0,3) plus the position, and (8,0,4) is
        // (-2,0,-1) plus the position.
        Assert.Equal("(9.5,0,8)", Format(house.frontPosInverse));
        Assert.Equal("(8,0,4)", Format(house.backBottomLeftInverse));

        // setDefaultValues puts the corners back on the square from -1 to 1 around the origin.
        house.setDefaultValues();
        Assert.Equal("(-1,0,1)", Format(house.frontBottomLeft));
    }

    [Fact]
    public void RoundEdges_snaps_corners_to_half_units_and_a_vertical_lock_flattens_them_on_update()
    {
        HouseBit house = NewHouse();
        house.frontBottomLeft = new Vector3(-1.3f, 0.7f, 1.2f);
        // Each coordinate snaps to the nearest half unit: -1.3 to -1.5, 0.7 to 0.5 and 1.2 to 1.
        house.roundEdges();
        Assert.Equal("(-1.5,0.5,1)", Format(house.frontBottomLeft));

        // A plain rebuild keeps the raised height. Only with lockHandlesVertically does updateAll
        // set it to 0, which brings the lowest point back to -0.2.
        Built(house);
        Assert.Equal(0.5f, house.frontBottomLeft.y);

        house.lockHandlesVertically = true;
        Mesh mesh = Built(house);
        Assert.Equal("(-1.5,0,1)", Format(house.frontBottomLeft));
        Assert.Equal(-0.2f, mesh.vertices.Min(v => v.y), 4);
    }

    [Fact]
    public void A_rebuild_unwraps_each_face_into_its_own_lightmap_cell_unless_doLightmap_is_off()
    {
        Mesh mesh = Built(NewHouse());

        Assert.Equal(mesh.vertices.Length, mesh.uv2.Length);
        Assert.All(mesh.uv2, uv => { Assert.InRange(uv.x, 0f, 1f); Assert.InRange(uv.y, 0f, 1f); });
        // Chunk(4) takes each face's four lightmap UVs in order, and their bounding box is that
        // face's cell.
        var cells = mesh.uv2.Chunk(4).Select(face => (left: face.Min(uv => uv.x), right: face.Max(uv => uv.x), bottom: face.Min(uv => uv.y), top: face.Max(uv => uv.y))).ToArray();
        for (int a = 0; a < cells.Length; a++)
        {
            Assert.True(cells[a].right > cells[a].left && cells[a].top > cells[a].bottom, "face " + a + " has an empty cell");
            for (int b = a + 1; b < cells.Length; b++)
            {
                // The 1e-5 margin lets two cells share an edge without counting as an overlap.
                bool overlap = cells[a].left < cells[b].right - 1e-5f && cells[b].left < cells[a].right - 1e-5f
                    && cells[a].bottom < cells[b].top - 1e-5f && cells[b].bottom < cells[a].top - 1e-5f;
                Assert.False(overlap, "faces " + a + " and " + b + " share lightmap space");
            }
        }

        HouseBit unlit = NewHouse();
        unlit.doLightmap = false;
        // With doLightmap off, uv2 is never assigned, and the stub's Mesh gives an unset uv2 as
        // null.
        Assert.Null(Built(unlit).uv2);
    }
}
