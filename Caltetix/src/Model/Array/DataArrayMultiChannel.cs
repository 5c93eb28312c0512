using System;
using System.Collections.Generic;
using System.Linq;

namespace Caltetix.Model.Array {
    /// <summary>
    /// A record that holds several sensor channels, from which a single channel can be extracted.
    /// </summary>
    public abstract class DataArrayMultiChannel : DataArray{

        protected DataArrayMultiChannel(int valueArraySize) : base(valueArraySize) {}
        protected DataArrayMultiChannel(int valueArraySize, char separator) : this (valueArraySize) { _separator = separator; }

        /// <summary>
        /// Extracts a DataArray type.
        /// </summary>
        /// <param name="channelIndex">indicates which channel in the multichannels originating data array to use as the sensor reading in the extracted array.</param>
        public DataArray extractSingleChannelDataArray (int channelIndex, int sensorCount){

            DataArray dataArray = null;

            IList<String> list = new List<String>();

            int MIN_OFFSET = 0;
            // MIN_OFFSET is the position where the per-channel minimum readings start for the
            // given sensor count. Any unlisted count leaves it at 0.
            switch (sensorCount) {
                case 2:
                    MIN_OFFSET = 7;
                    break;
                    case 4:
                    MIN_OFFSET = 9;
                    break;
                    case 16:
                    MIN_OFFSET = 21;
                    break;
                    case 3:
                    MIN_OFFSET = 8;
                break;
            }
                        
            // Extract the data from the sensor reading

            list.Add(values[0]); // sample identification

            // Date
            list.Add(values[1]);

            list.Add(values[2]);

            // Time ...
            list.Add(values[3]);
            list.Add(values[4]);

            // channelIndex is zero-based from the first reading at position 5. For example, with
            // sensorCount 4 and channel 2, the reading comes from position 7 and the minimum from
            // position 11.
            list.Add(values[5 + channelIndex]);

            list.Add(values[MIN_OFFSET + channelIndex]);

            // Init the DataArray
            dataArray = new DataArraySingleChannel((List<string>) list);


            return dataArray;
        }
    }
}
