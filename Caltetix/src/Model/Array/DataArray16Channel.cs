/*
 * Multi-channel data array whose constructor always passes the fixed size 37 to its base.
 */
using System;

namespace Caltetix.Model.Array
{
	public class DataArray16Channel : DataArrayMultiChannel
	{
		protected static int ARRAY_SIZE = 37;

		public DataArray16Channel() : base(ARRAY_SIZE) { }
	}
}
