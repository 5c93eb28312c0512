using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using NLog;
using System.Drawing;
using System.Threading;

namespace BelveLio.utils
{
  /// <summary>
  /// Class defining utility shared processes and methods.
  /// </summary>
  public class Utils
  {
    private static Logger _logger = LogManager.GetLogger("*");

    /// <summary>
    /// This method takes a <code>Control</code>, checks to see if its text will
    /// fit within it's boundaries, then it reduces its font size if necessary.
    /// The label's font size will be reduced 1/2 point at a time until
    /// it's text fits.
    /// </summary>
    /// <param name="labelName"><code>Control</code></param>
    /// <param name="myContainer"><code>Panel</code></param>
    public static void CheckTextForFit(Control labelName, Panel myContainer)
    {
      // specify client size and text
      int widthLimit = myContainer.Width - 5;

      // The loop measures this original text against the current font; only the font shrinks, the
      // text itself is never changed.
      string text = labelName.Text;
      float fontSize = labelName.Font.Size;
      // loop until desired fit
      while (((int)myContainer.CreateGraphics().MeasureString(text,
        labelName.Font).Width) >= widthLimit)
      {
        // Each pass drops half a point, so a 12 pt label that needs 9 pt to fit takes six passes.
        // Nothing stops the size at zero or below, so a text that never fits keeps shrinking until
        // Font creation throws.
        fontSize = fontSize - (float)0.5;
        labelName.Font = new Font(labelName.Font.Name, fontSize, labelName.Font.Style);
      }
    }

