/*
 * A UI widget that draws a hexagonal cell as a six-triangle fan into the widget's own mesh. When
 * maskCell is false, it also builds a separate child mesh with a border strip on each side whose
 * bit is set in SideBits. OnFill first recomputes cellRadius from the element size, so the cell
 * and the border always follow the widget's current dimensions. The border child is found or
 * created by EnsureMeshFilter, kept out of saved scenes, and its mesh is destroyed along with the
 * widget.
 */
#pragma warning disable 0168
using UnityEngine;

#pragma warning disable 0168
[ExecuteInEditMode()]
[RequireComponent(typeof(MeshRenderer))]
public class BoardCellMesh : UIWidget
{
	public Material borderMaterial;
	public float borderSize = 0.2f;
	public float cellRadius = 100;
	
	private MeshFilter borderMesh;
	
	public bool maskCell =true;
	
	/// <summary>
	/// Bit i, from 0 to 5, turns on the border for side i; for example, 5 (binary 101) draws sides
	/// 0 and 2.
	/// </summary>
	public int SideBits {
		get { return sideBits; }
		set { 
			sideBits = value;
		}
	}
	
	#region implemented abstract members of UIWidget
	
	protected override void OnDestroy ()
	{
		// Frees the generated border mesh, which would otherwise outlive the widget.
		if(borderMesh != null)  DestroyImmediate ( borderMesh.sharedMesh );
	}
	
	protected override Material GetMaterial ()
	{
		return borderMaterial;
	}
	
	/// <summary>
	/// Reuses the child named objName if one exists; otherwise it creates one with a shadowless
	/// renderer and a MeshFilter. In both cases it ensures a mesh and sets the border material.
	/// </summary>
	void EnsureMeshFilter (string objName, ref MeshFilter meshFilter)
	{
		var t = transform.Find (objName);
		
		if (t == null) {
			t = new GameObject (objName).transform;
			t.parent = transform;
			var mr = t.gameObject.AddComponent<MeshRenderer> ();
			mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			mr.receiveShadows = false;
			meshFilter = t.gameObject.AddComponent<MeshFilter> ();
		} else {
			meshFilter = t.GetComponent<MeshFilter> ();
		}
		
		if (meshFilter.sharedMesh == null)
			meshFilter.sharedMesh = new Mesh ();
		
		
		t.GetComponent<Renderer> ().sharedMaterial = borderMaterial;
		t.localPosition = Vector3.zero;
		
		// DontSave keeps the generated child out of the serialized scene, so it is rebuilt rather
		// than duplicated on load.
		t.gameObject.hideFlags = HideFlags.DontSave;
		t.hideFlags = HideFlags.DontSave;
	}
	/// <summary>
	/// A single buffer shared by every instance; it is cleared before each fill, so one cell's
	/// border strips never carry into another's.
	/// </summary>
	private static MeshData sharedBorderData = new MeshData();
	protected override void OnFill (MeshData data)
	{
		var s = this.GetElementSize ();
		
		// The limiting dimension sets the radius; for example, a 120 by 100 element with a ratio
		// below 1.2 is bounded by its height term.
		cellRadius = Mathf.Min (s.x, s.y * HexGridUtils.HEIGHT_TO_WIDTH);
		
		MakeCell (Vector2.zero,data);
		if(!maskCell)
		{
			EnsureMeshFilter ("BORDERMESH", ref borderMesh);
			
			sharedBorderData.Clear ();
			
			for ( int i =0;i <6;i++)
			{
				if(( SideBits & (1<<i)) != 0)
				{
					MakeBorderMesh (Vector2.zero, sharedBorderData, i, Color.white);
				}
			}
			
			sharedBorderData.ApplyToMesh(borderMesh.sharedMesh,  Vector3.forward *0.1f);
			// Keeps x and y but pushes the border to z = -3, in front of the cell fan.
			borderMesh.transform.localPosition = new Vector3(borderMesh.transform.localPosition.x,borderMesh.transform.localPosition.y,-3);
		}
	}

