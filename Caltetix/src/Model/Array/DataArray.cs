using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace;

namespace Caltetix.Model.Array {
    /// <summary>
    /// Base record: an ordered list of string values that is rendered as one line joined by the
    /// separator.
    /// </summary>
    public abstract class DataArray {
        public static string HDR_VOLTAGE = "Battery Voltage";
        public static string HDR_READING = "Sensor Reading";
        public static string HDR_ARRAY_NUMBER = "Array #";

        public static string HDR_LoggerName = "Logger Name";
        public static string HDR_HOUR = "Hour";
        public static string HDR_DAY = "Day";
        public static string HDR_HRS_MINS = "Hours and Minutes";
        public static string HDR_JULIAN_DAY = "Julian Day";
        public static string HDR_MINUTE = "Minute";
        public static string HDR_MONTH = "Month";
        public static string HDR_YEAR = "Year";
        public static string HDR_DATE_AND_TIME = "Date and Time";
        public static string HDR_SECOND = "Seconds";
        public static string HDR_INTERNAL_TEMP = "Logger Temp";
        public static string HDR_EXTERNAL_TEMP = "Sensor Temp";
        public static string HDR_SEPARATOR = ", ";

        public static string LOGGER_ID_PREFIX = "LC";
        public static string TEMP_CENTIGRADE_SUFFIX = "C";

         

        /// <summary>
        /// Five decimal places, with at least one integer digit.
        /// </summary>
        protected static DecimalFormat myFormatter = new DecimalFormat("##0.00000");

        public static string TIME_NULL_VALUE = "00:00";
        public static string UNKNOWN_LOGGER_ID = "Unknown ID";

        /// <summary>The list of values for this array</summary>
        protected List<string> values;
        
        /// <summary> Measured Frequency </summary>
        private string _measurement;

        /// <summary>The sensor temperature </summary>
        private string _temperature;
        protected char _separator = ',';
        private int _arrayNumber = 0;

        protected static string HDR_ID = "Logger ID";
        protected static string HDR_DATE = "Date";
        protected static string HDR_TIME = "Time";

        // I based these on the old spreadsheet format
        // Just in case you do not know, internally arrays are based on zero.
        protected static int INDEX_DATE = 1;
        protected static int INDEX_TIME = 2;
        protected static int INDEX_BATTERY_VOLTAGE = 3;
        protected static int INDEX_LOGGER_TEMP = 4;
        protected static int INDEX_SENSOR_READING = 5;
        protected static int INDEX_SENSOR_TEMPERATURE = 6;

        /// <summary>
        /// The size is only an initial capacity. Date and Time throw until enough values have been
        /// added.
        /// </summary>
        protected DataArray(int valueArraySize) {
            values = new List<string>(valueArraySize);
        }

        /// <summary>
        /// The array number from within an array grouping.
        /// </summary>
        protected int ArrayNumber {
            get { return this._arrayNumber; }
            set { this._arrayNumber = value; }
        }

        /// <summary>
        /// Date
        /// </summary>
        public string Date {
            get { return values[INDEX_DATE]; }
            // When the list is too short, the value is appended. It lands at INDEX_DATE only if
            // exactly one value already exists.
            set { if (values.Count <= INDEX_DATE) values.Add(value); else values[INDEX_DATE] = value; }
        }

        /// <summary>
        /// Measured Frequency
        /// </summary>
        public string Measurement {
            get { return this._measurement; }
            set { this._measurement = value; }
        }

        public string Temperature {
            get { return this._temperature; }
            set { this._temperature = value; }
        }

        /// <summary>The sepator used when creating a string representation of this value array.</summary>
        public char Separator {
            get { return this._separator; }
            set { this._separator = value; }
        }

        /// <summary>
        /// Time
        /// </summary>
        public string Time {
            get { return values[INDEX_TIME]; }
            // Same rule as Date: the value lands at INDEX_TIME only if exactly two values already
            // exist.
            set { if (values.Count <= INDEX_TIME) values.Add(value); else values[INDEX_TIME] = value; }
        }

        public void AddValue (String val){
            values.Add(val);
        }

        public string getValueAt(int index) {

            // Throws if the index is outside the values added so far.
            return values[index];
        }
        

        public static int getArrayIndexForSensorReading() {
            return INDEX_SENSOR_READING;
        }

        public static int getArrayIndexForBatteryVoltage() {
            return INDEX_BATTERY_VOLTAGE;
        }


        public static int getArrayIndexForLoggerTemperature() {
            return INDEX_LOGGER_TEMP;
        }

        public static int getArrayIndexForSensorTemp() {
            return INDEX_SENSOR_TEMPERATURE;
        }

        /// <summary>
        /// Gets the arrays index value for the Date value.
        /// </summary>
        /// <returns>index</returns>
        public static int getArrayIndexForDate() {
            return INDEX_DATE;
        }

        public static int getArrayIndexForTime() {
            return INDEX_TIME;
        }

        /// <summary>Returns the headers for the DataArray</summary>
        /// <param name="hasId">true includes the communications identification in the header and false ignores the communications identification</param>
        /// <returns>the DataArray headers</returns>
        public static String getHeaders(bool hasId) {
            // The header line always ends with a trailing ", ". With hasId it reads "Logger ID,
            // Date, Time, Battery Voltage, Logger Temp, Sensor Reading, Sensor Temp, Array #, ".
            StringBuilder buff = new StringBuilder();

            if (hasId)
                buff.Append(HDR_ID).Append(HDR_SEPARATOR);
            buff.Append(HDR_DATE).Append(HDR_SEPARATOR).
                Append(HDR_TIME).Append(HDR_SEPARATOR).
                Append(HDR_VOLTAGE).Append(HDR_SEPARATOR).
                Append(HDR_INTERNAL_TEMP).Append(HDR_SEPARATOR).
                Append(HDR_READING).Append(HDR_SEPARATOR).
                Append(HDR_EXTERNAL_TEMP).Append(HDR_SEPARATOR).
                Append(HDR_ARRAY_NUMBER).Append(HDR_SEPARATOR);

            return buff.ToString();

        }


        /// <summary>Determines if a record was created using the toString() method
        /// and of class DataArray.
        /// <param name="record">the record to test</param>
        /// <returns>true if the record was created using the toString() method
        /// and of class DataArray and false if the record was created by some other means
        /// or of some other class</returns>
        /// </summary>
        public static bool isHeaderRecord(string record) {

            // A record counts as a header if its text begins with either label. It only checks the
            // prefix, not the full header layout.
            if (record.StartsWith(HDR_ID) || record.StartsWith(HDR_DATE)) {

                return true;

            } else
                return false;
        }

        public void SetArrayNumber(int arrayNumber) {
            this.ArrayNumber = arrayNumber;
        }

        /// <summary>
        /// Construct a text string from the contents of the DataArray.
        /// </summary>
        /// <returns>A string that represents this DataArray object.</returns>
        public String toString() {
            StringBuilder buff = new StringBuilder();            

            foreach ( String val in values)
                buff.Append(val).Append(_separator);

            if (values.Count > 0) {
                // Drops the trailing separator, so the values "a" and "b" render as "a,b". With no
                // values the result is an empty string.
                return buff.ToString().Substring(0, buff.Length - 1);
            } else
                return buff.ToString();
        }

        /// <summary>
        /// Returns ToString representation.
        /// </summary>
        /// <returns>ToString representation.</returns>
        public override string ToString() {
            // ToString and toString return the same text, so display output and Equals agree.
            return toString();
        }

    }
}
