using System;
using System.IO;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
    public class ValueTypeTests
    {
        [Fact]
        public void ShippedConversionsFileLoadsAsProgramLoadsIt()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repo, "003_Caltetix")))
                repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
            string name = "a2conv" + Guid.NewGuid().ToString("N");
            string dir = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(dir);
            // Program builds ApplicationDataFolder + file name, with '\' as the separator.
            string dataFolder = dir + "\\";
            File.Copy(Path.Combine(repo, "003_Caltetix", "logViewConversions.xml"), dataFolder + "logViewConversions.xml");
            try
            {
                WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(dataFolder + "logViewConfig.xml", dataFolder + "logViewConversions.xml");

                Assert.Equal(43, mgr.Conversions.Count);
                UnitConversion psiToKpa = mgr.Conversions.Find(c => c.Type == MeasurementType.PRESSURE
                    && c.FromUnit == UnitType.UnitTypes.PSI && c.ToUnit == UnitType.UnitTypes.KPA);
                Assert.Equal(6.894757293, psiToKpa.Factor, 9);
                Assert.Equal("kPa", psiToKpa.ToUnitName);
            }
            finally
            {
                Directory.Delete(dir, true);
                foreach (string f in Directory.GetFiles(Path.GetTempPath(), name + "*"))
                    File.Delete(f);
            }
        }

        [Fact]
        public void LoggerFormatCodesAndRepliesAgree()
        {
            int codes = 0;
            foreach (DateFormat.Type t in Enum.GetValues(typeof(DateFormat.Type)))
            {
                string code = DateFormat.getCode(t);
                if (code == "") continue;
                codes++;
                Assert.Equal(t, DateFormat.fromString(code));
                Assert.Equal(t, DateFormat.fromString(t.ToString()));
            }
            foreach (TimeFormat.Type t in Enum.GetValues(typeof(TimeFormat.Type)))
            {
                string code = TimeFormat.getCode(t);
                if (code == "") continue;
                codes++;
                Assert.Equal(t, TimeFormat.fromString(code));
                Assert.Equal(t, TimeFormat.fromString(t.ToString()));
            }
            Assert.Equal(4, codes);
            Assert.Equal(DateFormat.Type.INVALID, DateFormat.fromString("garbage"));
            Assert.Equal(TimeFormat.Type.INVALID, TimeFormat.fromString(""));
        }

        [Fact]
        public void StoredDatesFormatAndKeepTheirDayOfYear()
        {
            DateFormat julian = new DateFormat("julian", "2015066");
            Assert.Equal("03/07/2015", julian.Format("MM/dd/yyyy"));
            DateFormat gregorian = new DateFormat("gregorian", "20150307");
            Assert.Equal("2015066", gregorian.Format("yyyy") + gregorian.GetDayOfYear());
            Assert.Throws<ParseException>(() => new DateFormat("julian", "unknown").Format("yyyy"));
        }

        [Fact]
        public void TotalReadingsSettingRoundTrips()
        {
            foreach (TotalReadings.Type t in new[] { TotalReadings.Type.RT_3555, TotalReadings.Type.RT_8000,
                TotalReadings.Type.RT_10666, TotalReadings.Type.RT_16000, TotalReadings.Type.RT_21000 })
            {
                Assert.Equal(t, TotalReadings.fromString(TotalReadings.getLoggerSetting(t)));
            }
            Assert.Equal(TotalReadings.Type.RT_16000, TotalReadings.fromString("16000 readings maximum"));
            Assert.Equal(TotalReadings.Type.RT_8000, TotalReadings.fromString("UNKNOWN"));
        }
    }
}
