/*
 * Two stateless helpers: one turns the game's BaseColor values into Unity colours, the other
 * compares direction vectors while ignoring their signs.
 */
using UnityEngine;

namespace ColorTwist
{
    public static class Utils
    {
        /// <summary>
        /// Blank shows as white.
        /// </summary>
        public static Color ParseColor(BaseColor i_Color)
        {
            switch (i_Color)
            {
                case BaseColor.Red:
                    return new Color(1f, 0f, 0f);
                case BaseColor.Green:
                    return new Color(0f, 1f, 0f);
                case BaseColor.Blue:
                    return new Color(0f, 0f, 1f);
                case BaseColor.Yellow:
                    // Yellow is not pure (1, 1, 0); these components are the ones Unity's
                    // Color.yellow uses.
                    return new Color(1f, 0.92f, 0.016f);
                // Any value not listed, including a BaseColor member added later, falls here and
                // also shows white.
                default:
                    return new Color(1f, 1f, 1f);
            }
        }

        /// <summary>
        /// Compares the vectors component by component, ignoring signs: (0, -1, 0) equals (0, 1, 0).
        /// </summary>
        public static bool AbsEqual(Vector3 i_A, Vector3 i_B)
        {
            // Each axis is compared after Abs, so (-1, 0, 0) equals (1, 0, 0), but (1, 0, 0) does
            // not equal (0, 1, 0).
            return Mathf.Approximately(Mathf.Abs(i_A.x), Mathf.Abs(i_B.x)) &&
                   Mathf.Approximately(Mathf.Abs(i_A.y), Mathf.Abs(i_B.y)) &&
                   Mathf.Approximately(Mathf.Abs(i_A.z), Mathf.Abs(i_B.z));
        }
    }
}
