/*
 * Stores per-column header settings for the super grid: display text, tooltip, width, and whether
 * sorting and editing are disabled. Columns are matched by name without regard to case, so names
 * differing only in case share one entry. Reading or writing through the indexer creates the entry
 * on first use.
 */
using System;
using System.Collections.Generic;

namespace TallaVel
{
    public class PxSuperGridHeaderProp
    {
        private string aColumnName;
        private String aText;
        private String aToolTip;
        private int aWidth;
        private bool aNoSort;
        private bool aReadOnly;

        /// <summary>
        /// The defaults are unsorted-allowed, editable and a width of 0.
        /// </summary>
        public PxSuperGridHeaderProp()
        {
            NoSort = false;
            ReadOnly = false;
            Width = 0;
        }

        /// <summary>
        /// Internal, so code outside this assembly cannot rename a column; PxSuperGridHeader sets
        /// it when it creates the entry.
        /// </summary>
        internal string ColumnName
        {
            get { return aColumnName; }
            set { aColumnName = value; }
        }

        public string Text
        {
            get { return aText; }
            set { aText = value; }
        }

        public string ToolTip
        {
            get { return aToolTip; }
            set { aToolTip = value; }
        }

        public int Width
        {
            get { return aWidth; }
            set { aWidth = value; }
        }

        public bool NoSort
        {
            get { return aNoSort; }
            set { aNoSort = value; }
        }

        public bool ReadOnly
        {
            get { return aReadOnly; }
            set { aReadOnly = value; }
        }
    }

    public class PxSuperGridHeader
    {
        private List<PxSuperGridHeaderProp> items = null;
        
        public PxSuperGridHeader()
        {
            items = new List<PxSuperGridHeaderProp>();
        }

        /// <summary>
        /// Lower-cases both names before comparing, so adding "Name" after "name" leaves the list
        /// unchanged.
        /// </summary>
        public void Add(string columnName)
        {
            Boolean wCheck = false;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ColumnName.ToString().ToLower() == columnName.ToLower())
                {
                    wCheck = true;
                    break;
                }
            }
            if (!wCheck){
                PxSuperGridHeaderProp wPxSuperGridHeaderProp = new PxSuperGridHeaderProp();
                wPxSuperGridHeaderProp.ColumnName = columnName;
                items.Add(wPxSuperGridHeaderProp);
            }
        }

        public void Clear()
        {
            items.Clear();
        }

        public PxSuperGridHeaderProp this[string ColumnName]
        {
            get
            {
                // Adding first makes every lookup create a default entry for an unknown column,
                // for example header["Price"].Width = 80 on an empty header.
                Add(ColumnName);
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].ColumnName.ToString().ToLower() == ColumnName.ToLower())
                    {
                        return items[i];
                    }
                }
                return null;
            }
            set
            {
                Add(ColumnName);
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].ColumnName.ToString().ToLower() == ColumnName.ToLower())
                    {
                        // The existing entry's spelling is kept: setting header["PRICE"] after
                        // "Price" was added stores the new object under "Price", and the
                        // ColumnName of the passed object is overwritten.
                        value.ColumnName = items[i].ColumnName;
                        items[i] = value;
                        break;
                    }
                }
                return;
            }
        }
    }
}
