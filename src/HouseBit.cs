/*
 * Builds a box-shaped building mesh in local space from four bottom corner points. The mesh is
 * made of stacked floor segments, optional ledge borders, a bottom cap and one of several roof
 * shapes, and it rebuilds in edit mode as well as play mode. updateAll is the usual entry: it
 * optionally flattens the corners, calls updateMesh, then destroys the helper transform.
 * updateMesh sizes the vertex, index and UV arrays up front, then writes caps directly and wall
 * bands through addRing. addRing advances shared write cursors and remembers the previous band's
 * top height and outward offset, so each band starts where the last ended. The finished mesh goes
 * to the MeshCollider and MeshFilter, with an optional unwrap pass through updateLightmap.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class HouseBit : MonoBehaviour
{
    /// <summary>
    /// Mesh from the previous build; updateMesh destroys it, copies its name onto the new mesh and
    /// replaces it, and updateLightmap hands it to the unwrapper.
    /// </summary>
    public Mesh lastMesh;
    /// <summary>
    /// Backing field for tempTransform, created on demand and destroyed at the end of each
    /// updateAll.
    /// </summary>
    private Transform _tempTransform;
		public bool useSimpleEditor = true;
		/// <summary>
		/// When true, updateAll and updateLightmap return at once; updateMesh does not check this
		/// flag, so a direct call still rebuilds.
		/// </summary>
		public bool DISABLE_UPDATES = false;

		public bool doLightmap = true;
		/// <summary>
		/// When true, updateAll zeroes the y of all four corners before rebuilding, keeping the
		/// footprint on the local ground plane.
		/// </summary>
		public bool lockHandlesVertically = false;
		/// <summary>
		/// Taper applied in oMag; 0 keeps walls vertical.
		/// </summary>
		public float slopeFactor = 0;
		public bool hasRoof = true;
		/// <summary>
		/// Height of the extra band added above the top for every roof style except flat; a flat
		/// roof ignores it.
		/// </summary>
		public float roofHeight = 0.4f;
		public HouseUVs.roofStyle roofStyle = HouseUVs.roofStyle.flat;
		public HouseUVs.skin roofCapSkin = HouseUVs.skin.ONE;
		public HouseUVs.type roofCapType = HouseUVs.type.roof;

		public HouseUVs.skin topBorderSkin = HouseUVs.skin.ONE;
		public HouseUVs.type topBorderType = HouseUVs.type.border;
		public bool hasTopBorder = true;
		public float topBorderHeight = 0.2f;
		public float topBorderWidth = 0.05f;
		/// <summary>
		/// Number of stacked floors; updateMesh raises values below 1 to 1 and writes that back
		/// into this field.
		/// </summary>
		public int numSegments = 2;
		public float floorHeight = 1;
		/// <summary>
		/// These four offsets reach HouseUVs.setUV only for the wall faces of floor segments;
		/// borders, caps and roof faces pass zeros instead.
		/// </summary>
		public float bottomOffset = 0;
		public float topOffset = 0;
		public float leftOffset = 0;
		public float rightOffset = 0;

		public bool hasMiddleBorders = true;
		public float middleBorderHeight = 0.2f;
		public float middleBorderWidth = 0.05f;

		public HouseUVs.skin middleBorderSkin = HouseUVs.skin.ONE;
		public HouseUVs.type middleBorderType = HouseUVs.type.border;

		public HouseUVs.skin middleFrontSkin = HouseUVs.skin.ONE;
		public HouseUVs.type middleFrontType = HouseUVs.type.window;

		public HouseUVs.skin middleBackSkin = HouseUVs.skin.ONE;
		public HouseUVs.type middleBackType = HouseUVs.type.window;

		public HouseUVs.skin middleLeftSkin = HouseUVs.skin.ONE;
		public HouseUVs.type middleLeftType = HouseUVs.type.side;

		public HouseUVs.skin middleRightSkin = HouseUVs.skin.ONE;
		public HouseUVs.type middleRightType = HouseUVs.type.side;

		/// <summary>
		/// Height of the first segment; every later segment uses floorHeight.
		/// </summary>
		public float bottomFloorHeight = 1;

		public bool hasBottom = true;
		public bool hasBottomBorder = true;
		public float bottomBorderHeight = 0.2f;
		public float bottomBorderWidth = 0.05f;

		public HouseUVs.skin bottomBorderSkin = HouseUVs.skin.ONE;
		public HouseUVs.type bottomBorderType = HouseUVs.type.border;

		public HouseUVs.skin bottomFrontSkin = HouseUVs.skin.ONE;
		public HouseUVs.type bottomFrontType = HouseUVs.type.front;

		public HouseUVs.skin bottomBackSkin = HouseUVs.skin.ONE;
		public HouseUVs.type bottomBackType = HouseUVs.type.front;

		public HouseUVs.skin bottomLeftSkin = HouseUVs.skin.ONE;
		public HouseUVs.type bottomLeftType = HouseUVs.type.side;

		public HouseUVs.skin bottomRightSkin = HouseUVs.skin.ONE;
		public HouseUVs.type bottomRightType = HouseUVs.type.side;

		public HouseUVs.skin bottomCapSkin = HouseUVs.skin.ONE;
		public HouseUVs.type bottomCapType = HouseUVs.type.border;

		/// <summary>
		/// Footprint corners in local space; each wall vertex starts from one of these raised by a
		/// band height, so a nonzero y on a corner shifts that whole column.
		/// </summary>
		public Vector3 backBottomLeft = new Vector3 (-1, 0, -1);
		public Vector3 backBottomRight = new Vector3 (1, 0, -1);
		public Vector3 frontBottomLeft = new Vector3 (-1, 0, 1);
		public Vector3 frontBottomRight = new Vector3 (1, 0, 1);

		/// <summary>
		/// Write cursors into the arrays allocated by updateMesh; addRing and the cap code read and
		/// advance them, and updateMesh resets them to 0 before each build.
		/// </summary>
		private int currentFace = 0;
		private int currentVert = 0;
		private int currentTri = 0;
		private int currentUV = 0;

		/// <summary>
		/// Face, triangle and vertex totals counted for the most recent build, stored before any
		/// geometry is written.
		/// </summary>
		public int lastNumFaces = 0;
		public int lastNumTris = 0;
		public int lastNumVerts = 0;

		/// <summary>
		/// Top height and outward offset of the last band written; addRing starts its next band
		/// from these, so they are reset before a build and updated after each band.
		/// </summary>
		private float lastHeight = 0f;
		private float lastWidthOffset = 0f;
	
    /// <summary>
    /// Resets only the four corners to a 2 by 2 square centred on the local origin; it does not
    /// rebuild the mesh.
    /// </summary>
    public void setDefaultValues()
    {
        backBottomLeft = new Vector3(-1f, 0f, -1f);
        backBottomRight = new Vector3(1f, 0f, -1f);
        frontBottomLeft = new Vector3(-1f, 0f, 1f);
        frontBottomRight = new Vector3(1f, 0f, 1f);
    }
    /// <summary>
    /// Casts the integer to HouseUVs.skin and applies it through the overload below.
    /// </summary>
    public void setSkin(int inSkin)
    {
        setSkin((HouseUVs.skin)inSkin);
    }
		/// <summary>
		/// Assigns the same skin to every skin field of the building, leaving the type fields
		/// unchanged, then rebuilds through updateAll.
		/// </summary>
		public void setSkin(HouseUVs.skin inSkin) {
			roofCapSkin = inSkin;
			bottomCapSkin = inSkin;

			topBorderSkin = inSkin;
			middleBorderSkin = inSkin;
			bottomBorderSkin = inSkin;

			bottomBackSkin = inSkin;
			bottomFrontSkin = inSkin;
			bottomLeftSkin = inSkin;
			bottomRightSkin = inSkin;

			middleBackSkin = inSkin;
			middleFrontSkin = inSkin;
			middleLeftSkin = inSkin;
			middleRightSkin = inSkin;

			updateAll ();
		}
	
		/// <summary>
		/// Midpoint of the front edge. Writing moves both front corners by the same offset, so the
		/// edge keeps its length: with corners at (-1,0,1) and (1,0,1) the midpoint is (0,0,1), and
		/// setting (0,0,2) moves both corners to z = 2.
		/// </summary>
		public Vector3 frontPos {
			get{
                return (frontBottomLeft + frontBottomRight) * 0.5f;
			}
			set{
                Vector3 diff = value - frontPos;
                frontBottomLeft += diff;
                frontBottomRight += diff;
			}
		}

		/// <summary>
		/// Same pattern for the back edge: reading averages the two back corners, writing
		/// translates both by the change.
		/// </summary>
		public Vector3 backPos {
			get{
                return (backBottomLeft + backBottomRight) * 0.5f;
			}
			set{
                Vector3 diff = value - backPos;
                backBottomLeft += diff;
                backBottomRight += diff;
			}
		}

		/// <summary>
		/// Midpoint of the edge between the back-right and front-right corners; writing translates
		/// those two corners together.
		/// </summary>
		public Vector3 rightPos {
			get{
                return ( backBottomRight + frontBottomRight) * 0.5f;
			}
			set{
                Vector3 diff = value - rightPos;
                backBottomRight += diff;
                frontBottomRight += diff;
			}
		}

		/// <summary>
		/// Midpoint of the edge between the back-left and front-left corners; writing translates
		/// those two corners together.
		/// </summary>
		public Vector3 leftPos {
			get{
                return (backBottomLeft + frontBottomLeft) * 0.5f;
			}
			set{
                Vector3 diff = value - leftPos;
                backBottomLeft += diff;
                frontBottomLeft += diff;
			}
		}

		/// <summary>
		/// World-space view of frontPos: reading converts the local midpoint with TransformPoint,
		/// writing converts a world point back with InverseTransformPoint before moving the edge.
		/// </summary>
		public Vector3 frontPosInverse {
			get{return transform.TransformPoint(frontPos);}
			set{frontPos = transform.InverseTransformPoint(value);}
		}

		/// <summary>
		/// The remaining edge and corner properties below use the same world and local conversion
		/// for their own midpoint or corner.
		/// </summary>
		public Vector3 backPosInverse {
			get{return transform.TransformPoint(backPos);}
			set{backPos = transform.InverseTransformPoint(value);}
		}

		public Vector3 rightPosInverse {
			get{return transform.TransformPoint(rightPos);}
			set{rightPos = transform.InverseTransformPoint(value);}
		}

		public Vector3 leftPosInverse {
			get{return transform.TransformPoint(leftPos);}
			set{leftPos = transform.InverseTransformPoint(value);}
		}

    public Vector3 backBottomLeftInverse
    {
        get { return transform.TransformPoint(backBottomLeft); }
        set { backBottomLeft = transform.InverseTransformPoint(value); }
    }

    public Vector3 backBottomRightInverse
    {
        get { return transform.TransformPoint(backBottomRight); }
        set { backBottomRight = transform.InverseTransformPoint(value); }
    }

    public Vector3 frontBottomLeftInverse
    {
        get { return transform.TransformPoint(frontBottomLeft); }
        set { frontBottomLeft = transform.InverseTransformPoint(value); }
    }

    public Vector3 frontBottomRightInverse
    {
        get { return transform.TransformPoint(frontBottomRight); }
        set { frontBottomRight = transform.InverseTransformPoint(value); }
    }

    /// <summary>
    /// Creates a standalone GameObject named tempTransform when read with none present, including
    /// after updateAll has destroyed the previous one, since a destroyed object compares equal to
    /// null.
    /// </summary>
    public Transform tempTransform
    {
        get
        {
            if (_tempTransform == null)
            {
                GameObject go = new GameObject("tempTransform");
                _tempTransform = go.transform;
            }
            return _tempTransform;
        }
    }

	
		/// <summary>
		/// Rebuilds unless DISABLE_UPDATES is set; doRecurse only changes the argument passed to
		/// updateMesh, which receives its negation.
		/// </summary>
		public void updateAll(bool doRecurse = true)
		{
			if (DISABLE_UPDATES == true) return;

			// Scaling by (1, 0, 1) zeroes y, so afterwards all four corners lie at local height 0.
			if (lockHandlesVertically == true){
				Vector3 flatten = new Vector3(1f, 0f, 1f);
				backBottomLeft.Scale(flatten);
				backBottomRight.Scale(flatten);
				frontBottomLeft.Scale(flatten);
				frontBottomRight.Scale(flatten);
			}

			updateMesh(!doRecurse);

			// Both branches destroy the helper object; reading tempTransform creates it if absent,
			// so it exists for the check and is gone once this method returns.
			if (doRecurse == true)
			{
				if (tempTransform != null)
				{
					DestroyImmediate(tempTransform.gameObject);
				}
			}
			else
			{
				if (tempTransform != null)
				{
					DestroyImmediate(tempTransform.gameObject);
				}
			}
		}

		/// <summary>
		/// Snaps each corner coordinate, y included, to the nearest multiple of 0.5; it does not
		/// rebuild the mesh.
		/// </summary>
		public void roundEdges(){
			frontBottomLeft = roundVector (frontBottomLeft);
			frontBottomRight = roundVector (frontBottomRight);
			backBottomLeft = roundVector (backBottomLeft);
			backBottomRight = roundVector (backBottomRight);
		}

		private Vector3 roundVector(Vector3 inVector){
			return new Vector3 (roundValue (inVector.x), roundValue (inVector.y), roundValue (inVector.z));
		}
		
		private float roundValue(float inValue){
			// Doubling, rounding and halving snaps to 0.5 steps: 1.3 becomes 2.6, rounds to 3 and
			// returns 1.5; -0.8 becomes -1.6, rounds to -2 and returns -1.
			return Mathf.Round (inValue * 2) * 0.5f;
		}

	/// <summary>
	/// Runs the unwrapper on the last built mesh, first adding a HouseUnwrapper component if the
	/// object has none.
	/// </summary>
	public void updateLightmap()
    {
			if (DISABLE_UPDATES == true) return;
        // Does nothing while lastMesh is unset.
        if ((lastMesh != null) && (!lastMesh.Equals(null)))
        {
            // The unwrapper is added first, so SendMessage always finds a receiver for UnwrapMesh.
            if (GetComponent<HouseUnwrapper>() == null){
                gameObject.AddComponent<HouseUnwrapper>();
            }
            // SendMessage calls UnwrapMesh by name on the components of this GameObject, passing
            // lastMesh as the argument.
            gameObject.SendMessage("UnwrapMesh", lastMesh);
        }
    }
	
		/// <summary>
		/// Builds the whole mesh in one pass: clamp the segment count, count faces, allocate
		/// arrays, then write the bottom cap, bottom border bands, each floor with its border, the
		/// roof band and the roof cap, and assign the result. The write order must match the
		/// counting, because the arrays are sized exactly and any extra face would run past their
		/// ends.
		/// </summary>
		public void updateMesh(bool doUVs = false)
		{
			if (numSegments < 1){
				numSegments = 1;
			}

			Mesh tempMesh = new Mesh();
			
			// The new mesh keeps the previous mesh's name when there is one; only a first build
			// names it "house_" followed by the seconds elapsed since a fixed reference instant.
			System.DateTime jan1st1970 = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
			double currentEpochTime = (System.DateTime.UtcNow - jan1st1970).TotalSeconds;

			if (lastMesh != null) {
				tempMesh.name = lastMesh.name;
				// The old mesh is destroyed immediately, before the new one exists on any
				// component, so any other holder of it is left with a destroyed object.
				DestroyImmediate (lastMesh);
			} else {
				tempMesh.name = "house_" + currentEpochTime;
			}

			// One band per segment, three more for each middle border, and three each for the
			// bottom and top borders, matching the calls below; the last segment uses the
			// top-border setting instead of hasMiddleBorders, hence numSegments - 1 middle
			// borders.
			int numMiddleRings = numSegments - 1;
			int numRings = numSegments;
			if (hasMiddleBorders == true){
				numRings += numMiddleRings * 3;
			}
			if (hasBottomBorder == true){
				numRings += 3;
			}
			if (hasTopBorder == true){
				numRings += 3;
			}
			
			int pointsInRing = 4;
			// Each band has four faces, each face two triangles of three indices and four unshared
			// vertices, so totalTriPoints here equals the band face count. With the defaults of 2
			// segments and all borders, numRings is 2 + 3 + 3 + 3 = 11, giving 44 faces, 88
			// triangles, 264 indices and 176 vertices before caps.
			int totalTriPoints = numRings * pointsInRing;
			int totalTris = totalTriPoints * 2;
			int totalMeshTriPoints = totalTris * 3;

			int totalFaces = totalTriPoints;
			int totalVerts = totalFaces * pointsInRing;
			
			// The bottom cap is one quad: one face, two triangles, six indices and four vertices,
			// bringing the defaults to 45, 90, 270 and 180.
			if (hasBottom == true){
				totalFaces ++;
				totalTris += 2;
				totalMeshTriPoints += 6;
				totalVerts += 4;
			}				
			
			// A flat roof adds one cap quad, so the defaults end at 46 faces and 184 vertices; any
			// other style adds one full band of four faces and sixteen vertices.
			if (hasRoof == true)
			{
				if (roofStyle == HouseUVs.roofStyle.flat){
					totalFaces ++;
					totalTris += 2;
					totalMeshTriPoints += 6;
					totalVerts += 4;
				}
				else
				{
					totalFaces += pointsInRing;
					totalTris += pointsInRing * 2;
					totalMeshTriPoints += pointsInRing * 6;
					totalVerts += pointsInRing * pointsInRing;
					// The block roof then closes its ring with one cap face, as the flat roof does.
					if (roofStyle == HouseUVs.roofStyle.block){
						totalFaces ++;
						totalTris += 2;
						totalMeshTriPoints += 6;
						totalVerts += 4;
					}
				}
			}

			lastNumFaces = totalFaces;
			lastNumTris = totalTris;
			lastNumVerts = totalVerts;

			// Cursors restart so each build writes from the start of the freshly allocated arrays.
			currentFace = 0;	
			currentVert = 0;
			currentTri = 0;
			currentUV = 0;
		
			Vector2[] UVs = new Vector2[totalVerts];
			Vector3[] vertices = new Vector3[totalVerts];
			int[] triPoints = new int[totalMeshTriPoints];

			lastHeight = 0f;
			lastWidthOffset = 0f;

			// The cap sits at the base of the bottom border when there is one, so at y =
			// -bottomBorderHeight, for example -0.2, otherwise at 0, relative to each corner's own
			// y; offset 0 keeps it on the wall line rather than the ledge.
			if (hasBottom == true)
			{
				int vert1 = currentVert;
				int vert2 = currentVert + 1;
				int vert3 = currentVert + 2;
				int vert4 = currentVert + 3;
				
				float bottomBorderAddon = 0f;
				
				if (hasBottomBorder == true){
					bottomBorderAddon = 0f - bottomBorderHeight;
				}
								
				vertices[vert1] = oMag(backBottomLeft + Vector3.up * bottomBorderAddon, 0f);
				currentVert ++;
				
				vertices[vert2] = oMag(frontBottomLeft + Vector3.up * bottomBorderAddon, 0f);
				currentVert ++;
				
				vertices[vert3] = oMag(frontBottomRight + Vector3.up * bottomBorderAddon, 0f);
				currentVert ++;
				
				vertices[vert4] = oMag(backBottomRight + Vector3.up * bottomBorderAddon, 0f);
				currentVert ++;
				
				// This cap passes false as setTri's fourth argument, where the other faces in this
				// class pass true.
				currentTri = HouseUVs.setTri(vert1, currentTri, triPoints, false, HouseUVs.direction.back);
				
				currentUV = HouseUVs.setUV(currentUV, UVs, (int)bottomCapSkin, bottomCapType, 0, 0, 0, 0);
				
				currentFace ++;
			}

			// Three bands: a flat outward ledge at -bottomBorderHeight from offset 0 to
			// bottomBorderWidth, a vertical face up to 0 at that width, and a flat inward ledge
			// back to the wall. It leaves lastHeight and the offset at 0 for the first floor.
			if (hasBottomBorder == true)
			{
				lastWidthOffset = 0f;
				lastHeight = 0 - bottomBorderHeight;
				
				addRing(lastHeight, bottomBorderWidth, true, UVs, vertices, triPoints, HouseUVs.subType.border_bottom);
				addRing(0f, bottomBorderWidth, true, UVs, vertices, triPoints, HouseUVs.subType.border_bottom);
				addRing(0f, 0f, true, UVs, vertices, triPoints, HouseUVs.subType.border_bottom);
			}		
			
							
			// Each segment adds one wall band of its floor height and, with a border, a three-band
			// ledge like the bottom border's: out at the band top, up by the border height, back
			// in. With the defaults the first floor spans 0 to 1, its border 1 to 1.2, the second
			// floor 1.2 to 2.2 and the top border 2.2 to 2.4.
			for (int i = 0; i < numSegments; i++)
			{					
				bool hasBorder = hasMiddleBorders;
				bool isTop = false;
				
				HouseUVs.subType mainType = HouseUVs.subType.generic_middle;
				HouseUVs.subType borderType = HouseUVs.subType.border_middle;
				
				// The last segment takes its border flag and size from the top-border fields. With
				// numSegments of 1, the i == 0 branch runs after this one, so that single segment
				// keeps the top-border sizes but gets the generic_bottom and border_middle ring
				// types.
				if (i == numSegments - 1){
					hasBorder = hasTopBorder;
					isTop = true;
					mainType = HouseUVs.subType.generic_middle;
					borderType = HouseUVs.subType.border_top;
				}
				
				if (i == 0){
					mainType = HouseUVs.subType.generic_bottom;
					borderType = HouseUVs.subType.border_middle;
				}
				
				float inHeight = (i != 0) ? floorHeight : bottomFloorHeight;
				
				if (hasBorder == true){
					float inWidth = middleBorderWidth;
					float inBorderHeight = middleBorderHeight;
					
					if (isTop == true){
						inWidth = topBorderWidth;
						inBorderHeight = topBorderHeight;
					}

					addRing(lastHeight + inHeight, 0f, true, UVs, vertices, triPoints, mainType);
					// Equal start and end heights make this band a flat ledge that only pushes the
					// outline out to inWidth.
					addRing(lastHeight, inWidth, true, UVs, vertices, triPoints, borderType);
					addRing(lastHeight + inBorderHeight, inWidth, true, UVs, vertices, triPoints, borderType);
					addRing(lastHeight, 0f, true, UVs, vertices, triPoints, borderType);
				}else{
					addRing(lastHeight + inHeight, 0f, true, UVs, vertices, triPoints, mainType);
				}
			}		

			// Non-flat roofs first add one band roofHeight above the current top, whose upper edge
			// addRing reshapes per style; with the defaults it rises from 2.4 to 2.8.
			if (hasRoof == true && roofStyle != HouseUVs.roofStyle.flat){
				addRing(lastHeight + roofHeight, 0f, true, UVs, vertices, triPoints, HouseUVs.subType.generic_roof);
			}

			
			// The cap closes the top at lastHeight. For a flat roof that is the top of the last
			// floor or border band, and for a block roof the top of the roof band just added.
			// Other styles get no cap, matching the counts above.
			if (hasRoof == true){
				if (roofStyle == HouseUVs.roofStyle.flat || roofStyle == HouseUVs.roofStyle.block)
				{
					int vert1 = currentVert;
					int vert2 = currentVert + 1;
					int vert3 = currentVert + 2;
					int vert4 = currentVert + 3;
					
					float heightAddon = lastHeight;
								
					vertices[vert1] = oMag(backBottomLeft + Vector3.up * heightAddon, 0f);
					currentVert ++;
					
					vertices[vert2] = oMag(frontBottomLeft + Vector3.up * heightAddon, 0f);
					currentVert ++;
					
					vertices[vert3] = oMag(frontBottomRight + Vector3.up * heightAddon, 0f);
					currentVert ++;
					
					vertices[vert4] = oMag(backBottomRight + Vector3.up * heightAddon, 0f);
					currentVert ++;
					
					currentTri = HouseUVs.setTri(vert1, currentTri, triPoints, true, HouseUVs.direction.back);
					
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)roofCapSkin, roofCapType, 0, 0, 0, 0);
					
					currentFace ++;
				}
			}


			// Normals and bounds are recomputed from the new positions; the same mesh then goes to
			// both the MeshCollider and the MeshFilter, and either component is added if missing.
			tempMesh.vertices = vertices;
			tempMesh.triangles = triPoints;
			tempMesh.uv = UVs;
			
			tempMesh.RecalculateNormals();
			tempMesh.RecalculateBounds();
			
			if (GetComponent<MeshCollider>() == null){
				gameObject.AddComponent<MeshCollider>();
			}
			
			GetComponent<MeshCollider>().sharedMesh = tempMesh;
			
			if (GetComponent<MeshFilter>() == null){
				gameObject.AddComponent<MeshFilter>();
			}

			GetComponent<MeshFilter>().mesh = tempMesh;

			lastMesh = tempMesh;
			
			// The unwrap runs on each rebuild while doLightmap is set, after lastMesh already
			// refers to the new mesh.
			if (doLightmap == true)
			{
				updateLightmap();
			}
		}

		/// <summary>
		/// Writes one band of four quads joining the previous outline, at lastHeight and
		/// lastWidthOffset, to a new outline at inY and inWidthOffset, then records the new outline
		/// for the next call. Each quad gets its own four vertices, so neighbouring faces share
		/// none. inType selects the roof reshaping and which skin and type fields feed the UVs.
		/// </summary>
		private void addRing(float inY, float inWidthOffset, bool doAttach, Vector2[] UVs, Vector3[] vertices, int[] triPoints, HouseUVs.subType inType)
		{
			int vert1 = currentVert;
			int vert2 = currentVert + 1;
			int vert3 = currentVert + 2;
			int vert4 = currentVert + 3;
			int vert5 = currentVert + 4;
			int vert6 = currentVert + 5;
			int vert7 = currentVert + 6;
			int vert8 = currentVert + 7;
			int vert9 = currentVert + 8;
			int vert10 = currentVert + 9;
			int vert11 = currentVert + 10;
			int vert12 = currentVert + 11;
			int vert13 = currentVert + 12;
			int vert14 = currentVert + 13;
			int vert15 = currentVert + 14;
			int vert16 = currentVert + 15;
			
			// Quads in order: back, from back-left to back-right; front-left to back-left; front,
			// from front-right to front-left; back-right to front-right. In each quad the first
			// and fourth vertices lie on the previous outline and the second and third on the new
			// one.
			vertices[vert1] = oMag(backBottomLeft + Vector3.up * lastHeight, lastWidthOffset);
			currentVert ++;
			
			vertices[vert2] = oMag(backBottomLeft + Vector3.up * inY, inWidthOffset);
			currentVert ++;
			
			vertices[vert3] = oMag(backBottomRight + Vector3.up * inY, inWidthOffset);
			currentVert ++;
			
			vertices[vert4] = oMag(backBottomRight + Vector3.up * lastHeight, lastWidthOffset);
			currentVert ++;
			
			
			vertices[vert5] = oMag(frontBottomLeft + Vector3.up * lastHeight, lastWidthOffset);
			currentVert ++;
			
			vertices[vert6] = oMag(frontBottomLeft + Vector3.up * inY, inWidthOffset);
			currentVert ++;
			
			vertices[vert7] = oMag(backBottomLeft + Vector3.up * inY, inWidthOffset);
			currentVert ++;
			
			vertices[vert8] = oMag(backBottomLeft + Vector3.up * lastHeight, lastWidthOffset);
			currentVert ++;
			
			
			vertices[vert9] = oMag(frontBottomRight + Vector3.up * lastHeight, lastWidthOffset);
			currentVert ++;
			
			vertices[vert10] = oMag(frontBottomRight + Vector3.up * inY, inWidthOffset);
			currentVert ++;
			
			vertices[vert11] = oMag(frontBottomLeft + Vector3.up * inY, inWidthOffset);
			currentVert ++;
			
			vertices[vert12] = oMag(frontBottomLeft + Vector3.up * lastHeight, lastWidthOffset);
			currentVert ++;
			
			
			vertices[vert13] = oMag(backBottomRight + Vector3.up * lastHeight, lastWidthOffset);
			currentVert ++;
			
			vertices[vert14] = oMag(backBottomRight + Vector3.up * inY, inWidthOffset);
			currentVert ++;
			
			vertices[vert15] = oMag(frontBottomRight + Vector3.up * inY, inWidthOffset);
			currentVert ++;
			
			vertices[vert16] = oMag(frontBottomRight + Vector3.up * lastHeight, lastWidthOffset);
			currentVert ++;
			
			// Only the roof band is reshaped, and only its upper vertices at inY; the lower ones
			// stay on the top outline.
			if (inType == HouseUVs.subType.generic_roof)
			{
				// Point style moves all eight upper vertices to (0, inY, 0), so each face becomes
				// a triangle meeting above the local origin, which matches the footprint centre
				// only when the corners are centred on it.
				if (roofStyle == HouseUVs.roofStyle.point){
					Vector3 topPoint = new Vector3(0f, inY, 0f);
					
					vertices[vert2] = topPoint;
					vertices[vert3] = topPoint;
					vertices[vert6] = topPoint;
					vertices[vert7] = topPoint;
					
					vertices[vert14] = topPoint;
					vertices[vert15] = topPoint;
					
					vertices[vert10] = topPoint;
					vertices[vert11] = topPoint;
				}
				
				// Horz style pulls the upper vertices on the back side (2, 3, 7, 14) to the back
				// edge midpoint and those on the front side (6, 10, 11, 15) to the front edge
				// midpoint. This forms a ridge from back to front: the back and front faces become
				// triangles, and the other two slope up to it.
				if (roofStyle == HouseUVs.roofStyle.horz){
					float newX = centerX(vertices[vert2], vertices[vert3]);
					float newX2 = centerX(vertices[vert11], vertices[vert10]);
					
					vertices[vert2].x = newX;
					vertices[vert3].x = newX;
					vertices[vert6].x = newX2;
					vertices[vert7].x = newX;
					vertices[vert14].x = newX;
					vertices[vert15].x = newX2;
					vertices[vert10].x = newX2;
					vertices[vert11].x = newX2;
					
					float newZ = centerZ(vertices[vert2], vertices[vert3]);
					float newZ2 = centerZ(vertices[vert10], vertices[vert11]);
					
					vertices[vert2].z = newZ;
					vertices[vert3].z = newZ;
					vertices[vert6].z = newZ2;
					vertices[vert7].z = newZ;
					vertices[vert14].z = newZ;
					vertices[vert15].z = newZ2;
					vertices[vert10].z = newZ2;
					vertices[vert11].z = newZ2;
					
					vertices[vert2].y = inY;
					vertices[vert3].y = inY;
					vertices[vert6].y = inY;
					vertices[vert7].y = inY;
					vertices[vert14].y = inY;
					vertices[vert15].y = inY;
					vertices[vert10].y = inY;
					vertices[vert11].y = inY;
				}
				
				// Vert style does the same across the other axis. Upper vertices on the left (2,
				// 6, 7, 11) go to the left edge midpoint and those on the right (3, 10, 14, 15) to
				// the right edge midpoint, so the side faces become triangles and the back and
				// front faces slope up to the ridge.
				if (roofStyle == HouseUVs.roofStyle.vert){
					
					float newZ = centerZ(vertices[vert2], vertices[vert11]);
					float newZ2 = centerZ(vertices[vert3], vertices[vert10]);
					
					vertices[vert2].z = newZ;
					vertices[vert3].z = newZ2;
					vertices[vert6].z = newZ;
					vertices[vert7].z = newZ;
					vertices[vert14].z = newZ2;
					vertices[vert15].z = newZ2;
					vertices[vert10].z = newZ2;
					vertices[vert11].z = newZ;
					
					// x is read after z has been rewritten, which leaves the result unchanged
					// since centerX uses only x.
					float newX = centerX(vertices[vert2], vertices[vert11]);
					float newX2 = centerX(vertices[vert3], vertices[vert10]);
					
					vertices[vert2].x = newX;
					vertices[vert3].x = newX2;
					vertices[vert6].x = newX;
					vertices[vert7].x = newX;
					vertices[vert14].x = newX2;
					vertices[vert15].x = newX2;
					vertices[vert10].x = newX2;
					vertices[vert11].x = newX;
					
					vertices[vert2].y = inY;
					vertices[vert3].y = inY;
					vertices[vert6].y = inY;
					vertices[vert7].y = inY;
					vertices[vert14].y = inY;
					vertices[vert15].y = inY;
					vertices[vert10].y = inY;
					vertices[vert11].y = inY;
				}
			}
			
			// setTri returns the advanced index cursor; the four calls follow the quad order
			// above, each starting at the first vertex of its quad.
			if (doAttach == true){
				currentTri = HouseUVs.setTri(vert1, currentTri, triPoints, true, HouseUVs.direction.back);
				currentFace ++;
				currentTri = HouseUVs.setTri(vert5, currentTri, triPoints, true, HouseUVs.direction.right);
				currentFace ++;
				currentTri = HouseUVs.setTri(vert9, currentTri, triPoints, true, HouseUVs.direction.front);
				currentFace ++;
				currentTri = HouseUVs.setTri(vert13, currentTri, triPoints, true, HouseUVs.direction.left);
				currentFace ++;
				
				// For the types this class passes, exactly one block below matches, adding one UV
				// set per face in the same face order. Wall bands use per-side skins and the UV
				// offsets, while borders and the roof repeat one skin with zero offsets.
				if (inType == HouseUVs.subType.generic_bottom)
				{
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)bottomBackSkin, bottomBackType, bottomOffset, topOffset, leftOffset, rightOffset);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)bottomRightSkin, bottomRightType, bottomOffset, topOffset, leftOffset, rightOffset);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)bottomFrontSkin, bottomFrontType, bottomOffset, topOffset, leftOffset, rightOffset);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)bottomLeftSkin, bottomLeftType, bottomOffset, topOffset, leftOffset, rightOffset);
				}
				
				if (inType == HouseUVs.subType.generic_middle)
				{
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)middleBackSkin, middleBackType, bottomOffset, topOffset, leftOffset, rightOffset);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)middleRightSkin, middleRightType, bottomOffset, topOffset, leftOffset, rightOffset);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)middleFrontSkin, middleFrontType, bottomOffset, topOffset, leftOffset, rightOffset);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)middleLeftSkin, middleLeftType, bottomOffset, topOffset, leftOffset, rightOffset);
				}
				
				if (inType == HouseUVs.subType.border_bottom)
				{
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)bottomBorderSkin, bottomBorderType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)bottomBorderSkin, bottomBorderType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)bottomBorderSkin, bottomBorderType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)bottomBorderSkin, bottomBorderType, 0, 0, 0, 0);
				}
				
				if (inType == HouseUVs.subType.border_middle)
				{
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)middleBorderSkin, middleBorderType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)middleBorderSkin, middleBorderType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)middleBorderSkin, middleBorderType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)middleBorderSkin, middleBorderType, 0, 0, 0, 0);
				}
				
				if (inType == HouseUVs.subType.border_top)
				{
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)topBorderSkin, topBorderType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)topBorderSkin, topBorderType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)topBorderSkin, topBorderType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)topBorderSkin, topBorderType, 0, 0, 0, 0);
				}
				
				if (inType == HouseUVs.subType.generic_roof)
				{
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)roofCapSkin, roofCapType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)roofCapSkin, roofCapType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)roofCapSkin, roofCapType, 0, 0, 0, 0);
					currentUV = HouseUVs.setUV(currentUV, UVs, (int)roofCapSkin, roofCapType, 0, 0, 0, 0);
				}
			}

			// Saved last so the next band starts from this outline, including flat ledge bands
			// that change only the offset.
			lastHeight = inY;
			lastWidthOffset = inWidthOffset;
		}
	
		private float centerX(Vector3 inVec1, Vector3 inVec2)
		{
			return (inVec1.x + inVec2.x) * 0.5f;
		}
	

		private float centerY(Vector3 inVec1, Vector3 inVec2)
		{
			return (inVec1.y + inVec2.y) * 0.5f;
		}
		
		private float centerZ(Vector3 inVec1, Vector3 inVec2)
		{
			return (inVec1.z + inVec2.z) * 0.5f;
		}
        
        /// <summary>
        /// Pushes a point away from the vertical axis through the local origin by inVal along its
        /// horizontal direction, then applies the slope taper. For (1, 0, 1) with inVal 0.05, the
        /// horizontal length grows from about 1.414 to 1.464, giving x = z ≈ 1.035, so borders move
        /// the corners of an origin-centred square diagonally. A point with x and z both 0 stays on
        /// the axis whatever inVal is.
        /// </summary>
        private Vector3 oMag(Vector3 inVec, float inVal)
        {
            float savedY = inVec.y;
            inVec.Scale(new Vector3(1f, 0f, 1f));
            float newMag = inVec.magnitude;
            inVec = inVec.normalized * (newMag + inVal);
            inVec += (Vector3.up * savedY);
            // Subtracting the negated products adds x*slopeFactor*y and z*slopeFactor*y, scaling x
            // and z by 1 + slopeFactor*y while y is unchanged; slopeFactor 0.1 at y = 2 widens the
            // point by 20 percent.
            inVec -= new Vector3(-1f * inVec.x * slopeFactor * inVec.y, 0f, -1f * inVec.z * slopeFactor * inVec.y);
            return inVec;
        }
}
