/*
 * Builds a multi-channel data array whose size is fixed at ARRAY_SIZE, which is nine.
 */
using System;

namespace Caltetix.Model.Array {
  public class DataArray2Channel : DataArrayMultiChannel {
    protected static int ARRAY_SIZE = 9;
    public DataArray2Channel()
      : base(ARRAY_SIZE) { }
  }
}
