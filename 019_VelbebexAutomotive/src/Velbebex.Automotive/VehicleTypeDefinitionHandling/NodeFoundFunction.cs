/*
 * Callback given the original path string, the found node and the nodes in the path, which returns
 * a bool.
 */
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitionHandling;

public delegate bool NodeFoundFunction(
    string originalPath,
    NamedNode foundNode,
    NamedNode[] nodesInPath);
