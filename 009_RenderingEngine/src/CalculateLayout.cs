using System;
using System.Drawing;
using Logger;
using System.Reflection;
namespace RenderingEngine
{
	/// <summary>
	/// This Class creates a default layout for the heirarchy structure passed to it.
	/// It recursively traverses the structure from down to up, to calculate Size and 
	/// Position of Page and other objects on it. Subsequent Siblings which are at the 
	/// same level are organised to follow the previous sibling.	
	/// </summary>
	public class CalculateLayout : IRenderingEngine
	{
		/// <summary>
		/// this size is the client area size.
		/// </summary>
		public static	Size szClientArea;
		public CalculateLayout()
		{
		}
		/// <summary>
		/// Lays out the tree under the root: the root's size (the display area) becomes the client
		/// area, then the sizes and positions of all its descendants are calculated.
		/// </summary>
		/// <param name="oRenderObject">root render object sized to the display area</param>
		/// <returns>the same root, laid out; null on failure</returns>
		public CRenderObject RenderDataObjects(CRenderObject oRenderObject)
		{
			try
			{
				szClientArea = oRenderObject.Size;
				Calculations(oRenderObject);
				return oRenderObject;
			}
			catch(Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(),"[CalculateLayout -" + MethodInfo.GetCurrentMethod().Name +  "] : ");
			}
			return null;
		}
		/// <summary>
		/// Sizes and positions only the layout types listed; MENU and any other type keep their
		/// current size and position. Size is set before position, though position is derived from
		/// sibling and row data rather than from the new size.
		/// </summary>
		private void PreCalculations(CRenderObject oRenderObject)
		{
			switch(oRenderObject.sType)
			{
				case "MENU":
					return;
				case "PAGE":
				case "WINDOW":
				case "DIALOG":
				case "GROUP":
				case "IMAGE":
				case "GRAPH":
				case "CHART":
				case "GRID":
				case "METHOD":
				case "STATIC":
				case "VFLOATS":
				case "VINTEGERS":
				case "VSTRINGS":
				case "VENUMS":
				case "INDEX":
				case "VBITENUM":
				case "VDATETIME":
				case "VARIABLE":
					oRenderObject.Size = DefaultSize(oRenderObject);
					oRenderObject.Position = RefreshPosition(oRenderObject);
					break;
				default:
					return;
			}
		}


