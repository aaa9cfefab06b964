/*
 * A UI mesh effect that recolors a Graphic's vertices by sampling a Gradient along the vertical or
 * horizontal axis. ModifyMesh measures the mesh's extent on the chosen axis, maps each vertex
 * position to 0 at the lowest edge and 1 at the highest, subtracts Offset, and writes the sampled
 * color back into the mesh.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace ZaldaVo.Components
{
    [AddComponentMenu("UI/Effects/Gradient")]
    public class UIGradient : BaseMeshEffect
    {
        //渐变类型
        public Type GradientType = Type.Vertical;

        //渐变偏移
        [Range(-1f, 1f)]
        public float Offset = 0f;

        //渐变属性
        public Gradient gradient;

        //能产生渐变的顶点
        List<UIVertex> vertexList = new List<UIVertex>();

        public override void ModifyMesh(VertexHelper helper)
        {
            //不对未激活、没有关联的Graphic对象，和没有顶点进行修改，直接返回
            if (!IsActive() || helper.currentVertCount == 0)
            {
                return;
            }

            // The list is a reused field, so it is cleared first; vertices from an earlier mesh
            // would otherwise widen the bounds.
            vertexList.Clear();
            // The stream lists triangle corners, so shared vertices repeat, which does not change
            // the minimum and maximum.
            helper.GetUIVertexStream(vertexList);
            int count = vertexList.Count;

            switch (GradientType)
            {
                case Type.Vertical:
                    float topY = vertexList[0].position.y;
                    float bottomY = vertexList[0].position.y;
                    float y = 0;
                    // Index 0 already seeds both bounds, so the scan covers only the remaining
                    // entries.
                    for (int i = count - 1; i >= 1; i--)
                    {
                        y = vertexList[i].position.y;
                        if (y > topY) { topY = y; }
                        else if (y < bottomY) { bottomY = y; }
                    }

                    // For example bottomY -50 and topY 50 give a slope of 0.01, so a vertex at y 0
                    // samples 0.5, or 0.3 with Offset 0.2.
                    float slopeY = 1f / (topY - bottomY);
                    UIVertex vertexY = new UIVertex();

                    // Colors are written per vertex index, so every triangle sharing a vertex gets
                    // the same color.
                    for (int i = 0; i < helper.currentVertCount; i++)
                    {
                        helper.PopulateUIVertex(ref vertexY, i);
                        // Evaluate returns a float Color, which is cast to the byte-based Color32
                        // that UIVertex stores.
                        vertexY.color = (Color32)gradient.Evaluate((vertexY.position.y - bottomY) * slopeY - Offset);
                        helper.SetUIVertex(vertexY, i);
                    }
                    break;

                case Type.Horizontal:
                    float leftX = vertexList[0].position.x;
                    float rightX = vertexList[0].position.x;
                    float x = 0;
                    for (int i = count - 1; i >= 1; i--)
                    {
                        x = vertexList[i].position.x;
                        if (x > rightX) { rightX = x; }
                        else if (x < leftX) { leftX = x; }
                    }

                    float slopeX = 1f / (rightX - leftX);
                    UIVertex vertexX = new UIVertex();

                    for (int i = 0; i < helper.currentVertCount; i++)
                    {
                        helper.PopulateUIVertex(ref vertexX, i);
                        // Same mapping along x: leftX samples at 0 minus Offset and rightX at 1
                        // minus Offset.
                        vertexX.color = (Color32)gradient.Evaluate((vertexX.position.x - leftX) * slopeX - Offset);
                        helper.SetUIVertex(vertexX, i);
                    }

                    break;

                default:
                    break;
            }
        }

        //渐变类型：垂直、水平
        public enum Type
        {
            Vertical,
            Horizontal
        }
    }
}
