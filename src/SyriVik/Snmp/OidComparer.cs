namespace SyriVik.Snmp;

internal class OidComparer : IComparer<string>
{
    public int Compare(string? x, string? y)
    {
        // A null x is checked first, so it sorts before anything, including a null y.
        if (x == null) return -1;
        if (y == null) return 1;

        var xParts = x.Split('.');
        var yParts = y.Split('.');

        for (int i = 0; i < Math.Min(xParts.Length, yParts.Length); i++)
        {
            string xValue = xParts[i];
            string yValue = yParts[i];

            if (xValue != yValue)
            {
                //数値が含まれているか？
                if (int.TryParse(xValue, out var xNumber) &&
                    int.TryParse(yValue, out var yNumber))
                {
                    return xNumber.CompareTo(yNumber);
                }
                else
                {
                    // Non-numeric arcs fall back to culture-sensitive string comparison.
                    return xValue.CompareTo(yValue);                    
                }
            }
        }

        // When one OID is a prefix of the other the shorter sorts first, e.g. 1.3.6 before
        // 1.3.6.1.
        return xParts.Length.CompareTo(yParts.Length);
    }
}
