/*
 * Keeps a map from string to Type with unique keys sorted by string.CompareOrdinal. It is stored
 * as a circular doubly linked list of TreeNode entries behind a head sentinel whose value is null.
 * TreeIterator and TreeNodeEnumerator walk the same ring forward and treat reaching the head as
 * the end. Lookup and erasure scan from the front and insertion scans from the back, each linear
 * in the size. Every insertion, erasure and clear raises the generation counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;

namespace cliext {
	namespace impl {
		/// <summary>
		/// An entry of TreeMapBase; the entries and the head sentinel form a ring in key order.
		/// </summary>
		internal class TreeNode : INode<GenericPair<string,Type>> {
			internal TreeNode _Prev;
			internal TreeNode _Next;
			internal TreeMapBase _Mycont;
			public GenericPair<string,Type> _Value;

			public TreeNode(TreeMapBase _Cont, GenericPair<string,Type> _Val) {
				_Mycont = _Cont;
				_Value = _Val;
				// A new node links to itself, so the head of an empty map is its own first and
				// last entry and begin() equals end().
				_Prev = this;
				_Next = this;
			}

			public TreeNode next_node() { return _Next; }

			public TreeNode prev_node() { return _Prev; }

			public bool is_head() { return this == _Mycont._Myhead; }

			public IBidirectionalContainer<GenericPair<string,Type>> container() { return _Mycont; }

			/// <summary>
			/// Returns a reference to the field, so callers can change the stored pair in place.
			/// </summary>
			ref GenericPair<string,Type> INode<GenericPair<string,Type>>.get__Value() { return ref _Value; }

			void INode<GenericPair<string,Type>>.set__Value(ref GenericPair<string,Type> _Val) { _Value = _Val; }

			INode<GenericPair<string,Type>> INode<GenericPair<string,Type>>.next_node() { return _Next; }

			INode<GenericPair<string,Type>> INode<GenericPair<string,Type>>.prev_node() { return _Prev; }
		}

		/// <summary>
		/// Points at a node; the head node stands for end().
		/// </summary>
		internal struct TreeIterator {
			internal TreeNode _Mynode;

			public TreeIterator(TreeNode _Node) { _Mynode = _Node; }

			public bool op_Equality(ref TreeIterator _Right) { return _Mynode == _Right._Mynode; }

			public bool op_Inequality(ref TreeIterator _Right) { return _Mynode != _Right._Mynode; }

			/// <summary>
			/// On end() this reads the head's null pair.
			/// </summary>
			public static GenericPair<string,Type> op_MemberSelection(ref TreeIterator _Left) { return _Left._Mynode._Value; }

			/// <summary>
			/// Advances the iterator passed by ref and returns a copy; from the last node it
			/// reaches the head, that is, end().
			/// </summary>
			public static TreeIterator op_Increment(ref TreeIterator _Left) {
				_Left._Mynode = _Left._Mynode._Next;
				return _Left;
			}
		}

		/// <summary>
		/// Walks the ring from a first node until the head, giving key/value pairs.
		/// </summary>
		internal class TreeNodeEnumerator : IEnumerator<KeyValuePair<string,Type>> {
			TreeNode _Myfirst;
			TreeNode _Mynode;

			public TreeNodeEnumerator(TreeNode _First) { _Myfirst = _First; }

			public bool MoveNext() {
				// The first call starts at _Myfirst; on an empty map that is the head, so it
				// returns false at once.
				_Mynode = (_Mynode == null) ? _Myfirst : _Mynode._Next;
				return !_Mynode.is_head();
			}

			public KeyValuePair<string,Type> Current {
				// Copies key and value out, so a later change to the node does not show in a pair
				// already read.
				get { return new KeyValuePair<string,Type>(_Mynode._Value.first, _Mynode._Value.second); }
			}

			object IEnumerator.Current { get { return Current; } }

			public void Reset() { _Mynode = null; }

			public void Dispose() { }
		}

		/// <summary>
		/// Map from string to Type with unique keys in ordinal order: a ring of nodes behind a
		/// head sentinel, without balancing.
		/// </summary>
		internal class TreeMapBase : IBidirectionalContainer<GenericPair<string,Type>>, IEnumerable, IDisposable, ICloneable {
			internal TreeNode _Myhead;
			int _Mysize;
			uint _Mygen;

			public TreeMapBase() {
				_Myhead = new TreeNode(this, null);
			}

			public TreeMapBase(TreeMapBase _Right) : this() {
				// The source's nodes come in sorted order, so each insert stops at the back on its
				// first comparison. The new pairs keep the copy from sharing pair objects with the
				// source.
				GenericPair<TreeNode,bool> _Ins = null;
				for (TreeNode _Node = _Right.front_node(); _Node != _Right._Myhead; _Node = _Node._Next)
					insert_node(ref _Ins, new GenericPair<string,Type>(_Node._Value.first, _Node._Value.second));
			}

			public uint get_generation() { return _Mygen; }

			public int size() { return _Mysize; }

			public TreeNode head_node() { return _Myhead; }

			public TreeNode front_node() { return _Myhead._Next; }

			public TreeIterator begin() { return new TreeIterator(_Myhead._Next); }

			public TreeIterator end() { return new TreeIterator(_Myhead); }

			/// <summary>
			/// Gives the node with the value's key and whether it was inserted; an existing node
			/// keeps its value. Walks from the back, so sorted input is appended at once.
			/// </summary>
			public void insert_node(ref GenericPair<TreeNode,bool> _Ins, GenericPair<string,Type> _Val) {
				// Example with keys a and c: inserting b starts at c, which is greater, steps to a
				// and stops. Inserting d stops at c at once, and inserting c stops at c and finds
				// it equal.
				TreeNode _Where = _Myhead._Prev;
				while (_Where != _Myhead && string.CompareOrdinal(_Where._Value.first, _Val.first) > 0)
					_Where = _Where._Prev;
				if (_Where != _Myhead && string.CompareOrdinal(_Where._Value.first, _Val.first) == 0) {
					_Ins = new GenericPair<TreeNode,bool>(_Where, false);
					return;
				}
				TreeNode _Node = new TreeNode(this, _Val);
				_Node._Prev = _Where;
				_Node._Next = _Where._Next;
				// The old successor's back link is set before _Where._Next is overwritten, since
				// this expression still reads the old successor.
				_Where._Next._Prev = _Node;
				_Where._Next = _Node;
				_Mysize += 1;
				_Mygen += 1;
				_Ins = new GenericPair<TreeNode,bool>(_Node, true);
			}

			/// <summary>
			/// The node must belong to this map and not be the head; its own links are left as they
			/// were.
			/// </summary>
			public void erase_node(TreeNode _Node) {
				_Node._Prev._Next = _Node._Next;
				_Node._Next._Prev = _Node._Prev;
				_Mysize -= 1;
				_Mygen += 1;
			}

			public int erase(string _Keyval) {
				TreeIterator _Where = find(_Keyval);
				if (_Where._Mynode == _Myhead)
					return 0;
				erase_node(_Where._Mynode);
				return 1;
			}

			public TreeIterator find(string _Keyval) {
				TreeNode _Node = _Myhead._Next;
				while (_Node != _Myhead && string.CompareOrdinal(_Node._Value.first, _Keyval) != 0)
					_Node = _Node._Next;
				return new TreeIterator(_Node);
			}

			public int count(string _Keyval) {
				return (find(_Keyval)._Mynode == _Myhead) ? 0 : 1;
			}

			/// <summary>
			/// Relinking the head to itself drops every node at once without visiting them.
			/// </summary>
			public void clear() {
				_Myhead._Next = _Myhead;
				_Myhead._Prev = _Myhead;
				_Mysize = 0;
				_Mygen += 1;
			}

			public virtual Object Clone() {
				return new TreeMapBase(this);
			}

			IEnumerator IEnumerable.GetEnumerator() {
				return new TreeNodeEnumerator(front_node());
			}

			public void Dispose() {
				clear();
			}
		}
	}
}
