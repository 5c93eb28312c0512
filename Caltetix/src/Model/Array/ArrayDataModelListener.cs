/*
 * Callback for a change to a single row of a DataArray.
 */
using System;

namespace Caltetix.Model.Array
{
    public interface ArrayDataModelListener
    {
        void tableChanged(DataArray dataArray, int row);

    }
}
