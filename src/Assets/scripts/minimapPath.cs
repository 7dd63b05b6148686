/*
 * Feeds the world positions of this object's child transforms into its LineRenderer as one
 * polyline. It refreshes once a second in play and whenever gizmos are drawn in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class minimapPath : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        InvokeRepeating("slowUpdate", 1f, 1f);
    }

    void slowUpdate()
    {
        drawPaths();
    }

    void OnDrawGizmos()
    {
        drawPaths();
    }

    void drawPaths()
    {
        Vector3 startPos = new Vector3();
        Vector3 endPos = new Vector3();
        // The result includes this object's own transform, which the loop below drops. Descendants
        // are listed in hierarchy order, and that order sets the order of points on the line.
        Transform[] childrenTransform = GetComponentsInChildren<Transform>();
        List<Transform> positions = new List<Transform>();
        for (int i = 0; i < childrenTransform.Length; ++i)
            if (childrenTransform[i] != transform)
                positions.Add(childrenTransform[i]);
        LineRenderer renderer = GetComponent<LineRenderer>();
        renderer.positionCount = positions.Count;
        // With no children, the renderer is left with zero points.
        if (positions.Count == 0) return;
        renderer.SetPosition(0, positions[0].position);
        for (int i = 1; i < positions.Count; ++i)
        {
            startPos = positions[i].position;
            endPos = positions[i - 1].position;
            renderer.SetPosition(i, startPos);
        }
    }
}
