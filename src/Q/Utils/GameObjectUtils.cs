using UnityEngine;

namespace Q.Utils
{
    /// <summary>
    /// Instantiating and placing objects under a parent.
    /// </summary>
    public static class GameObjectUtils
    {
        #region Instantiate

        /// <summary>
        /// Instantiates a UI prefab under parent (null: at the root), named name.
        /// worldPositionStays keeps the prefab's world placement instead of its local one (as
        /// Transform.SetParent), active is the instance's active state (left out: the prefab's own, as
        /// for the panels that are saved hidden and shown on demand) and setAsFirstSibling puts
        /// it behind the parent's other children instead of in front of them.
        /// </summary>
        public static GameObject UIInstantiate(Object prefab, string name, GameObject parent, bool worldPositionStays = false, bool? active = null, bool setAsFirstSibling = false)
        {
            GameObject instance = Object.Instantiate(prefab) as GameObject;
            instance.name = name;

            if (parent != null)
            {
                instance.transform.SetParent(parent.transform, worldPositionStays);
            }

            if (setAsFirstSibling)
            {
                instance.transform.SetAsFirstSibling();
            }

            if (active.HasValue)
            {
                instance.SetActive(active.Value);
            }
            return instance;
        }

        /// <summary>
        /// Instantiates a prefab under parent (null: at the root), named name, keeping the prefab's
        /// local placement. UsingParentPosition puts it at the parent's position (local position
        /// zero) and UsingParentRotationZ gives it the parent's rotation (local rotation zero).
        /// </summary>
        public static GameObject Instantiate(this Object prefab, string name, GameObject parent, bool UsingParentPosition = false, bool UsingParentRotationZ = false)
        {
            GameObject instance = Object.Instantiate(prefab) as GameObject;
            instance.name = name;

            if (parent != null)
            {
                instance.transform.SetParent(parent.transform, false);
            }

            if (UsingParentPosition)
            {
                instance.transform.localPosition = Vector3.zero;
            }

            if (UsingParentRotationZ)
            {
                instance.transform.localRotation = Quaternion.identity;
            }

            return instance;
        }

        #endregion

        #region Transform

        /// <summary>
        /// Local position zero, no local rotation, local scale one.
        /// </summary>
        public static void Reset(GameObject go)
        {
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
        }

        public static void SetLocalPosition(GameObject go, Vector3 localPosition)
        {
            go.transform.localPosition = localPosition;
        }

        public static void SetGlobalPosition(GameObject go, Vector3 position)
        {
            go.transform.position = position;
        }

        #endregion

        #region Destroy

        /// <summary>
        /// Destroys the object; a null or already destroyed object is left alone.
        /// </summary>
        public static void SafeDestroySelf(this GameObject go)
        {
            if (go != null)
            {
                Object.Destroy(go);
            }
        }

        #endregion
    }
}
