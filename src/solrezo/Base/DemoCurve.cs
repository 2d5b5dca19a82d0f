/*
 * Draws one Vectrosity curve through the screen positions of the given RectTransforms. The line is
 * built, filled and drawn once in Start, so later moves of those transforms are not followed.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

namespace Solrezo.Base
{
    public class DemoCurve : MonoBehaviour
    {

        public RectTransform[] _rectPoints;
        public int segments = 25;
        public LineType _lineType;
        public Joins _joinsType;
        public Texture lineTex;
        public Camera cam;

        void Start()
        {
            // This sets capacity only, segments × 5 (125 for the default 25); the list starts
            // empty and MakeCurve fills it.
            List<Vector2> linePoints= new List<Vector2>(segments * 5);
            var curveLines = new VectorLine("Curve", linePoints, lineTex, 2.0f,_lineType,_joinsType);
            
            List<Vector2> points = new List<Vector2>();
            foreach (var p in _rectPoints)
            {
                // Each world position becomes a screen pixel position through cam, matching the
                // Vector2 line.
                points.Add(cam.WorldToScreenPoint(p.position));
            }
            curveLines.MakeCurve(points.ToArray(), segments);
            curveLines.Draw();
        }

        void Update()
        {

        }

        void DrawLine()
        {
        }
    }
}
