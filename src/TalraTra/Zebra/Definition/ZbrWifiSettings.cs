/*
 * Carries the SetWLAN command's wireless settings: country code, allowed band, channel mask and
 * list, EESID and password, all but the band as strings.
 */
namespace TalraTra.Zebra.Definition;

[Command("SetWLAN")]
public record ZbrWifiSettings(string CountryCode,
                              WifiAllowedBand_Values AllowedBand,
                              string ChannelMask,
                              string EESID,
                              string Password,
                              string ChannelList);
