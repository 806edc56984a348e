/*
 * Projects a point onto the segment from a to b and gives its position as a fraction clamped to
 * 0..1. For example, a = 0, b = (2, 0, 0) and the point (1, 5, 0) give 2 / 4 = 0.5. When a equals
 * b the result is 0.
 */
using UnityEngine;

namespace RocketFootball.Utils
{
    public static class VectorUtils
    {
        public static float InverseLerp(Vector3 a, Vector3 b, Vector3 value)
        {
            var ab = b - a;
            var lengthSquared = Vector3.Dot(ab, ab);
            return lengthSquared == 0f ? 0f : Mathf.Clamp01(Vector3.Dot(value - a, ab) / lengthSquared);
        }
    }
}
