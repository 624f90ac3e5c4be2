/*
 * Turns a tree of CEData menu nodes into a matching tree of RenderingEngine.CRenderObject nodes
 * and passes it to a CalculateLayout engine sized to the display area. REICompatibleCollection
 * builds the root node, and InputHashTable adds the children recursively, keyed by identifier.
 * Each node gets a type string, and some also get a fixed or data-derived size. RenderControls
 * lays out the tree built from the given node itself. InitCreateControls first climbs to a
 * container node, chosen from GetDDType and the tree shape, lays that out, then uses FindControls
 * to return the laid-out object matching the selected node. szDisplayArea is shared state: both
 * layout paths read it, and the width-limited overload narrows it.
 */
using System;
using System.Reflection;
using System.Drawing;
using VelledexCollectionLayer;


namespace IxmeMex
{
	/// <summary>
	/// Class to create equivalent controls used for rendering.
	/// </summary>
	public class CRenderControls
	{
		/// <summary>
		/// RenderingEngine instance
		/// </summary>
		public RenderingEngine.IRenderingEngine ioIRenderingEngine;
		/// <summary>
		/// Display size
		/// </summary>
		public System.Drawing.Size szDisplayArea;
		/// <summary>
		/// Menu type of the window content the controls are laid out in
		/// </summary>
		public enumMenuType menutype = enumMenuType.UNKNOWN;
		/// <summary>
		/// Display scaling in percent (100 at 96 dpi)
		/// </summary>
		public static double dRatio = 100;
		/// <summary>
		/// Layout service for controls shown in an area of the given size.
		/// </summary>
		public CRenderControls(System.Drawing.Size szDisplay)
		{
			// The size is kept in a mutable field; the width-limited InitCreateControls overload
			// can shrink its Width, and both layout paths copy it onto the root render object
			// before layout.
			this.szDisplayArea = szDisplay;
		}
		

		/// <summary>
		/// This function will determine of the current window is XPD1 or XPS menu
		/// </summary>
		public bool GetDDType(CEData objCEData)
		{
			// ret only ever moves from false to true, so one matching ancestor is enough; if the
			// walk throws, for example on a missing parent or label, whatever was found so far is
			// returned.
			bool ret=false;
			try
			{
				// The starting node's own label is never tested, because the loop steps to the
				// parent before checking. A node that is itself root_menu returns false at once,
				// and the root_menu node's own label is the last one tested.
				while(objCEData.sIdentifier != "root_menu")
				{
					objCEData = objCEData.oParent;
					// ToLower makes the match case-insensitive, so "Configure" or "SERVICE TOOLS"
					// also match; the walk continues upward after a match.
					if((objCEData.sLabel.ToLower()=="overview") || (objCEData.sLabel.ToLower()=="configure") ||
						(objCEData.sLabel.ToLower()=="service tools") )
					{
						ret = true;
					}
				}
				return ret;
			}
			catch(Exception)
			{
				return ret;
			}
		}

