/*
 * Keeps an ordered list of node transforms for one lane, draws it in the editor, and answers
 * queries about node positions, directions, total length and the nearest node. The list holds
 * every active descendant transform except the path's own, in the order GetComponentsInChildren
 * returns them, and is reversed when reverseNodes is set. Start builds the list, several getters
 * rebuild it when it is empty, and drawPath rebuilds it on each gizmo draw.
 */
using System.Collections.Generic;
using UnityEngine;

public class path : MonoBehaviour
{
    public Color lineColor;
    public path nextPathOnLeft;
    public path nextPathOnRight;



    public bool leftSwitchesBlinker;
    public bool rightSwitchesBlinker;
    public bool reverseNodes;

    public bool broken = false; //Может ли ИИ рассматривать этот путь как возможную цель для колёс.
    public path[] otherLanes;

    [Range(0, 1)]
    public float percentDistribution = 0.5f;

    /// <summary>
    /// Rebuilt by findNodes and drawPath; giveAwayNodes hands out this same list, not a copy.
    /// </summary>
    private List<Transform> nodes = new List<Transform>();

    public bool visibleInViewport = true; //Отображается пути в Виюпорте в редакторе Unity. Можно выключить, если слишком много узлов. Посмотри, какой FPS без этой функции и с ней при 100+ узлах. Так же включай, если редактируешь этот отдельный путь, и не забывай выключать.





    /// <summary>
    /// Unselected paths draw at half opacity in their own color, and selected ones in opaque white.
    /// </summary>
    public void OnDrawGizmos()
    {
        Color temp = lineColor;
        temp.a = 0.5f;
        drawPath(temp);
    }

    public void OnDrawGizmosSelected()
    {
        Color temp = Color.white;
        temp.a = 1;
        drawPath(temp);
    }

    void Start()
    {
        findNodes();
    }

    void findNodes()
    {
        // false leaves inactive children out of the nodes.
        Transform[] pathTransforms = GetComponentsInChildren<Transform>(false);
        nodes = new List<Transform>();

        for (int i = 0; i < pathTransforms.Length; i++)
        {
            // GetComponentsInChildren includes the object's own Transform, which is not a node.
            if (pathTransforms[i] != transform)
            {
                nodes.Add(pathTransforms[i]);
            }
        }
        if (reverseNodes)
        {
            nodes.Reverse();
        }
    }

    private void drawPath(Color input)
    {
        if (visibleInViewport)
        {
            Gizmos.color = input;
            Transform[] pathTransforms = GetComponentsInChildren<Transform>(false);
            // Drawing replaces the node list too, so in the editor the list follows edits to the
            // children.
            nodes = new List<Transform>();

            for (int i = 0; i < pathTransforms.Length; i++)
            {
                if (pathTransforms[i] != transform)
                {
                    nodes.Add(pathTransforms[i]);
                }
            }
            if (reverseNodes)
            {
                nodes.Reverse();
            }
            if (nodes.Count == 0) return;
            // Нарисовать линии между всеми точками
            Vector3 pos = nodes[0].position;
            // The first node gets a larger sphere than the rest, which marks where the path
            // starts.
            Gizmos.DrawWireSphere(pos, 0.06f);
            for (int i = 1; i < nodes.Count; i++)
            {
                pos = nodes[i].position;
                Vector3 prev = nodes[i - 1].position;

                Gizmos.DrawLine(prev, pos);

                Gizmos.DrawWireSphere(pos, 0.03f);
            }

        }
    }

    /// <summary>
    /// Index -1, and any index that throws, gives Vector3.zero.
    /// </summary>
    public Vector3 getNodePosition(int nodeIndex)
    {
        if (nodeIndex == -1)
            return Vector3.zero;
        try
        {
            return nodes[nodeIndex].position;
        }
        catch
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Отдаёт кватернион, который берётся из направления следующего по этому пути за этим. 
    /// Поэтому, если вызывать для последнего узла пути, вернёт кватернион из направления предыдущего по пути к нему. 
    /// Если в пути всего один узел, то вернёт default. 
    /// В случае, если возникла прочая ошибка, так же вернёт default.
    /// </summary>
    /// <param name="nodeIndex"></param>
    /// <returns></returns>
    public Quaternion getOrientationInNode(int nodeIndex)
    {
        if (nodes.Count == 0)
        {
            findNodes();
        }

        try
        {
            if (nodeIndex == -1)
            {
                return default;
            }

            else if (nodeIndex != nodes.Count - 1)
            {
                // With three nodes, index 0 and 1 face their next node, index 2 faces away from
                // node 1, and a single-node path gives default.
                Vector3 direction = nodes[nodeIndex + 1].position - nodes[nodeIndex].position;
                Quaternion rotation = Quaternion.LookRotation(direction);
                return rotation;
            }
            else if (nodeIndex != 0)
            {
                Vector3 direction = nodes[nodeIndex].position - nodes[nodeIndex - 1].position;
                Quaternion rotation = Quaternion.LookRotation(direction);
                return rotation;
            }
            else
                return default;


        }
        catch
        {
            return default;
        }
    }



    public List<Transform> giveAwayNodes()
    {
        if (nodes.Count == 0)
        {
            findNodes();
        }
        return nodes;
    }

    /// <summary>
    /// Does not rebuild the list. Going forward, the returned index is the next node, clamped at
    /// the last: with 5 nodes, 2 gives 3 and 4 gives 4. Reversed, the index is mirrored without the
    /// step: 1 gives 3.
    /// </summary>
    public List<Transform> giveAwayNodes(int startingNodeIndex, out int currentNodeOut)
    {
        if (!reverseNodes)
        {
            if (startingNodeIndex == nodes.Count - 1)
            {
                currentNodeOut = startingNodeIndex;
            }
            else
            {
                currentNodeOut = startingNodeIndex + 1;
            }
        }
        else
        {
            currentNodeOut = nodes.Count - startingNodeIndex - 1;
        }
        return nodes;
    }

    /// <summary>
    /// There is no lazy rebuild here, so this can be 0 before findNodes has run.
    /// </summary>
    public int getNumberOfNodes()
    {
        return nodes.Count;
    }

    public float getLength()
    {
        float returnedValue = 0;
        if (nodes.Count == 0)
        {
            findNodes();
        }
        // Sums the straight segments between consecutive nodes; a single node gives 0.
        for (int i = 0; i < nodes.Count - 1; i++)
        {
            returnedValue += Vector3.Distance(nodes[i].position, nodes[i + 1].position);
        }
        return returnedValue;
    }

    public int count()
    {
        try
        {
            return nodes.Count;
        }
        catch
        {
            return -1;
        }
    }

    public int findClosest(Vector3 input, out float nodeDistance)
    {

        if (nodes.Count == 0)
        {
            findNodes();
        }

        // -1 marks that no node has been seen yet. On ties the earlier node stays, and an empty
        // path returns 0 with distance -1.
        float distanceBuffer = -1;
        int returnedValue = 0;

        for (int i = 0; i < nodes.Count; i++)
        {
            if (Vector3.Distance(nodes[i].position, input) < distanceBuffer || distanceBuffer == -1)
            {
                distanceBuffer = Vector3.Distance(nodes[i].position, input);
                returnedValue = i;
            }

        }

        nodeDistance = distanceBuffer;
        return returnedValue;
    }

}
