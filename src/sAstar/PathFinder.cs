/*
 * Grid path search that tries several strategies in turn and returns a list of Node objects.
 * FindingPath is the entry point. For nearby targets it first runs FindSmartPath, a short A*
 * toward a cell about five Manhattan steps along the way, or toward the target itself when that is
 * closer. Depending on eAlgorithmType, it then falls back to a bidirectional A* (FindPath), a
 * sampled straight line that skips cells weighted -1 (FindStraightPathWithObstacle), and finally a
 * plain sampled line. Every search reads cell weights through NodeWeightWrapper.GetInstance() with
 * the caller's user data, and keeps its candidates in SortedCostNodeList, a List ordered on insert
 * and popped from the front. Init installs the weight delegate once, and DrawPathFromList draws a
 * result in the scene for debugging.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace sAstar
{
    /// <summary>
    /// MonoBehaviour hosting the searches; it keeps no per-search state, as each call builds its
    /// own nodes and lists.
    /// </summary>
    public class PathFinder : MonoBehaviour
    {
        const float targetRange = 25;
        /// <summary>
        /// Manhattan distance from the start at which FindSmartPath places its intermediate goal;
        /// being a float, it makes indexToFind / indexDist divide in floating point.
        /// </summary>
        const float indexToFind = 5;
        /// <summary>
        /// FindingPath tries FindSmartPath only when start and end are at most this far apart,
        /// measured as |dx| + |dy|.
        /// </summary>
        const float smartPathAlgorithMaxRange = 7;
        /// <summary>
        /// Set once by Init; the search methods themselves reach the wrapper through
        /// NodeWeightWrapper.GetInstance().
        /// </summary>
        private NodeWeightWrapper nodeWeightWrapper = null;
        /// <summary>
        /// Records which side of a search reached its goal, which decides how FindPath assembles
        /// node chains into a path.
        /// </summary>
        public enum PathFoundedFrom { PathFoundedFromSource, PathFoundedFromTarget, PathFoundedBoth, PathNotFound }
        /// <summary>
        /// Chooses the fallback order in FindingPath: STRONG_FIND tries A* before the
        /// obstacle-skipping line, and FIND_STRAIGHT_PATH tries the line first.
        /// </summary>
        public enum eAlgorithmType { STRONG_FIND, FIND_STRAIGHT_PATH }
        public PathFinder()
        {
            
        }

        public void Awake()
        {
        }

        /// <summary>
        /// The assertion expects the wrapper not to exist yet, so a second Init call trips it.
        /// </summary>
        public void Init(NodeWeightWrapper.GetNodeWeightDelegate weightGetDelegate)
        {
            QDebug.Assert(nodeWeightWrapper == null, string.Empty);
            nodeWeightWrapper = new NodeWeightWrapper(weightGetDelegate);
        }

        /// <summary>
        /// Uses FindStraightLinePath with multiple nodes and breakWithObstacle, so the result stops
        /// before the first sampled cell whose weight is above 1 or that is flagged via isChecked.
        /// </summary>
        public List<Node> FindingPathStraightLineTillObstacle(int startGridIndexX, int startGridIndexY, int endGridIndexX, int endGridIndexY, object userDataForWeightFinding)
        {
            IntVector2 startIndex = new IntVector2(startGridIndexX, startGridIndexY);
            IntVector2 endIndex = new IntVector2(endGridIndexX, endGridIndexY);
            List<Node> pathList = new List<Node>();
            pathList = FindStraightLinePath(startIndex, endIndex, true, true, userDataForWeightFinding);
            return pathList;

        }
        /// <summary>
        /// Never returns null: each null-returning search is coalesced to an empty list, and an
        /// empty list means every attempt failed. Order for STRONG_FIND: smart path (if close),
        /// FindPath, then, unless findGoodPathOnly, FindStraightPathWithObstacle and
        /// FindStraightLinePath. Order for FIND_STRAIGHT_PATH: smart path,
        /// FindStraightPathWithObstacle (unless findGoodPathOnly), FindPath, then
        /// FindStraightLinePath (unless findGoodPathOnly).
        /// </summary>
        public List<Node> FindingPath(int startGridIndexX, int startGridIndexY, int endGridIndexX, int endGridIndexY, eAlgorithmType type, bool findGoodPathOnly, object userDataForWeightFinding)
        {
            IntVector2 startIndex = new IntVector2(startGridIndexX, startGridIndexY);
            IntVector2 endIndex = new IntVector2(endGridIndexX, endGridIndexY);
            List<Node> pathList = new List<Node>();

            // The list was just created empty, so this block always runs.
            if (pathList.Count <= 0)
            {
                int xDist = startIndex.x - endIndex.x;
                int yDist = startIndex.y - endIndex.y;
                // Example: start (3,4) and end (6,1) give 3 + 3 = 6, within the limit of 7, so the
                // smart path is tried.
                int indexDist = System.Math.Abs(xDist) + System.Math.Abs(yDist);

                // find smart path
                if (indexDist <= smartPathAlgorithMaxRange)
                {
                    // FindSmartPath returns null when findGoodPathOnly rejects the end cell, and
                    // the Count checks below need a list.
                    pathList = FindSmartPath(startIndex, endIndex, findGoodPathOnly, userDataForWeightFinding) ?? new List<Node>();
                }
            }

            // Each later step runs only while nothing has been found, so the first non-empty
            // result wins.
            if (pathList.Count <= 0)
            {
                if (type == eAlgorithmType.FIND_STRAIGHT_PATH)
                {
                    if (!findGoodPathOnly && pathList.Count <= 0)
                    {
                        // find straight path
                        pathList = FindStraightPathWithObstacle(startIndex, endIndex, userDataForWeightFinding);
                    }
                }
                else if (type == eAlgorithmType.STRONG_FIND)// strong find
                {
                    if (pathList.Count <= 0)
                    {
                        // find astar path
                        pathList = FindPath(startIndex, endIndex, findGoodPathOnly, true, userDataForWeightFinding) ?? new List<Node>();
                    }
                }


                // For FIND_STRAIGHT_PATH this runs A* after the straight attempt; for STRONG_FIND,
                // A* was already tried above.
                if (type != eAlgorithmType.STRONG_FIND)
                {
                    if (pathList.Count <= 0)
                    {
                        pathList = FindPath(startIndex, endIndex, findGoodPathOnly, true, userDataForWeightFinding) ?? new List<Node>();
                    }
                }

                // For STRONG_FIND the obstacle-skipping line comes after A*.
                if (type != eAlgorithmType.FIND_STRAIGHT_PATH)
                {
                    if ((!findGoodPathOnly) && pathList.Count <= 0)
                    {
                        // find straight path
                        pathList = FindStraightPathWithObstacle(startIndex, endIndex, userDataForWeightFinding);
                    }
                }

                // Last resort: a sampled line with no obstacle stop, so it runs through blocked
                // cells; it is skipped when only good paths are wanted.
                if (pathList.Count <= 0 && !findGoodPathOnly)
                {
                    pathList = FindStraightLinePath(startIndex, endIndex, true, false, userDataForWeightFinding);
                }
            }

            return pathList;
        }


        /// <summary>
        /// Samples the segment from start to end at evenly spaced points, truncates each point to a
        /// cell, and appends nodes for the cells it keeps. The number of points is
        /// startNode.ManhattanHeuristic() toward endNode. The start cell itself is never added.
        /// Cells weighted -1 are skipped, and a weight of int.MaxValue aborts with an empty list.
        /// </summary>
        public List<Node> FindStraightPathWithObstacle(IntVector2 startIndex, IntVector2 endIndex, object userdataForWeightFinding = null)
        {
            Node endNode = new Node(null, null, 1, endIndex.x, endIndex.y, userdataForWeightFinding);
            Node startNode = new Node(null, endNode, 1, startIndex.x, startIndex.y, userdataForWeightFinding);
            
            // Number of samples; a value of 0 leaves the loop unrun and returns an empty list.
            int distance = startNode.ManhattanHeuristic();
            float distanceFloat = distance;
            List<Node> pathList = new List<Node>();
            Node currentNode = startNode;
            Node targetNode = endNode;
            bool isChecked = false;

            for (float i = 1; i <= distanceFloat; i++)
            {
                // i is a float, so t is a fraction: with distance 4, t takes 0.25, 0.5, 0.75 and
                // 1, and the last sample lands exactly on the end cell.
                float t = i / (distance);

                float x = ((1 - t) * startNode.x + t * endNode.x);
                float y = ((1 - t) * startNode.y + t * endNode.y);
                // The cast truncates, so several samples can fall on one cell: start (0,0), end
                // (2,2) and distance 4 give (0,0), (1,1), (1,1), (2,2).
                IntVector2 pathIndex = new IntVector2((int)x, (int)y);

                // A weight of -1 leaves the cell out of the path, and the walk goes on to the next
                // sample.
                if (NodeWeightWrapper.GetInstance().GetWeightOfGridNode(pathIndex.x, pathIndex.y, userdataForWeightFinding, ref isChecked) == -1)
                {
                    continue;
                }

                int nodeWeight = NodeWeightWrapper.GetInstance().GetWeightOfGridNode(pathIndex.x, pathIndex.y, userdataForWeightFinding, ref isChecked);

                Node newNode = new Node(currentNode, targetNode, nodeWeight, pathIndex.x, pathIndex.y, userdataForWeightFinding);

                if (nodeWeight > 0)
                {
                    // Only exactly int.MaxValue passes this test; such a cell ends the search with
                    // an empty list rather than a partial one.
                    bool isMaxWeight = nodeWeight >= int.MaxValue;
                    if (isMaxWeight)
                    {
                        return new List<Node>();
                    }

                    newNode.parentNode = currentNode;

                    // When the summed distance from current to new equals that from current's
                    // parent to current, current is removed from the list and new is linked
                    // directly to that parent.
                    if (currentNode.parentNode != null)
                    {
                        if (newNode.PositionInt.GetSummedDistanceFrom(currentNode.PositionInt) == currentNode.PositionInt.GetSummedDistanceFrom(currentNode.parentNode.PositionInt))
                        {
                            newNode.parentNode = currentNode.parentNode;
                            pathList.Remove(currentNode);
                        }
                    }

                    pathList.Add(newNode);
                    currentNode = newNode;
                }
                else if (!newNode.isMatch(currentNode.parentNode))
                {
                    if (!newNode.isMatch(currentNode))
                    {
                        newNode.parentNode = currentNode;

                        if (currentNode.parentNode != null)
                        {
                            if (newNode.PositionInt.GetSummedDistanceFrom(currentNode.PositionInt) == currentNode.PositionInt.GetSummedDistanceFrom(currentNode.parentNode.PositionInt))
                            {
                                newNode.parentNode = currentNode.parentNode;
                                pathList.Remove(currentNode);
                            }
                        }

                        pathList.Add(newNode);
                        currentNode = newNode;
                    }
                }
            }

            return pathList;
        }

        //
        // Summary:
        //     하나의 포지션에서 다른 포지션을 향해서 경로를 찾는 함수.
        public List<Node> FindPath(IntVector2 startIndex, IntVector2 endIndex, bool findGoodPathOnly, bool isCheckMainTarget = true, object userdataForWeightFinding = null)
        {
            // Under findGoodPathOnly, an end cell weighted above 1 or flagged by isChecked makes
            // the method return null at once; every other failure returns an empty list.
            if (findGoodPathOnly)
            {
                bool isChecked = false;
                int weightOfEndGridNode = NodeWeightWrapper.GetInstance().GetWeightOfGridNode(endIndex.x, endIndex.y, userdataForWeightFinding, ref isChecked);
                if (weightOfEndGridNode > 1 || isChecked)
                {
                    return null;
                }
            }

            int maxIteration;
            PathFoundedFrom foundFrom = PathFoundedFrom.PathNotFound;
            // isCheckMainTarget selects a bidirectional search capped at 700 iterations; without
            // it only the forward side expands, and the cap is 100.
            if (isCheckMainTarget)
            {
                maxIteration = 700;
            }
            else
            {
                maxIteration = 100;
            }

            List<Node> path = new List<Node>();

            Node end = new Node(null, null, 1, endIndex.x, endIndex.y, userdataForWeightFinding);
            Node start = new Node(null, null, 1, startIndex.x, startIndex.y, userdataForWeightFinding);

            // Each seed is built with the opposite endpoint as its target node, so each side of
            // the search aims at the other end.
            Node startToEndNode = new Node(null, end, 1, startIndex.x, startIndex.y, userdataForWeightFinding);
            Node endToStartNode = new Node(null, start, 1, endIndex.x, endIndex.y, userdataForWeightFinding);

            SortedCostNodeList openList = new SortedCostNodeList();
            SortedCostNodeList reverseOpenList = new SortedCostNodeList();

            SortedCostNodeList closeList = new SortedCostNodeList();
            SortedCostNodeList reverseClosedList = new SortedCostNodeList();

            openList.push(startToEndNode);
            reverseOpenList.push(endToStartNode);

            // One iteration expands one forward node and, when isCheckMainTarget is true, one
            // reverse node. The loop stops when either open list empties or the cap is reached,
            // which leaves foundFrom at PathNotFound.
            for (int i = 0; (openList.Count > 0 && reverseOpenList.Count > 0) && i < maxIteration; i++)
            {
                // get the square with the lowest F score
                Node currentNode = openList.pop();
                closeList.push(currentNode);


                // A forward node on the end cell finishes the search from the source side.
                if (currentNode.isMatch(end))
                {
                    foundFrom = PathFoundedFrom.PathFoundedFromSource;
                    end = currentNode;
                    end.parentNode = currentNode.parentNode;
                    break;
                }

                // Meeting test: a forward node whose cell already sits in the reverse open list
                // joins the two searches, and the two half chains are kept in end and start.
                int indexInReverseOpen = reverseOpenList.IndexOf(currentNode);
                if (indexInReverseOpen != -1 && (!(currentNode.isMatch(end))))
                {
                    foundFrom = PathFoundedFrom.PathFoundedBoth;
                    end = currentNode;
                    end.parentNode = currentNode.parentNode;
                    Node currentReversedNode = reverseOpenList.NodeAt(indexInReverseOpen);
                    start = currentReversedNode;
                    start.parentNode = currentReversedNode.parentNode;
                    break;
                }

                List<Node> neighborNodes = currentNode.GetSuccessors(findGoodPathOnly);

                foreach (Node neighbor in neighborNodes)
                {
                    // The candidate cost is the current node's g plus the neighbor's localCost and
                    // h; it is compared against the stored totalCost of any earlier node for the
                    // same cell.
                    int currentPassCost = currentNode.g + neighbor.localCost;
                    int totalCost = currentPassCost + neighbor.h;

                    int neighborIdx = closeList.IndexOf(neighbor);
                    // A closed cell is taken up again only when the new cost is strictly lower; an
                    // equal cost is skipped.
                    if (neighborIdx != -1)
                    {
                        Node oldNeighbor = closeList.NodeAt(neighborIdx);
                        if (totalCost >= oldNeighbor.totalCost)
                            continue;   // ignore
                    }

                    // IndexOf matches cells by a linear isMatch scan, so each expansion costs time
                    // proportional to the list sizes.
                    int indexInOpen = openList.IndexOf(neighbor);
                    if (indexInOpen == -1)
                    {
                        openList.push(neighbor);
                    }
                    else
                    {
                        Node oldNeighbor = openList.NodeAt(indexInOpen);
                        if (totalCost < oldNeighbor.totalCost)
                        {
                            neighbor.ReInitNode(currentNode);
                        }
                    }
                }


                // Without isCheckMainTarget the reverse open list holds only its seed on the end
                // cell, so the meeting test above cannot fire; the end-cell match is checked
                // first.
                if (isCheckMainTarget)
                {
                    Node currentReverseNode = reverseOpenList.pop();
                    reverseClosedList.push(currentReverseNode);

                    // The reverse side has reached the start cell, so the path comes from the
                    // reverse chain alone.
                    if (currentReverseNode.isMatch(start))
                    {
                        foundFrom = PathFoundedFrom.PathFoundedFromTarget;
                        start = currentReverseNode;
                        start.parentNode = currentReverseNode.parentNode;
                        break;
                    }

                    int indexInForwardOpen = openList.IndexOf(currentReverseNode);
                    if (indexInForwardOpen != -1 && (!(currentReverseNode.isMatch(start))))
                    {
                        foundFrom = PathFoundedFrom.PathFoundedBoth;
                        start = currentReverseNode;
                        start.parentNode = currentReverseNode.parentNode;
                        Node currentReversedNode = openList.NodeAt(indexInForwardOpen);
                        end = currentReversedNode;
                        end.parentNode = currentReversedNode.parentNode;
                        break;
                    }

                    List<Node> neighborNodesReverse = currentReverseNode.GetSuccessors(findGoodPathOnly);
                    foreach (Node neighbor in neighborNodesReverse)
                    {
                        int currentPassCost = currentReverseNode.g + neighbor.localCost;
                        int totalCost = currentPassCost + neighbor.h;

                        // Together, the two checks below skip any cost greater than or equal to
                        // the closed entry's, the same rule as on the forward side.
                        int neighborIdx = reverseClosedList.IndexOf(neighbor);
                        if (neighborIdx != -1)
                        {
                            Node oldNeighbor = reverseClosedList.NodeAt(neighborIdx);

                            if (totalCost > oldNeighbor.totalCost)
                                continue;   // ignore

                            if (totalCost == oldNeighbor.totalCost)
                                continue;
                        }

                        int indexInOpen = reverseOpenList.IndexOf(neighbor);
                        if (indexInOpen == -1)
                        {
                            reverseOpenList.push(neighbor);
                        }
                        else
                        {
                            Node oldNeighbor = reverseOpenList.NodeAt(indexInOpen);
                            if (totalCost < oldNeighbor.totalCost)
                            {
                                neighbor.ReInitNode(currentReverseNode);
                            }
                        }
                    }
                }
            }

            // For PathFoundedBoth, the forward chain from end is followed by the chain from start,
            // reversed before it is appended. Other outcomes use one chain, and PathNotFound
            // returns the empty list made above.
            if (foundFrom == PathFoundedFrom.PathFoundedBoth)
            {
                path = end.GetPathArrayList();
                List<Node> reversePath = start.GetPathArrayList();
                reversePath.Reverse();
                path.AddRange(reversePath);
            }
            else if (foundFrom == PathFoundedFrom.PathFoundedFromSource)
            {
                path = end.GetPathArrayList();
            }
            else if (foundFrom == PathFoundedFrom.PathFoundedFromTarget)
            {
                // Reversed because the reverse search grew this chain outward from the end cell.
                path = start.GetPathArrayList();
                path.Reverse();
            }

            return path;
        }

        /// <summary>
        /// Builds a two-node path, start then end, with end's parent set to start; no cell weights
        /// are consulted.
        /// </summary>
        public List<Node> FindStraightPathToBivouc(IntVector2 startIndex, IntVector2 endIndex, object userdataForWeightFinding = null)
        {
            Node endNode = new Node(null, null, 1, endIndex.x, endIndex.y, userdataForWeightFinding);
            Node startNode = new Node(null, endNode, 1, startIndex.x, startIndex.y, userdataForWeightFinding);
            endNode.parentNode = startNode;

            List<Node> pathList = new List<Node>();
            pathList.Add(startNode);
            pathList.Add(endNode);
            return pathList;
        }

        /// <summary>
        /// With multipleNodes false, this returns the same two-node list as
        /// FindStraightPathToBivouc. With multipleNodes true, it samples the segment like
        /// FindStraightPathWithObstacle but keeps every weight, adding a node whenever the sampled
        /// cell differs from the current node and its parent.
        /// </summary>
        public List<Node> FindStraightLinePath(IntVector2 startIndex, IntVector2 endIndex, bool multipleNodes = false, bool breakWithObstacle = false, object userdataForWeightFinding = null)
        {
            bool isChecked = false;
            if (multipleNodes)
            {
                Node endNode = new Node(null, null, 1, endIndex.x, endIndex.y, userdataForWeightFinding);
                Node startNode = new Node(null, endNode, 1, startIndex.x, startIndex.y, userdataForWeightFinding);

                int distance = startNode.ManhattanHeuristic();
                float distanceFloat = distance;
                List<Node> pathList = new List<Node>();
                Node currentNode = startNode;
                Node targetNode = endNode;

                for (float i = 1; i <= distanceFloat; i++)
                {
                    float t = i / (distance);

                    float x = ((1 - t) * startNode.x + t * endNode.x);
                    float y = ((1 - t) * startNode.y + t * endNode.y);
                    IntVector2 pathIndex = new IntVector2((int)x, (int)y);

                    int nodeWeight = NodeWeightWrapper.GetInstance().GetWeightOfGridNode(pathIndex.x, pathIndex.y, userdataForWeightFinding, ref isChecked);
                    // breakWithObstacle returns the nodes gathered so far at the first cell
                    // weighted above 1 or flagged via isChecked; isChecked is passed by ref and
                    // declared once for the whole walk.
                    if (breakWithObstacle)
                    {
                        if (nodeWeight > 1 || isChecked)
                        {
                            return pathList;
                        }
                    }
                    Node newNode = new Node(currentNode, targetNode, nodeWeight, pathIndex.x, pathIndex.y, userdataForWeightFinding);

                    // Example: start (0,0), end (2,2), 4 samples. The first sample (0,0) matches
                    // the start node, and the second (1,1) matches the current node, so the list
                    // is (1,1), (2,2).
                    if (!newNode.isMatch(currentNode.parentNode) && !newNode.isMatch(currentNode))
                    {
                        newNode.parentNode = currentNode;
                        pathList.Add(newNode);
                        currentNode = newNode;
                    }
                }

                return pathList;
            }
            else
            {
                Node endNode = new Node(null, null, 1, endIndex.x, endIndex.y, userdataForWeightFinding);
                Node startNode = new Node(null, endNode, 1, startIndex.x, startIndex.y, userdataForWeightFinding);
                endNode.parentNode = startNode;

                List<Node> pathList = new List<Node>();
                pathList.Add(startNode);
                pathList.Add(endNode);
                return pathList;
            }
        }

        /// <summary>
        /// Single-direction A* from start to end, capped at 5000 iterations. It returns the chain
        /// from endNode once the end cell is popped, otherwise an empty list.
        /// </summary>
        public List<Node> FindPathAroundTheTarget(IntVector2 startIndex, IntVector2 endIndex, bool findGoodPathOnly, object userdataForWeightFinding = null)
        {
            int maxIteration = 5000;
            List<Node> returnValue = new List<Node>();

            Node endNode = new Node(null, null, 1, endIndex.x, endIndex.y, userdataForWeightFinding);
            Node startNode = new Node(null, endNode, 1, startIndex.x, startIndex.y, userdataForWeightFinding);

            SortedCostNodeList openList = new SortedCostNodeList();
            SortedCostNodeList closeList = new SortedCostNodeList();

            openList.push(startNode);
            int i = 0;
            bool isSolved = false;
            for (; openList.Count > 0 && i < maxIteration; i++)
            {
                // get the square with the lowest F score
                Node currentNode = openList.pop();
                closeList.push(currentNode);

                // Check if we've arrived at our destination
                if (currentNode.isMatch(endNode))
                {
                    // The path is read from endNode, so endNode takes the parent of the popped
                    // node that matched its cell.
                    endNode.parentNode = currentNode.parentNode;
                    isSolved = true;
                    break;
                }

                List<Node> neighborNodes = currentNode.GetSuccessors(findGoodPathOnly);
                foreach (Node neighbor in neighborNodes)
                {
                    int currentPassCost = currentNode.g + neighbor.localCost;
                    int totalCost = currentPassCost + neighbor.h;

                    int neighborIdx = closeList.IndexOf(neighbor);
                    if (neighborIdx != -1)
                    {
                        Node oldNeighbor = closeList.NodeAt(neighborIdx);
                        if (totalCost >= oldNeighbor.totalCost)
                            continue;   // ignore
                    }

                    int indexInOpen = openList.IndexOf(neighbor);
                    if (indexInOpen == -1)
                    {
                        openList.push(neighbor);
                    }
                    else
                    {
                        Node oldNeighbor = openList.NodeAt(indexInOpen);
                        if (totalCost < oldNeighbor.totalCost)
                        {
                            neighbor.ReInitNode(currentNode);
                        }
                    }
                }
            }

            if (isSolved)
            {
                returnValue = endNode.GetPathArrayList();
            }

            return returnValue;
        }

        /// <summary>
        /// Short one-sided A*, at most 20 expansions, toward an intermediate cell on the segment to
        /// the target. It returns null only when findGoodPathOnly rejects the real end cell.
        /// </summary>
        public List<Node> FindSmartPath(IntVector2 startIndex, IntVector2 endIndex, bool findGoodPathOnly, object userdataForWeightFinding = null)
        {
            if (findGoodPathOnly)
            {
                bool isChecked = false;
                int weightOfEndGridNode = NodeWeightWrapper.GetInstance().GetWeightOfGridNode(endIndex.x, endIndex.y, userdataForWeightFinding, ref isChecked);
                if (weightOfEndGridNode > 1 || isChecked)
                {
                    return null;
                }
            }

            
            PathFoundedFrom foundFrom = PathFoundedFrom.PathNotFound;
            int maxIteration = 20;
            List<Node> path = new List<Node>();

            Node end = new Node(null, null, 1, endIndex.x, endIndex.y, userdataForWeightFinding);
            Node start = new Node(null, end, 1, startIndex.x, startIndex.y, userdataForWeightFinding);

            int xDist = startIndex.x - endIndex.x;
            int yDist = startIndex.y - endIndex.y;
            int indexDist = System.Math.Abs(xDist) + System.Math.Abs(yDist);
            // Example: start (0,0) and end (4,6) give indexDist 10 and ratio 0.5, so the goal cell
            // is (2,3). A distance of 5 or less clamps ratio to 1 and aims at the end itself. At
            // distance 0, float division yields infinity, which also clamps to 1.
            float ratio = indexToFind / indexDist;
            ratio = ratio > 1? 1 : ratio;
            float x = ((1 - ratio) * startIndex.x + ratio * endIndex.x);
            float y = ((1 - ratio) * startIndex.y + ratio * endIndex.y);
            IntVector2 centerIndex = new IntVector2((int)x, (int)y);

            // These replace the nodes built above, so the search goal is the intermediate cell.
            end = new Node(null, null, 1, centerIndex.x, centerIndex.y, userdataForWeightFinding);
            start = new Node(null, end, 1, startIndex.x, startIndex.y, userdataForWeightFinding);

            SortedCostNodeList openList = new SortedCostNodeList();
            SortedCostNodeList closeList = new SortedCostNodeList();

            openList.push(start);

            for (int i = 0; openList.Count > 0 && i < maxIteration; i++)
            {
                {
                    // get the square with the lowest F score
                    Node currentNode = openList.pop();
                    closeList.push(currentNode);

                    // Check if we've arrived at our destination
                    if (currentNode.isMatch(end))
                    {
                        foundFrom = PathFoundedFrom.PathFoundedFromSource;
                        end = currentNode;
                        end.parentNode = currentNode.parentNode;
                        break;
                    }

                    List<Node> neighborNodes = currentNode.GetSuccessors(findGoodPathOnly);
                    foreach (Node neighbor in neighborNodes)
                    {
                        int currentPassCost = currentNode.g + neighbor.localCost;
                        int totalCost = currentPassCost + neighbor.h;

                        // The two checks skip closed cells unless the new cost is strictly lower.
                        int neighborIdx = closeList.IndexOf(neighbor);
                        if (neighborIdx != -1)
                        {
                            Node oldNeighbor = closeList.NodeAt(neighborIdx);
                            if (totalCost > oldNeighbor.totalCost)
                                continue;   // ignore

                            if (totalCost == oldNeighbor.totalCost)
                                continue;
                        }

                        int indexInOpen = openList.IndexOf(neighbor);
                        if (indexInOpen == -1)
                        {
                            openList.push(neighbor);
                        }
                        else
                        {
                            Node oldNeighbor = openList.NodeAt(indexInOpen);
                            if (totalCost < oldNeighbor.totalCost)
                            {
                                neighbor.ReInitNode(currentNode);
                            }
                        }
                    }

                }
            }

            // A search that uses up its 20 iterations leaves foundFrom at PathNotFound and returns
            // an empty list, which sends FindingPath on to its fallbacks.
            if (foundFrom == PathFoundedFrom.PathFoundedFromSource)
            {
                path = end.GetPathArrayList();
            }

            return path;
        }

        /// <summary>
        /// Debug aid: for each consecutive pair, logs the first node's localCost, totalCost, g and
        /// h. It also draws a magenta line between the pair's world positions, raised by
        /// Vector3.up, for 5 seconds. A list with fewer than two nodes draws nothing and logs only
        /// the header.
        /// </summary>
        public void DrawPathFromList(List<Node> pathList)
        {
            string logString = string.Empty;
            for (int i = 0; i < pathList.Count -1; i++)
            {
                Node currentNode = pathList[i];
                Node nextNode = pathList[i + 1];
                int parentNodeX = 0;
                int parentNodeY = 0;

                if (currentNode.parentNode != null)
                {
                    parentNodeX = currentNode.parentNode.x;
                }
                if (currentNode.parentNode != null)
                {
                    parentNodeY = currentNode.parentNode.y;
                }

                logString += " " + currentNode.x + " " + currentNode.y + " : " + nextNode.x + " " + nextNode.y + " : " + currentNode.localCost + " " + currentNode.totalCost + "(" + currentNode.g + " " + currentNode.h + ")\n";

                if (currentNode != null)
                {
                    UnityEngine.Debug.DrawLine(FVApplication.instance.m_session.GridSettings.GetPosition(new IntVector2(currentNode.x, currentNode.y)) + Vector3.up,
                        FVApplication.instance.m_session.GridSettings.GetPosition(new IntVector2(nextNode.x, nextNode.y)) + Vector3.up, Color.magenta, 5.0f);
                }
            }
            UnityEngine.Debug.Log(" DrawPathFromList log :\n" + logString);
        }
    }

    /// <summary>
    /// Node collection ordered on insertion, used for the open and closed lists; lookups by cell go
    /// through isMatch.
    /// </summary>
    public class SortedCostNodeList
    {
        List<Node> _list;
        NodeComparer _nodeComparer;

        public SortedCostNodeList()
        {
            _list = new List<Node>();
            _nodeComparer = new NodeComparer();
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public Node NodeAt(int i)
        {
            return _list[i];
        }

        public void RemoveAt(int i)
        {
            _list.RemoveAt(i);
        }

        /// <summary>
        /// Linear scan returning the first entry whose cell matches n by isMatch, or -1; the result
        /// does not depend on the sort order.
        /// </summary>
        public int IndexOf(Node n)
        {
            for (int i = 0; i < _list.Count; ++i)
            {
                Node o = _list[i];
                if (o.isMatch(n))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Insertion uses List.BinarySearch with the default comparer, so the order comes from
        /// Node's own comparison. A negative result is the complement of the insertion point: with
        /// stored nodes comparing as 2, 5, 8, a node comparing as 6 yields -3, complemented to 2. A
        /// result of -1 means position 0, and a match at index k inserts before it.
        /// </summary>
        public int push(Node n)
        {
            int index = _list.BinarySearch(n);
            if (index == -1)
            {
                _list.Insert(0, n);
            }
            else if (index < 0)
            {
                index = ~index;
                _list.Insert(index, n);
            }
            else if (index >= 0)
            {
                _list.Insert(index, n);
            }

            // Returns the insert position, except -1 when the node went to the front from a
            // negative search.
            return index;
        }

        /// <summary>
        /// Removes and returns the first, lowest-ordered node; it throws on an empty list, so
        /// callers check Count first.
        /// </summary>
        public Node pop()
        {
            Node n = _list[0];
            _list.RemoveAt(0);
            return n;
        }
    }
}
