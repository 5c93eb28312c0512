using System;

namespace JallaNix.Workspace.Models
{
  /// <summary>
  /// Converter class between output calculation short descriptions
  /// (used as configuration strings)
  /// and descriptions for users
  /// </summary>
  public class OutputCalculation
  {
    /// <summary>
    /// Each index has to match the numeric value of its Type member. The empty first entry belongs
    /// to UNKNOWN.
    /// </summary>
    private static String[] _names = { "", "G(R0 - R1)", "G(R1 - R0)", "Digits Only", "G(R0 + R1)" };

    public enum Type
    {
      UNKNOWN = 0,
      R0_MINUS_R1 = 1,
      R1_MINUS_R0 = 2,
      DIGITS_ONLY = 3,
      R0_PLUS_R1 = 4
    }

    private String _calcType;

    private OutputCalculation(String type)
    {
      _calcType = type;
    }

    /// <summary>
    /// Throws for values outside 0 to 4.
    /// </summary>
    public static string FromType(Type value)
    {
      return _names[(int)value];
    }

    /// <summary>
    /// Text that is unknown or null gives UNKNOWN. The empty string also gives UNKNOWN.
    /// </summary>
    public static Type FromString(String value)
    {
      Type ret = Type.UNKNOWN;
      for (int i = 0; i < _names.Length; i++)
      {
        if (value == _names[i])
        {
          ret = (Type)i;
          break;
        }
      }
      return ret;
    }
  }
}
