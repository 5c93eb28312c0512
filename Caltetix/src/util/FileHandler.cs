/*
 * Serves as a base class for a file that a subclass opens either for appending or for reading,
 * chosen once in the constructor, and writes to as UTF-16 lines. fos and fis hold the open streams
 * and stay null when opening fails, which makes the write methods do nothing. Most errors are
 * logged through Program.Log instead of being thrown.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Caltetix.util
{
	public abstract class FileHandler
	{
		protected FileStream fos = null;
		protected FileStream fis = null;
		protected String fileName = "";
            
		/// <summary>
		/// Only one stream is opened; the other field stays null.
		/// </summary>
		protected FileHandler(String fileName, bool outputFile)
		{
            this.fileName = fileName;

            if (outputFile)
                setupFileOutputStream(true);
            else
                setupFileInputStream();
		}

		/// <summary>
		/// FileMode.Append creates the file if it is absent and writes at its end for either value
		/// of append, so a reset reopens the file without emptying it. On failure the error is
		/// logged and fos stays null.
		/// </summary>
		private void setupFileOutputStream(bool append)
		{
			try
            {
                fos = new FileStream(fileName, FileMode.Append);
			}
		    catch(Exception e)
            {
                Program.Log.Error("Got error opening Interim Command File", e);
            }
		}

		protected void setupFileInputStream()
		{
            try
            {
                // A FileStream opened with only a mode asks for read and write access. Only a
                // missing file is caught here, so other opening errors reach the caller of the
                // constructor.
                fis = new FileStream(fileName, FileMode.Open);
            }
            catch(FileNotFoundException fnfe)
            {
                Program.Log.Error(String.Format("Error opening [{0}] for reading: ", fileName), fnfe);
            }
		}

		private void cleanupFileOutputStream()
		{
			try
			{
				// Flushes and closes, then nulls fos so later writes are skipped until the stream
				// is reopened.
				if (fos != null)
				{
					bool doDelete = (fos.Length == 0);
					fos.Flush();
					fos.Close();
					fos = null;
				}
			}
            catch (IOException ioe)
            {
                Program.Log.Error(String.Format("Exception thrown opening file: {0}, {1}",fileName,ioe.Message));
            }
		}

        /// <summary>
        /// Closes and reopens the output stream; the reopen still uses Append mode.
        /// </summary>
        public void resetFile()
        {
            try
            {
               cleanupFileOutputStream();
               setupFileOutputStream(false);
            }
            catch (IOException e)
            {
               Program.Log.Warn("File reset interrupted while waiting to acquire write lock" + e.Message);
            }
            finally{}
        }

		public void  writeLine(String line)
        {
            try
            {
                if (null != fos)
				{
					line += "\n";
					// Encodes as UTF-16 little-endian without a byte order mark, so "ab" plus the
					// newline becomes 6 bytes.
					byte[] line_bytes = System.Text.Encoding.Unicode.GetBytes(line);
                    try
                    {
                        if (fos.CanWrite)
                        {
                            fos.Write(line_bytes, 0, line_bytes.Length);
                        }
                        else
                        {
                            // A stream that reports it cannot write is reopened before writing. If
                            // the reopen fails, fos is null and the outer catch logs the resulting
                            // exception.
                            resetFile();
                            fos.Write(line_bytes, 0, line_bytes.Length);
                        }
					}
                    catch (IOException ioe)
                    {
                        Program.Log.Error("Error writing to file "+fileName+" - ", ioe);
                    }
                }
			}
			catch(Exception e)
            {
                Program.Log.Warn("writeLine interrupted while waiting to acquire read lock" + e.Message);
			} finally {}
		}

        /// <summary>
        /// Works like the single-argument writeLine but appends the caller's terminator instead of
        /// a newline.
        /// </summary>
        public void writeLine(String line, String terminator)
        {
            try
            {
                if (null != fos)
                {
                    line += terminator;
                    byte[] line_bytes = System.Text.Encoding.Unicode.GetBytes(line);
                    try
                    {
                        if (fos.CanWrite)
                        {
                            fos.Write(line_bytes, 0, line_bytes.Length);
                        }
                        else
                        {
                            resetFile();
                            fos.Write(line_bytes, 0, line_bytes.Length);
                        }
                    }
                    catch (IOException ioe)
                    {
                        Program.Log.Error("Error writing to file " + fileName + " - ", ioe);
                    }
                }
            }
            catch (Exception e)
            {
                Program.Log.Warn("writeLine interrupted while waiting to acquire read lock" + e.Message);
            }
            finally { }
        }

		/// <summary>
		/// Closes the output stream first, then the input stream; an IOException from the input
		/// stream is only logged at debug level.
		/// </summary>
		public void close()
		{
            cleanupFileOutputStream();

			try
			{
				if (null != fis)
					fis.Close();
			}
            catch (IOException)
            {
                Program.Log.Debug("IOException closing file input stream");
            }
		}

        /// <summary>
        /// Does not close either stream first.
        /// </summary>
        public void deleteFile()
        {
            if (File.Exists(fileName))
            {
               File.Delete(fileName);
            }
        }
	}
}
