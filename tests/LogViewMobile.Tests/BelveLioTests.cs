/*
 * Checks the handheld program's data-file listing and its extended export against files written
 * into a fresh temporary folder. xUnit builds a new instance for each test, so the constructor
 * makes an empty folder every time and Dispose deletes it with all its contents. WriteDataFile
 * sets both the content and the last-write time, and the listing test depends on that time for row
 * order. FileList exposes the selection dialog's protected table so the test can check its rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using BelveLio.Dialogs;
using BelveLio.utils;
using Xunit;

namespace LogViewMobile.Tests
{
    public class BelveLioTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps runs from sharing a folder. The trailing separator lets the tests build
        /// paths by plain concatenation, and GetDataFiles is called with the folder in that form.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "hbdata" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public BelveLioTests()
        {
            Directory.CreateDirectory(_data);
        }

        public void Dispose()
        {
            Directory.Delete(_data, true);
        }

        // As the program's FileHandler.writeLine writes a data file: UTF-16LE, no byte order mark, "\n" after each record.
        private string WriteDataFile(string name, DateTime written, params string[] records)
        {
            string path = _data + name;
            StringBuilder text = new StringBuilder();
            foreach (string record in records)
                text.Append(record).Append("\n");
            // Encoding.Unicode is UTF-16LE and GetBytes adds no byte order mark. With no records,
            // the file is zero bytes long.
            File.WriteAllBytes(path, Encoding.Unicode.GetBytes(text.ToString()));
            // This is set after writing because the write itself would reset it. The listing test
            // expects rows ordered by this time.
            File.SetLastWriteTime(path, written);
            return path;
        }

        // DataFileSelectionDlg keeps its rows to itself; the program's DataFileViewer reads them as a subclass too.
        private class FileList : DataFileSelectionDlg
        {
            /// <summary>
            /// Rows returns the dialog's own protected table, so the assertions see the rows
            /// exactly as the dialog built them.
            /// </summary>
            public FileList(string[] files) : base(files, "L1", false) { }
            public DataTable Rows { get { return _dataTab; } }
        }

        [Fact]
        public void ViewDataFileListsTheLoggersDataFilesNewestFirstWithoutEmptyOnes()
        {
            WriteDataFile("L1_20260101_080000.dat", new DateTime(2026, 1, 1), "1,2026/01/01,08:00:00,3.4,21.5,2345.6,21.3,1");
            WriteDataFile("L1_20260301_080000.dat", new DateTime(2026, 3, 1), "1,2026/03/01,08:00:00,3.4,21.5,2345.6,21.3,1");
            // No records, so this file is empty. GetDataFiles still returns it, but the dialog is
            // expected to leave it out.
            WriteDataFile("L1_20260401_080000.dat", new DateTime(2026, 4, 1));
            File.WriteAllText(_data + "History.xml", "<History/>");
            File.WriteAllText(_data + "notes.txt", "not data");

            // as MainForm's View Data File
            List<string> files = Utils.GetDataFiles(_data, "", false, true);

            // The order GetDataFiles returns is not relied on, so the list is sorted first. Order
            // is checked on the dialog instead.
            files.Sort();
            Assert.Equal(new[] { _data + "L1_20260101_080000.dat", _data + "L1_20260301_080000.dat", _data + "L1_20260401_080000.dat" }, files);

            using (FileList list = new FileList(files.ToArray()))
            {
                // Three files give two rows: the empty file is dropped, and the file with the
                // later write time comes first.
                Assert.Equal(2, list.Rows.Rows.Count);
                Assert.Equal("L1_20260301_080000.dat", list.Rows.Rows[0][0]);
                Assert.Equal("L1_20260101_080000.dat", list.Rows.Rows[1][0]);
            }
        }

        [Fact]
        public void ExtendedExportWritesDecimalPointsInAGermanCulture()
        {
            string source = _data + "S1_20260201.dat";
            File.WriteAllText(source, "02/01/2026,08:00:00,2492.452,20.9,1.5\n");
            // as the library example's Export Extended: date, time, reading, temperature, result
            MetaData metaData = new MetaData(new string[] { "String Name: S1," }, "Date,Time,Reading,Temperature,Result", ",,digits,C,", "MM/dd/yyyy", "HH:mm:ss");
            metaData.Delimiter = ",";
            metaData.ObjectType = "String";
            metaData.ObjectName = "S1";
            // This points at the reading, the third field. The expected output shows it rounded
            // from 2492.452 to 2492.5.
            metaData.RawReadStartCol = 2;

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as its decimal point, so any number formatted with the
            // current culture would split the comma-delimited output. The finally block restores
            // the old culture so later tests are unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // menuSave_Click is private, so it is called through reflection with a null
                // sender, the way the menu would raise it.
                using (ExtendedFormattingDlg dlg = new ExtendedFormattingDlg(new List<string> { source }, new List<string> { _data + "S1_20260201.gkn" }, metaData))
                    typeof(ExtendedFormattingDlg).GetMethod("menuSave_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { null, EventArgs.Empty });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // The expected output is an empty first line, then the object name, year, day of year
            // (32 = 31 days of the first month + 1), hour 8, zero minutes and seconds, and the
            // rounded reading, temperature and result.
            Assert.Equal(new[] { "", "S1,2026,32,8,0,0,2492.5,20.9,1.5" }, File.ReadAllLines(_data + "S1_20260201.CSV"));
        }

        [Fact]
        public void GetDataFilesKeepsOnlyTheIdsFilesAndCutsThePath()
        {
            WriteDataFile("L1_20260101_080000.DAT", DateTime.Now, "x");
            WriteDataFile("L2_20260101_080000.dat", DateTime.Now, "x");

            // With id "L2", only the L2 file comes back, as a bare name without its folder.
            Assert.Equal(new[] { "L2_20260101_080000.dat" }, Utils.GetDataFiles(_data, "L2", true, false));
            // A folder that does not exist gives an empty list, not an exception.
            Assert.Empty(Utils.GetDataFiles(_data + "missing" + Path.DirectorySeparatorChar, "", false, true));
        }
    }
}
