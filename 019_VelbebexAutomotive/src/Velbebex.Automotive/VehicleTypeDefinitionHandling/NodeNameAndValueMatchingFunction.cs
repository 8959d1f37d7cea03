/*
 * Predicate that takes one node and returns a bool.
 */
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitionHandling;
public delegate bool NodeNameAndValueMatchingFunction(
	NamedNode nodeToTest);
