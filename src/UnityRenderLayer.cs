/*
 * Builds one textured mesh of quads for each layer. The game writes quads into the full-size MX
 * arrays. EndDrawing copies them into the smallest of 40 preallocated buckets that holds the quad
 * count, and DrawFinal hands that bucket to the mesh. Because bucket sizes are fixed, the triangle
 * list is rebuilt only when the bucket changes.
 */
using UnityEngine;
using System;

public class UnityRenderLayer : MonoBehaviour
{
	public Material material;
	
	protected MeshFilter meshFilter;
	protected MeshRenderer meshRenderer;
	public Mesh mesh;
	
	//base
	public Vector3[] b_vertices;
	public Vector2[] b_UVs;
	public Color[] b_colors;
	public int[] b_triIndices;
	
	public int numTotalQuads;
	public int quadIndex;
	public int prevXSteps;
	public bool meshReset;
		
	//buckets
	private int[] XnumQuads;
	private Vector3[][] Xvertices;
	private Vector2[][] XUVs;
	private Color[][] Xcolors;
	private int[][] XtriIndices;
	
	//recipient
	public int MXnumQuads;
	public Vector3[] MXvertices;
	public Vector2[] MXUVs;
	public Color[] MXcolors;

	//buckets size
	public int X_QUADS_MIN = 16*16;
	public int X_QUADS_STEP = 8*8;
	public int X_STEPS = 40;

	public void InitRenderLayer(int queue)
	{
		//Add MeshFilter automatically, and set mesh to the one instantiated
		gameObject.AddComponent("MeshFilter");
		gameObject.AddComponent("MeshRenderer");
		meshFilter   = (MeshFilter)  (GetComponent(typeof(MeshFilter)));
		meshRenderer = (MeshRenderer)(GetComponent(typeof(MeshRenderer)));
		meshRenderer.renderer.material = material;
		meshRenderer.renderer.material.renderQueue = queue;
		mesh = meshFilter.mesh;
		
		//Intialize Mesh Vertex / UV / Color / Triangle Arrays
		InitXArrays();
		InitializeMeshArrays();
	}
	
	public void InitializeMeshArrays()
	{
		mesh.vertices = b_vertices;
		mesh.uv = b_UVs;
		mesh.colors = b_colors;
		mesh.triangles = b_triIndices;
	}
	
	public void InitXArrays()
	{
		XnumQuads = new int[X_STEPS];
		Xvertices = new Vector3[X_STEPS][];
		XUVs      = new Vector2[X_STEPS][];
		Xcolors   = new Color[X_STEPS][];
		XtriIndices = new int[X_STEPS][];
		int numq;
		for(int x=0; x<X_STEPS; ++x){
			numq = (X_QUADS_MIN+x*X_QUADS_STEP);
			XnumQuads[x] = numq;
			Xvertices[x] = new Vector3[numq*4];
			XUVs[x] = new Vector2[numq*4];
			Xcolors[x] = new Color[numq*4];
			XtriIndices[x] = new int[numq*6];
			for(int i=0; i<numq; ++i){
				// Each quad uses vertices 0,1,3 and 3,1,2: two triangles sharing the edge from 1
				// to 3.
				XtriIndices[x][i*6+0] = i*4+0;
				XtriIndices[x][i*6+1] = i*4+1;
				XtriIndices[x][i*6+2] = i*4+3;
				XtriIndices[x][i*6+3] = i*4+3;
				XtriIndices[x][i*6+4] = i*4+1;
				XtriIndices[x][i*6+5] = i*4+2;
			}
		}
		MXnumQuads = X_QUADS_MIN+(X_STEPS-1)*X_QUADS_STEP;
		MXvertices = new Vector3[MXnumQuads*4];
		MXUVs      = new Vector2[MXnumQuads*4];
		MXcolors   = new Color[MXnumQuads*4];
		prevXSteps = 0;
		meshReset = true;
		b_vertices = Xvertices[0];
		b_UVs = XUVs[0];
		b_colors = Xcolors[0];
		b_triIndices = XtriIndices[0];
	}
	
	public void EndDrawing(int qI)
	{
		quadIndex = qI;
		int X_STEP = 0;
		if( quadIndex > X_QUADS_MIN ){
			// Rounds up to the next bucket: 300 quads give (300-256+63)/64 = 1, a 320-quad bucket.
			// Counts above 2752 use the last bucket.
			X_STEP = (quadIndex-X_QUADS_MIN+(X_QUADS_STEP-1))/X_QUADS_STEP;
			if( X_STEP >= X_STEPS ){
				X_STEP = X_STEPS-1;
			}
		}
		numTotalQuads = X_QUADS_MIN+X_STEP*X_QUADS_STEP;
		// Unused quads up to the bucket size get zero x and y, so quads left over from earlier
		// frames cover no area.
		ZeroOutQuads();
		
		Array.Copy(MXvertices, Xvertices[X_STEP], numTotalQuads*4);
		Array.Copy(MXUVs, XUVs[X_STEP], numTotalQuads*4);
		Array.Copy(MXcolors, Xcolors[X_STEP], numTotalQuads*4);
		
		b_vertices = Xvertices[X_STEP];
		b_UVs = XUVs[X_STEP];
		b_colors = Xcolors[X_STEP];
		b_triIndices = XtriIndices[X_STEP];
		if( prevXSteps != X_STEP ){
			meshReset = true;
		}
		else{
			meshReset = false;
		}
		prevXSteps = X_STEP;
	}
	
	public void ZeroOutQuads()
	{
		int mi;
		for(int i=quadIndex; i<numTotalQuads; ++i){
			mi = i*4;
			MXvertices[mi+0].x = 0.0f;
			MXvertices[mi+1].x = 0.0f;
			MXvertices[mi+2].x = 0.0f;
			MXvertices[mi+3].x = 0.0f;
			MXvertices[mi+0].y = 0.0f;
			MXvertices[mi+1].y = 0.0f;
			MXvertices[mi+2].y = 0.0f;
			MXvertices[mi+3].y = 0.0f;
		}
	}
	
	public void DrawFinal()
	{
		// When the bucket changes, the mesh is cleared first so its old triangle list never
		// indexes past the new vertex array. Triangles are then set again; otherwise they are left
		// as they are.
		if( meshReset ){	
			mesh.Clear();
		}
		mesh.vertices = b_vertices;
		mesh.uv = b_UVs;
		mesh.colors = b_colors;
		if( meshReset ){
			mesh.triangles = b_triIndices;
		}
	}
	
	
}
