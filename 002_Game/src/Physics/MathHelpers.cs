using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.Physics
{
	public static class MathHelpers
	{
		/// <summary>
		/// Get closest intersection to startPoint along line
		/// </summary>
		public static Vector2 ClosestIntersection(float cx, float cy, float radius, Vector2 lineStart, Vector2 lineEnd)
		{
			Vector2 intersection1, intersection2;
			// Treats the points as an infinite line, so hits beyond either end count. With no hit
			// it returns Vector2.zero, which looks the same as a hit at the origin.
			int intCount = FindLineCircleIntersections(cx, cy, radius, lineStart, lineEnd, out intersection1, out intersection2);
			if (intCount == 1)
				return intersection1;
			if (intCount == 2)
			{
				double d1 = Vector2.Distance(intersection1, lineStart);
				double d2 = Vector2.Distance(intersection2, lineStart);
				return d1 < d2 ? intersection1 : intersection2;
			}
			return Vector2.zero;
		}
		/// <summary>
		/// Gets the points where the line intersects the circle
		/// </summary>
		public static int FindLineCircleIntersections(float cx, float cy, float radius,
			Vector2 point1, Vector2 point2, out Vector2 intersection1, out Vector2 intersection2)
		{
			float dx, dy, A, B, C, det, t;

			dx = point2.x - point1.x;
			dy = point2.y - point1.y;

			// Puts P = point1 + t(point2 - point1) into the circle equation, giving A t² + B t + C
			// = 0.
			A = dx * dx + dy * dy;
			B = 2 * (dx * (point1.x - cx) + dy * (point1.y - cy));
			C = (point1.x - cx) * (point1.x - cx) + (point1.y - cy) * (point1.y - cy) - radius * radius;

			det = B * B - 4 * A * C;
			// A near zero means the two points coincide and give no direction.
			if ((A <= 0.0000001) || (det < 0))
			{
				// No real solutions.
				intersection1 = new Vector2(float.NaN, float.NaN);
				intersection2 = new Vector2(float.NaN, float.NaN);
				return 0;
			}
			else if (det == 0)
			{
				// One solution.
				t = -B / (2 * A);
				intersection1 = new Vector2(point1.x + t * dx, point1.y + t * dy);
				intersection2 = new Vector2(float.NaN, float.NaN);
				return 1;
			}
			else
			{
				// Two solutions.
				t = (float)((-B + Math.Sqrt(det)) / (2 * A));
				intersection1 = new Vector2(point1.x + t * dx, point1.y + t * dy);
				t = (float)((-B - Math.Sqrt(det)) / (2 * A));
				intersection2 = new Vector2(point1.x + t * dx, point1.y + t * dy);
				return 2;
			}
		}

		public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1,
			Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
		{

			Vector3 lineVec3 = linePoint2 - linePoint1;
			// Lines are point plus direction. A planarFactor near 0 means coplanar, and a zero
			// cross means parallel. (0,0,0)+(1,0,0) against (2,-1,0)+(0,1,0) gives s = 2, which is
			// (2,0,0).
			Vector3 crossVec1and2 = Vector3.Cross(lineVec1, lineVec2);
			Vector3 crossVec3and2 = Vector3.Cross(lineVec3, lineVec2);

			float planarFactor = Vector3.Dot(lineVec3, crossVec1and2);

			//is coplanar, and not parallel
			if (Mathf.Abs(planarFactor) < 0.0001f && crossVec1and2.sqrMagnitude > 0.0001f)
			{
				float s = Vector3.Dot(crossVec3and2, crossVec1and2) / crossVec1and2.sqrMagnitude;
				intersection = linePoint1 + (lineVec1 * s);
				return true;
			}
			else
			{
				intersection = Vector3.zero;
				return false;
			}
		}

		/// <returns>
		/// 0 = on point 1
		/// 1 = on the "left" side of the line
		/// 2 = on the "right" side of the line
		/// </returns>
		public static int PointOnWhichSideOfLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
		{
			// Works by position along the line, not by side. It gives 0 between the points
			// (linePoint2 included) and 2 beyond linePoint2. It gives 1 behind linePoint1 or
			// exactly on it.
			Vector3 lineVec = linePoint2 - linePoint1;
			Vector3 pointVec = point - linePoint1;

			float dot = Vector3.Dot(pointVec, lineVec);

			//point is on side of linePoint2, compared to linePoint1
			if (dot > 0)
			{

				//point is on the line segment
				if (pointVec.magnitude <= lineVec.magnitude)
				{

					return 0;
				}

				//point is not on the line segment and it is on the side of linePoint2
				else
				{

					return 2;
				}
			}
			//Point is not on side of linePoint2, compared to linePoint1.
			//Point is not on the line segment and it is on the side of linePoint1.
			else
			{

				return 1;
			}
		}

		/// <summary>
		/// Finds where the ellipse inscribed in rect meets the line. Zero size or coincident points
		/// give an empty array. Negative sizes are flipped. segment_only keeps only t in 0..1.
		/// </summary>
		private static Vector2[] FindEllipseSegmentIntersections(Rect rect, Vector2 pt1, Vector2 pt2, bool segment_only)
		{
			if ((rect.width == 0) || (rect.height == 0) || (pt1.x == pt2.x && pt1.y == pt2.y))
				return new Vector2[] { };

			if (rect.width < 0)
			{
				rect.x = rect.xMax;
				rect.width = -rect.width;
			}
			if (rect.height < 0)
			{
				rect.y = rect.yMax;
				rect.height = -rect.height;
			}

			float cx = rect.xMin + rect.width / 2;
			float cy = rect.yMin + rect.height / 2;

			// Moves the centre to the origin so the ellipse is (x/a)² + (y/b)² = 1. cx and cy are
			// added back to the results.
			rect.x -= cx;
			rect.y -= cy;
			pt1.x -= cx;
			pt1.y -= cy;
			pt2.x -= cx;
			pt2.y -= cy;


			float a = rect.width / 2;
			float b = rect.height / 2;
			// calculate the quadratic parameters
			float A = (pt2.x - pt1.x) * (pt2.x - pt1.x) / a / a + (pt2.y - pt1.y) * (pt2.y - pt1.y) / b / b;
			float B = 2 * pt1.x * (pt2.x - pt1.x) / a / a + 2 * pt1.y * (pt2.y - pt1.y) / b / b;
			float C = pt1.x * pt1.x / a / a + pt1.y * pt1.y / b / b - 1;

			var t = new List<float>();

			// calculating the discriminant
			var discr = B * B - 4 * A * C;

			if (discr == 0)
			{
				// tangential intersection
				t.Add(-B / 2 / A);
			}
			else if (discr > 0)
			{
				// two intersections

				t.Add((float)((-B + Math.Sqrt(discr)) / 2 / A));
				t.Add((float)((-B - Math.Sqrt(discr)) / 2 / A));
			}

			var intersections = new List<Vector2>();
			foreach (float t_i in t)
			{
				if (!segment_only || t_i >= 0 && t_i <= 1)
				{
					// calculating the intersection point
					float x = pt1.x + (pt2.x - pt1.x) * t_i + cx;
					float y = pt1.y + (pt2.y - pt1.y) * t_i + cy;

					intersections.Add(new Vector2(x, y));
				}

			}
			return intersections.ToArray();
		}
			
		public static Vector2 ClosestIntersection(Rect rect, Vector2 lineStart, Vector2 lineEnd)
		{
			// Nearest to lineStart along the full line. An empty result gives Vector2.zero through
			// FirstOrDefault.
			return FindEllipseSegmentIntersections(rect, lineStart, lineEnd, false).OrderBy(x => Vector2.Distance(x, lineStart)).FirstOrDefault();
		}
	}
}
