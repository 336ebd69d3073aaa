/*
 * Recolors a UI graphic's mesh as a vertical gradient. ModifyMesh pulls the vertex stream,
 * ModifyVertices finds the lowest and highest y and blends each vertex from bottomColor to
 * topColor, and the mesh is then rebuilt from the edited list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

 [AddComponentMenu("UI/Effects/GradientFill")]
public class GradientFill : BaseMeshEffect
{
    [SerializeField] private Color32 topColor = Color.white;
    [SerializeField] private Color32 bottomColor = Color.black;

	public override void ModifyMesh(VertexHelper vertexHelper)
    {
        if (!IsActive()) {
            return;
        }

        List<UIVertex> vertexList = new List<UIVertex> ();
        vertexHelper.GetUIVertexStream (vertexList);
        ModifyVertices (vertexList);
        vertexHelper.Clear ();
        // GetUIVertexStream returns a flat triangle list, so the mesh is rebuilt as a triangle
        // stream.
        vertexHelper.AddUIVertexTriangleStream (vertexList);
    }

     public void ModifyVertices(List<UIVertex> vertexList) {
        if (!IsActive()) {
            return;
        }

		if (vertexList.Count == 0) {
            return;
        }

        int count	= vertexList.Count;
        // Both bounds start at the first vertex, so the scan starts at index 1.
        float bottomY = vertexList[0].position.y;
        float topY = vertexList[0].position.y;
        
        for (int i = 1; i < count; i++) { 
            float y = vertexList[i].position.y;
            if (y > topY) {
                topY = y;
            }
            else if (y < bottomY) {
                bottomY = y;
            }
        }

        float yWidth = topY - bottomY;
        for (int i = 0; i < count; ++i)
        {
            UIVertex uiVertex = vertexList[i];
            // With bottomY 0 and topY 100, a vertex at y 25 gets t = 0.25, a quarter of the way
            // from bottomColor to topColor.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / yWidth);
            vertexList[i] = uiVertex;
        }
     }
}
