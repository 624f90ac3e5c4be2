/*
 * Collects grid vectors as pairs of a description reference and a list of values. The pairs are
 * kept in two parallel lists that share one index.
 */
using System;
using DeviceDriverAccess;
using DeviceDriverAccess.Types;
using int8 = System.SByte;
using int16 = System.Int16;
using int32 = System.Int32;

namespace DeviceDriver
{
	/// <summary>
	/// Class for attribute values of type IAttrValueGridVectors
	/// </summary>
	public class CAttrValueGridVectors : IAttrValueGridVectors
	{
		private System.Collections.ArrayList _VectorDescriptions;
		private System.Collections.ArrayList _Vectors;

		public CAttrValueGridVectors()
		{
			_Vectors = new System.Collections.ArrayList();
			_VectorDescriptions = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Adding to both lists together keeps description i matched with vector i.
		/// </summary>
		public void AddItem(IAttrValueReference vectorDescr, IAttrValueSingleValueList vectorItems)
		{
			_VectorDescriptions.Add(vectorDescr);
			_Vectors.Add(vectorItems);
		}

		public virtual IAttrValueReference GetVectorDescription(UInt16 ItemNo)
		{
			// An index at or beyond the count throws ArgumentOutOfRangeException; an entry of
			// another type comes back as null.
			return _VectorDescriptions[ItemNo] as IAttrValueReference;
		}

		public virtual IAttrValueSingleValueList GetVector(UInt16 ItemNo)
		{
			return _Vectors[ItemNo] as IAttrValueSingleValueList;
		}

		public virtual tListItemFlags GetItem_Flags(UInt16 ItemNo, IDeviceDriver me, eOnOfflineIdx Status)
		{
			// Returns HasNext for every index, whatever the arguments.
			return tListItemFlags.HasNext;
		}

		public virtual UInt16 GetItemCount()
		{
			// A count above 65535 wraps in the UInt16 cast.
			return (UInt16)_Vectors.Count;
		}
	}
}