		/// <summary>
		/// This function will Init or first Create theControls
		/// Which will eventually be rendered
		/// </summary>
		public RenderingEngine.CRenderObject InitCreateControls(CEData oDataMenuSelected)
		{
			// Return object Renderobject
			RenderingEngine.CRenderObject oCRenderObject=null;

			// Any exception in the tree walk or layout is logged and null is returned. Reading
			// eStyle on a null parent or grandparent of a shallow node is one such case.
			try
			{
				CEData oTempDataStore=null;
				RenderingEngine.CRenderObject oCRenderObjectParent=null;
				RenderingEngine.CRenderObject oLocalTempRenderObjHolder = null;

				// Since this is a init function the required Data
				// object alone must be taken and checked for existence in the rendering engine

				if(this.GetDDType(oDataMenuSelected))
				{
					// Under those labelled sections the layout root depends on the tree shape.
					// When both the parent and the grandparent are GROUP, the root is the node
					// above the grandparent, one level above both groups.
					if(((oDataMenuSelected.oParent.eStyle == enumMenuType.GROUP)) &&
						((oDataMenuSelected.oParent.oParent.eStyle == enumMenuType.GROUP)))
					{
						/// XPS - DD menus with page grouping vs XPD menus withOUT page groupings. 
						/// Fetch the first control which is like page. 
						CEData oGroupData = oDataMenuSelected.oParent.oParent;
						oTempDataStore = oGroupData.oParent;
						oCRenderObjectParent=this.REICompatibleCollection(oTempDataStore);
					}
					else if((oDataMenuSelected.oParent.oParent is CEWindow))
					{
						// Under a window whose children are not pages, the selected node's
						// immediate parent is the root; otherwise the grandparent, which is the
						// window itself, is used.
						if(((CEWindow)oDataMenuSelected.oParent.oParent).bChaildIsPage == false)
						{
							oTempDataStore = oDataMenuSelected.oParent;
							oCRenderObjectParent=this.REICompatibleCollection(oTempDataStore);
						}
						else
						{
							oTempDataStore = oDataMenuSelected.oParent.oParent;
							oCRenderObjectParent=this.REICompatibleCollection(oTempDataStore);
						}
					}
					else
					{
						// Any other shape under those sections lays out from the grandparent.
						oTempDataStore = oDataMenuSelected.oParent.oParent;
						oCRenderObjectParent=this.REICompatibleCollection(oTempDataStore);
					}
				}
				else
				{
					// Outside those sections the selected node's parent is laid out, so the
					// selected node is one of its direct children.
					oTempDataStore = oDataMenuSelected.oParent;
					oCRenderObjectParent=this.REICompatibleCollection(oTempDataStore);
				}

				// REICompatibleCollection gives null only for a null input or an exception before
				// its object is created, so this mainly catches a missing container node.
				if(oCRenderObjectParent == null)
				{
					// Return this object if there is no rendered parent object
					// Let the Core Handle it.
					return oCRenderObject;
				}
			
				// Each call creates a new CalculateLayout instance and stores it in
				// ioIRenderingEngine.
				this.ioIRenderingEngine = new RenderingEngine.CalculateLayout();
				// The root takes the full display area size before layout; any size
				// REICompatibleCollection set on it, such as an image's, is overwritten here.
				oCRenderObjectParent.Size = new Size(this.szDisplayArea.Width,this.szDisplayArea.Height);
				oLocalTempRenderObjHolder = this.ioIRenderingEngine.RenderDataObjects(oCRenderObjectParent);
				
				// When layout yields nothing there is no tree to search, and null is returned.
				if(oLocalTempRenderObjHolder == null)
				{
					return oCRenderObject;
				}

				// The search runs on the tree returned by RenderDataObjects, not on the tree built
				// before layout; the result stays null if nothing matches.
				this.FindControls(oDataMenuSelected, oLocalTempRenderObjHolder, ref oCRenderObject);
			}
			catch(Exception ex)
			{
				Logger.CLog.AddToErrorLog(ex.ToString(),"[CRenderControls -" + MethodBase.GetCurrentMethod().Name + "] : ");			
			}
			return oCRenderObject;
		}

		/// <summary>
		/// Same as InitCreateControls(CEData), with the layout width bounded by fMaxWidth (a
		/// splitter distance or a width in pixels) where it is greater than 0.
		/// </summary>
		public RenderingEngine.CRenderObject InitCreateControls(CEData oDataMenuSelected, float fMaxWidth)
		{
			// Only a positive width smaller than the current one is applied, and it is written
			// into szDisplayArea, so the narrowing persists for later calls on this instance.
			// Example: Width 1024 with fMaxWidth 600.7 becomes 600 after the cast truncates;
			// fMaxWidth 0 or 1200 leaves 1024.
			if(fMaxWidth > 0 && fMaxWidth < this.szDisplayArea.Width)
			{
				this.szDisplayArea.Width = (int)fMaxWidth;
			}
			return this.InitCreateControls(oDataMenuSelected);
		}

