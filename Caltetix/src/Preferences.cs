/*
 * Reads the "pref" children of the "preferences" section of an XML configuration and applies the
 * names it knows. Only "showTempGage" is acted on.
 */
using System;
using System.Collections.Generic;
using JallaNix.XMLConfiguration;
using BelveLio.utils;

namespace Caltetix {
  public class Preferences {
    private static String CFG_PREFERENCE = "preferences" ;
    private static String CFG_NAME = "name" ;
    private static String CFG_VALUE = "value" ;

    public bool ShowTemperatureGage {
      get { return showTemperatureGage; }
      set { showTemperatureGage = value; }
    }
    bool showTemperatureGage = false;

    public Preferences(Xmlconfig unitConversionConfiguration) {
      String name = "";
      bool val = false;
      // Each child is expected to carry a "name" and a "value" setting.
      IList<ConfigSetting> sList = unitConversionConfiguration.Settings[CFG_PREFERENCE].GetNamedChildren("pref");
      foreach (ConfigSetting cs in sList) {
        try {
          name = Utils.GetConfigString(cs, CFG_NAME);
          // A value counts as true only when it equals "true" ignoring case, so "yes" or "1" give
          // false.
          val = Utils.GetConfigString(cs, CFG_VALUE).ToLower().Equals(Boolean.TrueString.ToLower());
        } catch (ApplicationException ae) {
          throw new ApplicationException(ae.Message);
        }
        // Names with no matching case are skipped without error.
        switch (name) {
          case "showTempGage":
            this.showTemperatureGage = (Utils.GetConfigString(cs, CFG_VALUE).ToLower().Equals(Boolean.TrueString.ToLower()));
            break;
        }
      }
    }
  }
}
