using System;


namespace Caltetix.Model.Array
{
    ///<summary>
    ///Data Array to store 4 Measurement Channels
    ///</summary>
    public class DataArray4Channel : DataArrayMultiChannel
    {
        /// <summary>
        /// Array size passed to the base class. Subclasses can change this static field, but that
        /// does not affect instances that already exist.
        /// </summary>
        protected static int ARRAY_SIZE = 13;

        public DataArray4Channel() : base(ARRAY_SIZE)
        {}
    }//class_DataArray4Channel
}