		// Parameter is a renderObject instead of data object since the data
		// object type must match the parent type
		/// <summmary>
		///Recursive function which checks the identifier and returns 
		/// </summmary>
		protected void FindControls(CEData oFindDataOnj, RenderingEngine.CRenderObject ChildControl, ref RenderingEngine.CRenderObject RenderedReturnObj)
		{
			try
			{
				// Depth-first search: each child is tested, and a child that does not match is
				// searched recursively before its next sibling is tested.
				for(int i=0; i<ChildControl.oMenuChildCollection.Count; i++)
				{
					RenderingEngine.CRenderObject oRenderObjChild = (RenderingEngine.CRenderObject)ChildControl.oMenuChildCollection[i];
					
					/// Only Compare identifiers for staic text & match the parent identifiers to avoid duplication
					if((oFindDataOnj is IxmeMex.CEStaticText)  && 
						(oRenderObjChild.sType == "STATIC") && 
						(oRenderObjChild.sIdentifier == ((CEStaticText)oFindDataOnj).sKey &&
						oRenderObjChild.oParent.sIdentifier == oFindDataOnj.oParent.sIdentifier))
					{
						// Static render children are keyed by the CEStaticText sKey in
						// InputHashTable, which is why the key, not sIdentifier, is compared here.
						RenderedReturnObj = oRenderObjChild;
						break;
					}
					/// Matching the identifiers and parent identifiers
					else if((oRenderObjChild.sIdentifier == oFindDataOnj.sIdentifier) &&
						(oRenderObjChild.oParent.sIdentifier == oFindDataOnj.oParent.sIdentifier))
					{
						// break ends only this level's loop; the matched child's own children are
						// not searched.
						RenderedReturnObj = oRenderObjChild;
						break;
					}
					else if(ChildControl.oMenuChildCollection.Count > 0)
					{
						// A match found in this subtree does not stop the caller's loop, so a
						// later match among siblings at an outer level replaces RenderedReturnObj.
						this.FindControls(oFindDataOnj, oRenderObjChild, ref RenderedReturnObj);
					}
				}
			}
			catch(Exception ex)
			{
				// An exception, such as a null oParent on the data node or on a render child, is
				// logged and ends the search at this level, leaving RenderedReturnObj as it was.
				Logger.CLog.AddToErrorLog(ex.ToString(),"[CRenderControls -" + MethodBase.GetCurrentMethod().Name + "] : ");			
			}
		}
 
		/// <summary>
		/// This function will Render the Controls
		/// Which will eventually be rendered
		/// </summary>
		public RenderingEngine.CRenderObject RenderControls(CEData oDataMenuSelected)
		{
			// Return object Renderobject
			RenderingEngine.CRenderObject oCRenderObject=null;
			// The method returns the tree produced by the layout engine, not the one built by
			// REICompatibleCollection, so this stays null for a null input or when an exception
			// occurs.
			RenderingEngine.CRenderObject oLocTempRenderObjHolder=null;

			try
			{
				// Unlike InitCreateControls, the selected node itself is the layout root, with no
				// container search.
				oCRenderObject = this.REICompatibleCollection(oDataMenuSelected);

				if(oCRenderObject!=null)
				{
					this.ioIRenderingEngine = new RenderingEngine.CalculateLayout();
					oCRenderObject.Size = new Size(this.szDisplayArea.Width,this.szDisplayArea.Height);
					oLocTempRenderObjHolder = this.ioIRenderingEngine.RenderDataObjects(oCRenderObject);
				}
			}
			catch(Exception ex)
			{
				Logger.CLog.AddToErrorLog(ex.ToString(),"[CRenderControls -" + MethodBase.GetCurrentMethod().Name + "] : ");
			}

			return oLocTempRenderObjHolder;
		}


