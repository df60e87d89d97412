/*
 * Wraps a dictionary of SNMP variables, keyed by dotted OID strings, behind ISnmpVariables with
 * exact lookups and prefix walks. Each query OID is trimmed through Sanitize before use, while
 * stored keys are matched exactly as given. Exact lookups return null for absent keys, except
 * Get(string), which indexes the dictionary directly. The typed helpers build on GetSingle and
 * Walk and convert the variable they find.
 */
namespace SyriVik.Snmp;

public static class SnmpVariablesFactory
{
    public static ISnmpVariables Create( Dictionary<string, ISnmpVariable> items )
    {
        return new SnmpVariables( items );
    }

    private class SnmpVariables : ISnmpVariables, ISnmpVariables_Simple
    {
        private readonly OidComparer _oidComparer = new OidComparer();
        /// <summary>
        /// Held as the reference passed in, so later changes the caller makes to that dictionary
        /// show through here.
        /// </summary>
        private readonly Dictionary<string, ISnmpVariable> _Items;

        public SnmpVariables( Dictionary<string, ISnmpVariable> items )
        {
            _Items = items;
        }


        private static string Sanitize( string oid )
        {
            return oid.Trim();
        }

        public bool ContainsKey( string oid )
        {
            return _Items.ContainsKey( Sanitize( oid ) );
        }

        public ISnmpVariable Get( string oid )
        {
            // Throws KeyNotFoundException when the key is absent; ContainsKey or GetSingle give a
            // null-safe path.
            return _Items[Sanitize( oid )];
        }

        public List<ISnmpVariable> Get( string[] oids )
        {
            List<ISnmpVariable> list = [];

            // Absent OIDs are skipped, so the result can be shorter than the input; order follows
            // the input and duplicates repeat.
            foreach (var rawOid in oids)
            {
                var oid = Sanitize( rawOid );
                if (ContainsKey( oid ))
                    list.Add( Get( oid ) );
            }

            return list;
        }

        public ISnmpVariable? GetSingle( string oid )
        {
            if (!_Items.TryGetValue( Sanitize( oid ), out ISnmpVariable? item ))
                return null;

            return item;
        }

        public List<ISnmpVariable> Walk( string oid, int maxResults = int.MaxValue )
        {
            // The trailing dot keeps siblings out: walking 1.3.6.1.2.1.1 matches 1.3.6.1.2.1.1.5.0
            // but not 1.3.6.1.2.1.10.1, and the exact OID itself is excluded.
            string oidWithDotSuffix = Sanitize( oid ) + ".";

            return _Items
                .Where( p => p.Key.StartsWith( oidWithDotSuffix, StringComparison.Ordinal ) )
                .OrderBy( p => p.Key, _oidComparer )
                .Select( p => p.Value )
                .ToList();
        }

        /// <summary>
        ///   Walk으로 찾을 수 있는 항목 중 처음 하나만 반환합니다.
        /// </summary>
        /// <param name="oid"> OID </param>
        public ISnmpVariable? WalkFirst( string oid )
        {
            var rows = Walk( oid );
            if (rows.Count == 0)
                return null;

            return rows.First();
        }

        public long? WalkFirstOrDefaultLong( string oid )
        {
            // Null when the walk finds nothing; otherwise the integer value of the first child in
            // OidComparer order.
            var item = Walk( oid ).FirstOrDefault();
            if (item is null)
                return null;

            return item.GetValueAsInteger();
        }


        public long? GetSingleLong( string oid )
        {
            var item = GetSingle( oid );
            return item?.GetValueAsInteger();
        }


        /// <summary>
        /// dataType에 따라 적절한 문자열을 반환합니다.
        ///   예를 들어, MAC 주소의 경우 Colon-separated hex notation으로 구성된 문자열을 반환합니다.
        /// </summary>
        public string? GetSingleString( string oid )
        {
            var item = GetSingle( oid );
            if (item == null)
                return null;

            if (oid.StartsWith( "1.3.6.1.2.1.43.11.1.1.6.1." ))
            {
                return item.GetValueAsString();
            }

            return item.GetValueAsString(); ;
        }

        public TimeSpan? GetSingleTimeSpan( string oid )
        {
            string oidString = Sanitize( oid );
            // Null both when the OID is absent and when its variable is not a time span.
            if (!_Items.ContainsKey( oidString ))
                return null;

            var item = _Items[oidString];
            if (!item.IsTimeSpan())
                return null;

            return item.ToTimeSpan();
        }
    }
}
