/*
 * Extends the base data item for generic items. It exposes the base attribute setter publicly and
 * lets callers overwrite the parameter flags directly. It can re-fire observers for every online
 * attribute, and it holds a value type that is asserted to be null or a concrete class. ToString
 * builds a label from the item's name and TLO id.
 */
#region File details
#endregion

using System;

namespace DeviceDriver
{
	/// <summary>Introduces additional Device Driver functionality of CTLODataItem
	/// needed only for Generic data items.
	/// </summary>
	public class CTLODataItemGeneric : CTLODataItem
	{
		/// <summary>
		/// Null until assigned; when assigned through TypeOfValue, it holds null or a class type
		/// that the setter asserts is non-abstract.
		/// </summary>
		private Type _TypeOfValue;

		public void setAttribute(
			Types.IAttributeValueBase attributeValue,
			Int16 attributeIndex,
			Types.eOnOfflineIdx enOnOffline,
			Types.tAttributeFlags attrFlags)
		{
			base.setAttribute(attributeValue, attributeIndex, enOnOffline, attrFlags);
		}
		public void setAttribute(
			Types.IAttributeValueBase attributeValue,
			Int16 attributeIndex)
		{
			// 0 is passed both as the online/offline index and as the attribute flags.
			setAttribute(attributeValue, attributeIndex, 0, 0);
		}

		public void setParamFlags (Types.tParamFlags paramFlags)
		{
			_enParamFlags = paramFlags;
		}

		public void TriggerAllObservers()
		{
			System.Collections.ArrayList attributeList = getAttributeList(Types.eOnOfflineIdx.ONLINE);
			System.Collections.IEnumerator enumerator = attributeList.GetEnumerator();
			// MoveNext is checked before the loop body, so an empty online attribute list fires no
			// observers at all.
			if(enumerator.MoveNext()) // if more data available...
			{
				do
				{
					// ArrayList stores entries as objects, so each one is converted back to an
					// Int16 attribute index.
					Int16 attributeIndex = System.Convert.ToInt16(enumerator.Current);
					TriggerObservers(
						attributeIndex,
						Types.eOnOfflineIdx.ONLINE,
						true
						,
						false
						);
				} while(enumerator.MoveNext());
			}
		}

		public Type TypeOfValue
		{
			get
			{
				return _TypeOfValue;
			}
			set
			{
				// Null passes the assertion, so the type can be cleared. Interfaces, value types
				// and abstract classes fail it.
				CoDIA.Infrastructure.DesignByContract.DbC.Assert(this, value == null || (value.IsClass && !value.IsAbstract), "set_TypeOfValue - typeOfValue must be a non-abstract class type.");
				_TypeOfValue = value;
			}
		}

        public override string ToString()
        {
            return string.Format("Host Parameter \"{0}\" (TLO-Id: {1})", _strTLOName, _TLOId);
        }
    }
}
