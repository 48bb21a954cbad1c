using System;
using System.Collections.Generic;

namespace sAstar
{
    /// <summary>
    /// One grid cell of a search. g is the cost from the start of the chain (the parent's g plus
    /// this cell's localCost), h the Manhattan distance to the goal and totalCost their sum; nodes
    /// sort by totalCost. The goal and the user data are handed on to the successors.
    /// </summary>
    public class Node : IComparable<Node>
    {
        #region Data Members

        public Node parentNode;
        private Node m_goalNode;
        private object m_userData;

        public int x;
        public int y;

        public int localCost;
        public int g;
        public int h;
        public int totalCost;

        private static NodeComparer m_comparer = new NodeComparer();

        #endregion

        public Node(Node parentNode, Node goalNode, int cost, int x, int y, object userData)
        {
            this.parentNode = parentNode;
            m_goalNode = goalNode;
            m_userData = userData;
            this.x = x;
            this.y = y;
            localCost = cost;
            h = ManhattanHeuristic();
            ReInitNode(parentNode);
        }

        #region Getters

        public IntVector2 PositionInt
        {
            get
            {
                return new IntVector2(x, y);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Distance to the goal in cells, 0 without a goal.
        /// </summary>
        public int ManhattanHeuristic()
        {
            if (m_goalNode == null)
            {
                return 0;
            }
            return Math.Abs(x - m_goalNode.x) + Math.Abs(y - m_goalNode.y);
        }

        /// <summary>
        /// Hangs the node under a new parent and recomputes its costs.
        /// </summary>
        public void ReInitNode(Node newParent)
        {
            parentNode = newParent;
            g = (parentNode != null ? parentNode.g + localCost : 0);
            totalCost = g + h;
        }

        /// <summary>
        /// Same cell; false for null.
        /// </summary>
        public bool isMatch(Node other)
        {
            return other != null && other.x == x && other.y == y;
        }

        /// <summary>
        /// The four neighbouring cells as children of this node. Rejected cells are left out, and
        /// with findGoodPathOnly so is every cell that costs more than a free one.
        /// </summary>
        public List<Node> GetSuccessors(bool findGoodPathOnly)
        {
            List<Node> successors = new List<Node>();
            AddSuccessor(successors, x + 1, y, findGoodPathOnly);
            AddSuccessor(successors, x - 1, y, findGoodPathOnly);
            AddSuccessor(successors, x, y + 1, findGoodPathOnly);
            AddSuccessor(successors, x, y - 1, findGoodPathOnly);
            return successors;
        }

        private void AddSuccessor(List<Node> successors, int successorX, int successorY, bool findGoodPathOnly)
        {
            if (parentNode != null && parentNode.x == successorX && parentNode.y == successorY)
            {
                return;
            }

            bool isRejected = false;
            int weight = NodeWeightWrapper.GetInstance().GetWeightOfGridNode(successorX, successorY, m_userData, ref isRejected);
            if (isRejected || weight < 0 || weight == int.MaxValue)
            {
                return;
            }
            if (findGoodPathOnly && weight > 1)
            {
                return;
            }

            successors.Add(new Node(this, m_goalNode, weight, successorX, successorY, m_userData));
        }

        /// <summary>
        /// The chain from its first node down to this one.
        /// </summary>
        public List<Node> GetPathArrayList()
        {
            List<Node> path = new List<Node>();
            for (Node node = this; node != null; node = node.parentNode)
            {
                path.Add(node);
            }
            path.Reverse();
            return path;
        }

        public int CompareTo(Node other)
        {
            return m_comparer.Compare(this, other);
        }

        #endregion
    }
}
