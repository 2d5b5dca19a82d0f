// Stand-in for Vectrosity: a VectorLine keeps its points (MakeCurve fills them); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
    }

    public enum Joins
    {
    }

    public class VectorLine
    {
        readonly List<Vector2> points;

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
        {
            this.points = points;
        }

        /// <summary>Replaces the points with segments + 1 points along the Bezier curve the given points control.</summary>
        public void MakeCurve(Vector2[] curvePoints, int segments)
        {
            points.Clear();
            if (curvePoints.Length == 0) return;
            for (int s = 0; s <= segments; s++)
            {
                float t = segments > 0 ? (float)s / segments : 0f;
                Vector2[] p = (Vector2[])curvePoints.Clone();
                for (int n = p.Length - 1; n > 0; n--)
                {
                    for (int i = 0; i < n; i++)
                    {
                        p[i] = p[i] + (p[i + 1] - p[i]) * t;
                    }
                }
                points.Add(p[0]);
            }
        }

        public void Draw()
        {
            // Nothing is drawn.
        }
    }
}
