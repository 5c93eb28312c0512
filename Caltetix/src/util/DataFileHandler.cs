/*
 * Reads a comma-separated data file line by line and hands each non-blank line, with a
 * caller-supplied context object, to an IDataFileReader. The text encoding is guessed from the
 * first line before all lines are read.
 */
using System;
using System.Text;
using System.IO;


namespace Caltetix.util
{
    public class DataFileHandler: FileHandler
    {
        public DataFileHandler(string dataFileName, Boolean forOutput) : base(dataFileName, forOutput) { }

        /// <summary>
        /// If reading the output stream's length throws an IOException, this returns false rather
        /// than reporting the file as empty.
        /// </summary>
        public Boolean isEmpty()
        {
            Boolean isEmpty = false;
            try {
                isEmpty = fos.Length == 0;
            } catch (System.IO.IOException) { }
            return isEmpty;
        }

        public string FileName
        {
            get { return fileName; }
        }

        public int readData(object myCopyUtil, IDataFileReader dataReader)
        {
            int numberLinesRead = 0;
            string line = "";
            Encoding enc = Encoding.Unicode; // by default we expect Unicode format

            try {
                // determine if file is unicode or ascii
                fis.Position = 0;
                StreamReader sr = new StreamReader(fis, enc);
                if(!sr.EndOfStream) {
                    line = sr.ReadLine();
                    // A first line with six or more comma fields keeps Unicode, and an empty file
                    // also keeps Unicode.
                    if (line.Split(',').Length < 6) { enc = Encoding.ASCII; } // then this is now ascii encoding
                }
                sr.Close();

                // Closing the reader above also closes the underlying stream, so the input stream
                // must be set up again before the second pass.
                setupFileInputStream();
                fis.Position = 0;
                sr = new StreamReader(fis, enc);
                while (!sr.EndOfStream) {
                    line = sr.ReadLine();
                    // Blank lines are skipped and not counted.
                    if (line == "") { continue; }
                    dataReader.consumeData(myCopyUtil, line);
                    numberLinesRead++;
                }
                sr.Close();
                fis.Close();

            } catch (System.IO.IOException e) {
                Program.Log.Error("ERROR", e);
                throw;
            } catch (System.ObjectDisposedException e) {
                Program.Log.Error("ERROR", e);
            }
            finally { }
            return numberLinesRead;
        }
    }
}
