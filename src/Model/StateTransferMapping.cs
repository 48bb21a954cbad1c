/*
 * Holds one state transition: a source ePlacableUnitState and its target.
 */
namespace Model
{
    public class StateTransferMapping
    {
        public ePlacableUnitState from;
        public ePlacableUnitState to;
    }
}
