namespace Model
{
    public enum ePlacableUnitState
    {
        /// <summary>
        /// DIRTY is 0, so an uninitialized state reads as DIRTY, not NONE.
        /// </summary>
        DIRTY = 0,
        CONSTRUCTING,
        IDLE,  // Idle can be use for anything, like roaming for animal, or waiting for collect etc.
        BUSY,
        READY_TO_COLLECT,
        DEAD,
        CONSTRUCTION_COMPLETE,
        NONE,
        MAX,
    }
}
