/*
 * Builds a tree of a progenitor's descendants. From each person it recurses into the families
 * where that person is a parent, following children whose primary parent is that person. Each
 * person appears once, keyed by ID. If a person is reached again by a shorter path, the nearer
 * generation wins. Nodes are numbered per generation as they are added. Enumeration returns them
 * in generation order and then by that number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using CalnoVia.Utility;

namespace CalnoVia.Genealogy
{
	[DebuggerDisplay("Nodes={nodes.Count}")]
	public sealed class Descendants(Person progenitor, int generations) : IEnumerable<IDescendantNode>
	{
		private const int kMaxGenerations = 256;

		private readonly Dictionary<int, IDescendantNode> _nodes = [];
		/// <summary>
		/// Holds one slot per generation from 0 up to the requested limit. It counts the nodes
		/// added at each generation.
		/// </summary>
		private readonly int[] _countByGeneration = new int[generations + 1];
		private readonly int _generations = generations;

		/// <summary>
		/// Uses 256 as the limit. Recursion that reaches generation 256 then throws
		/// ArgumentException rather than stopping quietly.
		/// </summary>
		public Descendants(Person progenitor) : this(progenitor, kMaxGenerations)
		{
		}

		public Person Progenitor => progenitor;

		public int Count => this._nodes.Count;

		public void AddDescendants()
		{
			if (this.Progenitor == null)
				throw new NullReferenceException("Progenitor is null");

			// The progenitor becomes the root: generation 0, no parent, child number 0.
			this.AddNodes(this.Progenitor, null, 0, 0);
		}

		private void AddNodes(Person person, IDescendantNode? parent, int generation, int childNumber)
		{
			// The hard limit is tested before the requested generation cutoff.
			if (generation >= kMaxGenerations)
				throw new ArgumentException("Generation limit exceeded");
			if (generation > _generations)
				return;

			// Skips the person when they are already placed at this generation or a nearer one.
			// Otherwise the deeper copy is detached first.
			if (DuplicateDescendant(person, generation))
				return;

			DescendantNode node = new(person, parent, generation, childNumber);
			AddNode(person.ID, node);

			parent?.AddChild(node);

			// Child numbers keep counting across all the person's families, so two children in the
			// first family and one in the second get 0, 1 and 2.
			int index = 0;
			for (int i = 0; i < person.Families.Count; i++)
			{
				Family family = person.Families[i];
				Participant self = family.Participants.Get(person);
				if (self.IsParent)
				{
					for (int j = 0; j < family.Participants.Count; j++)
					{
						Participant other = family.Participants[j];
						if (other.IsChild && other.IsPrimaryParent(self))
						{
							AddNodes(other.Person, node, generation + 1, index++);
						}
					}
				}
			}
		}
		private bool DuplicateDescendant(Person person, int generation)
		{
			if (this._nodes.TryGetValue(person.ID, out IDescendantNode? existing))
			{
				// A root node, or a node already at this generation or nearer, is kept.
				if (existing.Parent == null || existing.Generation <= generation)
				{
					// Person's repeat descendancy is in a later generation or in the same generation
					return true;
				}
				// Otherwise, we're taking over the earlier iteration of the person's descendancy path
				_nodes.Remove(person.ID);
				if (existing.Parent is DescendantNode node)
				{
					node.RemoveChild(existing);
				}
			}

			return false;
		}

		private void AddNode(int id, IDescendantNode node)
		{
			_nodes.Add(id, node);
			// Takes the next number for that generation. The first generation 2 node gets 0 and
			// the next gets 1.
			node.GenerationIndex = this._countByGeneration[node.Generation]++;
		}

		public IDescendantNode? GetNode(Person person)
		{
			_nodes.TryGetValue(person.ID, out IDescendantNode? value);
			return value;
		}

		/// <summary>
		/// Returns the chain from the person up to the progenitor, person first. Returns null when
		/// the person is not in the tree.
		/// </summary>
		public List<IDescendantNode>? GetLine(Person person)
		{
			if (!_nodes.TryGetValue(person.ID, out IDescendantNode? node))
				return null;

			List<IDescendantNode> nodes = [];

			for (; node != null; node = node.Parent)
			{
				nodes.Add(node);
			}

			return nodes;
		}

		public IEnumerator<IDescendantNode> GetEnumerator()
		{
			// Sorts a snapshot of the nodes, so the tree can change without disturbing an
			// enumeration already under way.
			List<IDescendantNode> nodes = [.. _nodes.Values];
			nodes.Sort();
			for (int index = 0; index < nodes.Count; index++)
			{
				yield return nodes[index];
			}
		}
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		[DebuggerDisplay("ID={Person.ID}, ChildIndex={ChildIndex}, Gen={Generation}")]
		private class DescendantNode(Person person, IDescendantNode? parent, int generation, int childIndex) : IDescendantNode, IComparable<IDescendantNode>
		{
			public IDescendantNode? Parent => parent;

			public Person Person => person;

			public int ChildIndex { get; private set; } = childIndex;

			public int Generation => generation;

			public int GenerationIndex { get; set; }

			public void AddChild(IDescendantNode child)
			{
				children ??= [];
				children.Add(child);
			}
			public IDescendantNode? GetChild(int childIndex)
			{
				if (children == null || childIndex < 0 || childIndex > children.Count - 1)
					return null;
				return children[childIndex];
			}
			/// <summary>
			/// Each sibling after the removed one, matched by person ID, has its ChildIndex and
			/// GenerationIndex lowered by one. Removing index 1 from 0, 1, 2 turns the old 2 into
			/// 1.
			/// </summary>
			public void RemoveChild(IDescendantNode child)
			{
				if (children == null)
					throw new ArgumentException("Attempt to remove child from empty children list");

				bool reduceChildIndex = false;
				for (int i = 0; i < children.Count; i++)
				{
					if (reduceChildIndex)
					{
						DescendantNode node = (DescendantNode)children[i];
						node.ChildIndex--;
						node.GenerationIndex--;
					}
					if (children[i].Person.ID == child.Person.ID)
						reduceChildIndex = true;
				}
				children.Remove(child);
			}
			/// <summary>
			/// Looks up neighbours through the subject's own parent, not through the node it is
			/// called on. A root has no siblings.
			/// </summary>
			public IDescendantNode? GetPriorSibling(IDescendantNode subject)
			{
				if (subject.Parent == null) return null;
				return subject.Parent.GetChild(subject.ChildIndex - 1);
			}
			public IDescendantNode? GetNextSibling(IDescendantNode subject)
			{
				if (subject.Parent == null) return null;
				return subject.Parent.GetChild(subject.ChildIndex + 1);
			}

			/// <summary>
			/// Orders by generation and then by GenerationIndex. A null node sorts first.
			/// </summary>
			public int CompareTo(IDescendantNode? other)
			{
				if (other == null) return 1;

				int comparison = this.Generation - other.Generation;
				if (comparison == 0)
				{
					comparison = this.GenerationIndex - other.GenerationIndex;
				}
				return comparison;
			}

			private List<IDescendantNode>? children;
		}
	}
}
