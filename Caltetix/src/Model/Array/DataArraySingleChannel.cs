using System;
using System.Collections.Generic;
using System.Linq;

namespace Caltetix.Model.Array {
    public partial class  DataArraySingleChannel : DataArray {

        /// <summary>
        /// Reserves room for INDEX_SENSOR_TEMPERATURE + 1 = 7 values. This is capacity only; the
        /// list starts empty.
        /// </summary>
        public DataArraySingleChannel() : base(INDEX_SENSOR_TEMPERATURE + 1)  { }

        public DataArraySingleChannel(char separator) : this()
        {
            _separator = separator;
        }

        /// <summary>
        /// Creates a data array out of a list in the stored order: ID, date, time, battery
        /// voltage, logger temperature, sensor reading, sensor temperature.
        /// </summary>
        /// <param name="values">a list of string types configured in the order presented above</param>
        public DataArraySingleChannel(List<String> values)
            : this()
        {
            this.values = values;
            // The sensor reading is copied into Measurement so it matches the stored list.
            Measurement = values[DataArray.INDEX_SENSOR_READING];
        }

        // Common interface implementation

        /// <summary>
        /// Equals method creates a simple string compars of the toString() values of this instance and the argument.
        /// </summary>
        /// <param name="obj">the object for which this instance is being compared</param>
        /// <returns>true if the argument's toString() method returns a value similar to the toString()
        /// value of this instance or false if the strings are not identical or the argument is not
        /// of type DataArraySingleChannel</returns>
        public override bool Equals(Object obj) {

            // Matches the exact runtime type, so an instance of a derived type never compares
            // equal. Equality is decided by the rendered text, not by the individual fields.
            if (obj.GetType() == typeof(DataArraySingleChannel)) {

                return this.toString().Equals(((DataArraySingleChannel) obj).toString());

            } else
                return false;
        }

    }

}