		/// <summary>
		/// Builds the root render object for one CEData node and, through InputHashTable, its whole
		/// subtree. A null node gives null, and an invalid node gives an empty object with no
		/// identifier, type or children. An exception is logged, and whatever was built so far is
		/// returned.
		/// </summary>
		private RenderingEngine.CRenderObject REICompatibleCollection(CEData oDataMenuSelected)
		{

			RenderingEngine.CRenderObject oCRenderObject=null;

			try
			{
				if(oDataMenuSelected==null)
				{
					return oCRenderObject;
				}
			
				oCRenderObject = new RenderingEngine.CRenderObject();

				// Validity is checked before the style switch, so an invalid root is never
				// recursed into.
				if(!oDataMenuSelected.bValidity)
				{
					return oCRenderObject;
				}

				RenderingEngine.CRenderStaticObject oCRenderStaticObject;
				// Each style copies sIdentifier and sets a type string. The root gets fewer sizes
				// and subtypes than InitCreateControls gives children: only the bit-enum and image
				// sizes below.
				switch(oDataMenuSelected.eStyle)
				{	
					case enumMenuType.MENU:
						{
							oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
							oCRenderObject.sType = "MENU";
							break;
						}
					case enumMenuType.WINDOW:
						{
							oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
							oCRenderObject.sType = "WINDOW";
							break;
						}
					case enumMenuType.DIALOG:
						{
							oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
							oCRenderObject.sType = "DIALOG";
							break;
						}
					case enumMenuType.PAGE:
					{

						oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
						oCRenderObject.sType = "PAGE";
						break;
					}
					case enumMenuType.GROUP:
					{
						oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
						oCRenderObject.sType = "GROUP";

						break;
					}
					case enumMenuType.VARIABLE:
						switch(oDataMenuSelected.eType)
						{
							// A NONE variable leaves identifier and type null but still has its
							// children added below.
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_NONE:
							break;
							
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_FLOAT:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_DOUBLE:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_SEG_FLOAT:
							{
								oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
								oCRenderObject.sType = "VFLOATS";
								break;
							}
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_INTEGER8:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_INTEGER16:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_INTEGER32:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_INTEGER64:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_UINTEGER8:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_UINTEGER16:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_UINTEGER32:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_UINTEGER64:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_BOOLEAN:
							{
								oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
								oCRenderObject.sType = "VINTEGERS";
								break;
							}
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_ENUM_U8:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_ENUM_U16:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_ENUM_U32:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_ENUM_BIT:
							{						
								oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
								oCRenderObject.sType = "VENUMS";
								break;
							}
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_BITENUM8:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_BITENUM16:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_BITENUM32:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_BITENUM64:
							{
								oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
								oCRenderObject.sType = "VBITENUM";
								// The height is 40 per item, so 3 items give 120. The cast throws
								// for a node that is not a CEVariableBitEnum, and the catch then
								// returns the object with identifier and type set but no children.
								oCRenderObject.Size = new System.Drawing.Size(RenderingEngine.Default.VBITENUM3CX, ((CEVariableBitEnum)oDataMenuSelected).Items.Count*40);
								break;
							}
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_DATE:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_TIME:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_TIME_VALUE:
							{						
								oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
								oCRenderObject.sType = "VDATETIME";
								break;
							}
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_INDEX:
							{						
								oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
								oCRenderObject.sType = "INDEX";
								break;
							}
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_ASCII:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_STRING_60:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_STRING_80:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_PASSWORD:
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_EUC:
							{						
								oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
								oCRenderObject.sType = "VSTRINGS";
								break;
							}
							// DDTIME and duration values share the VDATETIME type with date and
							// time values.
							case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_DDTIME:
							case SDKTYPELIBLib.enumSDKVariableType.enumSDKVariableTypeDURATION:
							{
								oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
								oCRenderObject.sType = "VDATETIME";
								break;
							}
							default:
								break;
						}
						break;
					case enumMenuType.IMAGE:
						{
							oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
							oCRenderObject.sType = "IMAGE";
							// Without image data the size stays at its default; GetImage is called
							// once for each dimension.
							if(((CEImage)oDataMenuSelected).ioISDKDDImageData != null)
							{
								
								oCRenderObject.Size =new System.Drawing.Size(((CEImage)oDataMenuSelected).GetImage().Width,
									((CEImage)oDataMenuSelected).GetImage().Height);
							}
							break;
						}
					case enumMenuType.CHART:
						{
							oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
							oCRenderObject.sType = "CHART";
							break;
						}
					case enumMenuType.GRAPH:
						{
							oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
							oCRenderObject.sType = "GRAPH";
							break;
						}
					case enumMenuType.GRID:
						{
							oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
							oCRenderObject.sType = "GRID";
							break;
						}
					case enumMenuType.METHOD:
						{
							oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
							oCRenderObject.sType = "METHOD";
							break;
						}
					case enumMenuType.STATICTXT:
						{
							// Static text becomes a CRenderStaticObject carrying the label; the
							// root uses sIdentifier, while static children in InputHashTable use
							// sKey.
							oCRenderStaticObject = new RenderingEngine.CRenderStaticObject();
							oCRenderStaticObject.sIdentifier = oDataMenuSelected.sIdentifier;
							oCRenderStaticObject.sType = "STATIC";
							oCRenderStaticObject.sStaticText = oDataMenuSelected.sLabel;
							oCRenderObject = oCRenderStaticObject;
							break;
						}
					case enumMenuType.SEPERATOR:
						{
							oCRenderObject.sIdentifier = oDataMenuSelected.sIdentifier;
							oCRenderObject.sType = oDataMenuSelected.sValue; // this property states if horizontal or vertical line
							break;
						}
					// UNKNOWN and unlisted styles leave the object blank, but its children are
					// still processed.
					case enumMenuType.UNKNOWN:
						break;
					default:
						break;
				}

				// Only a valid node reaches this point; a null or empty child collection leaves
				// the root without children.
				CKeyedList colChildCollection = oDataMenuSelected.oMenuChildCollection;
	
				if(colChildCollection!=null)
				{
					if(colChildCollection.Count>0)
					{
						this.InputHashTable(oCRenderObject, colChildCollection);
					}
				}
			}
			catch(Exception ex)
			{
				Logger.CLog.AddToErrorLog(ex.ToString(),"[CRenderControls -" + MethodBase.GetCurrentMethod().Name + "] : ");			
			}
			return oCRenderObject;
		}

