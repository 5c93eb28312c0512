/*
 * Copies a data file to a new destination file, passing each record through the data logger's
 * export conversion with the chosen date and time formats. Before any records it can write
 * metadata lines and a column header. exportDataFile fixes the order: initialize logger output,
 * recreate the destination and write that preamble, read the source, then close both handlers.
 * During reading, DataFileHandler.readData calls back SourceFileConsumer once per record, which
 * hands it to writeExportDataRecord on this same instance. writeVdvHeaderFile reuses the
 * destination handler field to write a separate text file of numbered column names.
 */
using System;
using JallaNix.Workspace.Configuration;
using Caltetix.Model;
using JallaNix.Workspace.Conversions;
using BelveLio.utils;

namespace Caltetix.util
{    
    /// <summary>
    /// Exception that carries only a message; readDataFile catches and logs it separately from
    /// other failures.
    /// </summary>
    public class DataReaderException : Exception
    {
        public DataReaderException(string message)
            : base(message)
        {

        }
    }

    /// <summary>
    /// Handles the exporting of a data file between formats.
    /// </summary>
	public class DataExportUtility
	{
		/// <summary>
		/// Used only when writing data records; metadata and header lines use writeLine's own
		/// default terminator.
		/// </summary>
		private string lineTerminator = "\n";
		private bool writeColumnHeader = false;
		private DataFileHandler _sourceFileHandler = null;
		private DataFileHandler _destinationFileHandler = null;
		/// <summary>
		/// Holds a separator name such as "Comma", "Semicolon" or "Tab", turned into a character by
		/// GetSeparatorChar. The default "," is not a name, so it maps to ',' through the default
		/// case.
		/// </summary>
		private string _separator = ",";        
		private DateFormat.Type dateFormatOverride;
		/// <summary>
		/// When true, "---" in each data record becomes "NAN" before conversion.
		/// </summary>
		private bool useNAN = false;
        private DataLogger dataLogger = null;
        private DateFormat.Type formatDate;
        private TimeFormat.Type formatTime;
        
