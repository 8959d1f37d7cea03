/*
 * Gives a lightweight, read-only view of a NamedNode's children, which form a linked list reached
 * through FirstChild, LastChild and sibling links; name lookups are delegated to the parent node.
 */
using System.Collections;
using System.Collections.Generic;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitionHandling;

public readonly struct ChildNodes : IEnumerable<NamedNode>
{
    private readonly NamedNode parentNode;

    public ChildNodes(NamedNode parentNode)
    {
        this.parentNode = parentNode;
    }

    public NamedNode? First => parentNode.FirstChild;
    public NamedNode? Last => parentNode.LastChild;

    public NamedNode? this[string nodeName] => parentNode.GetChildByName(nodeName);

    public string? GetNodeValue(string name)
    {
        return parentNode.GetChildNodeValue(name);
    }

    /// <summary>
    /// Counts by walking back from Last along PreviousSibling, so each call takes time proportional
    /// to the number of children; a parent with no children gives 0.
    /// </summary>
    public int GetCount()
    {
        int count = 0;
        NamedNode? currentNode = Last;
        while (currentNode != null)
        {
            ++count;
            currentNode = currentNode.PreviousSibling;
        }
        return count;
    }

    IEnumerator<NamedNode> IEnumerable<NamedNode>.GetEnumerator()
    {
        return new ChildNodesEnumerator(First);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return new ChildNodesEnumerator(First);
    }
}