		/// <summary>
		/// Recursively converts each CEData in oKeyedList into a render object and adds it to
		/// oCRenderParentObject.oMenuChildCollection, keyed by identifier, then descends into its
		/// children. An item that is skipped, has no identifier, or repeats an existing key is left
		/// out together with its subtree. An exception is logged and stops the remaining items at
		/// that level.
		/// </summary>
		public void InputHashTable(RenderingEngine.CRenderObject oCRenderParentObject, CKeyedList oKeyedList)
		{
			try
			{
				RenderingEngine.CRenderObject oCRenderObject=null;
				CKeyedList coChidlCollection=null;
				CEData oCEData=null;

				for(int i=0; i < oKeyedList.Count; i++)
				{
					// A new render object and a cleared child list for each item, so nothing from
					// the previous item's render object carries over.
					oCRenderObject = new RenderingEngine.CRenderObject();
					coChidlCollection = null;
					// oCEData is declared outside the loop and not reset, so an item that is not a
					// CEData is handled as the most recent CEData item.
					if(oKeyedList[i] is IxmeMex.CEData)
					{
						oCEData = (CEData)oKeyedList[i];
					}
					
					// This is reached only while no CEData has been seen yet, and returning
					// abandons every remaining item in the list, not just this one.
					if(oCEData == null)
					{
						return;
					}

					CEImage oLocalCEImage;
					CEStaticText localCEStaticText = null;// For seperator hack
					RenderingEngine.CRenderStaticObject localRenderStaticObject =null;// For seperator hack
					// Inside this switch, continue drops the item entirely, while break goes on to
					// the add step after the switch.
					switch(oCEData.eStyle)
					{	
						case enumMenuType.UNKNOWN:
							continue;
						case enumMenuType.MENU:
						    // Container styles (menu, window, dialog, page and group) are dropped
						    // when invalid; otherwise their children are queued for recursion.
						    if(!oCEData.bValidity)
							{
								continue;
							}
							if(oCEData.oMenuChildCollection!=null) 
							{
								coChidlCollection = oCEData.oMenuChildCollection;
							}
							oCRenderObject.sIdentifier = oCEData.sIdentifier;
							oCRenderObject.sType = "MENU";
							break;

						case enumMenuType.WINDOW:
							if(!oCEData.bValidity)
							{
								continue;
							}
							if(oCEData.oMenuChildCollection!=null) 
							{
								coChidlCollection = oCEData.oMenuChildCollection;
							}
							oCRenderObject.sIdentifier = oCEData.sIdentifier;
							oCRenderObject.sType = "WINDOW";
							break;

						case enumMenuType.DIALOG:
							if(!oCEData.bValidity)
							{
								continue;
							}
							if(oCEData.oMenuChildCollection!=null) 
							{
								coChidlCollection = oCEData.oMenuChildCollection;
							}
							oCRenderObject.sIdentifier = oCEData.sIdentifier;
							oCRenderObject.sType = "DIALOG";
							break;

						case enumMenuType.PAGE:
							if(!oCEData.bValidity)
							{
								continue;
							}
							if(oCEData.oMenuChildCollection!=null) 
							{
								coChidlCollection = oCEData.oMenuChildCollection;
							}
							oCRenderObject.sIdentifier = oCEData.sIdentifier;
							oCRenderObject.sType = "PAGE";
							break;

						case enumMenuType.GROUP:
							if(!oCEData.bValidity)
							{
								continue;
							}
							if(oCEData.oMenuChildCollection!=null) 
							{
								coChidlCollection = oCEData.oMenuChildCollection;
							}
							oCRenderObject.sIdentifier = oCEData.sIdentifier;
							oCRenderObject.sType = "GROUP";
							break;
						case enumMenuType.VARIABLE:
							switch(oCEData.eType)
							{
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_NONE:
									// A continue inside the nested switch still continues the
									// outer for loop, so NONE items are never added.
									continue;// continue to indicate error -> No variable of NONE exists

								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_FLOAT:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_DOUBLE:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_SEG_FLOAT:
									if(!oCEData.bValidity)
									{
										continue;
									}
									if(oCEData.oMenuChildCollection!=null) 
									{
										coChidlCollection = oCEData.oMenuChildCollection;
									}
									oCRenderObject.sIdentifier = oCEData.sIdentifier;
									oCRenderObject.sType = "VFLOATS";
									break;
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_INTEGER8:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_INTEGER16:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_INTEGER32:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_INTEGER64:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_UINTEGER8:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_UINTEGER16:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_UINTEGER32:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_UINTEGER64:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_BOOLEAN:
									if(!oCEData.bValidity)
									{
										continue;
									}
									if(oCEData.oMenuChildCollection!=null) 
									{
										coChidlCollection = oCEData.oMenuChildCollection;
									}
									oCRenderObject.sIdentifier = oCEData.sIdentifier;
									oCRenderObject.sType = "VINTEGERS";
									break;
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_ENUM_U8:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_ENUM_U16:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_ENUM_U32:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_ENUM_BIT:
									if(!oCEData.bValidity)
									{
										continue;
									}
									if(oCEData.oMenuChildCollection!=null) 
									{
										coChidlCollection = oCEData.oMenuChildCollection;
									}						
									oCRenderObject.sIdentifier = oCEData.sIdentifier;
									oCRenderObject.sType = "VENUMS";
									break;
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_INDEX:
									if(!oCEData.bValidity)
									{
										continue;
									}
									if(oCEData.oMenuChildCollection!=null) 
									{
										coChidlCollection = oCEData.oMenuChildCollection;
									}						
									oCRenderObject.sIdentifier = oCEData.sIdentifier;
									oCRenderObject.sType = "INDEX";
									break;
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_BITENUM8:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_BITENUM16:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_BITENUM32:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_BITENUM64:
									if(!oCEData.bValidity)
									{
										continue;
									}
									if(oCEData.oMenuChildCollection!=null) 
									{
										coChidlCollection = oCEData.oMenuChildCollection;
									}
									oCRenderObject.sIdentifier = oCEData.sIdentifier;
									oCRenderObject.sType = "VBITENUM";
									// Height is 40 per item, plus 40 when the label is not empty,
									// with 40 for zero items. Examples: 3 items with a label give
									// 160, 3 without give 120, and 0 items give 40 either way. A
									// null label also counts as not empty.
									if(oCEData is CEVariableBitEnum)
									{
											if(oCEData.sLabel != string.Empty)
											{
												oCRenderObject.Size = new System.Drawing.Size(RenderingEngine.Default.VBITENUM3CX, ((CEVariableBitEnum)oCEData).Items.Count*40+40);
											}
											else
											{
												oCRenderObject.Size = new System.Drawing.Size(RenderingEngine.Default.VBITENUM3CX, ((CEVariableBitEnum)oCEData).Items.Count*40);
											}

										// If the BIT ENUM is empty. Send an empty boX
										if(((CEVariableBitEnum)oCEData).Items.Count == 0)
										{
											oCRenderObject.Size = new System.Drawing.Size(RenderingEngine.Default.VBITENUM3CX, 40);
										}
									}
									break;
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_DATE:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_TIME:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_TIME_VALUE:
									if(!oCEData.bValidity)
									{
										continue;
									}
									if(oCEData.oMenuChildCollection!=null) 
									{
										coChidlCollection = oCEData.oMenuChildCollection;
									}						
									oCRenderObject.sIdentifier = oCEData.sIdentifier;
									oCRenderObject.sType = "VDATETIME";
									break;
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_ASCII:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_STRING_60:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_STRING_80:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_PASSWORD:
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_EUC:
									if(!oCEData.bValidity)
									{
										continue;
									}
									if(oCEData.oMenuChildCollection!=null) 
									{
										coChidlCollection = oCEData.oMenuChildCollection;
									}						
									oCRenderObject.sIdentifier = oCEData.sIdentifier;
									oCRenderObject.sType = "VSTRINGS";
									break;
								case SDKTYPELIBLib.enumSDKVariableType.SDKVTYPE_DDTIME:
								case SDKTYPELIBLib.enumSDKVariableType.enumSDKVariableTypeDURATION:
									if(!oCEData.bValidity)
									{
										continue;
									}
									if(oCEData.oMenuChildCollection!=null) 
									{
										coChidlCollection = oCEData.oMenuChildCollection;
									}						
									oCRenderObject.sIdentifier = oCEData.sIdentifier;
									oCRenderObject.sType = "VDATETIME";
									break;
								// Unlisted variable types leave sIdentifier null, so the item is
								// dropped at the add step.
								default:
									break;
							}
							break;
						case enumMenuType.IMAGE:
							// The direct cast throws for a node that is not a CEImage, and the
							// catch then ends this whole list.
							oLocalCEImage = (CEImage)oCEData;
							if(!oLocalCEImage.bValidity)
							{
								continue;
							}
							if(oLocalCEImage.oMenuChildCollection!=null) 
							{
								coChidlCollection = oLocalCEImage.oMenuChildCollection;
							}
							oCRenderObject.sIdentifier = oLocalCEImage.sIdentifier;
							oCRenderObject.sType = "IMAGE";

							if(oLocalCEImage.ioISDKDDImageData != null)
							{
								oCRenderObject.Size = new Size(oLocalCEImage.GetImage().Width,oLocalCEImage.GetImage().Height);
							}
							else
							{
								// Images without data get a fixed 336 by 40 box.
								oCRenderObject.Size = new Size(336,40);
							}
							break;
						// Chart, graph, grid, method, static text and separator items are added
						// without a validity check.
						case enumMenuType.CHART:
							if(oCEData.oMenuChildCollection!=null) 
							{
								coChidlCollection = oCEData.oMenuChildCollection;
							}
							oCRenderObject.sIdentifier = oCEData.sIdentifier;
							oCRenderObject.sType = "CHART";
							// The subtype is chosen by the full runtime type name, so renaming or
							// moving these classes out of the IxmeMex namespace leaves sSubType
							// unset and the size at its default.
							switch(oCEData.GetType().ToString())
							{
								// The base chart class and the gauge class both map to the gauge
								// subtype and size.
								case "IxmeMex.CEChart":
								case "IxmeMex.CEChartGauge":
									oCRenderObject.sSubType = "CHARTGAUGE";
									oCRenderObject.Size = new Size(RenderingEngine.Default.CHARTGAUGEX, RenderingEngine.Default.CHARTGAUGEY);
									break;
								case "IxmeMex.CEChartStrip":
									oCRenderObject.sSubType = "CHARTSTRIP";
									oCRenderObject.Size = new Size(RenderingEngine.Default.CHARTSTRIPX, RenderingEngine.Default.CHARTSTRIPY);
									break;
								case "IxmeMex.CEChart_vBar":
									oCRenderObject.sSubType = "CHART_V_BAR";
									// Vertical bar charts take the default width but a fixed
									// height of 360.
									oCRenderObject.Size = new Size(RenderingEngine.Default.CHART_VBARX,360);
									break;
								case "IxmeMex.CEChart_hBar":
									oCRenderObject.sSubType = "CHART_H_BAR";
									oCRenderObject.Size = new Size(RenderingEngine.Default.CHART_HBARX, RenderingEngine.Default.CHART_HBARY);
									break;
							}
							break;
						case enumMenuType.GRAPH:
							if(oCEData.oMenuChildCollection!=null) 
							{
								coChidlCollection = oCEData.oMenuChildCollection;
							}
							oCRenderObject.sIdentifier = oCEData.sIdentifier;
							oCRenderObject.sType = "GRAPH";
							oCRenderObject.Size = new Size(RenderingEngine.Default.GRAPHX, RenderingEngine.Default.GRAPHY);
							break;
						case enumMenuType.GRID:
							if(oCEData.oMenuChildCollection!=null) 
							{
								coChidlCollection = oCEData.oMenuChildCollection;
							}
							oCRenderObject.sIdentifier = oCEData.sIdentifier;
							oCRenderObject.sType = "GRID";
							// Grids get a fixed 770 by 430 size.
							oCRenderObject.Size = new Size(770,430);
							break;
						case enumMenuType.METHOD:
							if(oCEData.oMenuChildCollection!=null) 
							{
								coChidlCollection = oCEData.oMenuChildCollection;
							}
							oCRenderObject.sIdentifier = oCEData.sIdentifier;
							oCRenderObject.sType = "METHOD";
							break;
						case enumMenuType.STATICTXT:
							localRenderStaticObject = new RenderingEngine.CRenderStaticObject();
							localCEStaticText = (CEStaticText)oCEData;
							if(localCEStaticText.oMenuChildCollection!=null)
							{
								coChidlCollection = localCEStaticText.oMenuChildCollection;
							}
							// Keying static text by sKey means that when two static texts share a
							// key under one parent, only the first is kept.
							localRenderStaticObject.sIdentifier = localCEStaticText.sKey;
							localRenderStaticObject.sType = "STATIC";
							localRenderStaticObject.sStaticText = localCEStaticText.sLabel;
							oCRenderObject = localRenderStaticObject;
							break;
						case enumMenuType.SEPERATOR:
							// An empty list means separators never recurse, even when the data
							// node has children.
							coChidlCollection = new CKeyedList();
							oCRenderObject.sIdentifier = oCEData.sIdentifier;
							oCRenderObject.sType = oCEData.sValue; // this property states if horizontal or vertical line
							break;
						default:
							break;
					}
				
					// Items whose branch set no identifier, such as unlisted variable types, are
					// dropped here.
					if(oCRenderObject.sIdentifier!=null)
					{
						// On a duplicate key the first item stays, and the later item's subtree is
						// not added.
						if(!oCRenderParentObject.oMenuChildCollection.ContainsKey(oCRenderObject.sIdentifier))
						{
							// oParent is set before adding so that FindControls can compare parent
							// identifiers.
							oCRenderObject.oParent = oCRenderParentObject;
							oCRenderParentObject.oMenuChildCollection.Add(oCRenderObject.sIdentifier, oCRenderObject);

							if(coChidlCollection!=null)
							{
								if(coChidlCollection.Count>0)
								{
									// Recursion is depth-first, so a child's subtree is complete
									// before the next sibling is processed.
									this.InputHashTable(oCRenderObject, coChidlCollection);
								}
							}
						}
					}
			    }
			}
			catch(Exception ex)
			{
				// Each call has its own catch, so an exception inside a child's recursion is
				// logged there and this level's loop continues with its next sibling.
				Logger.CLog.AddToErrorLog(ex.ToString(),"[CRenderControls -" + MethodBase.GetCurrentMethod().Name + "] : ");			
			}
		}
	}
}
