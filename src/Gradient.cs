/*
 * A UI mesh effect that recolours a graphic's vertices with a two-colour gradient along the
 * vertical or horizontal axis. ModifyMesh first scans the vertex stream for the extent on the
 * chosen axis. It then rewrites each vertex's colour from its normalized position minus Offset.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{

    /// <summary>
    /// Axis the gradient runs along; with Vertical, the highest vertices get StartColor and the
    /// lowest get EndColor.
    /// </summary>
    [SerializeField]
    public Type GradientType;

    [SerializeField]
    [Range(-1.5f, 1.5f)]
    public float Offset = 0;

    [SerializeField]
    Color32 StartColor = Color.white;

    [SerializeField]
    Color32 EndColor = Color.black;

    public enum Type
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Modifies the given mesh.
    /// </summary>
    /// <param name="helper">Helper used to rebuild the vertex positions.</param>

    public override void ModifyMesh(VertexHelper helper)
    {
        // An inactive effect or an empty mesh leaves the vertices untouched and avoids indexing an
        // empty list.
        if (!IsActive() || helper.currentVertCount == 0) return;

        List<UIVertex> vertexList = new List<UIVertex>();

        helper.GetUIVertexStream(vertexList);

        int count = vertexList.Count;

        switch (GradientType)
        {
            case Type.Vertical:

                //Get Edges of character
                float topY = vertexList[0].position.y;
                float bottomY = vertexList[0].position.y;
                float current = 0;

                // After the loop, topY holds the smallest y and bottomY the largest. An else-if is
                // enough because one value cannot exceed both extremes.
                for (int i = count - 1; i >= 1; --i)
                {
                    current = vertexList[i].position.y;
                    if (current > bottomY)
                        bottomY = current;
                    else if (current < topY)
                        topY = current;
                }

                float uiHeight = 1 / (bottomY - topY);

                UIVertex vertex = new UIVertex();

                //Iterate all vertex of character and modify colors
                for (int i = 0; i < helper.currentVertCount; ++i)
                {
                    helper.PopulateUIVertex(ref vertex, i);

                    // Color32.Lerp clamps t to 0..1. Example: with y from 0 to 100 and Offset 0, a
                    // vertex at 50 gets the midpoint colour. With Offset 0.5 it gets t = 0, pure
                    // EndColor, and the top vertex only reaches halfway.
                    vertex.color = Color32.Lerp(EndColor, StartColor, ((vertex.position.y - topY) * uiHeight - Offset));

                    helper.SetUIVertex(vertex, i);
                }
                break;

            case Type.Horizontal:

                //Get Edges of character
                float leftX = vertexList[0].position.x;
                float rightX = vertexList[0].position.x;
                float current2 = 0;

                for (int i = count - 1; i >= 1; --i)
                {
                    current2 = vertexList[i].position.x;
                    if (current2 > rightX)
                        rightX = current2;
                    else if (current2 < leftX)
                        leftX = current2;
                }

                // Same scan on x: leftX ends as the minimum and rightX as the maximum, so the left
                // edge gets EndColor.
                float uiWidth = 1 / (rightX - leftX);

                UIVertex vertex2 = new UIVertex();

                //Iterate all vertex of character and modify colors
                for (int i = 0; i < helper.currentVertCount; ++i)
                {
                    helper.PopulateUIVertex(ref vertex2, i);

                    vertex2.color = Color32.Lerp(EndColor, StartColor, ((vertex2.position.x - leftX) * uiWidth - Offset));

                    helper.SetUIVertex(vertex2, i);
                }
                break;
            default: break;
        }
    }
}
