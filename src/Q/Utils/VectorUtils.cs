using UnityEngine;

namespace Q.Utils
{
    /// <summary>
    /// Vector helpers.
    /// </summary>
    public static class VectorUtils
    {
        /// <summary>
        /// Each component made positive.
        /// </summary>
        public static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }
    }
}
