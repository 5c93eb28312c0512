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

        /// <summary>
        /// Creates a data array out of a list. The items in the list are represeented as follows:
        /// 
        /// 1 Date (ignored as a parameter. It is recreated using a new Date)
        /// 2 Date (year)
        /// 3 Date (month)
        /// 4 Date (dayOfMonth)
        /// 5 Time (ignored as a parameter. It is recreated using a new Time)
        /// 6 Tiem (Hours)
        /// 7 Time (Minutes)
        /// 8 Time (Seconds)
        /// 9 Battery Voltage
        /// 10 Logger Temperature
        /// 11 Sensor Reading
        /// 12 Sensor Temperature
        /// 13 Minimum Reading
        /// 14 Maximum Reading
        /// 15 No Reading
        /// 
        /// </summary>
        /// <param name="vals">a list of string types configured in the order presented above</param>
        public DataArraySingleChannel( List<string> vals) : this() {
            
            if (vals != null) {
                
                // Only a list of exactly 7 items is parsed. A null or empty list leaves the array
                // with no values, and any other count throws.
                if (vals.Count == INDEX_SENSOR_TEMPERATURE + 1) { // no empty data arrays are acceptable.

                    int i = 0;

                    try {
                        foreach (string val in vals) {

                            // skip the excludeData time and extract it from the excludeData list.
                            if (i > 0) {

                                // Items 1 to 3 are read together as year, month and day, so each
                                // of these passes rebuilds the same date. For example, "2014", "3"
                                // and "9" give 9 March 2014. The first pass appends the date and
                                // later passes overwrite it at INDEX_DATE.
                                if (i == 1 || i == 2 || i == 3) {
                                    DateTime dateTime = new DateTime(Int32.Parse(vals[1]), Int32.Parse(vals[2]), Int32.Parse(vals[3]));
                                    base.Date = this.buildDateValue(dateTime);
                                } else if (i == 5 || i == 6 || i == 7) {
                                    // Only the hour, minute and second matter here. The 1/1/1 date
                                    // exists only to build a DateTime.
                                    DateTime dateTime = new DateTime(1, 1, 1, Int32.Parse(vals[5]), Int32.Parse(vals[6]), Int32.Parse(vals[7]));
                                    base.Time = this.buildTimeValue(dateTime);
                                } else {
                                    AddValue(val);
                                }
                            } else
                                AddValue(val);
                            ++i;
                        }
                    }catch (Exception) {} 

                                
                } else if ( vals.Count > 0 ) {
                    throw new InvalidOperationException("List passed in expected to have " + (INDEX_SENSOR_TEMPERATURE + 1) + " items, not " + vals.Count );
                                
                }
            }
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