    /// <summary>
    /// Utilty method to create a new Xmlconfig in the location and with the name specified.
    /// The basePath is created if it does not exist.
    /// </summary>
    /// <param name="basePath">Path to store the configuration.</param>
    /// <param name="fileName">Name of configuration file to store.</param>
    /// <param name="rootElement">Root element of the new configuration.</param>
    /// <returns>The newly created configuration <code>Xmlconfig</code></returns>
    public static JallaNix.XMLConfiguration.Xmlconfig createNewConfiguration(
      string basePath, string fileName, string rootElement)
    {
      JallaNix.XMLConfiguration.Xmlconfig xmlConfig = null;
      // Paths are joined by plain concatenation below, so a trailing backslash is appended first:
      // "C:\cfg" and "cfg.xml" become "C:\cfg\cfg.xml".
      if (!basePath.EndsWith(@"\")) basePath += @"\";

      // Any failure is logged and swallowed, so callers always get the object back and cannot tell
      // from the return value whether the save worked.
      try
      {
        // Constructed before the directory check so that a failure in directory creation still
        // returns a non-null, unsaved instance.
        xmlConfig = new JallaNix.XMLConfiguration.Xmlconfig();
        if (!Directory.Exists(basePath))
        {
          Directory.CreateDirectory(basePath);
        }

        // The root element must exist before Save, because Save writes the in-memory document.
        xmlConfig.NewXml(rootElement);
        xmlConfig.Save(basePath + fileName);
      }
      catch(Exception x)
      {
        _logger.Error("Error creating new configuration: " + x.Message);
      }

      return xmlConfig;
    }

    /// <summary>
    /// Utility function to retrieve a configuration file from the specified path.
    /// </summary>
    /// <param name="basePath">The path of the file.</param>
    /// <param name="fileName">Name of the .XML configuration file.</param>
    /// <returns>The specified configuration file as type
    /// <code>Xmlconfig</code>.</returns>
    public static JallaNix.XMLConfiguration.Xmlconfig getConfiguration(
      string basePath, string fileName)
    {
      JallaNix.XMLConfiguration.Xmlconfig xmlConfig = null;
      // Same separator rule as createNewConfiguration, so both accept a base path with or without
      // a trailing backslash.
      if (!basePath.EndsWith(@"\")) basePath += @"\";

      try
      {
        xmlConfig = new JallaNix.XMLConfiguration.Xmlconfig(
          basePath + fileName, false);
      }
      catch (Exception x)
      {
        _logger.Error("Error loading configuration from file: " +
          basePath + fileName + ": " + x.Message);
        // Null is the only failure signal here; callers must check for it before use.
        xmlConfig = null;
      }

      return xmlConfig;
    }

    /// <summary>
    /// Get the value of the specified configuration element. The focus of this
    /// method is to search through the specified <code>ConfigSetting</code> and
    /// fetch the value attached to the specified configuration element according
    /// to the specified parameter.
    /// </summary>
    /// <param name="settings">The <code>ConfigSetting</code> in which to look.</param>
    /// <param name="param">The element name for which to search.</param>
    /// <returns>The value of the specified configuration element.</returns>
    /// <exception cref="ArgumentException">Thrown when trying to retrieve element from
    /// <code>ConfigSetting</code> that does not exist.</exception>
    /// <exception cref="ApplicationException">Thrown when the element occurs more
    /// than once.</exception>
    public static string GetConfigString(JallaNix.XMLConfiguration.ConfigSetting settings,
      string param)
    {
      IList<JallaNix.XMLConfiguration.ConfigSetting> configElement =
        settings.GetNamedChildren(param);
      // Zero matches is not handled by this check; it falls through to the index below, which
      // throws ArgumentOutOfRangeException rather than the ArgumentException documented above.
      if (configElement.Count > 1) throw new ApplicationException(
        settings.Name + " Configuration Error: cannot have more than one " +
        param + string.Format(" field per configuration!"));
      // With exactly one match, its value is returned as-is.
      return configElement[0].Value;
    }

    /// <summary>
    /// This method provides generic access to a control's .Text property. This method
    /// handles thread safety with cross thread (UI) access.
    /// </summary>
    /// <param name="recip">The <code>Control</code> with .Text property.</param>
    /// <returns>The desired <code>Control</code>'s .Text property.</returns>
    public static string GetControlText(Control recip)
    {
      // Reading Text from a non-UI thread is marshalled by invoking this same method on the
      // control's thread, which then takes the else branch.
      if (recip.InvokeRequired)
      {
        GetTextCallback cb = GetControlText;
        // Invoke blocks the caller until the UI thread returns the text, so calling this while the
        // UI thread waits on the caller deadlocks.
        return (string)recip.Invoke(cb, new object[] { recip });
      }
      else
      {
        return recip.Text;
      }
    }

    /// <summary>
    /// Generic utility method to get data files in the specified data path.
    /// </summary>
    /// <param name="dataPath">string: Path to the desired data.</param>
    /// <param name="id">string: Any identifying string.</param>
    /// <param name="includeId">bool: Whether to include the identifying string.</param>
    /// <param name="includePath">bool: Whether to include the path.</param>
    /// <returns>List&lt;string&gt; containing all .dat files in the specified directory.</returns>
    public static List<string> GetDataFiles(string dataPath, string id, bool includeId, bool includePath)
    {
      // create container for files
      List<string> datafiles;
      // IEnumerable of files
      IEnumerable<string> files;
      // fetch our files
      try
      {
        // fetch files
        files = Directory.GetFiles(dataPath).Where(file => file.ToUpper().Contains(".DAT"));

        // include id match in search?
        if (includeId) files = files.Where(file => file.Contains(id));
        // store in List<string>
        datafiles = new List<string>();
        // Files are listed with their full path as returned by Directory.GetFiles, which starts
        // with dataPath exactly as passed.
        datafiles.AddRange(files);

        // include the path?
        if (!includePath)
        {
          // Stripping by the length of dataPath assumes the caller's string ends with the
          // separator; "C:\data" against "C:\data\a.dat" leaves "\a.dat".
          int pathLen = dataPath.Length;
          for (int i = 0; i < datafiles.Count; i++)
            datafiles[i] = datafiles[i].Substring(pathLen);
        }
      }
      catch (System.IO.DirectoryNotFoundException)
      {
        // create empty return
        datafiles = new List<string>();
      }
      // make sure to return a list if no files found
      return datafiles;
    }

    /// <summary>
    /// Utility function to fetch the values associated with the
    /// constants associated with the specified <code>Enum</code>.
    /// </summary>
    /// <typeparam name="T"><code>Enum</code> type.</typeparam>
    /// <returns><code>List&lt;T&gt;</code> List of the constants associated
    /// with the specified <code>Enum</code>.</returns>
    public static List<T> getEnumValues<T>() where T : new()
    {

      // T must be an enum for the casts below; the new() constraint alone does not enforce that.
      Type type = typeof(T);
      List<T> list = new List<T>();

      // Enum members are the public static literal fields; the instance value__ field is not
      // literal and so is excluded.
      var fields = type.GetFields()
        .Where(field => field.IsLiteral);

      foreach (var field in fields)
      {
        // Literal fields are static, so the argument passed to GetValue is ignored.
        object value = field.GetValue(type);
        list.Add((T)value);
      }

      return list;

    }

    /// <summary>
    /// Utility method to test if the specified string is a float value.
    /// </summary>
    /// <param name="val">The string to test.</param>
    /// <returns><code>true</code> if <code>val</code> is a float.</returns>
    public static bool IsFloat(string val)
    {
      // Only the character set is checked: "1.2.3", "+-" and the empty string all return true, so
      // a later parse can still fail.
      foreach (char c in val)
      {
        if (!(Char.IsDigit(c) || (c == '.') || (c == ',') || (c == '+') || (c == '-')))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Utility function to test if the specified string is a positive integer.
    /// </summary>
    /// <param name="val">The string to test.</param>
    /// <returns><code>true</code> if <code>val</code> is a positive integer.</returns>
    public static bool IsNumber(string val)
    {
      foreach (char c in val)
      {
        // An empty string returns true, and a leading sign is rejected.
        if (!Char.IsDigit(c)) return false;
      }
      return true;
    }

    /// <summary>
    /// Locks out the thread for a specified amount of time.
    /// </summary>
    /// <param name="delay"><code>int</code> delay time in milliseconds.</param>
    /// <returns><code>none</code></returns>
    public static void Sleep(int delay)
    {
      // establish threshold
      long threshold = delay * TimeSpan.TicksPerMillisecond;
      // hold start time
      long timeStart = DateTime.Now.Ticks;
      // wait period
      while ((DateTime.Now.Ticks - timeStart) < threshold)
      {
        // Yields the rest of the time slice without giving up the CPU for a fixed period, so the
        // wait is a busy loop measured against wall-clock time.
        Thread.Sleep(0);
      }
    }

    /// <summary>
    /// Updates the the combo in a thread safe way. This method manages thread
    /// changing required at the UI level.
    /// </summary>
    /// <param name="recip">The <code>ComboBox</code> to be targeted.</param>
    /// <param name="val">The item to be added.</param>
    /// <param name="clear">Whether to clear the items before adding.</param>
    public static void UpdateComboItems(Control recip, object val, bool clear)
    {
      // Check to see if it is running on the same thread as the control.
      // If not, you will need to adjust using delegates
      if (recip.InvokeRequired)
      {
        // it's on a different thread so lets set it back
        SetComboItemCallback connection = UpdateComboItems;
        // Blocks until the UI thread has applied the update, so items are present once this call
        // returns.
        recip.Invoke(connection, new object[] { recip, val, clear });
      }
      else
      {
        // clear, maybe
        if (clear) ((ComboBox)recip).Items.Clear();
        // update items
        ((ComboBox)recip).Items.Add(val);
      }
    }

    /// <summary>
    /// Updates the the GroupingPanel Title in a thread safe way. This method manages thread
    /// changing required at the UI level.
    /// </summary>
    /// <param name="recip">The <code>GroupingPanel</code> to be targeted.</param>
    /// <param name="text">The title to be displayed.</param>
    public static void UpdateGroupingPanelTitle(Control recip, string text)
    {
      // Check to see if it is running on the same thread as the control.
      // If not, you will need to adjust using delegates
      if (recip.InvokeRequired)
      {
        // it's on a different thread so lets set it back
        SetTextCallback connection = UpdateGroupingPanelTitle;
        // recip must really be a GroupingPanel; the cast in the else branch throws otherwise.
        recip.Invoke(connection, new object[] { recip, text });
      }
      else
      {
        // it's on the same thread, no need for invoke
        ((GroupingPanel)recip).TitleText = text;
      }
    }

    /// <summary>
    /// Safe method for updating text of any control from vairous
    /// threads. Combines method of calling thread agnatic event with
    /// providing some UI friendly access to that text update method.
    /// </summary>
    /// <param name="recip">The control to be targeted.</param>
    /// <param name="text">The value to be displayed.</param>
    public static void UpdateResponseText(Control recip, string text)
    {
      // Check to see if it is running on the same thread as the control.
      // If not, you will need to adjust using delegates
      if (recip.InvokeRequired)
      {
        // it's on a different thread so lets set it back
        SetTextCallback connection = UpdateResponseText;
        // Invoke waits for the update, so successive calls from one worker thread are applied in
        // order.
        recip.Invoke(connection, new object[] { recip , text });
      }
      else
      {
        // it's on the same thread, no need for invoke
        recip.Text = text;
      }
    }

    /// <summary>
    /// Updates the the visibility in a thread safe way. This method
    /// manages thread changing required at the UI level.
    /// </summary>
    /// <param name="recip">The control to be targeted.</param>
    /// <param name="visibility">Whether the control is visible.</param>
    public static void UpdateVisibility(Control recip, bool visibility)
    {
      // Check to see if it is running on the same thread as the control.
      // If not, you will need to adjust using delegates
      if (recip.InvokeRequired)
      {
        // it's on a different thread so lets set it back
        SetControlVisibleCallback connection = UpdateVisibility;
        // Blocking invoke, like the other update helpers, so visibility has changed when this
        // returns.
        recip.Invoke(connection, new object[] { recip, visibility });
      }
      else
      {
        // it's on the same thread, no need for invoke
        recip.Visible = visibility;
      }
    }

  }

}
