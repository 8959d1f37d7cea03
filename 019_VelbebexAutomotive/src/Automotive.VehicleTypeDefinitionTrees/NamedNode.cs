using System;
using System.Collections.Generic;
using System.Text;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;

namespace Velbebex.Automotive.VehicleTypeDefinitionTrees
{
	/// <summary>
	/// Children form a doubly linked sibling list, and a parent holds only its last child, so the
	/// first child is found by walking backwards from the last.
	/// </summary>
	public class NamedNode
	{
		// -- Constructor Method(s)

		#region Constructor Method(s)
		public NamedNode(string name)
		{
			// Name is never null: both the constructor and the setter reject null.
			ArgumentNullException.ThrowIfNull(name);
			this.Name = name;
		}
		#endregion
		// -- Instance Property(ies)

		#region Instance Property(ies)
		#region Tree-structure Nodes
		public NamedNode LastChild { get; protected set; }
		public NamedNode PreviousSibling { get; protected set; }
		public NamedNode NextSibling { get; protected set; }
		public NamedNode Parent { get; protected set; }
		#endregion
		#region name
		string name;
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				ArgumentNullException.ThrowIfNull(value);
				this.name = value;
			}
		}
		#endregion
		/// <summary>
		/// The base node holds no value: reading gives null and setting always throws. Nodes that
		/// carry values override this.
		/// </summary>
		public virtual string Value
		{
			get
			{
				return null;
			}
			set
			{
				throw new NotSupportedException("Attempted to set the value of a node that does not support values (e.g. not NodeWithValue, and also not its subclasses, obviously): " + Name);
			}
		}		
		#region Indicators and derived properties
		public bool PreviousSiblingExists { get { return PreviousSibling != null; } }
		public bool NextSiblingExists { get { return NextSibling != null; } }
		public bool ChildNodesExist { get { return LastChild != null; } }
		public bool IsRootNode { get { return Parent == null; } }
		/// <summary>
		/// This walks the whole sibling list from the last child, so each read costs one step per
		/// child. It is null when there are no children.
		/// </summary>
		public NamedNode FirstChild
		{
			get
			{
				NamedNode nodeBeingInvestigated = null;
				if (ChildNodesExist)
				{
					nodeBeingInvestigated = this.LastChild;
					while (nodeBeingInvestigated.PreviousSiblingExists)
					{
						nodeBeingInvestigated = nodeBeingInvestigated.PreviousSibling;
					}
				}
				return nodeBeingInvestigated;
			}
		}
		public ChildNodes ChildNodes
		{
			get
			{
				// A new ChildNodes object is created on every read.
				return new ChildNodes(this);
			}
		}
		/// <summary>
		/// Returns the first child with this name, or null if there is none.
		/// </summary>
		public NamedNode this[string childNodeName]
		{
			get
			{
				return GetChildByName(childNodeName);
			}
		}
		#endregion
		#endregion
		// -- Method(s)

		#region Method(s)
		#region Tree building

		public NamedNode AddChildNode(NamedNode child)
		{
			// This check goes by type, not by Value, so a NodeWithValue is refused children even
			// when its value is null.
			if(this is NodeWithValue)
				throw new ArgumentException("This node has a value (Value property value set to non-null) and thus cannot have child nodes.", "child");
			NamedNode nodeToAppendAfter = this.LastChild;
			if (nodeToAppendAfter != null)
			{
				child.PreviousSibling = nodeToAppendAfter;
			}
			this.LastChild = child;
			child.Parent = this;
			if (nodeToAppendAfter != null)
			{
				nodeToAppendAfter.NextSibling = child;
			}
			return child;
		}
		
		public void AddChildNodes(params NamedNode[] nodes)
		{
			foreach(NamedNode node in nodes)
			{
				AddChildNode(node);
			}
		}

		/// <summary>
		/// The sibling is appended at the end of the parent's children, not directly after this
		/// node.
		/// </summary>
		public NamedNode AddSibling(NamedNode sibling)
		{
			if (this.IsRootNode)
				throw new InvalidOperationException("Attempting to add the supplied (non-null) \"" + nameof(sibling) + "\" as a sibling of this root node, but this node has no parent; either this node is the root node, or a tree-navigation/tree-building error has occurred somewhere.");
			Parent.AddChildNode(sibling);
			return sibling;
		}
		#endregion
		#region Navigation

		/// <summary>
		/// With duplicate names, the earliest child in sibling order wins.
		/// </summary>
		public NamedNode GetChildByName(string name)
		{
			NamedNode childNodeBeingInvestigated = this.FirstChild;
			while (childNodeBeingInvestigated != null)
			{
				if (childNodeBeingInvestigated.Name == name)
				{
					return childNodeBeingInvestigated;
				}
				childNodeBeingInvestigated = childNodeBeingInvestigated.NextSibling;
			}
			return null;
		}

		/// <returns> The value of the child node of the supplied name, or null if said node does not have a child node of the supplied name.
		/// </returns>
		public string GetChildNodeValue(string name)
		{
			NamedNode node = this[name];
			if (node == null)
			{
				return null;
			}
			return node.Value;
		}

		/// <summary>
		/// Examines this node and its child nodes (if any), if any match the supplied path then the supplied function is executed.
		/// </summary>
		/// <param name="path"> A string containing slash characters (/ or \) separating individual nested node names.
		/// Each node name may be followed by requirements enclosed between '@' and '$', written as
		/// <c>ChildName='value'</c> and separated by '>'; a node only matches when, for each requirement, it has a
		/// child node with a value whose name and value are the ones given. A quotation mark inside a value is written twice. </param>
		/// <param name="pathIncludesThisNode"> To run the function on this node or not. For example, to only run the function
		/// on child nodes of this node and not on this node itself, this argument would be passed the value "<c>false</c>",
		/// and to run it on this node (only if this node matches the path specified in the first argument) and all child
		/// nodes of this node, this argument would be passed the value "<c>true</c>". </param>
		public void ForEachNodeWithPath(string path, bool pathIncludesThisNode, NodeFoundFunction nodeFoundFunction)
		{
			string[] nodeValueRequirementSeparatedPathSegments = path.Split('/', '\\');
			if (nodeValueRequirementSeparatedPathSegments.Length == 0)
			{
				return;
			}
			// This must run before any name comparison. It replaces each segment in the array with
			// its bare name, dropping the '@...$' requirements.
			List<NodeNameAndValueMatchingFunction>[] requirementFunctionSets = GetPathSegmentRequirementSets(nodeValueRequirementSeparatedPathSegments);
			if (pathIncludesThisNode)
			{
				string firstPathSegmentWithRemovalOfTextBetweenSingleQuotationMarks = nodeValueRequirementSeparatedPathSegments[0];
				if (this.Name == firstPathSegmentWithRemovalOfTextBetweenSingleQuotationMarks) // If the name of the current node matches the first segment of the supplied node name path string
				{
					if(MatchingFunctionBatchIsSuccessful(this, requirementFunctionSets[0]))
					{
						if (nodeValueRequirementSeparatedPathSegments.Length > 1)
						{
							ForEachNodeWithPathRecursive(path, nodeValueRequirementSeparatedPathSegments, requirementFunctionSets, 1, nodeFoundFunction);
							return;
						}
						else
						{
							// This returns this node and up to Length ancestors, root first. For
							// the path "A/B" it returns at most 3 nodes.
							NamedNode[] parentNodeArray = this.GetParentNodes(false, true, nodeValueRequirementSeparatedPathSegments.Length);
							nodeFoundFunction(path, this, parentNodeArray);
							return;
						}
					}
				}
			}
			// This is reached when this node is skipped or fails to match. The whole path is then
			// matched from segment 0 against this node's children.
			ForEachNodeWithPathRecursive(path, nodeValueRequirementSeparatedPathSegments, requirementFunctionSets, 0, nodeFoundFunction);
		}

		public bool PathExists(string path, bool pathIncludesThisNode = true)
		{
			return GetNodeAtPath(path, pathIncludesThisNode) != null;
		}

		public NamedNode GetNodeAtPath(string path, bool pathIncludesThisNode = true)
		{
			NamedNode nodeFound = null;
			// Returning false stops the search at the first match, in depth-first, first-to-last
			// child order.
			ForEachNodeWithPath(path, pathIncludesThisNode, (string nodePath, NamedNode nodeFounf, NamedNode[] parentNodes) =>
			{
				nodeFound = nodeFounf;
				return false;
			});
			return nodeFound;
		}

		public NamedNode[] GetNodesWithPath(string path, bool pathIncludesThisNode = true)
		{
			List<NamedNode> nodesFound = new List<NamedNode>();
			ForEachNodeWithPath(path, pathIncludesThisNode, (string nodePath, NamedNode nodeFounf, NamedNode[] parentNodes) =>
			{
				nodesFound.Add(nodeFounf);
				return true;
			});
			return nodesFound.ToArray();
		}

		/// <summary>
		/// The limit counts ancestors only, so including this node raises it by one.
		/// </summary>
		public NamedNode[] GetParentNodes(bool immediateParentPrecedesOthersInResult, bool alsoIncludeThisNode, int maximumNumberOfParentsToReturn = int.MaxValue)
		{
			int localMax = maximumNumberOfParentsToReturn;
			List<NamedNode> parentNodes = new List<NamedNode>();
			if (alsoIncludeThisNode)
			{
				parentNodes.Add(this);
				localMax++;
			}
			NamedNode nodeBeingEvaluated = this.Parent;
			while(nodeBeingEvaluated != null && parentNodes.Count < localMax)
			{
				parentNodes.Add(nodeBeingEvaluated);
				nodeBeingEvaluated = nodeBeingEvaluated.Parent;
			}
			if (immediateParentPrecedesOthersInResult == false)
			{
				// Without the reversal the list runs from this node up to the root. Reversing it
				// puts the root first.
				parentNodes.Reverse();
			}
			return parentNodes.ToArray();
		}

		/// <summary>
		/// A null list means the segment had no requirements, so it matches. Otherwise every
		/// requirement must hold.
		/// </summary>
		private static bool MatchingFunctionBatchIsSuccessful(NamedNode nodeBeingEvaluated, List<NodeNameAndValueMatchingFunction> requirements)
		{
			if (requirements != null)
			{
				foreach (NodeNameAndValueMatchingFunction requirement in requirements)
				{
					if (requirement(nodeBeingEvaluated) == false)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <returns>
		/// returns an array with the same number of elements with the same indexes as the supplied
		/// array, each element being the list of matching functions of the according path segment
		/// (or null if that segment has no requirements); the supplied array's elements are replaced
		/// by the path segments without their requirements
		/// </returns>
		private static List<NodeNameAndValueMatchingFunction>[] GetPathSegmentRequirementSets(string[] pathSegments)
		{
			List<NodeNameAndValueMatchingFunction>[] output = new List<NodeNameAndValueMatchingFunction>[pathSegments.Length];
			for (int indexOfPathSegmentBeingEvaluated = 0; indexOfPathSegmentBeingEvaluated < pathSegments.Length; indexOfPathSegmentBeingEvaluated++)
			{
				List<NodeNameAndValueMatchingFunction> matchingFunctionList = GetPathSegmentRequirements(pathSegments[indexOfPathSegmentBeingEvaluated], out string pathSegmentShorn);
				pathSegments[indexOfPathSegmentBeingEvaluated] = pathSegmentShorn;
				output[indexOfPathSegmentBeingEvaluated] = matchingFunctionList;
			}
			return output;
		}

		/// <returns> The matching functions of the requirements in the supplied path segment, or null if it has none.
		/// </returns>
		private static List<NodeNameAndValueMatchingFunction> GetPathSegmentRequirements(string pathSegment, out string truncatedPathSegment)
		{
			List<NodeNameAndValueMatchingFunction> matchingFunctions = null;
			truncatedPathSegment = pathSegment;
			// For example, "Wheel@Side='left'>Axle='front'$" gives the bare name "Wheel" and two
			// requirements. Text after the last '$' is discarded.
			int firstOpeningBracket = pathSegment.IndexOf('@');
			if (firstOpeningBracket < 0)
			{
				return matchingFunctions;
			}
			int lastClosingBracket = pathSegment.LastIndexOf('$');
			// Without a '$' after the '@', the segment is left whole, '@' included, and has no
			// requirements.
			if (lastClosingBracket <= firstOpeningBracket)
			{
				return matchingFunctions;
			}
			truncatedPathSegment = pathSegment.Substring(0, firstOpeningBracket);
			StringBuilder nodeNameInvestigationStringBuilder = new StringBuilder(pathSegment.Length);
			StringBuilder nodeValueInvestigationStringBuilder = new StringBuilder(pathSegment.Length);
			int i = firstOpeningBracket + 1;
			while (true)
			{
				bool equalsSignEncountered = false;
				while (i < lastClosingBracket)
				{
					char current = pathSegment[i];
					i++;
					if (current == '=')
					{
						equalsSignEncountered = true;
						break;
					}
					// Name characters are taken as they are, with no trimming, so spaces become
					// part of the child name.
					nodeNameInvestigationStringBuilder.Append(current);
				}
				// An '=' must be followed directly by an apostrophe. If the text is malformed
				// here, the requirements parsed so far are still returned.
				if (equalsSignEncountered == false || i >= lastClosingBracket || pathSegment[i] != '\'')
				{
					return matchingFunctions;
				}
				i++;
				bool closingQuotationMarkEncountered = false;
				while (i < lastClosingBracket)
				{
					char current = pathSegment[i];
					if (current == '\'')
					{
						bool abortClosing = false;
						// A doubled apostrophe is an escaped one: 'it''s' yields it's. Both
						// characters are skipped.
						if (i + 1 < lastClosingBracket && pathSegment[i + 1] == '\'')
						{
							abortClosing = true;
						}
						if (abortClosing)
						{
							nodeValueInvestigationStringBuilder.Append('\'');
							i = i + 2;
							continue;
						}
						else
						{
							i++;
							closingQuotationMarkEncountered = true;
							break;
						}
					}
					else
					{
						nodeValueInvestigationStringBuilder.Append(current);
					}
					i++;
				}
				if (closingQuotationMarkEncountered == false)
				{
					return matchingFunctions;
				}
				string name = nodeNameInvestigationStringBuilder.ToString();
				string value = nodeValueInvestigationStringBuilder.ToString();
				NodeNameAndValueMatchingFunction matchingFunction = GetNodeNameAndValueMatchingFunction(name, value);
				if (matchingFunctions == null)
				{
					matchingFunctions = new List<NodeNameAndValueMatchingFunction>();
				}
				matchingFunctions.Add(matchingFunction);
				// Only '>' continues to another requirement. Any other character ends parsing and
				// keeps what has been gathered.
				if (i >= lastClosingBracket || pathSegment[i] != '>')
				{
					return matchingFunctions;
				}
				i++;
				nodeNameInvestigationStringBuilder.Clear();
				nodeValueInvestigationStringBuilder.Clear();
			}
		}

		private static NodeNameAndValueMatchingFunction GetNodeNameAndValueMatchingFunction(string name, string value)
		{
			// Only children that are NodeWithValue count. Name and value are compared with ordinal
			// string equality, and child order does not matter.
			return (NodeNameAndValueMatchingFunction)((nodeBeingEvaluated) =>
			{
				NamedNode child = nodeBeingEvaluated.LastChild;
				while (child != null)
				{
					NodeWithValue childWithValue = child as NodeWithValue;
					if (childWithValue != null && childWithValue.Name == name && childWithValue.Value == value)
					{
						return true;
					}
					child = child.PreviousSibling;
				}
				return false;
			});
		}

		/// <summary>
		/// Returns true when the search should continue, false when the supplied function requested it to stop.
		/// </summary>
		private bool ForEachNodeWithPathRecursive(string path, 
			string[] nodeValueRequirementSeparatedPathSegments,
			List<NodeNameAndValueMatchingFunction>[] requirementFunctionSets,
			int indexOfPathSegmentBeingEvaluated,
			NodeFoundFunction nodeFoundFunction)
		{
			string currentPathSegment = nodeValueRequirementSeparatedPathSegments[indexOfPathSegmentBeingEvaluated];
			List<NodeNameAndValueMatchingFunction> successBatch = requirementFunctionSets[indexOfPathSegmentBeingEvaluated];
			NamedNode child = this.FirstChild;
			while (child != null)
			{
				if (child.Name == currentPathSegment && MatchingFunctionBatchIsSuccessful(child, successBatch))
				{
					int indexOfNextPathSegment = indexOfPathSegmentBeingEvaluated + 1;
					if (indexOfNextPathSegment < nodeValueRequirementSeparatedPathSegments.Length)
					{
						// A false result from deeper levels ends this loop too, so one stop
						// request ends the whole search.
						if (child.ForEachNodeWithPathRecursive(path, nodeValueRequirementSeparatedPathSegments, requirementFunctionSets, indexOfNextPathSegment, nodeFoundFunction) == false)
						{
							return false;
						}
					}
					else
					{
						// The callback receives the matched child, its ancestors capped at the
						// path length, and the full original path string.
						NamedNode[] parentNodes = child.GetParentNodes(false, true, nodeValueRequirementSeparatedPathSegments.Length);
						bool shouldKeepGoing = nodeFoundFunction(path, child, parentNodes);
						if (shouldKeepGoing == false)
						{
							return false;
						}
					}
				}
				child = child.NextSibling;
			}
			return true;
		}
		#endregion
		#endregion
	}
}
