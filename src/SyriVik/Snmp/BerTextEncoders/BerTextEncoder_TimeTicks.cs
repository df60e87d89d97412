/*
 * Parses a TimeTicks value from text in one of two forms and returns its BER TimeTicks encoding. A
 * number in parentheses is taken as raw ticks; otherwise the text must read "<days> days,
 * h:m:s:ms" and is converted to hundredths of a second. Each malformed piece yields an error
 * result naming it.
 */
using SyriVik.Snmp;
using System.Text.Unicode;

namespace SyriVik.Snmp.BerTextEncoders;

public class BerTextEncoder_TimeTicks : IBerTextEncoder
{
    public IBerTextEncoder.ConvertResult Convert(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return IBerTextEncoder.ConvertResult.Error("Empty value");
        }

        // The parenthesised form wins whenever any "(" is present, so "1 days, 0:00:00:00
        // (8640000)" uses only 8640000 and ignores the rest.
        int startParenthesisIndex = value.IndexOf('(');
        if (startParenthesisIndex != -1)
        {
            int endParenthesisIndex = value.IndexOf(')');
            if (endParenthesisIndex == -1)
            {
                return IBerTextEncoder.ConvertResult.Error("Missing closing parenthesis");
            }
            if (endParenthesisIndex < startParenthesisIndex)
            {
                return IBerTextEncoder.ConvertResult.Error("Closing parenthesis before opening parenthesis");
            }
            // Only the text between the first "(" and the first ")" is parsed, and it must parse
            // as a uint.
            var trimmedValue = value.Substring(startParenthesisIndex + 1, endParenthesisIndex - startParenthesisIndex - 1);
            if (uint.TryParse(trimmedValue, out var val))
            {
                return IBerTextEncoder.ConvertResult.Success(BerEncoder.TimeTick(val));
            }
            return IBerTextEncoder.ConvertResult.Error($"Unable to parse {trimmedValue} to uint");
        }

        // Exactly one comma is required. The part before it must split on single spaces into a
        // number and "days" in any letter case, so "2 Days" passes but "2  days" with two spaces
        // yields three pieces and fails.
        var splitByComma = value.Split(',');
        if (splitByComma.Length != 2)
        {
            return IBerTextEncoder.ConvertResult.Error("Invalid format " + value + " comma must separate 2 items");
        }
        var firstSplitBySpace = splitByComma[0].Trim().Split(' ');
        if (firstSplitBySpace.Length != 2)
        {
            return IBerTextEncoder.ConvertResult.Error("Invalid format " + value);
        }
        if (!int.TryParse(firstSplitBySpace[0], out var days))
        {
            return IBerTextEncoder.ConvertResult.Error("Invalid int format " + firstSplitBySpace[0]);
        }
        if (firstSplitBySpace[1].ToLowerInvariant() != "days")
        {
            return IBerTextEncoder.ConvertResult.Error("Invalid format " + value);
        }

        // The part after the comma must hold four colon-separated fields: hours, minutes, seconds
        // and milliseconds, each range-checked below.
        var timeSplitByColon = splitByComma[1].Trim().Split(':');
        if (timeSplitByColon.Length != 4)
        {
            return IBerTextEncoder.ConvertResult.Error("Invalid format " + value);
        }
        if (!int.TryParse(timeSplitByColon[0], out var hour))
        {
            return IBerTextEncoder.ConvertResult.Error("Invalid int format " + timeSplitByColon[0]);
        }
        if (!int.TryParse(timeSplitByColon[1], out var minute))
        {
            return IBerTextEncoder.ConvertResult.Error("Invalid int format " + timeSplitByColon[1]);
        }
        if (!int.TryParse(timeSplitByColon[2], out var second))
        {
            return IBerTextEncoder.ConvertResult.Error("Invalid int format " + timeSplitByColon[2]);
        }
        if (!int.TryParse(timeSplitByColon[3], out int milliseconds))
        {
            return IBerTextEncoder.ConvertResult.Error("Invalid int format " + timeSplitByColon[3]);
        }
        if (hour < 0 || hour > 23)
        {
            return IBerTextEncoder.ConvertResult.Error($"Invalid hours {hour}");
        }
        if (minute < 0 || minute > 59)
        {
            return IBerTextEncoder.ConvertResult.Error($"Invalid minutes {minute}");
        }
        if (second < 0 || second > 59)
        {
            return IBerTextEncoder.ConvertResult.Error($"Invalid seconds {second}");
        }
        if (milliseconds < 0 || milliseconds > 999)
        {
            return IBerTextEncoder.ConvertResult.Error($"Invalid milliseconds {milliseconds}");
        }
        // Example: "1 days, 2:03:04:500" gives 86400000 + 7200000 + 180000 + 4000 + 500 = 93784500
        // ms, then 9378450 ticks. The 24L keeps the sum in long arithmetic. The cast truncates, so
        // a trailing 5 ms is lost, e.g. 505 ms gives 50.
        return IBerTextEncoder.ConvertResult.Success(BerEncoder.TimeTick((uint)((TimeSpan.FromMilliseconds(
            days * 24L * 60 * 60 * 1000
            + hour * 60 * 60 * 1000
            + minute * 60 * 1000
            + second * 1000
            + milliseconds).TotalMilliseconds / 10))));
    }
}
