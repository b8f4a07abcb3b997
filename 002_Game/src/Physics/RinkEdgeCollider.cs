/*
 * Shapes the attached EdgeCollider2D into a closed rounded-rectangle outline, centred on the
 * object. Awake stores the collider and draws once with the inspector values. Draw can reshape the
 * outline later, but only after Awake has stored the collider.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Physics
{
    [RequireComponent(typeof(EdgeCollider2D))]
    public class RinkEdgeCollider : MonoBehaviour
    {
        public int CurveSegments = 20;
        public float Length;
        public float Width;

        private EdgeCollider2D m_EdgeCollider;

        private void Awake()
        {
            m_EdgeCollider = GetComponent<EdgeCollider2D>();
            Draw(Width, Length, CurveSegments);
        }

        public void Draw ( float width, float length, int curveSegments = 20 )
        {
            Vector2[] verts = CreateVertices(width, length, curveSegments);
            m_EdgeCollider.points = verts;
        }

        private Vector2[] CreateVertices ( float width, float length, int curveSegments )
        {
            // The corner radius scales with length: for length 60, r = 3.9.
            float r = 0.065f * length;
            var allVertices = new List<Vector2>();
            // Corners are built with y between -width and 0, and this offset lifts them by width /
            // 2, so the outline spans -width/2 to width/2.
            var offset = new Vector3(0, width / 2, 0);

            // The outline starts and ends at the top centre and runs counterclockwise through four
            // quarter-turn arcs. That gives 4 * curveSegments + 2 points, which is 82 for 20
            // segments.
            allVertices.Add(offset);
            Vector2 center = new Vector2(-length / 2 + r, -r);
            foreach ( Vector2 vertex in Arc(center, r, Mathf.PI / 2, Mathf.PI / 2, curveSegments) )
            {
                allVertices.Add(vertex + (Vector2)offset);
            }

            center = new Vector2(-length / 2 + r, -width + r);
            foreach ( Vector2 vertex in Arc(center, r, Mathf.PI, Mathf.PI / 2, curveSegments) )
            {
                allVertices.Add(vertex + (Vector2)offset);
            }

            center = new Vector2(length / 2 - r, -width + r);
            foreach ( Vector2 vertex in Arc(center, r, 3 * Mathf.PI / 2, Mathf.PI / 2, curveSegments) )
            {
                allVertices.Add(vertex + (Vector2)offset);
            }

            center = new Vector2(length / 2 - r, -r);
            foreach ( Vector2 vertex in Arc(center, r, 2 * Mathf.PI, Mathf.PI / 2, curveSegments) )
            {
                allVertices.Add(vertex + (Vector2)offset);
            }

            allVertices.Add(offset);

            return allVertices.ToArray();
        }

        private List<Vector2> Arc ( Vector2 center, float radius, float startAngle, float arcAngle, int segments )
        {
            var vertices = new List<Vector2>();

            // Dividing by segments - 1 puts the first point at startAngle and the last at
            // startAngle + arcAngle, so segments must be at least 2.
            float theta = arcAngle / (segments - 1);
            float tangentialFactor = Mathf.Tan(theta);
            float radialFactor = Mathf.Cos(theta);

            float x = radius * Mathf.Cos(startAngle);
            float y = radius * Mathf.Sin(startAngle);

            for ( int i = 0; i < segments; i++ )
            {
                vertices.Add(new Vector2(x + center.x, y + center.y));

                float tx = -y;
                float ty = x;

                // A tangent step of tan(theta) followed by scaling by cos(theta) rotates (x, y) by
                // exactly theta counterclockwise, so the radius stays fixed apart from rounding.
                x += tx * tangentialFactor;
                y += ty * tangentialFactor;

                x *= radialFactor;
                y *= radialFactor;
            }

            return vertices;
        }
    }
}