		/// <summary>
		/// Constructor
		/// </summary>
		public DataExportUtility(DataLogger dataLogger,
                                 DateFormat.Type dateFormat
                , TimeFormat.Type timeFormat
                , bool writeHdr)
		{
			this.dataLogger = dataLogger;
			this.formatDate = dateFormat;
			this.formatTime = timeFormat;

			writeColumnHeader = writeHdr;
			_separator = dataLogger.Configuration.ExportSeparatorChar;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		public DataExportUtility(DataLogger dataLogger
                                 , DateFormat.Type dateFormat
                                 , TimeFormat.Type timeFormat
                                 , string lineTerm   
                                 , bool writeHdr
          				         , bool nan)
			: this(dataLogger, dateFormat, timeFormat, writeHdr) 
            
		{
			// Runs after the chained constructor has already set the logger, formats, header flag
			// and separator.
			lineTerminator = lineTerm;
			useNAN = nan;
		}


		/// <summary>
		/// Constructor for data export of a file version with time and date
		/// </summary>
		public DataExportUtility(DataLogger dataLogger, DateFormat.Type dateFormatOverride)
		{
            // This constructor sets the date format from the override but neither the time format
            // nor the separator, so those fields keep their defaults.
            this.dataLogger = dataLogger;
            this.dateFormatOverride = dateFormatOverride;
            this.formatDate = dateFormatOverride;
		}

		public void exportDataFile(string sourceFile, string destinationFile, string colHeader, MetaData metaData)
		{
            // Requires a non-null dataLogger; its output is initialized before any destination
            // line is written.
            dataLogger.initializeDataOutput();
			openDestinationFile(destinationFile, colHeader, metaData);
			// If the destination handler could not be created, the export stops here without
			// opening the source.
			if (null == _destinationFileHandler)
				return;
			readDataFile(sourceFile);
			// Also reached after read failures, because readDataFile logs and swallows them.
			cleanup();
		}

		private void cleanup()
		{
			if (null != _sourceFileHandler)
				_sourceFileHandler.close();
			if (null != _destinationFileHandler)
				_destinationFileHandler.close();

			_sourceFileHandler = null;
			_destinationFileHandler = null;
		}

		/// <summary>
		/// Unknown names fall back to a comma: "Tab" gives '\t', but "Pipe" or "," give ','.
		/// </summary>
		public static char GetSeparatorChar(string separator)
		{
			switch (separator)
			{
				case "Comma":
					return ',';
				case "Semicolon":
					return ';';
                case "Tab":
                    return '\t';
				default:
					return ',';
			}
		}

        private void openDestinationFile(string destinationFile, string header, MetaData metaData)
        {
            try
            {
                // Deleting first means the handler always starts a new file rather than adding to
                // an old one.
                if (System.IO.File.Exists(destinationFile))
                {
                    System.IO.File.Delete(destinationFile);
                }

                _destinationFileHandler = new DataFileHandler(destinationFile, true);
                if (null != metaData)
                {
                    //Create the date from the Julian date
                    DateTime dt = new DateTime(int.Parse(metaData.DataCollectionDate.Substring(0, 4)), 1, 1);
                    // The first seven characters are read as year plus day of year: "2020061"
                    // gives Jan 1 2020 plus 60 days, which is Mar 1 2020. Any text after them is
                    // appended to the short date.
                    dt = dt.AddDays(Int32.Parse(metaData.DataCollectionDate.Substring(4, 3)) - 1);
                    // Two separators after each label put the value in the third column.
                    _destinationFileHandler.writeLine("Workspace:" + GetSeparatorChar(_separator) + GetSeparatorChar(_separator) + metaData.WorkspaceName);
                    _destinationFileHandler.writeLine("Project:" + GetSeparatorChar(_separator) + GetSeparatorChar(_separator) + metaData.ProjectName);
                    _destinationFileHandler.writeLine("Scan Interval:" + GetSeparatorChar(_separator) + GetSeparatorChar(_separator) + metaData.ScanInterval);
                    _destinationFileHandler.writeLine("Collection Date:" + GetSeparatorChar(_separator) + GetSeparatorChar(_separator) + dt.ToShortDateString() + metaData.DataCollectionDate.Substring(7));
                    _destinationFileHandler.writeLine("Number of Sensors:" + GetSeparatorChar(_separator) + GetSeparatorChar(_separator) + metaData.NumberOfSensors);
                }
                if (writeColumnHeader)
                {
                    //GKExplorer06 checks for comma;
                    if (_separator != ",") header = header.Replace(GetSeparatorChar(","), GetSeparatorChar(_separator));
                    _destinationFileHandler.writeLine(header);
                }
            }
            catch (System.IO.IOException ex)
            {
                Program.Log.Error("Error opening destination file during file export", ex);
            }
        }

        private int readDataFile(string dataFile)
        {
            int recordRead = 0;
            try
            {
                _sourceFileHandler = new DataFileHandler(dataFile, false);
                // readData gets this instance as the object the consumer casts back to
                // DataExportUtility.
                recordRead = _sourceFileHandler.readData(this, new SourceFileConsumer());
            }
            catch (System.IO.IOException ex)
            {
                Program.Log.Error("Unable to open source data file during export: ", ex);
            }
            catch (DataReaderException ex)
            {
                Program.Log.Error("Unable to read source data file during export: ", ex);
            }
            catch (System.Exception ex)
            {
                // Catching everything keeps the export on course to cleanup; the returned count
                // stays 0 if opening failed.
                Program.Log.Error("Unable to read source data file during export: ", ex);
            }
            return recordRead;
        }//readDataFile

		/// <summary>
		/// Output one file per dat file for VDV GKSoft_j947
		/// Must be txt to match the existing dat file for the channel
		/// </summary>
		public bool writeVdvHeaderFile(string destFileName, string header)
		{
			bool success = false;
			// Names are split on commas, trimmed and numbered from 1: "Temp, Flow" writes "1:Temp"
			// and "2:Flow", each ending in "\r\n".
			string[] columnHeaders = header.Split(',');
			string destinationFile = "";

			//J947 needs to go from .dat to .txt
			destinationFile = destFileName.Substring(0, destFileName.LastIndexOf('.'));
			destinationFile += ".txt";
			try
			{
				if (System.IO.File.Exists(destinationFile))
				{
					System.IO.File.Delete(destinationFile);
				}
					_destinationFileHandler = new DataFileHandler(destinationFile, true);
					for (int i = 0; i < columnHeaders.Length; i++)
					{
						_destinationFileHandler.writeLine((i + 1).ToString() + ":" + columnHeaders[i].Trim(), "\r\n");
					}
					_destinationFileHandler.close();
					// Reset to null so a later cleanup or export does not reuse this closed
					// handler.
					_destinationFileHandler = null;

					success = true;
			}
			catch (System.IO.IOException ex)
			{
                Program.Log.Error("Error opening file, " + destinationFile + ", during file export", ex);
				success = false;
			}
			return success;
		}

		/// <param name="record">string of comma delimited data</param>
		protected void writeExportHeaderRecord(string record)
		{
			// Writes the record unchanged, with no NAN replacement or logger conversion.
			_destinationFileHandler.writeLine(record);
		}

		/// <param name="record">string of comma delimited data</param>
		protected void writeExportDataRecord(string record)
		{
			if (useNAN)
				record = record.Replace("---", "NAN");
			
			// Runs after the NAN replacement, so the conversion sees "NAN" rather than "---".
			record = dataLogger.convertDataFileRecordForExport(record, formatDate, formatTime);
			_destinationFileHandler.writeLine(record, lineTerminator);
		}

		/// <summary>
		/// Helper class to aid in the writing of export records
		/// </summary>
		private class SourceFileConsumer : IDataFileReader
		{
			public void consumeData(object myObj, string fileRecord)
			{
				((DataExportUtility)myObj).writeExportDataRecord(fileRecord);
			}
		}//SourceFileConsumer
	}//DataExportUtility    
}//namespace