		/// <summary>
		/// Moves a chart below a chart strip that it would overlap, when the chart follows a column
		/// break in its parent's children. Returns the object's current position unchanged if
		/// nothing matches, and also when any exception is swallowed.
		/// </summary>
		public Point RecalcualtePositionSpecialCase (CRenderObject oRenderObject )
		{
				Point pRetValue = new Point(oRenderObject.Position.X,oRenderObject.Position.Y);
				try
				{
				
				//Here the current object is of CHART type and the previous sibling is chart(chartstrip in our case) 
				//belonging to the same parent
				for (int i=0;i<oRenderObject.oParent.oMenuChildCollection.Count;i++)
				{
					 CRenderObject oChild=(CRenderObject)oRenderObject.oParent.oMenuChildCollection[i];
					 if(oRenderObject.sIdentifier == oChild.sIdentifier)
					 {
					 
                      // The first child has no previous sibling, so there is nothing to check.
                      if(i!=0)
					  {
						  CRenderObject oPrevSibling=(CRenderObject)oRenderObject.oParent.oMenuChildCollection[i-1];
						  if(oPrevSibling.sType==Default.COLUMNBREAK)
						  {
                              // Requires at least one child before the column break (i - 2 >=
                              // 0), so a column break at index 0 never triggers the walk
                              // back.
                              if((i-2)>= 0)
                              {
                                bool bFound =false;
								int position=0;
                                // Walks backwards from the child just before the column break;
                                // reaching a row break means no strip chart in this row precedes
                                // the object, so the position stays as it is.
                                for (int j=i-2;j>=0;j--)	
								{
									
									CRenderObject cTempChild = (CRenderObject) oRenderObject.oParent.oMenuChildCollection[j];
		
									//Find the walk back to the previous ROW_BREAK
									if(cTempChild.sType==Default.ROWBREAK)
									{
										return pRetValue;
									}
									else
									{
										//If not found the walk back to the previous ROW_BREAK then
										//find previous row & check if its within may be ChartStrip
										//Y Pos of Chart with same parent and in the same row OR SAME Y Position
										if(oRenderObject.Position.Y == cTempChild.Position.Y && 
											cTempChild.sType == Default.CHART && cTempChild.sSubType==Default.CHARTSTRIP)
										{
											// Width OF CHART 
											int nWidthOfCurrentChart = Default.CHARTSTRIPX;
                                           
											//if the X position of subsequent chart + its width is 
											//less than not less than subsequent sibling chart X Pos
											if(oChild.Position.X <(cTempChild.Position.X + nWidthOfCurrentChart))
											{
												// Remember the first strip chart found walking back
												// that shares this Y and overlaps horizontally; the
												// forward pass below starts from it.
												bFound = true;
												position = j;
												break;
											}
									
										}
									}
								}
								       // Scans forward from the found strip up to the object; each
								       // overlapping strip at the original Y overrides the result,
								       // so the last one wins. Example: strip at Y 18 with height
								       // 430 gives a new Y of 18 + 430 + 8 = 456.
								       if(bFound)
											{
												for(int g = position ;g<i;g++)
												{
													 CRenderObject oStripChild=(CRenderObject)oRenderObject.oParent.oMenuChildCollection[g];
                                            
                           
													if(pRetValue.Y== oStripChild.Position.Y && oStripChild.sType==Default.CHART && oStripChild.sSubType==Default.CHARTSTRIP)
													{
														            // Width OF CHART 
                                 
												                    int nWidthOfCurrentChart = Default.CHARTSTRIPX;
                                           
                                                    
											                                    //if the X position of subsequent chart + its width is 
											                                    //less than not less than subsequent sibling chart X Pos
                                                    
											                                    if(oChild.Position.X <(oStripChild.Position.X + nWidthOfCurrentChart))
											                                    {
												                    
                                                    pRetValue = new Point(oRenderObject.Position.X,oStripChild.Size.Height+oStripChild.Position.Y+ Default.RPADDING);
                                                    
											                                    }
                             
													}
                         
												}
                                    // Stops the search over the parent's children once a match has
                                    // been handled.
                                    break; //break for the for loop of checking neighbouring charts and exit to the outer level
											}
                                }
                            }
						  }
						 
					  }
					 }
				}
			  catch (Exception)
		  {
		  }
			// Not called from this file; callers get the unchanged position when no rule applies.
			return pRetValue;
	  }

		/// <summary>
		/// This Method recursively Iterates through the children of the 
		/// RenderObject Structure to Calculate its and its children's size and position 
		/// 
		/// Pre Condition : Each Child for a Object must traversed 
		/// Post Condition : Size and Position of each object is calculated if the Type is from the list below.
		/// 
		/// </summary>
		/// <param name="oRenderObject"></param>
		public void Calculations(CRenderObject oRenderObject)
		{
			for(int i=0;i < oRenderObject.oMenuChildCollection.Count; i++)
			{
				CRenderObject oRenderObjectTypeChild=(CRenderObject)oRenderObject.oMenuChildCollection[i];
				switch(oRenderObjectTypeChild.sType)
				{			
					case Default.MENU:							
						Calculations(oRenderObjectTypeChild);
						break;
					case Default.PAGE:
					case Default.WINDOW:
					case Default.DIALOG:
					case Default.GROUP:
					case Default.IMAGE:
					case Default.GRAPH:
					case Default.CHART:
					case Default.GRID:
					case Default.METHOD:
					case Default.STATIC:
					case Default.VFLOATS:
					case Default.VINTEGERS:
					case Default.VSTRINGS:
					case Default.VENUMS:
					case Default.INDEX:
					case Default.VBITENUM:
					case Default.VDATETIME:
					case Default.VARIABLE:
						PreCalculations(oRenderObjectTypeChild);
						Calculations(oRenderObjectTypeChild);
						PostCalculations(oRenderObjectTypeChild);
						break;
					default:
                        break;
				}           
		        
			}
		}

