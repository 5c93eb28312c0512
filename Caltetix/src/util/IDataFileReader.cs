/*
 * Receives a message string together with an untyped object from a data source.
 */
using System;

namespace Caltetix.util
{
    public interface IDataFileReader
    {
        void consumeData(object myObj, String message);
    }
}
