namespace Autodesk.ProcessPower.Common
{
  /// <summary>
  /// Utilities for converting doubles representing inches to strings
  /// representing feet + inches.
  /// </summary>
  public static class FeetInches
  {
    /// <summary>
    /// Converts a double representing inches(could be negative) to a
    /// string of the form ("3'-2 1/16") representing feet + inches.
    /// </summary>
    /// <param name="value">value to convert</param>
    /// <param name="precision">power of 2 denominators (e.g., 16 is 2^4)</param>
    /// <returns>Formatted string</returns>
    public static string FeetInchesFromDouble(double value, int precision)
    {
      if (value < kEpsilon && value > -kEpsilon)
        return "0\"";
      if (value < 0)
        return "-" + FeetInchesFromDouble(-value, precision);

      // Round to the nearest fraction of the given precision
      double exactness = 0.5;

      int feet = (int)(value / 12);
      double inches = value - 12 * feet; // remaining inches

      int inches_whole = 0;
      int sixteenths = 0;
      int denom = 0;

      do
      {
        if (denom > 0)
        {
          inches = 0;
          ++feet;
        }

        inches_whole = (int)inches;            // whole inch part

        denom = 1 << precision;                 // denominator
        sixteenths = (int)((inches - inches_whole) * denom + exactness);

        if (sixteenths == denom)
        {
          sixteenths = 0;
          inches_whole += 1;
        }

        if (sixteenths != 0)
        {
          // simplify fraction if needed
          while ((~sixteenths & 1) != 0)
          {
            sixteenths >>= 1;
            denom >>= 1;
          }
        }
      } while (inches_whole >= 12);

      bool hasInches = inches_whole > 0 || sixteenths > 0;

      string result = string.Empty;

      if (feet > 0)
      {
        result = string.Format("{0}'", feet);
        if (hasInches)
          result += "-";
      }

      if (inches_whole > 0)
      {
        result += inches_whole;
        if (sixteenths > 0)
          result += " ";
      }
      else if (feet > 0 && sixteenths > 0)
      {
        result += "0 ";
      }

      if (sixteenths > 0)
        result += string.Format("{0}/{1}", sixteenths, denom);

      if (hasInches)
        result += "\"";

      return result.Length > 0 ? result : "0\"";
    }

    static readonly double kEpsilon = 1e-8;
  }
}
