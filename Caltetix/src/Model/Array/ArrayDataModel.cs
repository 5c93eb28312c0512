namespace Caltetix.Model.Array
{
    using System;
    using System.Collections.Generic;
    using NLog;
    using Caltetix;

    /**
     * Data Model class which is used in Array Mode data tables
     */
    public class ArrayDataModel
    {
        /// <summary>
        /// Indexes 3 and 5 are the temperature columns that setTemperatureUnitsDisplay rewrites.
        /// Reordering the columns must keep those positions in step.
        /// </summary>
        private string[] columnNames = { "Date", "Time", "Battery Voltage", "Logger Temp (C)", "Sensor Reading", "Sensor Temp (C)" };
        private string temperatureUnits = "C";
        // each element is a single array of data
        private List<DataArray> dataArrayList = new List<DataArray>();
        // array of listeners to any data changes to the data table
        // used to repaint the display and other event handling
        private List<ArrayDataModelListener> arrayDataModelListeners = new List<ArrayDataModelListener>();

        public ArrayDataModel(bool isConversionToFahrenheitEnabled)
        {
            setTemperatureUnitsDisplay(isConversionToFahrenheitEnabled);
        }

        /**
         * sets the temperature temperatureUnits in the column names.
         * @param   isConversionToFahrenheitEnabled true to convert temperature temperatureUnits to Fahrenheit, otherwise, use Celsisu
         */
        public void setTemperatureUnitsDisplay(bool isConversionToFahrenheitEnabled)
        {
            // Only the header texts and the unit letter change. Stored readings are not converted.
            if (isConversionToFahrenheitEnabled)
            {
                columnNames[3] = "Logger Temp (F)";
                columnNames[5] = "Sensor Temp (F)";
                temperatureUnits = "F";
            }
            else
            {
                columnNames[3] = "Logger Temp (C)";
                columnNames[5] = "Sensor Temp (C)";
                temperatureUnits = "C";
            }
        }
        /**
         * Add the listener to the list
         * @param   listener    interface class for calling on data change events
         */
        public void addArrayDataModelListener(ArrayDataModelListener listener)
        {
            // A listener already present is ignored, so each one gets a single call per added
            // array.
            if (!arrayDataModelListeners.Contains(listener))
            {
                arrayDataModelListeners.Add(listener);
            }
        }

        /**
         * Remove the listener from the list
         * @param   listener    interface class for calling on data change events
         *                      to remove
         */
        public void removeArrayDataModelListener(ArrayDataModelListener listener) 
        {
            // Removing a listener that is not in the list does nothing.
            arrayDataModelListeners.Remove(listener);
        }

        /**
         * Add the array to the list of arrays
         * @param   arrayList   array of data
         */
        public void addArray(DataArray dataArray)
        {
            dataArrayList.Add(dataArray);
            // notify the listeners that data has changed
            foreach (ArrayDataModelListener listener in arrayDataModelListeners)
            {
                // Listeners are called synchronously with the new row index, so the first array
                // added is row 0. Adding or removing a listener from inside tableChanged throws
                // InvalidOperationException from the enumerator.
                listener.tableChanged(dataArray, dataArrayList.Count - 1);
            }
        }

        /**
         * Returns the number of columns in the table
         * @return      number of columns
         */
        public int getColumnCount()
        {
            return columnNames.Length;
        }

        /**
         * Returns the name of the column in the table
         * @return      column name
         */
        public string getColumnName(int col)
        {
            // col must be 0 to 5. Anything else throws IndexOutOfRangeException.
            return columnNames[col];
        }

        /**
         * Returns the number of rows in the table
         * @return      number of rows
         */
        public int getRowCount()
        {
            return dataArrayList.Count;
        }
        //
        // returns the table's cell value for the specified row and column
        // TableModel data.  Internally, we store the array cell index and
        // offset it by 1 in order to obtain the data model's array cell value
        // which indexes past the first element, which is the array number
        public object getValueAt(int row, int col)
        {
            object value = null;
            try
            {
                // Table column 0 maps to DataArray index 1.
                value = dataArrayList[row].getValueAt(col + 1);
            }
            catch (Exception e)
            {
                // A bad row or column is logged and yields null instead of throwing.
                Program.Log.Error("getValueAt error ", e);
            }
            return value;
        }
        //
        // returns the value in the DataArray at the specified index (no offset)
        public object getValueAtTrueLocation(int row, int col)
        {
            object value = null;
            try
            {
                value = dataArrayList[row].getValueAt(col);
            }
            catch (Exception e)
            {
                Program.Log.Error("getValueAt error ", e);
            }
            return value;
        }
        /**
         * Clear the array contents
         */
        public void clear()
        {
            // Listeners are not notified when the rows are cleared.
            if ((dataArrayList != null) && (dataArrayList.Count > 0))
            {
                dataArrayList.Clear();
            }
        }
        /**
         * Returns the most recently collected data by returning the last array entry
         * @return      data array
         */
        public DataArray getLastDataArray()
        {
            if (dataArrayList.Count > 0)
            {
                return dataArrayList[dataArrayList.Count - 1];
            }
            // null signals that nothing has been collected yet.
            return null;
        }

        public string getTemperatureUnits() { return temperatureUnits; }
    }
}
