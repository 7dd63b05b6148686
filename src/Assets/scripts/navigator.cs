/*
 * Plans routes for an AI car over a graph of path segments, each leading to up to two next
 * segments, and hands them to AIDrive. setRoute searches from AIDrive's current path to the
 * destination city's driveway. findRouteTo first searches without switching lanes and falls back
 * to a full search. findWay is the recursive depth-first search; it returns the shortest chain by
 * summed segment length. slowUpdate polls the public debug flags, so ticking one in the inspector
 * triggers its action within 0.4 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class navigator : MonoBehaviour {
    [Header("Debug:")]
    public bool GO_TO_CITY = false;
    path start;
    public city target;
    /// <summary>
    /// Recursion limit for findWay; 0 means no limit.
    /// </summary>
    public int maxDepth = 0;
    public bool DROP_ROUTE = false;
    public bool OUT = false;
    /// <summary>
    /// When true, findWay marks every parallel lane of a visited segment as used, so routes never
    /// enter those lanes.
    /// </summary>
    public bool excludeOtherLanes = false;

    AIDrive AIDrive;
    carScript carScript;

    void Start() {
        AIDrive = GetComponent<AIDrive>();

        InvokeRepeating("slowUpdate", 0.4f, 0.4f);
    }

     void slowUpdate() {
        if (GO_TO_CITY)
        {
            if (OUT == true)
                Debug.Log("GO_TO_CITY");
            // The flag is cleared before acting, so setting it once runs the action once.
            GO_TO_CITY = false;
            setRoute(target);
        }
        if (DROP_ROUTE)
        {
            AIDrive.dropRoute();
            DROP_ROUTE = false;
        }
    }

    public void setRoute(city destination)
    {
        if (OUT == true)
            Debug.Log("current path: " + AIDrive.path + ", destination: " + destination.driveway);
        path[] route = findRouteTo(AIDrive.path, destination.driveway);
        AIDrive.assignRoute(route);
    }

    public void dropRoute()
    {
        AIDrive.dropRoute();
    }

    public path[] findRouteTo(path start, path target)
    {
        bool x = false;
        // excludeOtherLanes is a field that findWay reads, so it is overwritten for the search and
        // restored afterwards.
        bool tempExcludeOtherLanes = excludeOtherLanes;
        excludeOtherLanes = true;
        Route vars = findWay(start, target, new List<path>(), out x);
        // Retries with lane changes allowed only when the first pass found nothing and the caller
        // had not asked to exclude lanes.
        if (vars.length == 0 && tempExcludeOtherLanes == false)
        {
            if (OUT == true)
                Debug.Log("No route like this. Trying full analysis");
            excludeOtherLanes = false;
            vars = findWay(start, target, new List<path>(), out x);
        }
        excludeOtherLanes = tempExcludeOtherLanes;
        if (vars.length != 0)
        {
            if (OUT == true)
            {
                Debug.Log("Route length: " + vars.length);
                Debug.Log("Route is:");
                for (int i = 0; i < vars.points.Length; i++)
                {
                    Debug.Log("   * " + vars.points[i]);
                }
            }
            path[] route = new path[vars.points.Length - 1];
            for (int i = 1; i < vars.points.Length; ++i)
            {
                route[i - 1] = vars.points[i];
            }
            // The returned array starts with the start path itself.
            return vars.points;
        }
        else
        {
            if (OUT == true)
                Debug.Log("No route like this");
            return new path[0];
        }
    }

    /// <summary>
    /// Returns the cheapest route from iStart to iTarget, with both ends included, and sets found
    /// to say whether one exists. A failed branch returns a Route with null points and length 0.
    /// </summary>
    Route findWay(path iStart, path iTarget, List<path> iUsedPaths, out bool found, int iter = 0)
    {
        if (OUT == true)
            Debug.Log("Analyzing " + iStart);
        if (OUT == true)
            Debug.Log("iUsedPaths[" + iUsedPaths.Count + "]");
        // iter counts recursion depth; with maxDepth 3, calls at depth 3 and deeper give up.
        if (iter >= maxDepth && maxDepth != 0)
        {
            if (OUT == true)
                Debug.Log("BREAKING AT " + iter);
            found = false;
            return new Route();
        }
        if (iStart == null || iTarget == null)
        {
            if (OUT == true)
                Debug.Log(iStart + " is empty");
            found = false;
            return new Route();
        }
        // iUsedPaths holds segments already on this branch, which stops loops.
        if (iUsedPaths.Contains(iStart))
        {
            if (OUT == true)
                Debug.Log(iStart + " is already used");
            found = false;
            return new Route();
        }
        // The segment is added before the broken check, so a broken segment is also never retried
        // on this branch.
        iUsedPaths.Add(iStart);
        if(iStart.otherLanes.Length > 0 && excludeOtherLanes == true)
        {
            for(int i = 0; i < iStart.otherLanes.Length; ++i)
            {
                if(iStart.otherLanes[i] != null)
                    iUsedPaths.Add(iStart.otherLanes[i]);
            }
        }
        if (iStart.broken)
        {
            if (OUT == true)
                Debug.Log(iStart + " is broken");
            found = false;
            return new Route();
        }
        if (iStart == iTarget)
        {
            if (OUT == true)
                Debug.Log(iStart + " is the target");
            found = true;
            return new Route(new path[] { iStart }, iStart.getLength());
        }
        // When a direct neighbour is the target, the search ends here without recursing into it.
        if (iStart.nextPathOnLeft == iTarget)
        {
            if (OUT == true)
                Debug.Log(iStart + " has target on the left");
            found = true;
            path[] points = new path[] { iStart, iStart.nextPathOnLeft };
            float length = iStart.getLength() + iStart.nextPathOnLeft.getLength();
            if (OUT == true)
                Debug.Log("returning path[] with " + iStart + iStart.nextPathOnLeft + " and length of " + length);
            return new Route(points, length);
        }
        if (iStart.nextPathOnRight == iTarget)
        {
            if (OUT == true)
                Debug.Log(iStart + " has target on the right");
            found = true;
            path[] points = new path[] { iStart, iStart.nextPathOnRight };
            float length = iStart.getLength() + iStart.nextPathOnRight.getLength();
            if (OUT == true)
                Debug.Log("returning path[] with " + iStart + "; " + iStart.nextPathOnRight + " and length of " + length);
            return new Route(points, length);
        }
        Route leftRoad = new Route();
        Route rightRoad = new Route();
        bool leftFound = false;
        bool rightFound = false;
        // Each branch gets its own copy of the used list, so segments seen down the left branch
        // stay open to the right branch.
        List<path> iUsedPathsNew = new List<path>(iUsedPaths);
        List<path> iUsedPathsTemp = new List<path>(iUsedPaths);
        if (iStart.nextPathOnLeft != null)
            leftRoad = findWay(iStart.nextPathOnLeft, iTarget, iUsedPathsNew, out leftFound, iter + 1);
        // The right branch is skipped when both next segments are the same.
        if (iStart.nextPathOnLeft != iStart.nextPathOnRight && iStart.nextPathOnRight != null)
            rightRoad = findWay(iStart.nextPathOnRight, iTarget, iUsedPathsTemp, out rightFound, iter + 1);
        
        if(leftFound == true && rightFound == true)
        {
            // The shorter branch wins and ties go right. Left 120 against right 90 picks right,
            // and 100 against 100 also picks right.
            if (rightRoad.length > leftRoad.length)
            {
                found = leftFound;
                path[] resRoute = concatArrays(iStart, leftRoad.points);
                // The total counts the current segment plus all segments of the chosen branch.
                float length = iStart.getLength() + leftRoad.length;
                return new Route(resRoute, length);
            }
            else
            {
                found = rightFound;
                path[] resRoute = concatArrays(iStart, rightRoad.points);
                float length = iStart.getLength() + rightRoad.length;
                return new Route(resRoute, length);
            }

        }
        else
        {
            if (leftFound == true)
            {
                found = leftFound;
                path[] resRoute = concatArrays(iStart, leftRoad.points);
                float length = iStart.getLength() + leftRoad.length;
                return new Route(resRoute, length);
            }
            if (rightFound == true)
            {
                found = rightFound;
                path[] resRoute = concatArrays(iStart, rightRoad.points);
                float length = iStart.getLength() + rightRoad.length;
                return new Route(resRoute, length);
            }
        }
        found = false;
        return new Route();
    }

    /// <summary>
    /// Search result: points is the chain of segments and length is their summed getLength. The
    /// parameterless constructor means no route.
    /// </summary>
    private class Route
    {
        public path[] points;
        public float length;

        public Route()
        {
            points = null;
            length = 0;
        }

        public Route(path[] iPoints, float iLength)
        {
            points = iPoints;
            length = iLength;
        }
    }

    /// <summary>
    /// Joins x then y: [a] and [b, c] give [a, b, c].
    /// </summary>
    public path[] concatArrays(path[] x, path[] y)
    {
        int concatenatedSize = x.Length + y.Length;
        path[] result = new path[concatenatedSize];
        for (int i = 0; i < x.Length; ++i)
        {
            result[i] = x[i];
        }
        for (int i = x.Length; i < result.Length; ++i)
        {
            result[i] = y[i - x.Length];
        }

        return result;
    }

    /// <summary>
    /// Prepends x to y, as findWay does to put the current segment ahead of a sub-route.
    /// </summary>
    public path[] concatArrays(path x, path[] y)
    {
        int concatenatedSize = y.Length + 1;
        path[] result = new path[concatenatedSize];
        result[0] = x;
        for (int i = 1; i < result.Length; ++i)
        {
            result[i] = y[i - 1];
        }

        return result;
    }
}