		/// <summary>
		/// Grows or fixes the parent's size after this object's subtree is done. Each branch adds
		/// 36 to the summed row height. Parents of type PAGE are raised to at least the client
		/// height, and a WINDOW parent is usually forced to the full client area.
		/// </summary>
		private void PostCalculations(CRenderObject oRenderObject)
		{
			int iXPos = 0;
			int iYPos = 0;
			// count total rows, of all children rows + excluding break rows
			int iRows = CRules.NoOfRowsTillChild(oRenderObject);

			switch(oRenderObject.sType)
			{
				case Default.MENU:
					return;
				case Default.PAGE:
				//	return new size of parent
				{
                      // Calculate parent height
					  iYPos = CalculateParentHeight(oRenderObject,iRows,true);
    					
					  // This sum is overwritten just below, so a PAGE's parent height is either 40
					  // (window parent) or the full client height.
					  iYPos += 36;
                      
                      if(oRenderObject.oParent.sType == Default.WINDOW)
                        iYPos = 40;
                      else
                        iYPos = szClientArea.Height;
					// Calculate parent width 
					iXPos = CRules.ReCalculateParentWidth(oRenderObject);
                    				
					// Set the size proerty of parent
					oRenderObject.oParent.Size = new Size(iXPos, iYPos);

				}
					break;               

				case Default.WINDOW:
                {
                    //Calculate parent height
                     iYPos = CalculateParentHeight(oRenderObject,iRows,true);
                     			
                     iYPos += 36;

                    //Since a PAGE doesnt have any height in window; hence iYpos of the window goes
                    // negative
                    if(oRenderObject.oParent.sType == Default.PAGE && iYPos < szClientArea.Height)
                        iYPos = szClientArea.Height;

                    // An IMAGE parent keeps its size; the computed height and width are dropped.
                    if(oRenderObject.oParent.sType == Default.IMAGE)
                    {
                        break;
                    }

                    // Calculate parent width 
                    iXPos = CRules.ReCalculateParentWidth(oRenderObject);

                    // Set the size property of parent
                    oRenderObject.oParent.Size = new Size(iXPos, iYPos);
                }
                    break;

				
				case Default.DIALOG:
				{
					//Calculate parent height
					iYPos = CalculateParentHeight(oRenderObject,iRows,true);
					
					iYPos += 36;
                    //Since a PAGE doesnt have any height in window; hence iYpos of the window goes
                    // negative
                    if(oRenderObject.oParent.sType == Default.PAGE && iYPos < szClientArea.Height)
                        iYPos = szClientArea.Height;

					// Calculate parent width 
					iXPos = CRules.ReCalculateParentWidth(oRenderObject);
					
					// Set the size proerty of parent
					oRenderObject.oParent.Size = new Size(iXPos, iYPos);
				}
				break;

				
				case Default.GROUP:
                  //if parent is window

                   if(oRenderObject.oParent.sType == Default.WINDOW )
                    {
                      // A GROUP directly in a WINDOW makes the window exactly the client area,
                      // skipping the row height sum.
                      oRenderObject.oParent.Size = new Size(szClientArea.Width, szClientArea.Height);
                      break;
                    }

                    {
                        //Calculate parent height
                        iYPos = CalculateParentHeight(oRenderObject,iRows,true);
                    
                        iYPos += 36;

                        // take the biggest height of the all the children
                        if(oRenderObject.oParent.sType == Default.PAGE && iYPos < szClientArea.Height)
                            iYPos = szClientArea.Height;
                        // Never shrink a parent that an earlier sibling already made taller.
                        if(oRenderObject.oParent.Size.Height > iYPos)
                            iYPos = oRenderObject.oParent.Size.Height;

						// Calculate parent width 
						iXPos = CRules.ReCalculateParentWidth(oRenderObject);
					
						// Set the size proerty of parent
                        oRenderObject.oParent.Size = new Size(iXPos, iYPos);
                    }
					break;	

				case Default.IMAGE:
                //if parent is window
                    
                    if(oRenderObject.oParent.sType == Default.WINDOW )
                    {
                        oRenderObject.oParent.Size = new Size(szClientArea.Width, szClientArea.Height);
                        break;
                    }

                    {
                        //Calculate parent height
                        iYPos = CalculateParentHeight(oRenderObject,iRows,true);
                     			
                        iYPos += 36;

                        // take the biggest height of the all the children
                        if(oRenderObject.oParent.sType == Default.PAGE && iYPos < szClientArea.Height)
                           iYPos = szClientArea.Height;
                        if(oRenderObject.oParent.Size.Height > iYPos)
                          iYPos = oRenderObject.oParent.Size.Height;

                        // Calculate parent width 
                        iXPos = CRules.ReCalculateParentWidth(oRenderObject);

                        // Set the size proerty of parent
                        oRenderObject.oParent.Size = new Size(iXPos, iYPos);
                    }
                    break;	
				case Default.GRAPH:
                    //if parent is window
                
                    if(oRenderObject.oParent.sType == Default.WINDOW )
                    {
                        oRenderObject.oParent.Size = new Size(szClientArea.Width, szClientArea.Height);
                        break;
                    }
            
                    {
                        //Calculate parent height
                        iYPos = CalculateParentHeight(oRenderObject,iRows,true);
					
                        iYPos += 36;

                        // take the biggest height of the all the children
                        if(oRenderObject.oParent.sType == Default.PAGE && iYPos < szClientArea.Height)
                            iYPos = szClientArea.Height;
                        if(oRenderObject.oParent.Size.Height > iYPos)
                            iYPos = oRenderObject.oParent.Size.Height;
						// Calculate parent width 
						iXPos = CRules.ReCalculateParentWidth(oRenderObject);
					
						// Set the size proerty of parent
                        oRenderObject.oParent.Size = new Size(iXPos, iYPos);
                    }									
					break;
            case Default.CHART:
            case Default.GRID:
            case Default.STATIC:
                //if parent is window
                
                if(oRenderObject.oParent.sType == Default.WINDOW )
                {
                    oRenderObject.oParent.Size = new Size(szClientArea.Width, szClientArea.Height);
                    break;
                }
            
                {
                    //Calculate parent height
                    iYPos = CalculateParentHeight(oRenderObject,iRows,true);
					
                    iYPos += 36;
                    //Since a PAGE doesnt have any height in window; hence iYpos of the window goes
                    // negative
                    if(oRenderObject.oParent.sType == Default.PAGE && iYPos < szClientArea.Height)
                       iYPos = szClientArea.Height;

                    // take the biggest height of the all the children
                    if(oRenderObject.oParent.Size.Height > iYPos)
                        iYPos = oRenderObject.oParent.Size.Height;
						
					// Calculate parent width 
					iXPos = CRules.ReCalculateParentWidth(oRenderObject);
					
					// Set the size proerty of parent
                    oRenderObject.oParent.Size = new Size(iXPos, iYPos);
                }
                break;
							
			
				case Default.METHOD:
                    
                    //if parent is window
                    if(oRenderObject.oParent.sType == Default.WINDOW )
                    {
                        oRenderObject.oParent.Size = new Size(szClientArea.Width, szClientArea.Height);
                        break;
                    }
                        // an image parent keeps its own height
                        if(oRenderObject.oParent.sType == Default.IMAGE)
                        {
                           // An IMAGE parent keeps its own height, and no 36 margin is added.
                           iYPos =  oRenderObject.oParent.Size.Height; 
                        }
                        else
                        {
                            //Calculate parent height
                            iYPos = CalculateParentHeight(oRenderObject,iRows,true);

                            iYPos += 36;
                        }
                        //Since a PAGE or WINDOW doesnt have any height in window; hence iYpos of the window goes
                        // negative
                        if(oRenderObject.oParent.sType == Default.PAGE || oRenderObject.oParent.sType == Default.WINDOW)
                        {
                           // Both PAGE and WINDOW parents are raised to at least the client height
                           // here.
                           if(iYPos < szClientArea.Height)
                              iYPos = szClientArea.Height;
                        }

					    // Calculate parent width 
					    iXPos = CRules.ReCalculateParentWidth(oRenderObject);
					
					    // Set the size proerty of parent
                        oRenderObject.oParent.Size = new Size(iXPos, iYPos);
					break;
				case Default.VFLOATS:
				case Default.VINTEGERS:
				case Default.VSTRINGS:
				case Default.VENUMS:
				case Default.INDEX:
				case Default.VBITENUM:
				case Default.VDATETIME:
				case Default.VARIABLE:
                    //if parent is window
                    if(oRenderObject.oParent.sType == Default.WINDOW )
                    {
                        oRenderObject.oParent.Size = new Size(szClientArea.Width, szClientArea.Height);
                        break;
                    }

                {
                    //Calculate parent height
                    iYPos = CalculateParentHeight(oRenderObject,iRows,true);
					
                    iYPos += 36;

                    // take the biggest height of the all the children
                    if(oRenderObject.oParent.Size.Height > iYPos)
                        iYPos = oRenderObject.oParent.Size.Height;

					// Calculate parent width 
					iXPos = CRules.ReCalculateParentWidth(oRenderObject);
					
					// Set the size proerty of parent
                    oRenderObject.oParent.Size = new Size(iXPos, iYPos);                   
                }
                break;
				default:
					break;
            }
		}
		
		
		/// <summary>
		///  This method calculates the parent height
		/// </summary>
		/// <param name="oRenderObject">Current object </param>
		/// <param name="iRows">If has no children, this has no meaning and always has 1</param>
		/// <param name="bAllChilds">decides if it needs to add heights of all child levels</param>
		/// <returns></returns>
		private int CalculateParentHeight(CRenderObject oRenderObject, int iRows, bool bAllChilds)
		{
			int	iYPos = 0; 
			switch(oRenderObject.oParent.sType)
			{
				case Default.MENU:
				case Default.PAGE:
				case Default.WINDOW:
				case Default.DIALOG:
				case Default.GROUP:
				case Default.IMAGE:
				case Default.GRAPH:
				case Default.CHART:
				case Default.GRID:
				case Default.METHOD:
				case Default.STATIC:
				case Default.VFLOATS:
				case Default.VINTEGERS:
				case Default.VSTRINGS:
				case Default.VENUMS:
				case Default.INDEX:
				case Default.VBITENUM:
				case Default.VDATETIME:
				case Default.VARIABLE:
					iYPos = CRules.HeightTillRow(oRenderObject,iRows, bAllChilds);    						
					break;
				default:
					break;
			}

                return iYPos;
        }
		/// <summary>
		/// this methods refreshes the given parent`s position
		/// </summary>
		/// <param name="oRenderObject"></param>
		/// <returns></returns>
		public Point RefreshPosition(CRenderObject oRenderObject)
		{
			// The fallback is (HPADDING, VPADDING), i.e. (10, 18); it is returned for unlisted
			// types and after a logged exception.
			Point pRetValue = new Point(Default.HPADDING, Default.VPADDING);
			try{

				switch(oRenderObject.sType)
				{
					case Default.PAGE:
					case Default.WINDOW:
					case Default.DIALOG:
					case Default.GROUP:
					case Default.IMAGE:
					case Default.GRAPH:
					case Default.CHART:
					case Default.GRID:
					case Default.METHOD:
					case Default.STATIC:
					case Default.VFLOATS:
					case Default.VINTEGERS:
					case Default.VSTRINGS:
					case Default.VENUMS:
					case Default.INDEX:
					case Default.VBITENUM:
					case Default.VDATETIME:
					case Default.VARIABLE:

						// count total rows, of all children rows + excluding break rows
						int iRows = CRules.NoOfRowsTillChild(oRenderObject);

						// calculates current object`s position
						int iSiblings= CRules.CalculateSiblingsPosX(oRenderObject, iRows);

						// Example: siblings ending at X 207 put this object at 207 + 10 = 217.
						pRetValue.X = iSiblings + Default.HPADDING;

						// With false, only the rows above this object are counted, giving its Y
						// offset rather than the full parent height.
						int iHeight = CalculateParentHeight(oRenderObject,iRows, false);

						pRetValue.Y = iHeight + Default.VPADDING;
						break;
					default:
						break;
				}

			}
			catch(Exception ex)
			{
				CLog.AddToErrorLog(ex.ToString(),"[CalculateLayout -" + MethodInfo.GetCurrentMethod().Name +  "] : ");
			}
					
			return pRetValue;
		}
		/// <summary>
		/// Starts from the parent's current size, so any type not set below inherits it. This
		/// relies on parents being sized before their children, which the traversal order
		/// guarantees.
		/// </summary>
		private Size DefaultSize(CRenderObject oRenderObject)
		{
			// Default will calculate the size of the passed object depending 
			// upon the type and Parent type.			
			Size szRetValue = new Size(oRenderObject.oParent.Size.Width, 
				oRenderObject.oParent.Size.Height);

			switch(oRenderObject.sType)
			{
				case Default.GROUP:
                    
					// A group starts empty and only grows below when its parent is also a GROUP.
					szRetValue.Width = 0;
					szRetValue.Height = 0;

					if(oRenderObject.oParent.sType==Default.GROUP)
					{
						bool found = false;
						int enumNo = 0;
						for(int i=0;i<oRenderObject.oParent.oMenuChildCollection.Count; i++)
						{
                            CRenderObject oRenderObjectTemp=(CRenderObject)oRenderObject.oParent.oMenuChildCollection[i];
							// is the object correct?
							if(oRenderObject.sIdentifier == oRenderObjectTemp.sIdentifier)
							{
								found = true;
							}
							// Counts VENUMS children from this group onward in the parent's list,
							// the group itself included if it is one. The first adds 76 and each
							// later one adds 58, so three give 76 + 58 + 58 = 192.
							if(found && (oRenderObjectTemp.sType==Default.VENUMS))
							{
								// this cso is menu 0 and menu have a groupoffraction=5 
								// then labels of height16 and groups 40
								if(enumNo==0)								
									szRetValue.Height = szRetValue.Height + 36 + 40;
								else
									szRetValue.Height = szRetValue.Height + 18 + 40;

								enumNo++;

							}
						}						
					}
					
					break;
				case Default.MENU:
				case Default.STATIC:
				case Default.COLUMNBREAK:
				case Default.ROWBREAK:
					szRetValue.Width = 0;
					szRetValue.Height = 0;
					break;
				case Default.PAGE:
				case Default.DIALOG:
                    // Nested in a group or page, a page or dialog takes the variable box size, as
                    // does a dialog in a window (its button); otherwise it fills the client area
                    // less padding on each side, for example width - 20 and height - 36.
                    if(oRenderObject.oParent.sType==Default.GROUP||
                       oRenderObject.oParent.sType==Default.PAGE ||
                       (oRenderObject.sType==Default.DIALOG && oRenderObject.oParent.sType==Default.WINDOW))
					{
						szRetValue.Width = Default.VARABLEX;
						szRetValue.Height = Default.VARABLEY;
					}
					else
					{
						szRetValue.Width = szClientArea.Width - Default.HPADDING*2;
						szRetValue.Height = szClientArea.Height - Default.VPADDING*2;
					}
						break;
				case Default.WINDOW:
				    if(oRenderObject.oParent.sType==Default.GROUP||
						oRenderObject.oParent.sType==Default.PAGE||
                        oRenderObject.oParent.sType==Default.WINDOW)
					{
						szRetValue.Width = Default.VARABLEX;
						szRetValue.Height = Default.VARABLEY;
					}
					else
					{
						szRetValue.Width = szClientArea.Width - Default.HPADDING*2;
						szRetValue.Height = szClientArea.Height - Default.VPADDING*2;
					}
                    break;
                case Default.IMAGE:
                    // an image keeps its own size once it has one
                    if(oRenderObject.Size.Width > 0 && oRenderObject.Size.Height > 0)
                    {
                        szRetValue.Width = oRenderObject.Size.Width;
                        szRetValue.Height = oRenderObject.Size.Height;
                    }
                    break;
				case Default.GRAPH:
					szRetValue.Width = Default.GRAPHX;
					szRetValue.Height = Default.GRAPHY;
					break;
				case Default.CHART:
                    switch(oRenderObject.sSubType)
                    {
                        case Default.CHARTGAUGE:
                            szRetValue.Width = Default.CHARTGAUGEX;
                            szRetValue.Height = Default.CHARTGAUGEY;
                            break;
                        case Default.CHARTSTRIP:
                            szRetValue.Width = Default.CHARTSTRIPX;
                            szRetValue.Height = Default.CHARTSTRIPY;
                            break;
                        case Default.CHART_V_BAR:
                            szRetValue.Width = Default.CHART_VBARX;
                            szRetValue.Height = Default.CHART_VBARY;
                            break;
                        case Default.CHART_H_BAR:
                            szRetValue.Width = Default.CHART_HBARX;
                            szRetValue.Height = Default.CHART_HBARY;
                            break;
                        // Unknown chart subtypes fall back to the gauge size.
                        default:
                            szRetValue.Width = Default.CHARTGAUGEX;
                            szRetValue.Height = Default.CHARTGAUGEY;
                            break;
                    }
                    break;
				case Default.GRID:
					szRetValue.Width = Default.GRIDX;
					szRetValue.Height = Default.GRIDY;
					break;
				case Default.METHOD:
				case Default.VFLOATS:
				case Default.VINTEGERS:
				case Default.VSTRINGS:
				case Default.VENUMS:
				case Default.INDEX:
				case Default.VDATETIME:
				case Default.VARIABLE:
					szRetValue.Width = Default.VARABLE3CX;
					szRetValue.Height = Default.VARABLE3CY;
					break;
				case Default.VBITENUM:
					// bit enums keep their own width and height
					szRetValue.Width = oRenderObject.Size.Width;
					szRetValue.Height = oRenderObject.Size.Height;
					break;
				default:
					break;
			}
			return szRetValue;
		}
	}
}
