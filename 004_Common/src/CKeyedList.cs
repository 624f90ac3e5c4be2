/*
 * Keeps three structures in step: oKeys and oValues hold keys and values at matching positions,
 * and oIndex maps each key to that position so lookups by key avoid a scan. Every change must keep
 * all three consistent. Add and AddIfNew append, so oIndex only gains one entry. Insert, RemoveAt
 * and Remove shift later positions, so they rebuild oIndex through Reindex. Keys are compared by
 * Hashtable rules (Equals and GetHashCode), and values by ArrayList.Contains.
 */
using System;
using System.Collections;

namespace VelledexCollectionLayer
{
    /// <summary>
    /// Ordered keyed list: values are reached by key or by position, and keys keep the order in
    /// which they were added (the layout walks children in that order).
    /// </summary>
    public class CKeyedList
    {
        #region Members
        /// <summary>
        /// Keys in insertion order; the position of a key here is the position of its value in
        /// oValues.
        /// </summary>
        private ArrayList oKeys = new ArrayList();
        private ArrayList oValues = new ArrayList();
        /// <summary>
        /// Key to boxed int position; it is only valid while it matches oKeys, which is why every
        /// shifting operation calls Reindex.
        /// </summary>
        private Hashtable oIndex = new Hashtable();
        #endregion

        #region Properties
        public int Count
        {
            get { return oKeys.Count; }
        }

        /// <summary>Value at a position.</summary>
        public object this[int iIndex]
        {
            get { return oValues[iIndex]; }
        }

        /// <summary>Values in insertion order.</summary>
        public ArrayList Values
        {
            // Returns a shallow copy, so adding to or removing from the returned list leaves this
            // collection unchanged, although the value objects themselves are shared.
            get { return new ArrayList(oValues); }
        }
        #endregion

        #region Methods
        /// <summary>Adds a value; a key that is already there throws.</summary>
        public void Add(object oKey, object oValue)
        {
            if (oIndex.ContainsKey(oKey))
                throw new ArgumentException("Key already present: " + oKey);
            // The new position is taken before appending, so with two keys already present the new
            // key gets position 2, the index it will have after the Add calls below.
            oIndex[oKey] = oKeys.Count;
            oKeys.Add(oKey);
            oValues.Add(oValue);
        }

        public bool AddIfNew(object oKey, object oValue)
        {
            if (oIndex.ContainsKey(oKey))
                return false;
            Add(oKey, oValue);
            return true;
        }

        /// <summary>Replaces the value of a key that is there.</summary>
        public bool ModifyChild(object oKey, object oValue)
        {
            int iIndex = IndexOf(oKey);
            if (iIndex < 0)
                return false;
            oValues[iIndex] = oValue;
            return true;
        }

        public void Insert(int iIndex, object oKey, object oValue)
        {
            if (oIndex.ContainsKey(oKey))
                throw new ArgumentException("Key already present: " + oKey);
            oKeys.Insert(iIndex, oKey);
            oValues.Insert(iIndex, oValue);
            // Everything from iIndex onward moved up by one, so the whole map is rebuilt; this
            // costs time proportional to Count.
            Reindex();
        }

        public bool Contains(object oKey)
        {
            return oIndex.ContainsKey(oKey);
        }

        public bool ContainsKey(object oKey)
        {
            return oIndex.ContainsKey(oKey);
        }

        public bool ContainsValue(object oValue)
        {
            // Linear search using Equals, unlike the key checks, which use the hash table.
            return oValues.Contains(oValue);
        }

        public int IndexOf(object oKey)
        {
            // A null key returns -1 here instead of reaching the Hashtable, and a missing key
            // yields null from the indexer, which also becomes -1.
            object oPos = oKey == null ? null : oIndex[oKey];
            return oPos == null ? -1 : (int)oPos;
        }

        public object GetValue(object oKey)
        {
            int iIndex = IndexOf(oKey);
            // A null result can mean either a missing key or a null value stored under the key.
            return iIndex < 0 ? null : oValues[iIndex];
        }

        public object KeyOf(int iIndex)
        {
            return oKeys[iIndex];
        }

        public void Remove(object oKey)
        {
            int iIndex = IndexOf(oKey);
            // A key that is not present is ignored without an error.
            if (iIndex >= 0)
                RemoveAt(iIndex);
        }

        public void RemoveAt(int iIndex)
        {
            oKeys.RemoveAt(iIndex);
            oValues.RemoveAt(iIndex);
            // Later entries move down by one: with keys A, B, C, removing B moves C from position
            // 2 to 1, and Reindex records that change.
            Reindex();
        }

        public void Clear()
        {
            oKeys.Clear();
            oValues.Clear();
            oIndex.Clear();
        }

        private void Reindex()
        {
            oIndex.Clear();
            for (int i = 0; i < oKeys.Count; i++)
                oIndex[oKeys[i]] = i;
        }
        #endregion
    }
}
