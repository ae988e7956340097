/*
 * Parses plain unsigned decimal text into a double. GetDoubleValue trims the text, ExtractDouble
 * requires a full match against three anchored patterns, and only the matched text is parsed.
 * Signs, exponents, digit grouping and surrounding text are all rejected, so "12." and ".5" pass
 * while "-3" and "1e5" fail.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Autodesk.ProcessPower.Common
{
  public static class NumberExtractor
  {
      static Regex[] s_extractDoubleRegexes =
      {
          new Regex(@"^(\d+)$", RegexOptions.Compiled),
          new Regex(@"^(\d+\.\d*)$", RegexOptions.Compiled),
          new Regex(@"^(\d*\.\d+)$", RegexOptions.Compiled),
      };

    public static bool GetDoubleValue ( out double result, string text )
    {
      result = 0;
      if ( text == null )
        return false;

      string extracted = null;
      string stripped = text.Trim();
      if ( !ExtractDouble ( out extracted, stripped ) )
        return false;

      if ( string.IsNullOrEmpty ( extracted ) )
        return false;

      // The invariant culture makes the point the decimal separator in every locale, which matches
      // the patterns.
      return double.TryParse ( extracted, NumberStyles.Float, CultureInfo.InvariantCulture, out result );
    }

    static bool ExtractDouble( out string extracted, string text )
    {
      extracted = null;
      foreach( Regex extractDoubleRegex in s_extractDoubleRegexes)
      {
        Match extractDoubleMatch = extractDoubleRegex.Match( text );
        if ( extractDoubleMatch.Success )
        {
          GroupCollection groups = extractDoubleMatch.Groups;
          if ( groups[ 0 ].Success && groups[ 1 ].Success )
          {
            extracted = groups[ 1 ].Value;
            break;
          }
        }
      }

      return extracted != null;
    }
  }
}
