// Stand-in for Unity's SpriteState: the sprites a Selectable would swap to per state.
namespace UnityEngine.UI
{
    [System.Serializable]
    public struct SpriteState
    {
        [SerializeField] private Sprite m_PressedSprite;

        public Sprite pressedSprite
        {
            get { return m_PressedSprite; }
        }
    }
}
