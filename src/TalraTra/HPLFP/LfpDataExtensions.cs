/*
 * Produces a copy of LfpData in which every XML payload is converted by ToTransferObjectZipped64.
 * Each hash is carried over unchanged from the original, so the hashes still describe the
 * unconverted content.
 */
using System.Collections.Generic;
using TalraTra.HPLFP.Definition;

namespace TalraTra.HPLFP;

public static class LfpDataExtensions
{
    public static LfpData ToZip64(this LfpData lfpData)
    {
        // When there are no accountings, the copy is rebuilt through the two-argument Create,
        // matching how the collector builds data without accounting.
        if (lfpData.Status != null && lfpData.Usage != null && lfpData.Accountings == null)
        {
            LfpStatus status = new LfpStatus(lfpData.Status.XmlContent.ToTransferObjectZipped64(), lfpData.Status.UnCompressedXmlHash);
            LfpUsage usage = new LfpUsage(lfpData.Usage.XmlContent.ToTransferObjectZipped64(), lfpData.Usage.UnCompressedXmlHash);
            LfpData? newLfpData = LfpData.Create(status, usage);
            if(newLfpData == null) { throw new System.NullReferenceException(); }

            return newLfpData;
        }
        else if (lfpData.Status != null && lfpData.Usage != null && lfpData.Accountings != null)
        {
            LfpStatus status = new LfpStatus(lfpData.Status.XmlContent.ToTransferObjectZipped64(), lfpData.Status.UnCompressedXmlHash);
            LfpUsage usage = new LfpUsage(lfpData.Usage.XmlContent.ToTransferObjectZipped64(), lfpData.Usage.UnCompressedXmlHash);
            List<LfpAccounting> accountings = new List<LfpAccounting>();
            // Accounting entries are converted one by one, keeping their original order.
            foreach (var a in lfpData.Accountings)
            {
                LfpAccounting accounting = new LfpAccounting(a.XmlContent.ToTransferObjectZipped64(), a.UnCompressedXmlHash);
                accountings.Add(accounting);
            }
            LfpData? newLfpData = LfpData.Create(status, usage, accountings);
            if(newLfpData == null) { throw new System.NullReferenceException(); }
            
            return newLfpData;
        }
        else
        {
            // A missing status or usage ends up here and throws NullReferenceException, just as a
            // null from Create does above.
            throw new System.NullReferenceException();
        }
    }
}
