/*
 * Keeps an ordered list of PxMenuItem objects and offers index access, insertion, removal and
 * reordering on top of it, plus lookups by Name and ParentName that ignore letter case. List order
 * is the only ordering kept. Parent links are resolved by name on each lookup, so none of these
 * methods checks that names are unique or that a parent exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TallaVel
{
    public class PxMenuItems
    {
        /// <summary>
        /// Created in the constructor and never replaced afterwards, so the list itself is never
        /// null.
        /// </summary>
        private List<PxMenuItem> aKey = null;

        /// <summary>
        /// Constructor that creates a new list of PxMenuItem
        /// </summary>
        public PxMenuItems()
        {
            aKey = new List<PxMenuItem>();
        }

        /// <summary>
        /// Indexer that return a PxMenuItem at a specified index
        /// </summary>
        public PxMenuItem this[int Index]
        {
            get
            {
                return aKey[Index];
            }
            set
            {
                aKey[Index] = value;
            }
        }

        /// <summary>
        /// Add a param
        /// </summary>
        public void Add(PxMenuItem aParam)
        {
            aKey.Add(aParam);
        }

        /// <summary>
        /// Delete a param
        /// </summary>
        public void Delete(PxMenuItem Item)
        {
            aKey.Remove(Item);
        }

        public void DeleteIndex(int Index)
        {
            aKey.RemoveAt(Index);
        }

        /// <summary>
        /// Insert a param before a specified index
        /// </summary>
        public void Insert(int Index, PxMenuItem Item)
        {
            aKey.Insert(Index, Item);
        }

        /// <summary>

        /// Move a param from a specified index to an other  one

        /// </summary>
        public int Move(int OldIndex, int NewIndex)
        {
            // Removing first shifts every later item down by one, which is why a forward target is
            // decremented. Example: [A,B,C,D] with Move(0,3) removes A to give [B,C,D], NewIndex
            // becomes 2, and A is inserted at 2 to give [B,C,A,D]; the method returns 2.
            PxMenuItem o = aKey[OldIndex];
            aKey.RemoveAt(OldIndex);

            if (NewIndex > OldIndex) NewIndex--;

            aKey.Insert(NewIndex, o);

            return NewIndex;
        }

        /// <summary>
        /// Move a range of params from a specified index to an other one
        /// </summary>
        public int MoveRange(int OldIndex, int NewIndex, int RangeLength)
        {
            int i;
            // Forward move: items are handled from the last in the range to the first, each
            // removed and reinserted at NewIndex-1+i. Example: [A,B,C,D,E] with MoveRange(0,4,2)
            // gives [C,D,E,A,B] and returns 3.
            if (NewIndex > OldIndex)
            {
                NewIndex--;

                for (i = RangeLength - 1; i > -1; i--)
                {
                    PxMenuItem par = this[OldIndex + i];
                    aKey.RemoveAt(OldIndex + i);
                    aKey.Insert(NewIndex + i, par);
                }
            }
            else
            {
                // Backward or same-index move: each insert lands in front of the items still to
                // move and shifts them right by one, so index OldIndex+RangeLength-1 always holds
                // the next item to move. Example: [A,B,C,D,E] with MoveRange(3,1,2) moves E and
                // then D to index 1, giving [A,D,E,B,C].
                for (i = RangeLength - 1; i > -1; i--)
                {
                    PxMenuItem par = this[OldIndex + RangeLength - 1];
                    aKey.RemoveAt(OldIndex + RangeLength - 1);
                    aKey.Insert(NewIndex, par);
                }
            }


            return NewIndex;
        }

        /// <summary>
        /// Return the index of an item by its name, or -1
        /// </summary>
        public int IndexOfName(string aName)
        {
            // Both sides are lowercased, so the first name that matches ignoring case wins. A null
            // aName throws.
            for (int i = 0; i < aKey.Count; i++)
            {
                if (aKey[i].Name.ToLower() == aName.ToLower())
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Appends without checking whether the Name already exists. Level and IsParent keep their
        /// defaults.
        /// </summary>
        internal void AddMenuItem(string aName, string aText, string aUrlPath = "", string aParentMenu = "", string aSmallText = "", string aImageUrl = "", string aFormContent = "")
        {
            PxMenuItem MenuItem = new PxMenuItem();
            MenuItem.Name = aName;
            MenuItem.Text = aText;
            MenuItem.UrlPath = aUrlPath;
            MenuItem.ParentName = aParentMenu;
            MenuItem.SmallText = aSmallText;
            MenuItem.ImageUrl = aImageUrl;
            MenuItem.FormContent = aFormContent;

            aKey.Add(MenuItem);
        }

        public void Clear()
        {
            aKey.Clear();
        }

        public int Count
        {
            get
            {
                return aKey.Count;
            }
        }

        internal int GetLevelFromName(string aParentName)
        {
            for (int i = 0; i < aKey.Count; i++)
            {
                if (aKey[i].Name.ToLower() == aParentName.ToLower())
                {
                    return aKey[i].Level;
                }
            }
            // 0 is returned both for a name that is not found and for a matching item at level 0.
            return 0;
        }

        internal bool IsParentFromName(string aName)
        {
            // Returns true as soon as one item names aName as its parent, ignoring letter case.
            for (int i = 0; i < aKey.Count; i++)
            {
                if (aKey[i].ParentName.ToLower() == aName.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
