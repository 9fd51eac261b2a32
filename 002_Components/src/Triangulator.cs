/*
 * Ear-clipping triangulation of a 2D polygon given as an ordered vertex array. Triangulate first
 * orders the indices counter-clockwise using the signed Area. It then repeatedly finds an ear with
 * Snip: a convex corner whose triangle holds no other remaining vertex. It records that ear's
 * three original indices and drops the middle vertex until two remain. The result has three
 * indices per triangle, and reversing it at the end also flips each triangle's winding.
 */
using System.Collections.Generic;

using UnityEngine;

public class Triangulator
{
    private List<Vector2> m_points = new List<Vector2>();

    public Triangulator(Vector2[] points)
    {
        m_points = new List<Vector2>(points);
    }

    public int[] Triangulate()
    {
        var indices = new List<int>();
        int count = m_points.Count;
        // Fewer than three points cannot form a triangle, so an empty array is returned.
        if (count < 3)
            return indices.ToArray();

        int[] polygon = new int[count];
        // A positive signed area means counter-clockwise order in y-up coordinates. Otherwise the
        // index list is reversed, so Snip's convexity test can always assume counter-clockwise
        // order.
        bool counterClockwise = Area() > 0f;
        for (int i = 0; i < count; i++)
        {
            polygon[i] = counterClockwise ? i : count - 1 - i;
        }

        int remaining = count;
        // The guard allows 2 × remaining tries without finding an ear. When it runs out, for
        // example on degenerate input with no valid ear, the triangles found so far are returned.
        int guard = 2 * remaining;
        int v = remaining - 1;
        while (remaining > 2)
        {
            if (guard-- <= 0)
                return indices.ToArray();

            // u, v and w are three consecutive positions in the remaining cycle, wrapping to 0.
            // Since v starts at remaining-1, the first try is (last, 0, 1).
            int u = v < remaining ? v : 0;
            v = u + 1 < remaining ? u + 1 : 0;
            int w = v + 1 < remaining ? v + 1 : 0;

            if (Snip(u, v, w, remaining, polygon))
            {
                indices.Add(polygon[u]);
                indices.Add(polygon[v]);
                indices.Add(polygon[w]);

                // Shifting the tail left removes position v from the active prefix. The guard is
                // then reset for the smaller polygon. For the square (0,0),(1,0),(1,1),(0,1), the
                // ears are 3,0,1 then 1,2,3, and the reversed output is 3,2,1,1,0,3.
                for (int target = v, source = v + 1; source < remaining; target++, source++)
                {
                    polygon[target] = polygon[source];
                }

                remaining--;
                guard = 2 * remaining;
            }
        }

        indices.Reverse();
        return indices.ToArray();
    }

    /// <summary>
    /// Shoelace formula: half the sum of the cross products of consecutive vertex pairs, wrapping
    /// from the last vertex to the first. The sign gives the orientation, and the unit square above
    /// gives +1.
    /// </summary>
    private float Area()
    {
        int count = m_points.Count;
        float area = 0f;
        for (int previous = count - 1, current = 0; current < count; previous = current++)
        {
            Vector2 from = m_points[previous];
            Vector2 to = m_points[current];
            area += from.x * to.y - to.x * from.y;
        }

        return area * 0.5f;
    }

    private bool Snip(int u, int v, int w, int n, int[] V)
    {
        Vector2 a = m_points[V[u]];
        Vector2 b = m_points[V[v]];
        Vector2 c = m_points[V[w]];
        // This is the cross product of ab and ac. A value below Epsilon means a clockwise or
        // collinear corner, which cannot be an ear.
        if (Mathf.Epsilon > (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x))
            return false;

        // Any other remaining vertex inside or on the triangle disqualifies the ear.
        for (int index = 0; index < n; index++)
        {
            if (index == u || index == v || index == w)
                continue;

            if (InsideTriangle(a, b, c, m_points[V[index]]))
                return false;
        }

        return true;
    }

    /// <summary>
    /// For a counter-clockwise triangle, P counts as inside when it lies to the left of, or on,
    /// each edge B→C, C→A and A→B. Each cross product pairs an edge with the vector from that
    /// edge's start to P.
    /// </summary>
    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float edgeAx = C.x - B.x;
        float edgeAy = C.y - B.y;
        float edgeBx = A.x - C.x;
        float edgeBy = A.y - C.y;
        float edgeCx = B.x - A.x;
        float edgeCy = B.y - A.y;

        float toPfromAx = P.x - A.x;
        float toPfromAy = P.y - A.y;
        float toPfromBx = P.x - B.x;
        float toPfromBy = P.y - B.y;
        float toPfromCx = P.x - C.x;
        float toPfromCy = P.y - C.y;

        float crossA = edgeAx * toPfromBy - edgeAy * toPfromBx;
        float crossC = edgeCx * toPfromAy - edgeCy * toPfromAx;
        float crossB = edgeBx * toPfromCy - edgeBy * toPfromCx;

        return crossA >= 0f && crossB >= 0f && crossC >= 0f;
    }
}
