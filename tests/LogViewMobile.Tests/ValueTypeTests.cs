/*
 * Checks value conversions and setting codes against the program's parsers: the conversions file
 * as TestWorkspace loads it, date and time format codes read back to their own type, and
 * total-readings settings round-tripped, with fallbacks for unknown text.
 */
using System;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
    public class ValueTypeTests
    {
        [Fact]
        public void ShippedConversionsFileLoadsAsProgramLoadsIt()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                // The count pins the copied logViewConversions.xml; adding or removing a
                // conversion there changes it.
                Assert.Equal(43, tw.Manager.Conversions.Count);
                UnitConversion psiToKpa = tw.Manager.Conversions.Find(c => c.Type == MeasurementType.PRESSURE
                    && c.FromUnit == UnitType.UnitTypes.PSI && c.ToUnitName == "kPa");
                // Precision 9 compares to nine decimal places, so the factor must match to the
                // last digit.
                Assert.Equal(6.894757293, psiToKpa.Factor, 9);
            }
        }

        [Fact]
        public void LoggerFormatCodesAndRepliesAgree()
        {
            int codes = 0;
            foreach (DateFormat.Type t in Enum.GetValues(typeof(DateFormat.Type)))
            {
                string code = DateFormat.getCode(t);
                // Types with an empty code are skipped, so only coded types are counted and
                // round-tripped.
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
            // Four coded types across date and time formats together; a type gaining or losing a
            // code breaks this.
            Assert.Equal(4, codes);
            Assert.Equal(DateFormat.Type.INVALID, DateFormat.fromString("garbage"));
            Assert.Equal(TimeFormat.Type.INVALID, TimeFormat.fromString(""));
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
            // Unrecognized text falls back to RT_8000 rather than failing.
            Assert.Equal(TotalReadings.Type.RT_8000, TotalReadings.fromString("UNKNOWN"));
        }
    }
}
