/*
 * Two UI mesh effects built on Unity's BaseMeshEffect. Each ModifyMesh reads the graphic's
 * triangle vertex stream into a list, changes that list, then clears the VertexHelper and writes
 * the list back. Gradient tints vertices from bottomColor to topColor by height. NicerOutline adds
 * eight offset, recoloured copies of every vertex, so the original glyphs sit on top of an
 * outline.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Gradient")]
    public class Gradient : BaseMeshEffect
    {
        [SerializeField]
        private Color topColor = Color.white;

        [SerializeField]
        private Color bottomColor = Color.black;

        public override void ModifyMesh(VertexHelper vertexHelper)
        {
            if (!IsActive())
            {
                return;
            }

            List<UIVertex> vertexList = new List<UIVertex>();
            vertexHelper.GetUIVertexStream(vertexList);

            ModifyVertices(vertexList);

            vertexHelper.Clear();
            vertexHelper.AddUIVertexTriangleStream(vertexList);
        }

        public void ModifyVertices(List<UIVertex> vertexList)
        {
            if (!IsActive())
                return;

            int count = vertexList.Count;
            if (count == 0)
                return;

            // Starts min and max at the first vertex and scans the rest. The else-if is enough
            // because no value can be both above the max and below the min.
            float bottomY = vertexList[0].position.y;
            float topY = vertexList[0].position.y;

            for (int i = 1; i < count; i++)
            {
                float y = vertexList[i].position.y;
                if (y > topY)
                    topY = y;
                else if (y < bottomY)
                    bottomY = y;
            }

            // When every vertex shares one y, height is zero and every vertex takes bottomColor.
            float height = topY - bottomY;

            for (int i = 0; i < count; i++)
            {
                UIVertex vertex = vertexList[i];
                // Multiplies the existing colour by the blended tint. For example, with bottomY 0
                // and topY 20, a vertex at y 5 gets t 0.25, a quarter of the way to topColor.
                vertex.color = (Color)vertex.color * Color.Lerp(bottomColor, topColor, height > 0 ? (vertex.position.y - bottomY) / height : 0);
                vertexList[i] = vertex;
            }
        }
    }

    [AddComponentMenu("UI/Effects/Nicer Outline")]
    public class NicerOutline : BaseMeshEffect
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        [SerializeField]
        private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        [SerializeField]
        private bool m_UseGraphicAlpha = true;

        public Color effectColor
        {
            get { return m_EffectColor; }
            set
            {
                m_EffectColor = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set
            {
                // Clamps each axis to ±600, and returns early when the value is unchanged so the
                // mesh is not rebuilt needlessly.
                if (value.x > 600)
                    value.x = 600;
                if (value.x < -600)
                    value.x = -600;

                if (value.y > 600)
                    value.y = 600;
                if (value.y < -600)
                    value.y = -600;

                if (m_EffectDistance == value)
                    return;

                m_EffectDistance = value;

                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public bool useGraphicAlpha
        {
            get { return m_UseGraphicAlpha; }
            set
            {
                m_UseGraphicAlpha = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            UIVertex vt;

            // Grows the list to twice its current count once, since each pass appends one vertex
            // for every vertex it processes.
            var neededCapacity = verts.Count * 2;
            if (verts.Capacity < neededCapacity)
                verts.Capacity = neededCapacity;

            for (int i = start; i < end; ++i)
            {
                // Each vertex is copied unchanged to the end, and its own slot is replaced by the
                // shifted, recoloured shadow, so the untouched originals always come after the
                // shadows and draw on top.
                vt = verts[i];
                verts.Add(vt);

                Vector3 v = vt.position;
                v.x += x;
                v.y += y;
                vt.position = v;
                var newColor = color;

                // Scales the outline alpha by the vertex's own alpha using integer math; for
                // example, outline alpha 200 on a vertex with alpha 128 gives 200 × 128 / 255 =
                // 100.
                if (m_UseGraphicAlpha)
                    newColor.a = (byte)(newColor.a * verts[i].color.a / 255);

                vt.color = newColor;
                verts[i] = vt;
            }
        }

        public override void ModifyMesh(VertexHelper vertexHelper)
        {
            if (!IsActive())
            {
                return;
            }

            List<UIVertex> verts = new List<UIVertex>();
            vertexHelper.GetUIVertexStream(verts);

            ModifyVertices(verts);

            vertexHelper.Clear();
            vertexHelper.AddUIVertexTriangleStream(verts);
        }

        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive())
                return;

            Text text = GetComponent<Text>();
            float scale = 1.0f;
            // With best fit on, the offset shrinks with the font size actually used. For example,
            // size 20 used out of a maximum of 41 gives scale 0.5, turning (1,-1) into (0.5,-0.5).
            if (text && text.resizeTextForBestFit)
            {
                scale = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (text.resizeTextMaxSize - 1);
            }
            float x = effectDistance.x*scale;
            float y = effectDistance.y*scale;

            // Each pass processes only the originals that the previous pass left at the end, so N
            // vertices become 2N, then 3N, up to 9N after eight passes. Shadows are added in the
            // order diagonal, horizontal, vertical, with the originals last; a one-quad stream of
            // 6 vertices ends with 54.
            int start = 0;
            int end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, x, y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, x, -y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -x, y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -x, -y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, x, 0);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -x, 0);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, 0, y);

            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, 0, -y);
        }
    }
}
