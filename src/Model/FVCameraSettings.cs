/*
 * Stores, as a ScriptableObject asset, the child paths of marker transforms that bound the
 * camera's area. Init turns them into world-space data under a given root: it resolves each path
 * with Transform.Find, takes the start position, derives normalised west-to-east and
 * north-to-south directions, and builds four edge planes. Every public property stays at its
 * default (null or zero) until Init runs. The values are a snapshot of the marker positions at
 * that moment.
 */
using UnityEngine;

namespace Model
{
    [CreateAssetMenu(fileName = "FVCameraSettings", menuName = "ScriptableObjects/FVCameraSettings")]
    public class FVCameraSettings : ScriptableObject
    {
        /// <summary>
        /// Each string is a path passed to root.Find, so it may name a nested child with
        /// slash-separated names.
        /// </summary>
        [SerializeField]
        private string m_gridEdgeNorth;
        [SerializeField]
        private string m_gridEdgeSouth;
        [SerializeField]
        private string m_gridEdgeEast;
        [SerializeField]
        private string m_gridEdgeWest;
        [SerializeField]
        private string m_gridEdgeUp;
        [SerializeField]
        private string m_gridEdgeBotton;
        [SerializeField]
        private string m_startPosition;
        [SerializeField]
        private string m_gridEdgeNorthUp;
        [SerializeField]
        private string m_gridEdgeSouthUp;
        [SerializeField]
        private string m_gridEdgeEastUp;
        [SerializeField]
        private string m_gridEdgeWestUp;

        public Transform m_northTransform         { get; private set; }
        public Transform m_southTransform         { get; private set; }
        public Transform m_EastTransform          { get; private set; }
        public Transform m_westTransform          { get; private set; }
        public Transform m_northUpTransform       { get; private set; }
        public Transform m_SouthUpTransform       { get; private set; }
        public Transform m_EastUpTransform        { get; private set; }
        public Transform m_westUpTransform        { get; private set; }
        public Transform m_topTransform           { get; private set; }
        public Transform m_bottomTransform        { get; private set; }
        public Vector3   m_startPoint             { get; private set; }
    
        public Plane     m_northPlane             { get; private set; }
        public Plane     m_southPlane             { get; private set; }
        public Plane     m_eastPlane              { get; private set; }
        public Plane     m_westPlane              { get; private set; }
        public Vector3   m_westToEastDirection    { get; private set; }
        public Vector3   m_northToSouthDirection  { get; private set; }

        public void Init (Transform root)
        {
            // find transforms
            m_northTransform        = root.Find(m_gridEdgeNorth);
            m_southTransform        = root.Find(m_gridEdgeSouth);
            m_EastTransform         = root.Find(m_gridEdgeEast);
            m_westTransform         = root.Find(m_gridEdgeWest);
            m_northUpTransform      = root.Find(m_gridEdgeNorthUp);
            m_SouthUpTransform      = root.Find(m_gridEdgeSouthUp);
            m_EastUpTransform       = root.Find(m_gridEdgeEastUp);
            m_westUpTransform       = root.Find(m_gridEdgeWestUp);
            m_topTransform          = root.Find(m_gridEdgeUp);
            m_bottomTransform       = root.Find(m_gridEdgeBotton);
            // Unlike the lines above, a missing start child throws here, because .position is read
            // from the Find result.
            m_startPoint            = root.Find(m_startPosition).position;
            // The directions are computed first because the plane normals below depend on them.
            m_northToSouthDirection = (m_southTransform.position - m_northTransform.position).normalized;
            m_westToEastDirection   = (m_EastTransform.position - m_westTransform.position).normalized;

            // calculate edge planes
            m_northPlane = new Plane(Vector3.Cross(m_northUpTransform.position - m_northTransform.position, m_westToEastDirection).normalized, m_northTransform.position);
            // The negated directions on the south and west edges make their normals opposite to
            // those of north and east.
            m_southPlane = new Plane(Vector3.Cross(m_SouthUpTransform.position - m_southTransform.position, -m_westToEastDirection).normalized, m_southTransform.position);
            m_eastPlane  = new Plane(Vector3.Cross(m_EastUpTransform.position - m_EastTransform.position, m_northToSouthDirection).normalized, m_EastTransform.position);
            m_westPlane  = new Plane(Vector3.Cross(m_westUpTransform.position - m_westTransform.position, -m_northToSouthDirection).normalized, m_westTransform.position);
        }
    }

}
