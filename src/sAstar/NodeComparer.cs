using System.Collections.Generic;

namespace sAstar
{
    /// <summary>
    /// Orders nodes by their total cost, cheapest first.
    /// </summary>
    public class NodeComparer : IComparer<Node>
    {
        public int Compare(Node a, Node b)
        {
            return a.totalCost.CompareTo(b.totalCost);
        }
    }
}
