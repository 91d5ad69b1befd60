/*
 * Renders an ASP.NET composite control as a nested ul/li menu. The menu comes from a flat item
 * list in which each item names its parent, and the list can be edited in place when the view mode
 * is develop. All settings and the item list live in the session under the control ID plus a key
 * name: OnInit reads them back and OnUnload writes them out on every request. A click posts back
 * with the control ID as event target and either an item name or an "xdevelop_<state>_<name>"
 * command; OnLoad hands that argument to btnSetActive_Click, which selects, redirects or edits the
 * list. OnPreRender adds embedded CSS, and Render calls InitRender to derive levels, inherited
 * visibility, enabled state and arrows before writing HTML, while subtree moves and deletes rely
 * on every item's descendants following it directly in the list.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Component;

namespace TallaVel
{	
	public class PxMenu : System.Web.UI.WebControls.CompositeControl
    {            		
		 #region private members
		 /// <summary>
		 /// Line break written after the closing tags in Render; it only shapes the HTML source,
		 /// not the page.
		 /// </summary>
		 private const string CRLF = "\r\n";
		 private enumBuildType _enumBuildType = enumBuildType.btEffective;
		 private enumModeView _enumModeView = enumModeView.mvNormal;
		 /// <summary>
		 /// Index into Items of the current item, 0 until set; InitRender moves it to the first
		 /// visible and enabled item when the current one is hidden or disabled.
		 /// </summary>
		 private int _SelectIndex;
		 private bool _FullExpand = false;
		 private bool _EnabledInternalStyle = true;
		 /// <summary>
		 /// Empty until set; the Width getter then reports 200 pixels, and WidthImg likewise falls
		 /// back to 30 pixels.
		 /// </summary>
		 private Unit _Width;
		 private enumImagePosition _ImagePosition = enumImagePosition.lbLeft;
		 private Unit _WidthImg;		 
		 /// <summary>
		 /// Step of the develop-mode editor: dsBrowse when idle, dsEdit or dsInsert while the form
		 /// is shown; btnSetActive_Click switches it and GetDevelForm and RenderCoreCell read it.
		 /// </summary>
		 private enumDevelopState _DevelopState;
		 private enumDevelopState _DevelopStateLC;
		 /// <summary>
		 /// Marks a postback argument as a develop command; commands are built as prefix + state
		 /// name + "_" + item name by GetDevelopBar, GetDevelopBarInsert and OnLoad.
		 /// </summary>
		 private string sPrefixForXDevelop = "xdevelop_";
		 /// <summary>
		 /// Form field names of the develop form's Ok and Storno buttons, set by
		 /// SetButtonForDevelopForm to the control ID plus "$DevelForm$btnOk" or
		 /// "$DevelForm$btnStorno". They stay empty until an edit or insert starts, and are kept in
		 /// the session so OnLoad of the next request can tell which button was posted.
		 /// </summary>
		 private string sPxMenuDevelbtnOk = String.Empty;
		 private string sPxMenuDevelbtnStorno = String.Empty;
		 #endregion

		 #region public members         
		 public enum enumBuildType
		 {
			 btAnimation,
			 btEffective
		 }
		 /// <summary>
		 /// Selects the output style: mvNormal writes a plain link per item, mvTree adds a state
		 /// icon before the text, mvOutlook wraps text and image in a table, and mvDevelop adds the
		 /// edit toolbar and form. Only mvDevelop lets btnSetActive_Click accept develop commands.
		 /// </summary>
		 public enum enumModeView
		 {
			 mvNormal,
			 mvTree,
			 mvOutlook,
			 mvDevelop
		 }
		 /// <summary>
		 /// Where the item image sits next to the text in the table modes; left and right also pick
		 /// the pxmenu stylesheet and split Width between image and text, while top and bottom pick
		 /// pxmenuc.
		 /// </summary>
		 public enum enumImagePosition
		 {
			 lbLeft,
			 lbRight,
			 lbTop,
			 lbBottom
		 }
		 /// <summary>
		 /// Member names are turned into text with ToString and compared against the posted
		 /// command, so renaming dsEdit, dsInsert, dsDelete, dsMoveUp, dsMoveDown, dsDevelopFormOk
		 /// or dsDevelopFormStorno changes the commands the page emits and accepts. No name may
		 /// contain an underscore, since the parser splits the command at the first one.
		 /// </summary>
		 public enum enumDevelopState
		 {
			 dsBrowse,
			 dsEdit,
			 dsInsert,
			 dsDelete,
			 dsUpdate,
			 dsMoveUp,
			 dsMoveDown,
			 dsDevelopFormOk,
			 dsDevelopFormStorno
		 }
		 /// <summary>
		 /// Flat list in display order; a child's parent must come earlier, because ValidMenu
		 /// checks against existing names and InitRender derives each level from the parent's Level
		 /// within one forward pass.
		 /// </summary>
		 private PxMenuItems aMenuItems = new PxMenuItems();		 
		 /// <summary>
		 /// Raised at the start of Render, before InitRender, so handlers can still change items
		 /// and settings for this output.
		 /// </summary>
		 public event BeforeRenderEventHandler BeforeRender;
		 #endregion

		 #region private methods
		 protected virtual void OnBeforeRender(EventArgs e)
		 {
			 if (null != BeforeRender)
				 BeforeRender(this, e);
		 }
	 	 /// <summary>
	 	 /// Restores every setting and the item list saved by OnUnload of an earlier request in
	 	 /// this session; keys are the control ID plus a fixed suffix, so controls sharing an ID
	 	 /// share state. Each value is taken only when present, so the first request keeps the
	 	 /// field defaults. Because declarative markup properties are assigned before Init, stored
	 	 /// values replace them on later requests.
	 	 /// </summary>
	 	 protected override void OnInit(EventArgs e) 
		 {		     
			 base.OnInit(e);			
			 if(Page.Session[this.ID + "PxMenuItems"] != null)
				aMenuItems = (PxMenuItems)Page.Session[this.ID + "PxMenuItems"];
							 
			if(Page.Session[this.ID + "enumBuildType"] != null)
				_enumBuildType = (enumBuildType) Page.Session[this.ID + "enumBuildType"];

			if(Page.Session[this.ID + "enumModeView"] != null)
				_enumModeView = (enumModeView) Page.Session[this.ID + "enumModeView"];

			if(Page.Session[this.ID + "FullExpand"] != null)
				_FullExpand  =(bool) Page.Session[this.ID + "FullExpand"];

			if(Page.Session[this.ID + "EnabledInternalStyle"] != null)
				_EnabledInternalStyle  =(bool) Page.Session[this.ID + "EnabledInternalStyle"];
			
			if(Page.Session[this.ID + "SelectedIndex"] != null)
				SelectedIndex  =(int) Page.Session[this.ID + "SelectedIndex"];

			if(Page.Session[this.ID + "ImagePosition"] != null)
				ImagePosition  =(enumImagePosition) Page.Session[this.ID + "ImagePosition"];
			
			if(Page.Session[this.ID + "Width"] != null)
				Width  =(Unit) Page.Session[this.ID + "Width"];

			if(Page.Session[this.ID + "WidthImg"] != null)
				WidthImg  =(Unit) Page.Session[this.ID + "WidthImg"];
			
			if(Page.Session[this.ID + "DevelopState"] != null)			
				_DevelopState  =(enumDevelopState) Page.Session[this.ID + "DevelopState"];

			if(Page.Session[this.ID + "DevelopStateLC"] != null)
				_DevelopStateLC  =(enumDevelopState) Page.Session[this.ID + "DevelopStateLC"];
			
			if(Page.Session[this.ID + "PxMenuDevelbtnOk"] != null)
				sPxMenuDevelbtnOk  = (string)Page.Session[this.ID + "PxMenuDevelbtnOk"];
			
			if(Page.Session[this.ID + "PxMenuDevelbtnStorno"] != null)
				sPxMenuDevelbtnStorno = (string)Page.Session[this.ID + "PxMenuDevelbtnStorno"];
			
		 }
		/// <summary>
		/// Writes every setting back at the end of the request, after Render, so changes from
		/// postback handling and from InitRender, such as a corrected SelectedIndex, carry into the
		/// next request. Width and WidthImg are stored through their getters, so an unset width is
		/// saved as the 200 or 30 pixel default.
		/// </summary>
		protected override void OnUnload(EventArgs e) 
		 {
			 Page.Session[this.ID + "PxMenuItems"] = aMenuItems;
			 Page.Session[this.ID + "enumBuildType"] = _enumBuildType;
			 Page.Session[this.ID + "enumModeView"] = _enumModeView;
			 Page.Session[this.ID + "FullExpand"] = _FullExpand;
			 Page.Session[this.ID + "EnabledInternalStyle"] = _EnabledInternalStyle;
			 Page.Session[this.ID + "SelectedIndex"] = SelectedIndex;
			 Page.Session[this.ID + "ImagePosition"] = ImagePosition;
			 Page.Session[this.ID + "Width"] = Width;
			 Page.Session[this.ID + "WidthImg"] = WidthImg;
			 Page.Session[this.ID + "DevelopState"] = DevelopState;
			 Page.Session[this.ID + "DevelopStateLC"] = _DevelopStateLC;
			 Page.Session[this.ID + "PxMenuDevelbtnOk"] = sPxMenuDevelbtnOk;
			 Page.Session[this.ID + "PxMenuDevelbtnStorno"] = sPxMenuDevelbtnStorno;
		 }
		 #endregion

		 //********
		 #region public methods
		 //***********
		 // Funkce pro pridani polozek do menu
		 //*****         
		 public void Add(string aName, string aText)
		 {			 
			 // The two shortest overloads validate against an empty parent, so the item becomes a
			 // root. ValidMenu throws rather than returning false, so a duplicate name surfaces as
			 // an ArgumentException from Add.
			 if(ValidMenu(aName,string.Empty))
			 {
				 aMenuItems.AddMenuItem(aName, aText, "", "", "", "", "");
			 }
		 }		

		 public void Add(string aName, string aText, string aUrlPath)
		 {		
			 if(ValidMenu(aName,string.Empty))
			 {
				 aMenuItems.AddMenuItem(aName, aText, aUrlPath, "", "", "", "");
			 }
		 }
		
	     /// <summary>
	     /// The parent must already be in the list, compared ignoring case; otherwise ValidMenu
	     /// throws, except while the list is still empty.
	     /// </summary>
	     public void Add(string aName, string aText, string aUrlPath, string aParentMenu)
		 {
			 if(ValidMenu(aName,aParentMenu))
			 {
				aMenuItems.AddMenuItem(aName, aText, aUrlPath, aParentMenu, "", "", "");
			 }
		 }


		 /// <summary>
		 /// Same as the four-argument form, also passing aImageUrl in its own slot of AddMenuItem.
		 /// </summary>
		 public void Add(string aName, string aText, string aUrlPath, string aParentMenu, string aImageUrl)
		 {
			 if(ValidMenu(aName,aParentMenu))
			 {
				 aMenuItems.AddMenuItem(aName, aText, aUrlPath, aParentMenu, "", aImageUrl, "");
			 }
		 }
         #endregion
		 
		 //*************
		 #region protected methods
		 //*****
		 // Kontroluje zda polozka muze byt menu a ma platna nadrazenou polozku
		 //***						 
		 private bool ValidMenu(string aName, string aParentName)
		 {	
			 // Single pass over the existing items: any name equal to aName, ignoring case,
			 // throws. The parent counts as found when aParentName is empty or equals an existing
			 // name ignoring case. On an empty list the parent check is skipped, so the first item
			 // is accepted whatever parent it names; the method never returns false.
			 bool bRootFound = false;			
			 for(int iCykl = 0; iCykl < Items.Count; iCykl++)
			 {
				if(Items[iCykl].Name.ToLower() == aName.ToLower())
				{
					throw new System.ArgumentException(string.Format("Parameter Name = '{0}' of menu is already exists, parameter name must be unique !!!", aName), "PxMenu.Add(...) error.");
				}
				if(String.IsNullOrEmpty(aParentName) || Items[iCykl].Name.ToLower() == aParentName.ToLower())
				{
					bRootFound = true;
				}
			 }

			 if (!bRootFound && Items.Count > 0) throw new System.ArgumentException(string.Format("Parameter ParentMenu = '{0}' of menu is invalid, do you not have valid root name !!!", aParentName), "PxMenu.Add(...) error.");						
			 return true;
		 }
		 #endregion 
		 
		 //************
		 #region Public properties
		 //**********
		 public PxMenuItems Items
		 {
			 get
			 {
			   return aMenuItems;
			 }
			 // Replacing the list does not reset SelectedIndex, which InitRender then applies to
			 // the new list.
			 set
			 {
				aMenuItems = value;
			 }
		 }

		 public int Count
		 {
			 get 
			 {
				return aMenuItems.Count;
			 }
		 }
		 
		 //**************
		 // Selected menu index
		 //*******			 
		 public int SelectedIndex
		 {
			 get
			 {
				 return _SelectIndex;
			 }
			 set
			 {
				_SelectIndex = value;							 
			 }
		 }
		 
		 //********
		 // Build type menu
		 //*******		 
		 public enumBuildType BuildType
		 {
			 get
			 {
				 return _enumBuildType;
			 }
			 set
			 {
				 _enumBuildType = value;
			 }
		 }
		 
		 //*******
		 // Expand to all items
		 //*******
		 public bool FullExpand
		 {
			 get
			 {
				 return _FullExpand;
			 }
			 set
			 {
				 _FullExpand = value;
			 }
		 }
		 
		 //********
		 // Use internal style
		 //***********
		 public bool EnabledInternalStyle
		 {
			 get
			 {
				 return _EnabledInternalStyle;
			 }
			 set
			 {
				 _EnabledInternalStyle = value;
			 }
		 }
		 
		 //*******		 
		 // View system
		 //*******
		 public enumModeView ModeView
		 {
			 get
			 {
				 return _enumModeView;
			 }
			 set
			 {
				 _enumModeView = value;
			 }
		 }
				 
		 //******
		 // Position image
		 //*******
		 public enumImagePosition ImagePosition
		 {
			 get
			 {
				 return _ImagePosition;
			 }
			 set
			 {
				 _ImagePosition = value;
			 }
		 }
		 //*******
		 // Pri ModeView == mvDevelop nastavi provadeny zak
		 //*****
		 public enumDevelopState DevelopState
		 {
			 get
			 {
				 return _DevelopState;
			 }
			 set
			 {
				 _DevelopState = value;
			 }
		 }
		 //**************
		 // Width
		 //******
		 public override Unit Width
		 {
			 // An unset width reads as 200 pixels; RenderCoreCell subtracts WidthImg from this
			 // value, so with the defaults the text cell gets 200 - 30 = 170.
			 get
			 {
				if (_Width.IsEmpty) {
					return Unit.Pixel(200);
				}
				return _Width;				
			 }
			 // Stored in a field rather than in the base WebControl style, so the value survives
			 // postbacks only through the session entry written in OnUnload.
			 set
			 {
				_Width = value;				
			 }
		 }
		 //*****
		 // Sirka img
		 //*****
		 public Unit WidthImg
		 {
			 // Falls back to 30 pixels when unset; used as the image cell width when the image
			 // sits left or right.
			 get
			 {
				 if (_WidthImg.IsEmpty)
				 {
					 return Unit.Pixel(30);
				 }
				 return _WidthImg;
			 }
			 set
			 {
				 _WidthImg = value;
			 }
		 }
		 #endregion

		 #region Saved Menu to file
		 //*****
		 // Ulozit strukturu menu do souboru
		 //******
		 public bool SaveMenuToFile(string FileName)
		 {				
			 // Writes a fixed-width text table with one line per item: name, text, parent name,
			 // level, list index and subtree length. A first pass finds the widest value per
			 // column, and a second pads each cell to that width plus two spaces, followed by "|
			 // ". Any exception, including one from writing the file, returns false instead of
			 // propagating.
			 try 
			 {		
				//Нужно определить максимальную ширину для каждой колонки
				int[] iCalcAllMaxLength = new int[6];
				int SelectMaxLength = -1;
				

				for(int iCykl = 0; iCykl < Count; iCykl ++)
				{								
					for(int jCykl = 0; jCykl < iCalcAllMaxLength.Length; jCykl ++)
					{
						if (jCykl == 0) SelectMaxLength = Items[iCykl].Name.Length;
						if (jCykl == 1) SelectMaxLength = Items[iCykl].Text.Length;
						if (jCykl == 2) SelectMaxLength = Items[iCykl].ParentName.Length;
						// Level is the value InitRender last stored on the item, so it reflects
						// the most recent render.
						if (jCykl == 3) SelectMaxLength = Items[iCykl].Level.ToString().Length;
						if (jCykl == 4) SelectMaxLength = iCykl.ToString().Length;
						// The subtree-length column is sized at 5 characters without measuring; a
						// longer value gets no padding because the padding loop bound goes
						// negative.
						if (jCykl == 5) SelectMaxLength = 5; // Len. Menu
						if (iCalcAllMaxLength[jCykl] < SelectMaxLength) iCalcAllMaxLength[jCykl] = SelectMaxLength;
					}
				}

				//Save menu to file
				string SelectValue = string.Empty;
				StringBuilder sb = new StringBuilder();
				for(int iCykl = 0; iCykl < Count; iCykl ++)
				{								
					for(int jCykl = 0; jCykl < iCalcAllMaxLength.Length; jCykl ++)
					{
						if (jCykl == 0)	{SelectValue = Items[iCykl].Name;}
						if (jCykl == 1) SelectValue = Items[iCykl].Text;
						if (jCykl == 2) SelectValue = Items[iCykl].ParentName;
						if (jCykl == 3) SelectValue = Items[iCykl].Level.ToString();
						if (jCykl == 4) SelectValue = iCykl.ToString();
						// Subtree length comes from GetLengthMenuFromName and counts the item plus
						// all its descendants.
						if (jCykl == 5) SelectValue = GetLengthMenuFromName(Items[iCykl].Name).ToString();
						if (jCykl == 0) sb.Append("|  ");
						sb.Append(SelectValue);
						// Example: names "File" and "Help" give a column width of 4, so "File" is
						// followed by 4 - 4 + 2 = 2 spaces, and the row starts "|  File  |  ".
						for (int kCykl = 0; kCykl < iCalcAllMaxLength[jCykl] - SelectValue.Length + 2; kCykl ++) sb.Append(" ");
							sb.Append("|  ");
					}
					sb.Append(Environment.NewLine);
				}
				System.IO.File.WriteAllText(FileName, sb.ToString());	
				return true;
			}
            catch
			 {
				return false;
			 }			
		 }

		 #endregion
         
		 //***********
		 #region Renderer Menu
		 //*******
		 // Zakladni nastavveni polozek generovani se provadi jen jedenkrat
		 //********
		 private void InitRender()
		 {	
			 // Set level and is Root...
			 //*********************			
			 for(int iCykl = 0; iCykl < Items.Count; iCykl ++)
			 {
				// Items without a parent get level 0 and are always marked as parents; others take
				// the parent's level plus one, which holds only when the parent came earlier and
				// already got its level in this loop.
				if (String.IsNullOrEmpty(Items[iCykl].ParentName))
				{
					Items[iCykl].Level = 0;
					Items[iCykl].IsParent = true;
				}
				else
				{
					Items[iCykl].Level = Items.GetLevelFromName(Items[iCykl].ParentName) + 1;					
					Items[iCykl].IsParent = Items.IsParentFromName(Items[iCykl].Name);
				}
				// Arrows are cleared here and set again below only along the selected item's
				// ancestor chain.
				Items[iCykl].DownArrow = false;
			 }
			 // Hiding cascades in one forward pass: each hidden item's name is collected, and a
			 // visible item whose parent is in that list is hidden too and added, so its own
			 // children are caught later. Example: hiding "File" hides "Save" (parent File) and
			 // then "SaveAs" (parent Save).
			 ArrayList aArrNonVisibleParents = new ArrayList(10);
					       
			 for(int iCyklMain = 0; iCyklMain < Items.Count; iCyklMain ++)
			 {
			   if(!Items[iCyklMain].Visible)
				{
				  Items[iCyklMain].InternalVisible = false;		
				  aArrNonVisibleParents.Add(Items[iCyklMain].Name);
				}
				else
				{
					Items[iCyklMain].InternalVisible = true;
					for(int iCyklMinor = 0; iCyklMinor < aArrNonVisibleParents.Count; iCyklMinor ++)
					{
						if((aArrNonVisibleParents[iCyklMinor]).ToString().ToLower() == Items[iCyklMain].ParentName.ToLower() )
						{
							Items[iCyklMain].InternalVisible = false;							
							aArrNonVisibleParents.Add(Items[iCyklMain].Name);
						}
					}			
				}				
			 }

			 // Same cascade for Enabled, writing InternalEnabled; Render shows items with
			 // InternalEnabled false as gray text without a postback link.
			 ArrayList aArrNonEnabledParents = new ArrayList(10);
					       
			 for(int iCyklMain = 0; iCyklMain < Items.Count; iCyklMain ++)
			 {
				 if(!Items[iCyklMain].Enabled)
				 {
					Items[iCyklMain].InternalEnabled = false;		
					aArrNonEnabledParents.Add(Items[iCyklMain].Name);
				 }
				 else
				 {
					Items[iCyklMain].InternalEnabled = true;
					for(int iCyklMinor = 0; iCyklMinor < aArrNonEnabledParents.Count; iCyklMinor ++)
					{
						if((aArrNonEnabledParents[iCyklMinor]).ToString().ToLower() == Items[iCyklMain].ParentName.ToLower() )
						{
							Items[iCyklMain].InternalEnabled = false;							
							aArrNonEnabledParents.Add(Items[iCyklMain].Name);
						}
					}			
				 }				
			 }
			 
			 // Set first visible item
			 //*********************
			 if (Items.Count > 0)
			 {
				// If the current item is hidden or disabled, the first item that is both visible
				// and enabled becomes current; if there is none, SelectedIndex keeps its old
				// value.
				if(!Items[SelectedIndex].InternalVisible || !Items[SelectedIndex].InternalEnabled)
				{	
					// Select first visible item
					for(int iCylk = 0; iCylk < Items.Count; iCylk ++)
					{
					    if(Items[iCylk].InternalVisible && Items[iCylk].InternalEnabled)
					    {
					        SelectedIndex = iCylk;
						    break;
					    }
					}							
				}
			 }
			 // Nastaveni sipky dolu
			 //*******************
			if(Items.Count > 0)
			{
				// Marks the selected item if it is a parent, then walks up the ParentName links
				// marking each ancestor, so Render draws the open-branch icon along the whole
				// path. Example: selecting "Save" under "File" marks File, whose empty parent ends
				// the walk; an unknown parent name also ends it.
				int iPos = SelectedIndex;
				if(Items[iPos].IsParent) Items[iPos].DownArrow = true;
				string sPar = Items[iPos].ParentName;
				//При переключении меню нужно менять стрелку на той панели, на которую указал пользователь
				while(!String.IsNullOrEmpty(sPar))
				{
					GetIndexAndParentFromName(sPar,out iPos, out sPar);			
					if (iPos > -1) Items[iPos].DownArrow = true; else break;
				}
				
			} 			
		 }

		 //**********************
		 // Return position of item menu from name.
		 //*****			
		 private void GetIndexAndParentFromName(string aName, out int aIndex, out string aParent)
		 {
			// Linear search ignoring case; when no item matches, the index stays -1 and the parent
			// stays empty.
			aIndex = -1;
			aParent = String.Empty;

			int iPos = 0;
			while(iPos < Items.Count)
			{
				if(Items[iPos].Name.ToLower() == aName.ToLower())
				{
					aParent = Items[iPos].ParentName;
					aIndex = iPos;					
					return;
				}
				iPos += 1;
			}
		
		 }

		 //******************
		 // Vrati index parente z menu zadaneho jako parametr
		 //*********
		 private string GetParentFromName(string aParent)
		 {
			// Returns an empty string when IndexOfName gives -1, which is what the upward walk in
			// GetTreeSelectNode lands on above the roots.
			int iIndex = Items.IndexOfName(aParent);

			if (iIndex != -1) return Items[iIndex].ParentName; else return  string.Empty;
		 }

		 //**********************
		 // Ulozi do pole tridy vsechny jmena menu, ktera se maji roldbalit v treeview
		 //****
		 private ArrayList GetTreeSelectNode()
		 {
			// Collects the names of items shown beyond the roots when FullExpand is off. Example:
			// with "Save" selected at level 1 under "File", the loop adds Save's children at level
			// 2, then File's children at level 1 (Save and its siblings), then the roots at level
			// 0; other branches stay collapsed.
			ArrayList aTreeSelectNode = new ArrayList(10);
			if (Items.Count > 0)
			{
				string sActualItem = Items[SelectedIndex].Name.ToLower();
				int iLevelInc = Items[SelectedIndex].Level + 1;

				while (iLevelInc > -1)
				{
					for(int iPos = 0; iPos < Items.Count; iPos ++)
					{
						if (Items[iPos].ParentName.ToLower() == sActualItem.ToLower() &&
							Items[iPos].Level == iLevelInc)
						{							
							aTreeSelectNode.Add(Items[iPos].Name);
						}
					}
					// Stepping one parent up per pass keeps sActualItem and iLevelInc in step, so
					// only children exactly one level below each ancestor match.
					sActualItem = GetParentFromName(sActualItem);
					iLevelInc -= 1;
				}
			} 			
			return aTreeSelectNode; 
		 }

		 //********************
		 // Navraci nasledujici nesoucasnou a viditelnou parru pro prvek container
		 //******
		 private string GetNextVisibleParenName(int iCyklActual, ArrayList aTreeSelectNode)
		 {
			// Scans forward with the same filter Render uses to decide what is drawn, and returns
			// the parent name of the next drawn item, or an empty string when none follows. Render
			// leaves an item's li open when this equals the item's own name, so the child list
			// nests inside it.
			for(int iCyklNext = iCyklActual + 1; iCyklNext < Count; iCyklNext ++)
			{
				if (FullExpand || Items[iCyklNext].Level == 0 || aTreeSelectNode.IndexOf(Items[iCyklNext].Name) != -1)
				{
					if (Items[iCyklNext].InternalVisible)
					{
						return Items[iCyklNext].ParentName;
					}	
				}
				
			}
			return "";
		 }

         #endregion      				 
		 		 
		 /// <summary>
		 /// Routes postbacks: an event target equal to this control's ID hands the event argument
		 /// to btnSetActive_Click as an item name or develop command. The develop form's Ok and
		 /// Storno buttons are recognised by their posted values under the names saved in
		 /// sPxMenuDevelbtnOk and sPxMenuDevelbtnStorno, and are turned into the same command
		 /// format.
		 /// </summary>
		 protected override void OnLoad(EventArgs e)
		 {
			 base.OnLoad(e);						

			 if (Page.Request.Form["__EVENTTARGET"] != null)
			 {
				if(Page.Request.Form["__EVENTTARGET"] == this.ID.ToString())
						btnSetActive_Click(Page.Request.Form["__EVENTARGUMENT"], e);

				// Ok applies to the current item and only while a non-browse step is pending;
				// Storno carries the first item's name, which the cancel branch does not use.
				if (Page.Request.Form[sPxMenuDevelbtnOk] == "Ok" && DevelopState != enumDevelopState.dsBrowse)
						btnSetActive_Click(sPrefixForXDevelop + enumDevelopState.dsDevelopFormOk.ToString() + "_" + Items[SelectedIndex].Name, e);

			    if (Page.Request.Form[sPxMenuDevelbtnStorno] == "Storno")
						btnSetActive_Click(sPrefixForXDevelop + enumDevelopState.dsDevelopFormStorno.ToString() + "_" + Items[0].Name, e);
			 }
		 
		 
		 }
		 
		 //*****
		 // Nacte soubor jako resource z dll
		 //*****
		 public string GetWebResource (string ResourceName)
		 {
			 // Reads a resource embedded in this control's assembly, such as
			 // "TallaVel.Skins.PxMenu.css", and decodes it with Encoding.Default, the system ANSI
			 // code page on .NET Framework.
			 string result = string.Empty;
			 using (Stream stream = typeof(PxMenu).Assembly.GetManifestResourceStream(ResourceName))
			 {
					StreamReader r = new StreamReader(stream,Encoding.Default);					
					result = r.ReadToEnd();
			 }
			 return result;	
		 }

		 /// <summary>
		 /// Requesting a postback reference makes the page emit the __doPostBack script that every
		 /// rendered link and cell calls. When EnabledInternalStyle is on, the stylesheet matching
		 /// the image position is read from the assembly and added as a style element to
		 /// Page.Header, which needs a head element with runat=server. Its ID equals the class name
		 /// Render writes on the ul when CssClass is empty.
		 /// </summary>
		 protected override void OnPreRender(EventArgs e)
	     {
			 base.OnPreRender(e);
			 Page.ClientScript.GetPostBackEventReference(this, string.Empty);
			 string sSelName = string.Empty;
			 if(ImagePosition == enumImagePosition.lbLeft || ImagePosition == enumImagePosition.lbRight)
			 {
				 sSelName = "pxmenu";
			 }
			 else
			 {
				 sSelName = "pxmenuc";
			 }

			 if(EnabledInternalStyle)
			 {												
				HtmlGenericControl Css = new HtmlGenericControl();
				Css.ID = sSelName;
				Css.TagName = "style";
				
				if(ImagePosition == enumImagePosition.lbLeft || ImagePosition == enumImagePosition.lbRight)
				{			
				  Css.InnerHtml = GetWebResource("TallaVel.Skins.PxMenu.css");
				} else
				{
				  Css.InnerHtml = GetWebResource("TallaVel.Skins.PxMenuC.css");
				}
				Page.Header.Controls.Add(Css);				
			 }
					
		 }
		 
		 /// <summary>
		 /// These names must match the name attributes of the buttons in the form template, which
		 /// receives them through GetDevelForm; OnLoad of the next request looks them up in
		 /// Request.Form.
		 /// </summary>
		 private void SetButtonForDevelopForm()
		 {
			 sPxMenuDevelbtnOk = this.ID + "$DevelForm$btnOk";
			 sPxMenuDevelbtnStorno = this.ID + "$DevelForm$btnStorno";
		 }
		 
		 //********
		 // Zpracuje vstup PxMenuDevel$
		 //*****		 
		 private string GetParseName(string NamePlusParent)
		 {
			// Turns a parent drop-down value of the form "Name: Text" back into the name by
			// cutting at the first colon. The literal placeholder option and a null or empty value
			// both give an empty parent, meaning a root item. Example: "File: File menu" gives
			// "File".
			if (!string.IsNullOrEmpty(NamePlusParent)) 
			{
				if (NamePlusParent == "Zvoľte hodnotu") NamePlusParent = string.Empty; else NamePlusParent = NamePlusParent.Substring(0, NamePlusParent.IndexOf(@":"));
				return NamePlusParent; 
			} else return  string.Empty;
		 }


		 #region Postback groundwork
		//***********
		// Настройка выбранной колонки с помощью EVENT
		//***********
		protected void btnSetActive_Click(string sender, EventArgs e)
		{						
			// Develop commands are honoured only in mvDevelop mode and when the argument contains
			// sPrefixForXDevelop; every other argument is treated as an item name. After the
			// prefix is cut off, the state name runs to the first underscore and the rest is the
			// item name, so item names may contain underscores. Example:
			// "xdevelop_dsMoveUp_File_Open" gives state "dsMoveUp" and item "File_Open".
			if (ModeView == enumModeView.mvDevelop && sender.IndexOf(sPrefixForXDevelop) != -1)			
            {
				string sActualDevelopState = string.Empty;
				string sActualDevelopStateItem = string.Empty;				
				sender = sender.Substring(sPrefixForXDevelop.Length, sender.Length - sPrefixForXDevelop.Length);
				sActualDevelopState = sender.Substring(0, sender.IndexOf("_"));
				sActualDevelopStateItem = sender.Substring(sActualDevelopState.Length + 1, sender.Length - sActualDevelopState.Length - 1);							
				// Makes the named item current, matching exactly and case-sensitively, and opens
				// the form; RenderCoreCell then appends the form under that item.
				if (sActualDevelopState == enumDevelopState.dsEdit.ToString())
				{
					for(int iCyklName = 0; iCyklName < Count; iCyklName ++)
					{					
						if (Items[iCyklName].Name == sActualDevelopStateItem) 
							   { SelectedIndex = iCyklName; DevelopState = enumDevelopState.dsEdit;}
					}					
					// Button names are set now so the form rendered in this request carries them
					// and the next request's OnLoad finds them.
					SetButtonForDevelopForm();
				} 

				else if (sActualDevelopState == enumDevelopState.dsInsert.ToString() )
				{											
						// The item name in an insert command is ignored; Render shows the form in
						// the extra first list entry, and SelectedIndex 0 makes item 0's parent
						// the preselected option.
						DevelopState = enumDevelopState.dsInsert;
						SelectedIndex = 0;
						SetButtonForDevelopForm();										
				}
			    
				else if (sActualDevelopState == enumDevelopState.dsDevelopFormOk.ToString())
				{ 
					// iLoc becomes the index of the item to fill from the form: the edited item,
					// after any move, or the newly inserted one.
					int iLoc = -1;
					if (DevelopState == enumDevelopState.dsEdit) 
					{
						// A changed parent means the item and its subtree are moved to follow the
						// new parent's subtree, keeping descendants contiguous.
						if(GetParseName(Page.Request.Form["PxMenu$Devel$Parent"]).ToLower() != Items[SelectedIndex].ParentName.ToLower()) 
						{
						  iLoc = Items.IndexOfName(sActualDevelopStateItem);
						  int iLengthSelButtonType = -1;
						  int iPosIndexMove = 0;
						  string sPosIndexMove= GetParseName(Page.Request.Form["PxMenu$Devel$Parent"]);
						  // The target is just past the new parent's last descendant: the parent's
						  // index plus its subtree length. Example: a new parent at 5 with one
						  // child gives 5 + 2 = 7. With an empty new parent the target stays 0,
						  // the top of the list.
						  if (!string.IsNullOrEmpty(sPosIndexMove)) iPosIndexMove = GetLengthMenuFromName(sPosIndexMove) + Items.IndexOfName(sPosIndexMove);
						  iLengthSelButtonType = GetLengthMenuFromName(sActualDevelopStateItem);						  
						  if (iLengthSelButtonType == 1)
						  {
						     iPosIndexMove = Items.Move(iLoc, iPosIndexMove);
						  } 
						  else
						  {
							  if (iLoc > iPosIndexMove) iPosIndexMove = Items.MoveRange(iLoc, iPosIndexMove, iLengthSelButtonType);
							  else  
					          {
							    // Moving forward offsets the target by the block length minus one.
							    // Example: a block of 3 at index 1 with target 7 is passed
							    // MoveRange(1, 5, 3). The index that Move or MoveRange returns
							    // becomes the new position and the current item.
							    iPosIndexMove = Items.MoveRange(iLoc, iPosIndexMove - iLengthSelButtonType + 1, iLengthSelButtonType);
					          }
						  }
						  iLoc = iPosIndexMove;
						  SelectedIndex = iPosIndexMove;
						} else iLoc = SelectedIndex;
					} else 
					{
						if (DevelopState == enumDevelopState.dsInsert)
						{
							// A new blank item goes at 0, or right after the chosen parent's
							// subtree so it becomes that parent's last child, and it becomes
							// current.
							iLoc = 0;
							string sPosIndexMove= GetParseName(Page.Request.Form["PxMenu$Devel$Parent"]);
							if (!string.IsNullOrEmpty(sPosIndexMove)) iLoc = GetLengthMenuFromName(sPosIndexMove) + Items.IndexOfName(sPosIndexMove);
							PxMenuItem aMenuItem = new PxMenuItem();
							Items.Insert(iLoc, aMenuItem);
							SelectedIndex = iLoc;
						}
					}
					// Form fields are read under fixed names starting with "PxMenu$Devel$". Level
					// and the inherited flags are not set here; InitRender derives them during the
					// next render.
					Items[iLoc].Name = Page.Request.Form["PxMenu$Devel$ID"];
					Items[iLoc].Text = Page.Request.Form["PxMenu$Devel$Text"];
					Items[iLoc].ParentName = GetParseName(Page.Request.Form["PxMenu$Devel$Parent"]);
					Items[iLoc].UrlPath = Page.Request.Form["PxMenu$Devel$URLPath"];
					Items[iLoc].ImageUrl = Page.Request.Form["PxMenu$Devel$ImgUrl"];														
					// Returning to dsBrowse closes the form, and OnLoad stops acting on a posted
					// Ok.
					DevelopState = enumDevelopState.dsBrowse;
				}

				else if (sActualDevelopState == enumDevelopState.dsDevelopFormStorno.ToString())
				{
					// Cancelling changes nothing in the list; it only leaves edit or insert.
					if (DevelopState == enumDevelopState.dsEdit || DevelopState == enumDevelopState.dsInsert)
					{					
					  DevelopState = enumDevelopState.dsBrowse;
					}
				}

				else if (sActualDevelopState == enumDevelopState.dsDelete.ToString())
				{										
					// Only an item with no descendants (subtree length 1) is removed; a parent
					// triggers the message instead. SelectedIndex is pulled back to the last index
					// when it now points past the end, which gives -1 once the list is empty.
					for(int iCyklName = 0; iCyklName < Count; iCyklName ++)
					{
						if (Items[iCyklName].Name == sActualDevelopStateItem && GetLengthMenuFromName(sActualDevelopStateItem) == 1)
						{
							Items.DeleteIndex(iCyklName);		
							if (SelectedIndex >= Count) SelectedIndex = Count - 1;
							break;
						} 					
						if (Items[iCyklName].Name == sActualDevelopStateItem) WebMsgBox.ShowAJAX("Cannot delete this menu. This menu has items !!!", this.Page);
					}									
				}

				else if (sActualDevelopState == enumDevelopState.dsMoveUp.ToString())
				{										
					// The item trades places with its previous sibling (same ParentName, exact
					// match) by moving its block back by the sibling's subtree length. Example:
					// sibling A at 1 with two children (length 3) and item B at 4 give a target of
					// 4 - 3 = 1. Nothing moves when the item is already its parent's first child.
					for(int iCyklName = 0; iCyklName < Count; iCyklName ++)
					{
						if (Items[iCyklName].Name == sActualDevelopStateItem)
						{
							int iSelectPos = iCyklName;							
							int iFoundMove = -1;
							int iLength = -1;
							int iFoundLen = -1;
							iLength = GetLengthMenuFromName(sActualDevelopStateItem);
							string sMenuNameSelect = string.Empty;
							if (GetMenuNameUp(sActualDevelopStateItem,out sMenuNameSelect))
							{
								iFoundLen = GetLengthMenuFromName(sMenuNameSelect);
								if (iLength == 1) 
								{
								iFoundMove = Items.Move(iSelectPos, iSelectPos - iFoundLen);
								} 
								else
								{
								 iFoundMove = Items.MoveRange(iSelectPos, iSelectPos - iFoundLen, iLength);
								}
								SelectedIndex = iFoundMove;
							}
							break;
						} 					
					}
				}		
				
				else if (sActualDevelopState == enumDevelopState.dsMoveDown.ToString())
				{										
					// Moves past the next sibling's block; the target is the item's index plus the
					// sibling's subtree length plus one. Example: an item at 1 and a next sibling
					// at 2 with one child (length 2) give 1 + 2 + 1 = 4. Nothing moves for the
					// last child.
					for(int iCyklName = 0; iCyklName < Count; iCyklName ++)
					{
						if (Items[iCyklName].Name == sActualDevelopStateItem)
						{
							int iSelectPos = iCyklName;							
							int iFoundMove = -1;
							int iLength = -1;
							int iFoundLen = -1;
							iLength = GetLengthMenuFromName(sActualDevelopStateItem);
							string sMenuNameSelect = string.Empty;
							if (GetMenuNameDown(sActualDevelopStateItem,out sMenuNameSelect))
							{
								iFoundLen = GetLengthMenuFromName(sMenuNameSelect);
								if (iLength == 1) 
								{
								iFoundMove = Items.Move(iSelectPos, iSelectPos + iFoundLen + 1);
								} 
								else
								{
								 iFoundMove = Items.MoveRange(iSelectPos, iSelectPos + iFoundLen + 1, iLength);
								}
								SelectedIndex = iFoundMove;
							}
							break;
						} 					
					}
				}		
				
				else
				{
					WebMsgBox.ShowAJAX("You try to hack this web site? We call the police !!!", this.Page);
				}
				
			} else
			{
				// Normal click: a known, enabled item becomes current, and if it has a URL the
				// response redirects there; unknown names and disabled items leave the selection
				// as it was.
				int iFound = Items.IndexOfName(sender);			
			    if (iFound != -1 && Items[iFound].InternalEnabled)
			    {					  
					  SelectedIndex = iFound;						
					  if (!string.IsNullOrEmpty(Items[iFound].UrlPath)) Page.Response.Redirect(Items[iFound].UrlPath);
				}
			}
		}
		#endregion

		//****************
		// Vraci pocet polozek menu z pocatecni polozky univerzalni kod pro vsechyn menu
		//**************
		private int GetLengthMenuFromName(string ItemName)
		{
			// Counts the item plus the consecutive entries after it with a deeper Level, stopping
			// at the first entry at the same or a shallower level, or at the end. Example: for
			// levels 0,1,2,1,0 the first item gives 4, the last item in the list gives 1, and an
			// unknown name gives -1 - (-1) = 0. It uses the Level values from the last InitRender.
			int Pos = -1;			
			int iCykl = 0;
			int iFound = -1;
			int iMenuLevelSelectParent = -1;
			Pos = Items.IndexOfName(ItemName);
			if( Pos != -1 && Pos <= Count - 1 )
			{				
			 iMenuLevelSelectParent = Items[Pos].Level;
			 iFound = Pos;
			 do {
				 Pos += 1;
				 if (Pos == Count) return Pos - iFound;
				 if (iMenuLevelSelectParent >= Items[Pos].Level) 
				 {
					 iCykl = 1;
				 }
			    } while(iCykl == 0);
			}
			return Pos - iFound;
		}

		//******************
		// Vraci nazev polozky menu nad aktualni polozkou
		//************
		private bool GetMenuNameUp(string MenuName, out string MenuNameUp)
		{
		   // Builds the list of siblings (exact ParentName match) in list order and returns the
		   // one before MenuName; it returns false with an empty name when MenuName is the first
		   // sibling.
		   int Pos = -1;
		   string MenuLevel = string.Empty;
		   Pos = Items.IndexOfName(MenuName);
		   MenuLevel = Items[Pos].ParentName;

		   ArrayList NameOfItems = new ArrayList(10);
		   for(int iCykl = 0; iCykl < Items.Count; iCykl ++)
		   {
			   if (Items[iCykl].ParentName == MenuLevel) 
			   {
				 NameOfItems.Add(Items[iCykl].Name);
			   }
		   }
		   
		   Pos = NameOfItems.IndexOf(MenuName);
		   if (Pos == 0) 
           {
			   MenuNameUp = string.Empty;
			   return false;
		   } else {
			    MenuNameUp = NameOfItems[Pos - 1].ToString();
			    return true;
               }
		}

		//******************
		// Vraci nazev polozky menu pod aktualni polozkou
		//************
		private bool GetMenuNameDown(string MenuName, out string MenuNameDown)
		{
		   // Mirror of GetMenuNameUp that returns the next sibling; false when MenuName is the
		   // last one.
		   int Pos = -1;
		   string MenuLevel = string.Empty;
		   Pos = Items.IndexOfName(MenuName);
		   MenuLevel = Items[Pos].ParentName;
		   ArrayList NameOfItems = new ArrayList(10);
		   for(int iCykl = 0; iCykl < Items.Count; iCykl ++)
		   {
			   if (Items[iCykl].ParentName == MenuLevel) 
			   {
				   NameOfItems.Add(Items[iCykl].Name);
			   }
		   }
		   
		   Pos = NameOfItems.IndexOf(MenuName);
		   if (Pos == NameOfItems.Count - 1) 
		   {
			   MenuNameDown = string.Empty;
			   return false;
		   } else 
		     {
			   MenuNameDown = NameOfItems[Pos + 1].ToString();
			   return true;
		     }
		}
		
		//*****
		// Navraci nasledujici prvek v kolekci ktery je visible a enabled
		//***
		private int IncPosItem(int iPos)
		{
			bool iStop = false;
			int iLevel1 = Items[iPos].Level;
			bool iFound = false;
			do {			    
				   iPos ++;
				   if (iLevel1 >= Items[iPos].Level) 
				   {
						if (iFound) 
						{ 
							iPos --; iStop = true;
						} else 
						  {							
							if (!Items.IsParentFromName(Items[iPos].Name))
							{
								iStop = true;
							} else {iFound = true;}
						  }
				   }
				   if (iPos >= Count - 1) iStop = true;
			    } while(!iStop);
			return iPos;
		}

		/// <summary>
		/// Builds a two-by-two table of image buttons: edit and up in the first row, delete and
		/// down in the second. Each posts back with this control's ID and an
		/// "xdevelop_&lt;state&gt;_&lt;name&gt;" argument that btnSetActive_Click parses. Image
		/// paths are relative to the page.
		/// </summary>
		private string GetDevelopBar(int iCykl)
		{
			string PrefEdit = sPrefixForXDevelop + enumDevelopState.dsEdit.ToString() + "_" + Items[iCykl].Name;
			string PrefDel = sPrefixForXDevelop + enumDevelopState.dsDelete.ToString() + "_" + Items[iCykl].Name;
			string PrefUp = sPrefixForXDevelop + enumDevelopState.dsMoveUp.ToString() + "_" + Items[iCykl].Name;
			string PrefDown = sPrefixForXDevelop + enumDevelopState.dsMoveDown.ToString() + "_" + Items[iCykl].Name;
			StringBuilder sb = new StringBuilder();
			sb.Append(string.Format("<table {0} class='table-radius' style='border-collapse: collapse;'><tr>\r\n", string.Empty));
			sb.Append(string.Format("<td style='cursor: pointer;cursor: hand;' onclick=\"javascript:__doPostBack('{0}','{1}')\"><img src='{2}' alt='Image' border=0 />\r\n", this.ID.ToString(), PrefEdit, "images/Edit.gif"));
			sb.Append(string.Format("<td style='cursor: pointer;cursor: hand;' onclick=\"javascript:__doPostBack('{0}','{1}')\"><img src='{2}' alt='Image' border=0 />\r\n", this.ID.ToString(), PrefUp, "images/arrowUp.png"));
			sb.Append("<tr>");
			sb.Append(string.Format("<td style='cursor: pointer;cursor: hand;' onclick=\"javascript:__doPostBack('{0}','{1}')\"><img src='{2}' alt='Image' border=0 />\r\n", this.ID.ToString(), PrefDel, "images/Delete.gif"));
			sb.Append(string.Format("<td style='cursor: pointer;cursor: hand;' onclick=\"javascript:__doPostBack('{0}','{1}')\"><img src='{2}' alt='Image' border=0 />\r\n", this.ID.ToString(), PrefDown, "images/arrowDown.png"));
			sb.Append("</table>\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Link for the develop list's first entry; it posts a dsInsert command carrying item 0's
		/// name, which needs a non-empty list, and Render calls it only when Items.Count &gt; 0.
		/// </summary>
		private string GetDevelopBarInsert()
		{
			string sRender = string.Empty;
			string PrefEdit = sPrefixForXDevelop + enumDevelopState.dsInsert.ToString() + "_" + Items[0].Name;			
			string sImgSel = string.Format("<img src=\"{0}\" alt=\" >\">\r\n", "images/insert.gif");
			sRender = string.Format("<a id=\"pxmnu{0}\" title=\"{1}\" href=\"javascript:__doPostBack('{2}','{3}')\">{4}{5}</a>\r\n", "AddNewItem", "Add New Item...", this.ID.ToString(), PrefEdit, sImgSel, "Add New Item...");			
			return sRender;
		}

		//***************
		// Vraci vysledny kod pro vypsani na stranku
		//*******
		private string RenderCoreCell(int iCykl, string Operation)
		{		
			// Returns the HTML for one item. Operation is one of "a_href_sel_par" (on the selected
			// path and has children), "a_href_sel" (selected), "a_href" (plain) or "a_span"
			// (disabled), as chosen in Render.
			string sSelName = "pxmenuc";		
			double iWidth = 0;
			double iWidth2 = 0;
			string sImg;
			// Widths are computed only when no CssClass is set; with a CssClass both stay 0, and
			// that is what the cell width placeholders receive.
			if(string.IsNullOrEmpty(this.CssClass))
			{
				if(ImagePosition == enumImagePosition.lbLeft || ImagePosition == enumImagePosition.lbRight)
				{
				  sSelName = "pxmenu";		
				  iWidth = WidthImg.Value;
				  // Example: Width 200 and WidthImg 30 give an image cell of 30 and a text cell of
				  // 170.
				  iWidth2 = Width.Value - WidthImg.Value;
				} else
				{
				  sSelName = "pxmenuc";
				  iWidth = Width.Value;
				  iWidth2 = Width.Value;
				}
			}else
			{
				sSelName = this.CssClass;
			}
			sImg = Items[iCykl].Text;
			string sMenuType = string.Empty;		
			// In tree mode the icon before the text reflects Operation; "a_href_sel" and "a_span"
			// share the same image, and any other Operation gets no icon.
			if( ModeView == enumModeView.mvTree)
			{
				if (Operation == "a_href_sel_par")
				{
					sMenuType = string.Format("<img src=\"{0}\" alt=\" >\">\r\n", "images/pxmenu_down.png");
				} else 
				{
				  if (Operation == "a_href_sel")
				  {
					sMenuType = string.Format("<img src=\"{0}\" alt=\" >\">\r\n", "images/pxmenu_doubleright.png");
				  } else
				  {
					if (Operation == "a_href")
					{
						sMenuType = string.Format("<img src=\"{0}\" alt=\" >\">\r\n", "images/pxmenu_sel.png");
					} else
					{
					  if (Operation == "a_span")
					  {
					  	sMenuType = string.Format("<img src=\"{0}\" alt=\" >\">\r\n", "images/pxmenu_doubleright.png");
					  }
					}
				  }
				}
				
			} else
			{
				if (ModeView == enumModeView.mvOutlook)
				{
				   string sImgCell = string.Empty;
				   // Format template for the image cell, filled at the end with {1} control ID,
				   // {2} item name, {3} image URL, {8} class name as the img id and {9} image
				   // width. Without an image the cell is an empty pointer-styled cell.
				   if (!string.IsNullOrEmpty(Items[iCykl].ImageUrl))
				     sImgCell = "<td width='{9}px' onclick=\"javascript:__doPostBack('{1}','{2}')\">\r\n<img id=\"{8}\" src=\"{3}\" alt=\"Image\" border=0>\r\n"; 
				     else sImgCell = "<td style='cursor: pointer;cursor: hand;'>";

                   StringBuilder sb = new StringBuilder();
				   // If the control itself is disabled, no table is built and the item's plain
				   // text is used.
				   if (this.Enabled)
				   {
					   // {0} receives an empty string and {7} the class name as the table id; the
					   // image position decides the cell order, with top and bottom putting image
					   // and text on separate rows.
					   sb.Append("<table id='{7}' style='border-collapse: collapse;' border=0 {0}><tr>\r\n");
                       if (ImagePosition == enumImagePosition.lbLeft)
					   {                              
						 sb.Append(sImgCell);
						 sb.Append("<td width='{10}px' onclick=\"javascript:__doPostBack('{4}','{5}')\">{6}\r\n");
					   }
					   if (ImagePosition == enumImagePosition.lbRight)
					   {                                
						 sb.Append("<td width='{10}px' onclick=\"javascript:__doPostBack('{4}','{5}')\">{6}\r\n");
						 sb.Append(sImgCell);
					   }
					   if (ImagePosition == enumImagePosition.lbBottom)
					   {
						 sb.Append("<td width='{10}px' onclick=\"javascript:__doPostBack('{4}','{5}')\">{6}\r\n");
						 sb.Append("<tr>");
						 sb.Append(sImgCell);
					   }
					   if (ImagePosition == enumImagePosition.lbTop)
					   {
						 sb.Append(sImgCell);
						 sb.Append("<tr>");
						 sb.Append("<td width='{10}px' onclick=\"javascript:__doPostBack('{4}','{5}')\">{6}\r\n");                      
					   }
					   sb.Append("</table>\r\n");
					   // Example with lbLeft: the image cell, then a text cell of width {10} that
					   // posts back ({4},{5}) = (control ID, item name) and shows {6}, the item
					   // text.
					   sImg = string.Format(sb.ToString(), string.Empty, this.ID.ToString(), Items[iCykl].Name, Items[iCykl].ImageUrl, this.ID.ToString(), Items[iCykl].Name, Items[iCykl].Text, sSelName, sSelName, iWidth.ToString(), iWidth2.ToString());
				   }
				   
				   
				} else 
				{
				  if (ModeView == enumModeView.mvDevelop)
				  {
					// Same layout as Outlook mode plus a right-aligned cell holding the develop
					// toolbar; with top or bottom images that cell spans both rows.
					string DevelopBar = GetDevelopBar(iCykl);
                    string sImgCell = string.Empty;
				   if (!string.IsNullOrEmpty(Items[iCykl].ImageUrl))
				     sImgCell = "<td width='{9}px' onclick=\"javascript:__doPostBack('{1}','{2}')\">\r\n<img id=\"{8}\" src=\"{3}\" alt=\"Image\" border=0>\r\n"; 
				     else sImgCell = "<td style='cursor: pointer;cursor: hand;'>";

                   StringBuilder sb = new StringBuilder();
				   if (this.Enabled)
				   {
					   sb.Append("<table id='{7}' style='border-collapse: collapse;' border=0 {0}><tr>\r\n");
                       if (ImagePosition == enumImagePosition.lbLeft)
					   {                              
						 sb.Append(sImgCell);
						 sb.Append("<td width='{10}px' onclick=\"javascript:__doPostBack('{4}','{5}')\">{6}\r\n");
						 sb.Append("<td align='right'>" + DevelopBar);
					   }
					   if (ImagePosition == enumImagePosition.lbRight)
					   {                                
						 sb.Append("<td width='{10}px' onclick=\"javascript:__doPostBack('{4}','{5}')\">{6}\r\n");
						 sb.Append(sImgCell);
						 sb.Append("<td align='right'>" + DevelopBar);
					   }
					   if (ImagePosition == enumImagePosition.lbBottom)
					   {
						 sb.Append("<td width='{10}px' onclick=\"javascript:__doPostBack('{4}','{5}')\">{6}\r\n");
						 sb.Append("<td rowspan=2 align='right'>" + DevelopBar);
						 sb.Append("<tr>");
						 sb.Append(sImgCell);
					   }
					   if (ImagePosition == enumImagePosition.lbTop)
					   {
						 sb.Append(sImgCell);
						 sb.Append("<td rowspan=2 align='right'>" + DevelopBar);
						 sb.Append("<tr>");
						 sb.Append("<td width='{10}px' onclick=\"javascript:__doPostBack('{4}','{5}')\">{6}\r\n");                      
					   }
					   sb.Append("</table>\r\n");
					   sImg = string.Format(sb.ToString(), string.Empty, this.ID.ToString(), Items[iCykl].Name, Items[iCykl].ImageUrl, this.ID.ToString(), Items[iCykl].Name, Items[iCykl].Text, sSelName, sSelName, iWidth.ToString(), iWidth2.ToString());
				   }				   

				  }
				}
			}

			string sRender = string.Empty;
			// Disabled items become gray text with no postback; table modes return the table as
			// built; other modes wrap icon and text in a link whose id is "pxmnu" plus the name
			// and whose postback argument is the item name.
			if (Operation == "a_span")
			{
				sRender = string.Format("<span><font color=\"gray\">&nbsp;&nbsp;{0}{1}</font></span>\r\n", sMenuType, sImg);
			} else
			{
				 if (ModeView == enumModeView.mvOutlook || ModeView == enumModeView.mvDevelop)
				 {
					 sRender = sImg; 
				 }
				 else
				 {
					string DefAText = "<a id=\"pxmnu{0}\" title=\"{1}\" href=\"javascript:__doPostBack('{2}','{3}')\">{4}{5}</a>\r\n";                 
					sRender = string.Format(DefAText, Items[iCykl].Name, Items[iCykl].Text, this.ID.ToString(), Items[iCykl].Name, sMenuType, sImg);
				 }
			} 
			// The edit form is appended under the item currently being edited.
			if (SelectedIndex == iCykl && DevelopState == enumDevelopState.dsEdit) sRender += GetDevelForm();
			return sRender;
		}

		
		//*******
		// Vyplni formular pro vyvoj menu daty
		//********
		private string GetDevelForm()
		{
			// Fills the embedded form template with string.Format in this order: "80", caption,
			// "80", name, text, parent options, URL, image URL, the Ok button name, the same with
			// "$" turned into "_", then the Storno name and its "_" form. Edit prefills from the
			// current item and insert leaves the fields empty. Outside edit or insert the result
			// is empty.
			string sRender = string.Empty;
			if (DevelopState == enumDevelopState.dsEdit || DevelopState == enumDevelopState.dsInsert)
			{
				sRender = GetWebResource("TallaVel.Text.PxMenuDevelForm.htm");
				//PxMenuDevelOption
				string sDevelOption = GetDevelFormOptionParent();
				if(DevelopState == enumDevelopState.dsEdit)
				sRender = string.Format(sRender, "80", "Edit menu Item...", "80", Items[SelectedIndex].Name, Items[SelectedIndex].Text, sDevelOption, Items[SelectedIndex].UrlPath, Items[SelectedIndex].ImageUrl, this.sPxMenuDevelbtnOk, sPxMenuDevelbtnOk.Replace(@"$","_"), this.sPxMenuDevelbtnStorno, sPxMenuDevelbtnStorno.Replace(@"$","_"));
				if(DevelopState == enumDevelopState.dsInsert)
				{
					sRender = string.Format(sRender, "80", "Insert new Item...", "80", string.Empty, string.Empty, sDevelOption, string.Empty, string.Empty, this.sPxMenuDevelbtnOk, sPxMenuDevelbtnOk.Replace(@"$","_"), this.sPxMenuDevelbtnStorno, sPxMenuDevelbtnStorno.Replace(@"$","_"));
				}
			}			
			return sRender;
		}

		/// <summary>
		/// Lists every item as a candidate parent, except the edited item itself while editing.
		/// Values are "Name: Text", which GetParseName cuts back to the name. The option equal to
		/// the current item's parent, ignoring case, is preselected; in insert mode that is item
		/// 0's parent, since insert sets SelectedIndex to 0.
		/// </summary>
		private string GetDevelFormOptionParent()
		{		
		  string sPxMenuDevelOption = "<option value=\"{0}\">{1}</option>\r\n";
		  string sPxMenuDevelOptionSelect = "<option selected=\"selected\" value=\"{0}\">{1}</option>\r\n";
		  StringBuilder sb = new StringBuilder();
		  string sValue = string.Empty;
		  for (int iCykl = 0; iCykl < Items.Count; iCykl ++)
		  {
			  if ((iCykl != SelectedIndex && DevelopState == enumDevelopState.dsEdit) || DevelopState == enumDevelopState.dsInsert)
			  {			  
			   sValue = Items[iCykl].Name + @": " + Items[iCykl].Text;
			   if (Items[SelectedIndex].ParentName.ToLower() == Items[iCykl].Name.ToLower()) sb.Append(string.Format(sPxMenuDevelOptionSelect, sValue, sValue)); else sb.Append(string.Format(sPxMenuDevelOption, sValue, sValue));
			  }
		  }
		  return sb.ToString();
		}
	     

		 //***********

		 protected override void Render(HtmlTextWriter writer)
		 {		
			   // Writes one outer ul, an extra insert entry in develop mode, then one li per shown
			   // item. An item is shown if it is InternalVisible and FullExpand is set, it is a
			   // root, or GetTreeSelectNode listed it. PosLastItem holds the previously written
			   // item, whose level and parent decide which tags open or close before the next li.
			   int PosLastItem = 0;
			   string sSelName = "pxmenuc";
			   if(string.IsNullOrEmpty(this.CssClass))
			   {
					if(ImagePosition == enumImagePosition.lbLeft || ImagePosition == enumImagePosition.lbRight)
					{
					  sSelName = "pxmenu";
					} else
					{
					  sSelName = "pxmenuc";
					}
			   } else
			   {
				   sSelName = this.CssClass;
			   }
			   // call OnBeforeRender
			   //*************
			   OnBeforeRender(EventArgs.Empty); 

			   // Nacte data menu
			   //***********************
               InitRender();

			   // Получает список всех имен кнопок меню которые будеут свернуты в дерево.
			   //*****
			   ArrayList aTreeSelectNode = new ArrayList(10);
			   // Nothing is written for an empty list, not even the outer ul.
			   if (Items.Count > 0)
			   {
				   aTreeSelectNode = GetTreeSelectNode();
				   // Create object <ul>
				   //*************************						   
				   LiteralControl rMenuUl = new LiteralControl(string.Format("\r\n<ul class=\"{0}\" style=\"width:{1};\">\r\n", sSelName, Width.ToString()));
				   // The outer ul's class is CssClass or pxmenu/pxmenuc, and its width is the
				   // Width property, 200px when unset.
				   rMenuUl.RenderControl(writer);	

				   if (ModeView == enumModeView.mvDevelop)
				   {
					   string sTypeItem = string.Empty;
					   if (DevelopState == enumDevelopState.dsInsert)
							 sTypeItem = GetDevelForm();
					   // In develop mode an extra first entry holds the insert link and, during an
					   // insert, the empty form.
					   LiteralControl rMenuLiAdd = new LiteralControl("<li class=\"addmenuitem\">\r\n" + GetDevelopBarInsert() + sTypeItem + "</li>\r\n\r\n");
					   rMenuLiAdd.RenderControl(writer);
				   }

				   for(int iCyklItem = 0; iCyklItem < Items.Count; iCyklItem ++)
				   {									
					   if (FullExpand || Items[iCyklItem].Level == 0 || aTreeSelectNode.IndexOf(Items[iCyklItem].Name) != -1)
					   {
						   if (Items[iCyklItem].InternalVisible)
						   {
							   // When the parent changes, a lower level closes one "</ul></li>"
							   // pair per level climbed; otherwise a new sub list opens inside the
							   // still open li of the previous item. Example: going from a level 2
							   // item to a level 0 item writes two pairs.
							   int iMove = Items[iCyklItem].Level - Items[PosLastItem].Level;					 
							   if (Items[PosLastItem].ParentName != Items[iCyklItem].ParentName)
							   {
							     if (iMove < 0)
							     {
                                    string EndMl = string.Empty;
								    for (int iCyklClose = 0; iCyklClose < -iMove; iCyklClose ++)                                                                           
								    {
                                      EndMl += @"</ul>" + CRLF + CRLF + @"</li>" + CRLF + CRLF;	
								    }
									LiteralControl rMenuULi = new LiteralControl(EndMl);
									rMenuULi.RenderControl(writer);
							     } else
							     {
								   // Sub lists get the id "subMenu_" plus the first child's name;
								   // the other attributes are written into the HTML as plain text.
								   LiteralControl rMenuUl2 = new LiteralControl(string.Format("<ul id=\"{0}\" visible=\"true\" runat=\"server\">\r\n", "subMenu_" + Items[iCyklItem].Name));
								   rMenuUl2.RenderControl(writer);						  
							     }
							   }
					 
								 // Create object <li>
								 //*************************			
								 LiteralControl mMenuLi = new LiteralControl("<li>\r\n");
								 mMenuLi.RenderControl(writer);					
						 
								 LiteralControl mMenuA;
								 // Disabled items get "a_span". Enabled ones get "a_href_sel_par"
								 // when they are on the selected path with children (DownArrow),
								 // otherwise "a_href_sel" for the selected item or "a_href".
								 if (Items[iCyklItem].InternalEnabled)
								 {
									 if (Items[iCyklItem].DownArrow)
									 {
									    mMenuA = new LiteralControl(RenderCoreCell(iCyklItem, "a_href_sel_par"));									 
									 }
									 else
									 {							
										if (SelectedIndex == iCyklItem)
										{
										   mMenuA = new LiteralControl(RenderCoreCell(iCyklItem, "a_href_sel"));	
										} else
										{
										   mMenuA = new LiteralControl(RenderCoreCell(iCyklItem, "a_href"));									  
										}
									 }
								 } else
								 {								
									 mMenuA= new LiteralControl(RenderCoreCell(iCyklItem, "a_span"));
								 }
								 mMenuA.RenderControl(writer);					
						 
						 
								  // Uzaviraci tag </li>
								  //***************************
								  if (iCyklItem + 1 == Items.Count || Items[iCyklItem].Name != GetNextVisibleParenName(iCyklItem, aTreeSelectNode))
								  {
								  // Reached when the next drawn item is not this item's child;
								  // otherwise the li stays open for the nested ul and is closed
								  // later by a "</ul></li>" pair.
								  LiteralControl mMenuLc = new LiteralControl("</li>\r\n\r\n");
								  mMenuLc.RenderControl(writer);
								  }
								  PosLastItem = iCyklItem;

							   }
						}
				   }

				   // After the loop, one pair is closed for each level of the last written item,
				   // bringing the nesting back to the outer ul. Example: a last item at level 2
				   // writes two pairs.
				   int PosComplete = Items[PosLastItem].Level;
				   while (PosComplete != 0)
				   {
						string sTagEnd = @"</ul>" + CRLF + CRLF + @"</li>" + CRLF + CRLF;
						LiteralControl mMenuEndTag = new LiteralControl(sTagEnd);
						mMenuEndTag.RenderControl(writer);
						PosComplete -= 1;
				   }
			   
				   // Konec tagu </ul>
				   //*********************			 
				   LiteralControl rMenuEndTag = new LiteralControl(@"</ul>" + CRLF + CRLF);
				   rMenuEndTag.RenderControl(writer);
			   }
		 }	
	}	
}
