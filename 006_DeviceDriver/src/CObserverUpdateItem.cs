using System;

namespace DeviceDriver
{
	/// <summary>
	/// support class for observer updates
	/// </summary>
	public class CObserverUpdateItem
	{
		private DeviceDriverAccess.Types.tObserverCallBack _pObserverCallBack;
		private DeviceDriverAccess.Types.IAttributeValueBase _pAttributeValueObject;
		private DeviceDriverAccess.Types.tAttributeFlags _enAttributeFlags;
		private DeviceDriverAccess.Types.tParamFlags _enParamFlags;
		private DeviceDriverAccess.Types.eOnOfflineIdx _enOnOffline;
		private int _attributeId;
		/// <summary>
		/// Creates a new instance of the CObserverUpdateItem
		/// </summary>
		/// <param name="pObserverCallBack">Pointer to Observer callback function </param>   
		/// <param name="pAttributeValueObject">Current value of the attribute </param>
		/// <param name="enAttributeFlags">FF Attribute and Param flags</param>
		/// <param name="enParamFlags">FF Attribute and Param flags</param>
		/// <param name="attributeId">The attribute id of the observed attribute</param>
		/// <param name="enOnOffline">Online or offline device</param>
		public CObserverUpdateItem(
			DeviceDriverAccess.Types.tObserverCallBack pObserverCallBack,
			DeviceDriverAccess.Types.IAttributeValueBase pAttributeValueObject,
			DeviceDriverAccess.Types.tAttributeFlags enAttributeFlags,
			DeviceDriverAccess.Types.tParamFlags enParamFlags,
			int attributeId,
			DeviceDriverAccess.Types.eOnOfflineIdx enOnOffline
			)
		{
			// The callback and value are stored by reference, so later changes to the value object
			// show at trigger time.
			_pObserverCallBack = pObserverCallBack;
			_pAttributeValueObject = pAttributeValueObject;
			_enAttributeFlags = enAttributeFlags;
			_enParamFlags = enParamFlags;
			_attributeId = attributeId;
			_enOnOffline = enOnOffline;
		}

		/// <summary>
		/// Triggers this item
		/// </summary>
		public void Trigger()
		{
			// Runs the callback on the calling thread with the values captured at construction.
			_pObserverCallBack(_pAttributeValueObject, _enAttributeFlags, _enParamFlags, _attributeId, _enOnOffline);
		}
	}
}
