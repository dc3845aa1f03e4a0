/*
 * Provides an ordered map from string keys to Type objects on top of the STL/CLR tree base,
 * exposed through standard .NET collection interfaces. StringTypeMap adds an indexer and the
 * IDictionary<string,Type> members. StringTypePairCollection adds an ICollection view over the
 * stored GenericPair entries, SortedStringTypeMap only forwards constructors, and
 * CloneableSortedStringTypeMap adds Clone. Key lookups go through the tree's find, count, erase
 * and insert_node. Members that match a whole key-value pair instead walk every node, from
 * front_node up to the head sentinel.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualC.StlClr.Generic;

#pragma warning disable 1591

namespace cliext
{
 namespace impl
 {
  
  internal class StringTypeMap:TreeMapBase,IDictionary<string,Type>
  {
   public StringTypeMap(StringTypeMap _Right):base(_Right)
   {
   }
   
   /// <summary>
   /// Both accessors call insert_node with a key-only pair, so reading a missing key adds an entry
   /// for it rather than throwing. For an existing key, the node already present is used.
   /// </summary>
   public virtual Type this[string _Key]
   {
    get
    {
     Type _Result = null;
     Microsoft.VisualC.StlClr.GenericPair<TreeNode,bool> _Ins = null;
     insert_node(ref _Ins, new Microsoft.VisualC.StlClr.GenericPair<string,Type>(_Key));
     _Result = _Ins.first._Value.second;
     return _Result;
    }
    set
    {
     TreeNode _Node = null;
     Microsoft.VisualC.StlClr.GenericPair<TreeNode,bool> _Ins = null;
     insert_node(ref _Ins, new Microsoft.VisualC.StlClr.GenericPair<string,Type>(_Key));
     _Node = _Ins.first;
     // Writes into the node's pair, so an existing key keeps its place and only its mapped Type
     // changes.
     _Node._Value.second = value;
    }
   }

   int ICollection<KeyValuePair<string,Type>>.Count
   {
    get
    {
     int _Result = size();
     return _Result;
    }
   }

   bool ICollection<KeyValuePair<string,Type>>.IsReadOnly
   {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
     bool _Result = false;
     return _Result;
    }
   }

   /// <summary>
   /// Walks backward from the head sentinel and fills the array from the end, so entries land in
   /// ascending key order. For example, with three entries and _First 2, the last key goes to index
   /// 4, the middle one to 3 and the first to 2.
   /// </summary>
   void ICollection<KeyValuePair<string,Type>>.CopyTo(KeyValuePair<string,Type>[] _Dest, int _First)
   {
    TreeNode _Node = null;
    _Node = head_node();
    int _Count = size();
    while (( _Count -= 1 ) >= 0)
    {
     _Node = _Node.prev_node();
     KeyValuePair<string,Type> _Temp = new KeyValuePair<string,Type>(_Node._Value.first, _Node._Value.second);
     _Dest[_First + _Count] = _Temp;
    }
   }
   
   IEnumerator<KeyValuePair<string,Type>> IEnumerable<KeyValuePair<string,Type>>.GetEnumerator()
   {
    IEnumerator<KeyValuePair<string,Type>> _Result = new TreeNodeEnumerator(front_node());
    return _Result;
   }
   
   /// <summary>
   /// _Ins is discarded, so the caller is not told whether the key was new.
   /// </summary>
   void IDictionary<string,Type>.Add(string _Keyval, Type _Mappedval)
   {
    Microsoft.VisualC.StlClr.GenericPair<TreeNode,bool> _Ins = null;
    insert_node(ref _Ins, new Microsoft.VisualC.StlClr.GenericPair<string,Type>(_Keyval, _Mappedval));
   }
   
   void ICollection<KeyValuePair<string,Type>>.Add(KeyValuePair<string,Type> _Kvpair)
   {
    Microsoft.VisualC.StlClr.GenericPair<TreeNode,bool> _Ins = null;
    insert_node(ref _Ins, new Microsoft.VisualC.StlClr.GenericPair<string,Type>(_Kvpair.Key, _Kvpair.Value));
   }
   
   void ICollection<KeyValuePair<string,Type>>.Clear()
   {
    clear();
   }
   
   [return: MarshalAs(UnmanagedType.U1)]
   bool ICollection<KeyValuePair<string,Type>>.Contains(KeyValuePair<string,Type> _Kvpair)
   {
    bool _Result = false;
    Microsoft.VisualC.StlClr.GenericPair<string,Type> _Tempval = null;
    TreeNode _Node = null;
    _Tempval = new Microsoft.VisualC.StlClr.GenericPair<string,Type>(_Kvpair.Key, _Kvpair.Value);
    // Linear scan: the key is compared with Equals on the caller's key and the value with static
    // object.Equals, so two null Types compare equal.
    for (_Node = front_node(); _Node != head_node(); _Node = _Node.next_node())
     if (_Tempval.first.Equals(_Node._Value.first) && Equals(_Tempval.second, _Node._Value.second))
     {
      _Result = true;
      break;
     }
    return _Result;
   }
   
   [return: MarshalAs(UnmanagedType.U1)]
   bool IDictionary<string,Type>.Remove(string _Keyval)
   {
    // erase returns how many entries were removed, so true means the key was present.
    bool _Result = erase(_Keyval) != 0;
    return _Result;
   }
   
   [return: MarshalAs(UnmanagedType.U1)]
   bool ICollection<KeyValuePair<string,Type>>.Remove(KeyValuePair<string,Type> _Kvpair)
   {
    bool _Result = false;
    TreeNode _Node = null;
    // Erases only the first node whose key and value both match, then stops.
    for (_Node = front_node(); _Node != head_node(); _Node = _Node.next_node())
     if (_Kvpair.Key.Equals(_Node._Value.first) && Equals(_Kvpair.Value, _Node._Value.second))
     {
      erase_node(_Node);
      _Result = true;
      break;
     }
    return _Result;
   }

   ICollection<string> IDictionary<string,Type>.Keys
   {
    get
    {
     List<string> _Keys = null;
     _Keys = new List<string>();
     ICollection<string> _Result;
     
     // Builds a new List in iterator order on each read; the list is a snapshot, so later changes
     // to the map do not show in it.
     TreeIterator i = begin();
     TreeIterator _Last = end();
     while (i.op_Inequality(ref _Last))
     {
      _Keys.Add(TreeIterator.op_MemberSelection(ref i).first);
      i = TreeIterator.op_Increment(ref i);
      _Last = end();
     }
     _Result = _Keys;
     return _Result;
    }
   }
   
   ICollection<Type> IDictionary<string,Type>.Values
   {
    get
    {
     List<Type> _Values = null;
     _Values = new List<Type>();
     ICollection<Type> _Result;
     
     // Same snapshot walk as Keys, collecting the mapped Types in key order.
     TreeIterator i = begin();
     TreeIterator _Last = end();
     while (i.op_Inequality(ref _Last))
     {
      _Values.Add(TreeIterator.op_MemberSelection(ref i).second);
      i = TreeIterator.op_Increment(ref i);
      _Last = end();
     }
     _Result = _Values;
     return _Result;
    }
   }
   
   [return: MarshalAs(UnmanagedType.U1)]
   bool IDictionary<string,Type>.ContainsKey(string _Keyval)
   {
    // A nonzero count from the tree means the key is present.
    bool _Result = count(_Keyval) != 0;
    return _Result;
   }
   
   [return: MarshalAs(UnmanagedType.U1)]
   bool IDictionary<string,Type>.TryGetValue(string _Keyval, out Type _Mappedval)
   {
    bool _Result;
    // find returns end() for a missing key, which is how the absent case is detected and
    // _Mappedval set to null.
    TreeIterator _Where = find(_Keyval);
    TreeIterator _Last = end();
    
    if (_Where.op_Equality(ref _Last))
    {
     _Mappedval = null;
     _Result = false;
    }
    else
    {
     _Mappedval = TreeIterator.op_MemberSelection(ref _Where).second;
     _Result = true;
    }
    return _Result;
   }

   public StringTypeMap()
   {
   }
  }
  
  [System.Reflection.DefaultMemberAttribute("Item")]
  internal class StringTypePairCollection:StringTypeMap,ICollection<Microsoft.VisualC.StlClr.GenericPair<string,Type>>
  {
   public StringTypePairCollection(StringTypePairCollection _Right):base(_Right)
   {
   }
   
   int ICollection<Microsoft.VisualC.StlClr.GenericPair<string,Type>>.Count
   {
    get
    {
     int _Result = size();
     return _Result;
    }
   }

   bool ICollection<Microsoft.VisualC.StlClr.GenericPair<string,Type>>.IsReadOnly
   {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
     bool _Result = false;
     return _Result;
    }
   }

   /// <summary>
   /// Same backward fill as the KeyValuePair CopyTo, but each node's _Value is placed into the
   /// array directly instead of a new KeyValuePair.
   /// </summary>
   void ICollection<Microsoft.VisualC.StlClr.GenericPair<string,Type>>.CopyTo(Microsoft.VisualC.StlClr.GenericPair<string,Type>[] _Dest, int _First)
   {
    int _Count;
    TreeNode _Node = null;
    _Node = head_node();
    for (_Count = size(); ( _Count -= 1 ) >= 0; )
    {
     _Node = _Node.prev_node();
     _Dest[_First + _Count] = _Node._Value;
    }
   }
   
   IEnumerator<Microsoft.VisualC.StlClr.GenericPair<string,Type>> IEnumerable<Microsoft.VisualC.StlClr.GenericPair<string,Type>>.GetEnumerator()
   {
    IEnumerator<Microsoft.VisualC.StlClr.GenericPair<string,Type>> _Result = new Microsoft.VisualC.StlClr.TreeEnumerator<string,Microsoft.VisualC.StlClr.GenericPair<string,Type>>(front_node());
    return _Result;
   }

   /// <summary>
   /// The caller's pair is passed straight to insert_node, and the insertion result is discarded as
   /// in the IDictionary Add.
   /// </summary>
   void ICollection<Microsoft.VisualC.StlClr.GenericPair<string,Type>>.Add(Microsoft.VisualC.StlClr.GenericPair<string,Type> _Val)
   {
    Microsoft.VisualC.StlClr.GenericPair<TreeNode,bool> _Ins = null;
    insert_node(ref _Ins, _Val);
   }
   
   void ICollection<Microsoft.VisualC.StlClr.GenericPair<string,Type>>.Clear()
   {
    clear();
   }
   
   [return: MarshalAs(UnmanagedType.U1)]
   bool ICollection<Microsoft.VisualC.StlClr.GenericPair<string,Type>>.Contains(Microsoft.VisualC.StlClr.GenericPair<string,Type> _Val)
   {
    bool _Result = false;
    TreeNode _Node = null;
    for (_Node = front_node(); _Node != head_node(); _Node = _Node.next_node())
     if (_Val.first.Equals(_Node._Value.first) && Equals(_Val.second, _Node._Value.second))
     {
      _Result = true;
      break;
     }
    return _Result;
   }
   
   [return: MarshalAs(UnmanagedType.U1)]
   bool ICollection<Microsoft.VisualC.StlClr.GenericPair<string,Type>>.Remove(Microsoft.VisualC.StlClr.GenericPair<string,Type> _Val)
   {
    bool _Result = false;
    TreeNode _Node = null;
    // Like the KeyValuePair Remove: the first node matching both key and value is erased and the
    // scan stops.
    for (_Node = front_node(); _Node != head_node(); _Node = _Node.next_node())
     if (_Val.first.Equals(_Node._Value.first) && Equals(_Val.second, _Node._Value.second))
     {
      erase_node(_Node);
      _Result = true;
      break;
     }
    return _Result;
   }

   public StringTypePairCollection()
   {
   }
  }
  
  [System.Reflection.DefaultMemberAttribute("Item")]
  internal class SortedStringTypeMap:StringTypePairCollection
  {
   public SortedStringTypeMap(SortedStringTypeMap _Right):base(_Right)
   {
   }

   public SortedStringTypeMap()
   {
   }
  }
 }
 
 [System.Reflection.DefaultMemberAttribute("Item")]
 internal class CloneableSortedStringTypeMap:cliext.impl.SortedStringTypeMap
 {
  public CloneableSortedStringTypeMap(CloneableSortedStringTypeMap _Right):base(_Right)
  {
  }
  /// <summary>
  /// Returns a new map built from this one through the copy constructor chain that ends in the
  /// TreeMapBase(_Right) constructor.
  /// </summary>
  public override Object Clone()
  {
   Object _Result = new CloneableSortedStringTypeMap(this);
   return _Result;
  }
  public CloneableSortedStringTypeMap()
  {
  }
 }
}
