/*
 * Copies a data file record by record. The source handler reads the file and hands each record to
 * the nested consumer, which calls back into copyFileRecord to write it as a line through the
 * destination handler. The handlers stay in fields only for one call and are closed and cleared
 * afterwards, so one instance should not run two copies at once.
 */
using System;
using System.IO;
using Caltetix.Model;

namespace Caltetix.util {
    public class FileCopyUtility {
        private DataFileHandler sourceFileHandler;
        private DataFileHandler destinationFileHandler;

        #region Constructors

        public FileCopyUtility() {

        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Read errors are caught and logged inside readDataFile, so both handlers are still closed
        /// when the read fails.
        /// </summary>
        public void copyDataFile(DataFileHandler sourceFileHandler, 
                DataFileHandler destinationFileHandler) {
            this.sourceFileHandler = sourceFileHandler;
            this.destinationFileHandler = destinationFileHandler;
            readDataFile();
            cleanup();
        }

        public void copyDataFile(FileInfo sourceFile, FileInfo destinationFile) {
            openSourceFile(sourceFile);
            cleanup();
        }

        /// <summary>
        /// The handlers are closed first and the fields cleared after, so a later call cannot reach
        /// closed handlers.
        /// </summary>
        private void cleanup() {
            sourceFileHandler.close();
            destinationFileHandler.close();
            sourceFileHandler = null;
            destinationFileHandler = null;
        }

        private void openSourceFile(FileInfo sourceFile) {
            try {
            } catch (IOException ie) {
                Program.Log.Error("Error opening source file during file copy operation", ie);
            }
        }

        /// <summary>
        /// Returns the count reported by readData, or 0 when reading fails; lines written before a
        /// failure stay in the destination. The info line is logged in both cases.
        /// </summary>
        private int readDataFile() {
            int recordCount = 0;
            try {
                // this is passed as the state object so the nested consumer can reach
                // copyFileRecord.
                recordCount = sourceFileHandler.readData(this, new SourceFileConsumer());
            } catch (IOException ie) {
                Program.Log.Error("Unable to read source data file during file copy operation: ", ie);
            } catch (InvalidDataException) {
                Program.Log.Debug("Unable to read source data file during file copy operation: ");
            } catch (Exception ie) {
                //Last ditch attempt to capture this no matter what
                Program.Log.Error("Unable to read source data file during file copy operation: ", ie);
            }

            Program.Log.Info("Copied temporary data file.  Total records copied: " + recordCount);

            return recordCount;
        }

        protected void copyFileRecord(string record) {
            destinationFileHandler.writeLine(record);
        }

        #endregion Methods

        #region Nested Classes

        private class SourceFileConsumer : IDataFileReader {
            #region IDataFileReader Members

            /// <summary>
            /// The state object must be the FileCopyUtility that started the read, or the cast
            /// throws.
            /// </summary>
            public void consumeData(Object myObj, string fileRecord) {
                ((FileCopyUtility)myObj).copyFileRecord(fileRecord);
            }

            #endregion IDataFileReader Members
        }

        #endregion Nested Classes
    }
}
