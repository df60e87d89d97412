/*
 * Gives status classes a ToString that lists every public property as "Name: value" lines, writing
 * "(null)" for nulls; nested status objects print through their own ToString.
 */
using System.Linq;
using System.Reflection;
using System.Text;

namespace TalraTra.Zebra.Definition.Settings
{
    public class StatusBase
    {
        public override string ToString()
        {
            return GetType()
                .GetProperties()
                .Select(info => (info.Name, info.GetValue(this, null) ?? "(null)"))
                .Aggregate(new StringBuilder(), (sb, pair) => sb.AppendLine($"{pair.Item1}: {pair.Item2}"), sb => sb.ToString());
        }
    }
}
