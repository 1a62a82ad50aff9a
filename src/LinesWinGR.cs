/*
 * Builds a ribbon mesh that follows Points and faces the camera, and draws it every frame at this
 * object's position with a material using the default sprite shader. The mesh is rebuilt only when
 * updateLines is called, and clearPoints empties both the points and the current mesh.
 */
using UnityEngine;
using System;
using System.Collections;

public class LinesWinGR : MonoBehaviour 
{
    private Mesh lineMesh;
    private Material lineMaterial;
    /// <summary>
    /// Each entry must be a Vector3, because updateLines casts them back to that type.
    /// </summary>
    private ArrayList points;

    private float lineSize = 0.27f;
    public Shader shader;

    public Color LineColor
    {
        get{ return lineMaterial.color;}
        set{lineMaterial.color = value;}
    }

    public ArrayList Points
    {
        get { return points; }
        set { points = value; }
    }

    void Awake()
    {
        points = new ArrayList();
        shader = Shader.Find("Sprites/Default");

        lineMesh = new Mesh();
        lineMaterial = new Material(shader);
    }


    void Start()
    {

    }


    void Update()
    {
        Draw();
    }

    void Draw()
    {
		// DrawMesh only submits the mesh for the current frame, so Update has to call this every
		// frame for the line to stay visible.
		Graphics.DrawMesh (lineMesh, transform.position, transform.rotation, lineMaterial, 0);
    }

    public void clearPoints()
    {
        if (lineMesh != null)
        {
            lineMesh.Clear();
        }
        points.Clear();
        points = new ArrayList();
    }

	public void updateLines()
	{
		lineMesh.Clear();
        lineMesh = new Mesh();
		// The vertices are built from the points' values, so the rotation is reset to keep them
		// from being turned when drawn.
		transform.rotation = Quaternion.identity;
		
        ArrayList indices = new ArrayList();
        ArrayList verts = new ArrayList();
		int indexStart = 0;
		// With fewer than two points there is no direction to follow, so the fresh mesh stays
		// empty.
		if( points.Count < 2 )
			return;
		
		for (int i = 0; i < points.Count; i++)
		{
			Vector3 dirToCamera = Camera.main.transform.position - (Vector3) points[i];
			Vector3 dirToNext;
			if (i == 0) {
				dirToNext = (Vector3)points[i+1] - (Vector3) points[i];
			} else if (i == points.Count-1) {
				dirToNext =  (Vector3) points[i] - (Vector3)points[i-1];
			} else {
				// End points use a one-sided difference, while inner points use the span between
				// their two neighbours, which smooths the bends.
				dirToNext = (Vector3)points[i+1] - (Vector3) points[i-1];
			}
			dirToNext.Normalize();
			dirToCamera.Normalize();
			// The cross product is perpendicular to both the path and the view, so the two
			// vertices lie 0.27 on each side of the point, making the ribbon 0.54 wide.
			Vector3 pt1 = (Vector3)points[i] + lineSize * Vector3.Cross(dirToNext, dirToCamera);
			Vector3 pt2 = (Vector3)points[i] - lineSize * Vector3.Cross(dirToNext, dirToCamera);
			// Each segment adds two triangles across its four vertices. For example, 3 points give
			// 6 vertices and 12 indices.
			if (i<points.Count-1) {
                indices.Add(indexStart + 0);
                indices.Add(indexStart + 1);
                indices.Add(indexStart + 2);
                indices.Add(indexStart + 1);
                indices.Add(indexStart + 3);
                indices.Add(indexStart + 2);
				indexStart += 2;
			}
			
            verts.Add(pt1);
            verts.Add(pt2);
		}

        lineMesh.vertices = (Vector3[])verts.ToArray(typeof(Vector3));
        lineMesh.triangles = (int[])indices.ToArray(typeof(int));
		
    	lineMesh.RecalculateBounds();
	}
}
