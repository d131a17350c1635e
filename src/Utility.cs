/*
 * Shared gameplay helpers: movement and offscreen constants, coroutine waits on events or a single
 * frame, linear range mapping, and localization lookup. It also holds Yarn command names and a 2D
 * overlap test for four-cornered shapes, plus debug drawing of those shapes in world or canvas
 * space.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Corners are meant to be in order around the outline (A-B-C-D-A). The overlap test and the debug
/// drawing both walk the edges in that order.
/// </summary>
public struct Quadrilateral
{
    public Vector3 A;
    public Vector3 B;
    public Vector3 C;
    public Vector3 D;

    public Quadrilateral(Vector3 a, Vector3 b, Vector3 c, Vector3 d, bool twoDimensional = false)
    {
        A = a;
        B = b;
        C = c;
        D = d;

        // Flattening z puts all corners on one plane, which matches the overlap test: it only ever
        // reads x and y.
        if (twoDimensional)
        {
            A.z = 0;
            B.z = 0;
            C.z = 0;
            D.z = 0;
        }
    }

    public override string ToString()
    {
        return
            $"A={A.ToString()}\nB={B.ToString()}\nC={C.ToString()}\nD={D.ToString()}";
    }
}

public static class Utility
{
    public const float DefaultWalkSpeed = 1f;
    public const float RunSpeed = 2f;
    public const float OffScreenPosOffset = 4f;
    
    /// <summary>
    /// A local flag is set by a temporary listener. The routine waits until a frame after the event
    /// fires, then removes the listener.
    /// </summary>
    public static IEnumerator WaitUntilEvent(UnityEvent unityEvent)
    {
        bool trigger = false;
        Action action = () => { trigger = true; };
        unityEvent.AddListener(action.Invoke);
        yield return new WaitUntil(() => trigger);
        unityEvent.RemoveListener(action.Invoke);
    }

    /// <summary>
    /// The action runs one frame after the coroutine starts, and a null action is skipped.
    /// </summary>
    public static IEnumerator WaitAFrame(UnityAction unityAction)
    {
        yield return null;
        unityAction?.Invoke();
    }

    /// <summary>
    /// Maps x linearly from [a, b] to [c, d], without clamping. For example, MapRange(5, 0, 10,
    /// 100, 200) gives 10 * 5 + 100 = 150. An empty source range (a equals b) returns 0.
    /// </summary>
    public static float MapRange(float x, float a, float b, float c, float d)
    {
        if (b - a == 0) return 0;
        return (d - c) / (b - a) * (x - a) + c;
    }

    public static string Translate(string term)
    {
        // The term goes through I2's LocalizedString conversion. An empty result is logged as an
        // error but still returned.
        LocalizedString str = term;
        if (string.IsNullOrEmpty(str))
        {
            Debug.LogError("translation not found:" + term);
        }

        return str;
    }

    public static string GetTextClean(string text)
    {
        // Drops everything from the first '%' on; for example, "Score%2" becomes "Score". Text
        // without '%' is returned as is.
        if (text.Contains("%"))
        {
            return text.Substring(0, text.IndexOf('%'));
        }

        return text;
    }

    /// <summary>
    /// Returns the given value unchanged.
    /// </summary>
    public static float Volume(float vol)
    {
        return vol;
    }

    public static readonly string YarnSignalCommand = "signal";
    public static readonly string YarnSignalYesCommand = "signal_yes";
    public static readonly string YarnSignalNoCommand = "signal_no";

    /// <summary>
    /// Two shapes overlap if a corner of either lies inside the other, or if any of the 16 edge
    /// pairs cross. The corner test alone covers the case of one shape fully inside the other.
    /// </summary>
    public static bool QuadsIntersect(Quadrilateral quad1, Quadrilateral quad2)
    {
        return QuadsCornersIntersect(quad1, quad2) || QuadsSidesIntersect(quad1, quad2);
    }

    private static bool QuadsCornersIntersect(Quadrilateral quad1, Quadrilateral quad2)
    {
        // A point is inside when, for each edge, it sits on the same side as the next corner. A
        // point exactly on an edge gives a zero cross product and so counts as outside.
        bool PointInQuad(Quadrilateral quad, Vector2 point)
        {
            return SameHalfPlane(quad.A, quad.B, quad.C, point) &&
                   SameHalfPlane(quad.B, quad.C, quad.D, point) &&
                   SameHalfPlane(quad.C, quad.D, quad.A, point) &&
                   SameHalfPlane(quad.D, quad.A, quad.B, point);
        }

        bool SameHalfPlane(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
        {
            // Vector2 arguments widen to Vector3 with z = 0, so only the z part of the cross
            // product is nonzero. That z is the 2D cross product, whose sign tells the side.
            var cp1 = Vector3.Cross(B - A, P - A);
            var cp2 = Vector3.Cross(B - A, C - A);
            return (cp1.z < 0 && cp2.z < 0) || (cp1.z > 0 && cp2.z > 0);
        }

        // Corners of each shape are tested against the other in both directions; the Vector3
        // corners are narrowed to Vector2, dropping z.
        return PointInQuad(quad1, quad2.A) ||
               PointInQuad(quad1, quad2.B) ||
               PointInQuad(quad1, quad2.C) ||
               PointInQuad(quad1, quad2.D) ||
               PointInQuad(quad2, quad1.A) ||
               PointInQuad(quad2, quad1.B) ||
               PointInQuad(quad2, quad1.C) ||
               PointInQuad(quad2, quad1.D);
    }

    private static bool QuadsSidesIntersect(Quadrilateral quad1, Quadrilateral quad2)
    {
        bool LinesIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            // Solves for where segments p1-p2 and q1-q2 meet. num/den and t/u are fractions along
            // each segment that must lie within 0..1 for a crossing.
            Vector2 r = p2 - p1;
            Vector2 s = q1 - q2;
            Vector2 q = p1 - q1;
            float num = (s.y * q.x - s.x * q.y);
            float den = (r.y * s.x - r.x * s.y);
            float t = (r.x * q.y - r.y * q.x);
            float u = (r.y * s.x - r.x * s.y);
            bool intersect = true;
            // Parallel segments give a zero denominator and are reported as not crossing, even
            // when they overlap.
            if (den == 0 || u == 0)
            {
                intersect = false;
            }
            else
            {
                // Sign is checked before range: when the denominator is negative, the numerator
                // must lie between den and 0, which avoids a division.
                if (den > 0)
                {
                    if ((num < 0) || (num > den))
                    {
                        intersect = false;
                    }
                }
                else if ((num > 0) || (num < den))
                {
                    intersect = false;
                }

                if (u > 0)
                {
                    if ((t < 0) || (t > u))
                    {
                        intersect = false;
                    }
                }
                else if ((t > 0) || (t < u))
                {
                    intersect = false;
                }
            }

            return intersect;
        }

        // Every edge of the first shape is checked against every edge of the second, walking the
        // corners A-B-C-D-A.
        return LinesIntersect(quad1.A, quad1.B, quad2.A, quad2.B) ||
               LinesIntersect(quad1.A, quad1.B, quad2.B, quad2.C) ||
               LinesIntersect(quad1.A, quad1.B, quad2.C, quad2.D) ||
               LinesIntersect(quad1.A, quad1.B, quad2.D, quad2.A) ||

               LinesIntersect(quad1.B, quad1.C, quad2.A, quad2.B) ||
               LinesIntersect(quad1.B, quad1.C, quad2.B, quad2.C) ||
               LinesIntersect(quad1.B, quad1.C, quad2.C, quad2.D) ||
               LinesIntersect(quad1.B, quad1.C, quad2.D, quad2.A) ||

               LinesIntersect(quad1.C, quad1.D, quad2.A, quad2.B) ||
               LinesIntersect(quad1.C, quad1.D, quad2.B, quad2.C) ||
               LinesIntersect(quad1.C, quad1.D, quad2.C, quad2.D) ||
               LinesIntersect(quad1.C, quad1.D, quad2.D, quad2.A) ||

               LinesIntersect(quad1.D, quad1.A, quad2.A, quad2.B) ||
               LinesIntersect(quad1.D, quad1.A, quad2.B, quad2.C) ||
               LinesIntersect(quad1.D, quad1.A, quad2.C, quad2.D) ||
               LinesIntersect(quad1.D, quad1.A, quad2.D, quad2.A);
    }

    public static void DrawDebugQuad(Quadrilateral quad, Color color)
    {
        Debug.DrawLine(quad.A, quad.B, color);
        Debug.DrawLine(quad.B, quad.C, color);
        Debug.DrawLine(quad.C, quad.D, color);
        Debug.DrawLine(quad.D, quad.A, color);
    }

    public static void DrawDebugScreenQuad(Quadrilateral quad, Color color, Camera camera, Canvas canvas)
    {
        // Each corner is converted from canvas units to a world point just in front of the camera
        // before the edge is drawn.
        Debug.DrawLine(PixelToCameraClipPlane(camera, canvas, quad.A), PixelToCameraClipPlane(camera, canvas, quad.B),
            color);
        Debug.DrawLine(PixelToCameraClipPlane(camera, canvas, quad.B), PixelToCameraClipPlane(camera, canvas, quad.C),
            color);
        Debug.DrawLine(PixelToCameraClipPlane(camera, canvas, quad.C), PixelToCameraClipPlane(camera, canvas, quad.D),
            color);
        Debug.DrawLine(PixelToCameraClipPlane(camera, canvas, quad.D), PixelToCameraClipPlane(camera, canvas, quad.A),
            color);
    }

    private static Vector3 PixelToCameraClipPlane(Camera camera, Canvas canvas, Vector3 screenPos)
    {
        // The canvas scale factor turns canvas units into screen pixels. The z offset of 0.001
        // past the near clip plane keeps the point inside the view so the debug line is not
        // clipped.
        screenPos *= canvas.scaleFactor;
        screenPos.z = camera.nearClipPlane + 0.001f;
        return camera.ScreenToWorldPoint(screenPos);
    }
}