	void MakeCell (Vector2 p, MeshData data)
	{
		var s = this.GetElementSize ();
		// Moves the centre by +half the width and -half the height; for a 200 by 100 element, the
		// centre lands at (100, -50).
		p.x -= s.x * -0.5f;
		p.y -= s.y * 0.5f;
		
		data.verts.Add (p);
		data.colors.Add (Color);
		
		data.uvs.Add (Vector2.one * 0.5f);
		
		// Index of the centre vertex just added; every fan triangle starts from it.
		int vi = data.verts.Count-1;
		
		for (int c = 0; c < 6; c++) {
			// The corners sit at -30, 30, 90, 150, 210 and 270 degrees measured from +y via (sin,
			// cos), which gives flat top and bottom edges.
			var radians = ((c * 60) -30 )* Mathf.PI / 180;
			var d = new Vector2 (Mathf.Sin (radians), Mathf.Cos (radians));
			
			data.verts.Add (p + d * cellRadius * 0.5f);
			// UVs shrink by (1 - borderSize), so the cell samples only the inner part of the
			// texture and leaves the rim to the border.
			data.uvs.Add (Vector2.one * 0.5f + d * 0.5f * HexGridUtils.HEIGHT_TO_WIDTH * (1 - borderSize));
			data.colors.Add (Color);
			
			//bottom tri
			data.indices.Add (vi);
			data.indices.Add (vi + 1 + (c+ 0));
			// The modulo wraps the last triangle back to the first corner: for c = 5, it uses
			// corners 6 and 1.
			data.indices.Add (vi + 1 + (c + 1) % 6);
		}
	}

	/// <summary>
	/// Builds one quad for the side between corner side and corner side + 1, using the same angles
	/// as MakeCell. It spans from r to er = r * (1 + borderSize): with cellRadius 100 and
	/// borderSize 0.2, that is 50 to 60. sizeAdjust lowers the outer edge.
	/// </summary>
	void MakeBorderMesh (Vector2 p, MeshData data, int side, Color col,float sizeAdjust=0)
	{
		int c = side;
		var radiansA = ((c * 60) -30 )* Mathf.PI / 180;
		var a = new Vector2 (Mathf.Sin (radiansA), Mathf.Cos (radiansA));
		var radiansB = (((c+1) * 60) -30 )* Mathf.PI / 180;
		var b = new Vector2 (Mathf.Sin (radiansB), Mathf.Cos (radiansB));
		
		var offset = data.verts.Count;
		var r = cellRadius * 0.5f;
		var er = r * (1 + borderSize);
		var vo = Vector2.up * - sizeAdjust;
	
		data.verts.Add (p + a * r);
		data.verts.Add (p + a * er + vo);
		data.verts.Add (p + b * r);
		data.verts.Add (p + b * er + vo);
		
		// The UV directions use the same height-to-width scaling as the cell, so the inner UV edge
		// meets the cell's UV rim.
		a *= HexGridUtils.HEIGHT_TO_WIDTH;
		b *= HexGridUtils.HEIGHT_TO_WIDTH;
		
		var uvo = Vector2.one * 0.5f;
		var uvr = (1 - borderSize);
		
		var uur = 1;
		
		data.uvs.Add (uvo + a * (0.5f) * uvr);
		data.uvs.Add (uvo + a * (0.5f) * uur);
		
		data.uvs.Add (uvo + b * (0.5f) * uvr);
		data.uvs.Add (uvo + b * (0.5f) * uur);
		
		data.colors.Add (col);
		data.colors.Add (col);
		data.colors.Add (col);
		data.colors.Add (col);
		
		// Two triangles, (0,1,2) and (3,2,1), share the inner-b to outer-a diagonal to form the
		// quad.
		data.indices.Add (offset + 0);
		data.indices.Add (offset + 1);
		data.indices.Add (offset + 2);
		
		data.indices.Add (offset + 3);
		data.indices.Add (offset + 2);
		data.indices.Add (offset + 1);
	}
	#endregion
	
	public int sideBits;

}
