/*
 * Header holds one column header's text, width, alignment, left pixel position and pushed state
 * for HeaderControl. SortWrapper pairs a ListViewItem with a column index, and its nested
 * SortComparer orders wrappers by that subitem's text.
 */
namespace BelveLio.utils
{
using System;
using System.Windows.Forms;
    
    public class Header
    {

        string text;
        internal bool ascending;
        int width;
        internal bool Pushed=false;
        /// <summary>
        /// Pixel x-position of the column, set by HeaderControl.AddColumnHeader and used for mouse
        /// hit-testing.
        /// </summary>
        internal int Left=0;
        HorizontalAlignment textAlign;

        public Header(string text)
        {
            this.text=text;
            this.ascending=false;
            this.textAlign=HorizontalAlignment.Left;
        }

        public HorizontalAlignment TextAlign
        {
            get{return textAlign;}
            set{textAlign=value;}
        }

        public int Width
        {
            get{return width;}
            set{width=value;}
        }

        public string Text
        {
            get{return text;}
            set{text=value;}
        }

    }


    //////////////////////////////////////////////////////////////////////////////////
    // Helper class for sorting ...
    public class SortWrapper
    {
        // Sort helper
        internal ListViewItem sortItem;
        internal int sortColumn;

        public SortWrapper(ListViewItem Item, int iColumn)
        {
            sortItem = Item;
            sortColumn = iColumn;
        }

        public class SortComparer : System.Collections.IComparer
        {
            private bool ascending;

            public SortComparer(bool asc)
            {
                ascending = asc;
            }

            public int Compare(Object x, Object y)
            {
                SortWrapper rx = (SortWrapper)x;
                SortWrapper ry = (SortWrapper)y;

                // Each wrapper reads its own sortColumn, so both wrappers are expected to carry
                // the same column; a missing subitem throws.
                string sx = rx.sortItem.SubItems[rx.sortColumn].Text;
                string sy = ry.sortItem.SubItems[ry.sortColumn].Text;

                // CompareTo uses culture-sensitive string comparison, and multiplying by -1
                // reverses the order for descending sorts.
                return sx.CompareTo(sy) * (ascending ? 1 : -1);
            }
        }

        public string Text
        {
            get { return sortItem.SubItems[sortColumn].Text; }
        }
    }
}
