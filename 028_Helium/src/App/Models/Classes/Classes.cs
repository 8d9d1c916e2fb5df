/*
 * A generic tree in which each node keeps its value, a parent link and a linked list of children;
 * AddChild wraps a value in a new node, points its parent back at the calling node, appends it and
 * returns it. Enumerating a node yields only its direct children, not deeper descendants, by
 * handing TreeNodeEnum a list copy of Children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Helium.App.Models.Classes
{
	public class TreeNode<T> : IEnumerable<TreeNode<T>>
	{
		public T Data { get; set; }
		public TreeNode<T> Parent { get; set; }
		public ICollection<TreeNode<T>> Children { get; set; }

		public TreeNode(T data)
		{
			Data = data;
			Children = new LinkedList<TreeNode<T>>();
		}

		public TreeNode<T> AddChild(T child)
		{
			var nodechild = new TreeNode<T>(child) { Parent = this };
			Children.Add(nodechild);
			return nodechild;
		}

		public IEnumerator<TreeNode<T>> GetEnumerator()
		{
			return new TreeNodeEnum<T>(Children.ToList());
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class TreeNodeEnum<T> : IEnumerator<TreeNode<T>>
	{
		public List<TreeNode<T>> Nodes { get; set; }
		/// <summary>
		/// Starts before the first item, so MoveNext must run before Current is read; Reset returns
		/// here.
		/// </summary>
		int position = -1;

		public TreeNodeEnum(List<TreeNode<T>> nodes)
		{
			Nodes = nodes;
		}

		public bool MoveNext()
		{
			position++;
			return (position < Nodes.Count);
		}


		public void Reset()
		{
			position = -1;
		}

		public TreeNode<T> Current
		{
			get
			{
				try
				{
					return Nodes[position];
				}
				catch (IndexOutOfRangeException)
				{
					throw new InvalidOperationException();
				}
			}
		}

		public void Dispose()
		{
		}

		object System.Collections.IEnumerator.Current
		{
			get { return Current; }
		}
	}

}
