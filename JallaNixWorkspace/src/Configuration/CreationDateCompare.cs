using System;
using System.Collections.Generic;
using System.Globalization;

namespace JallaNix.Workspace.Configuration
{
    /**
     * This class defines the comparison logic for comparing two configuration
     * objects based on creation date.
     */
    public class CreationDateCompare : IComparer<BaseConfigObject>
    {

        /// <summary>
        /// 1 gives newest first, because the arguments are compared in reverse. -1 gives oldest
        /// first.
        /// </summary>
        private int sortOrder = 1;

        /**
         * Constructor - Non-default one
         * @param order
         */
        public CreationDateCompare(int order)
        {
            this.sortOrder = order;
        }

        public int Compare(BaseConfigObject hc1, BaseConfigObject hc2)
        {
            // Both dates must be in the form "MM/dd/yyyy HH:mm:ss", otherwise ParseExact throws
            // FormatException during the sort.
            return DateTime.ParseExact(hc2.DateCreated, "MM/dd/yyyy HH:mm:ss", 
            CultureInfo.InvariantCulture).CompareTo(DateTime.ParseExact(hc1.DateCreated, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)) * sortOrder;
        }

    }
}
