/*
 * Adds wireless and general settings to ZbrCommandStrings: a ZPL template for Wi-Fi setup, SGD
 * names for WLAN, IP and device queries, and a ZPL template for media feed.
 */
namespace TalraTra.Zebra.Definition
{
    public static partial class ZbrCommandStrings
    {
        /// <summary>
        /// Format template in which {0} fills the ^WS line and {1} fills the ^WX09 line, followed
        /// by a second ^XA...^XZ block that sends ^JUS. It is a static field rather than a const,
        /// so it can be reassigned at run time.
        /// </summary>
        public static string ZPL_SetWifiCommand_BOL = "^XA\r\n^WIA\r\n^NC2\r\n^NPP\r\n^KC0,0,,\r\n^WAD,D\r\n^WEOFF,1,,,,,,\r\n^WP0,0\r\n^WR,,,,100\r\n^WS{0},I,L,,,\r\n^NBS\r\n^WLOFF,,\r\n^WKOFF,,,,\r\n^WX09,{1}\r\n^XZ\r\n^XA\r\n^JUS\r\n^XZ\r\n";


        // Wireless Config
        public const string SGD_Wifi_AllowedBand = "wlan.allowed_band";
        public const string SGD_Wifi_CountryCode = "wlan.country_code";
        public const string SGD_Wifi_ChannelMask = "wlan.channel_mask";
        public const string SGD_Wifi_Channel = "wlan.channel";
        public const string SGD_Wifi_EESID = "wlan.essid";
        public const string SGD_Wifi_Password = "wlan.password";
        public const string SGD_Device_Host_Identification = "device.host_identification";
        public const string SGD_Device_Host_Status = "device.host_status";

        // General Settings
        public static string ZPL_SetMediaFeed = "^XA\r\n^MF{0}\r\n^JUS\r\n^XZ\r\n";

        /// <summary>
        /// The WPA, PSK, PMF, LEAP and 802.1x entries below this point are also wlan settings,
        /// despite the General heading above.
        /// </summary>
        public const string SGD_Display_Password_Level = "display.password.level";
        public const string SGD_Device_Uptime = "device.uptime";
        public const string SGD_Languages = "device.languages";
        public const string SGD_Device_CommandOverride_List = "device.command_override.list";
        public const string SGD_Device_Print_Reprogram_2key = "device.print_reprogram_2key";
        public const string SGD_Wifi_Wpa_Enable = "wlan.wpa.enable";
        public const string SGD_Wifi_User_Channel_List = "wlan.user_channel_list";
        public const string SGD_Ip_Dhcp_Enable = "ip.dhcp.enable";
        public const string SGD_Wlan_Ip_Protocol = "wlan.ip.protocol";
        public const string SGD_Wlan_Leap_Mode = "wlan.leap_mode";
        public const string SGD_Wlan_8021x_Enabled = "wlan.8021x.enable";
        public const string SGD_Wlan_International_Mode = "wlan.international_mode";
        public const string SGD_Wlan_Security = "wlan.security";
        public const string SGD_Wlan_Authentication = "wlan.wpa.authentication";
        public const string SGD_Wlan_Wpa_Psk = "wlan.wpa.psk";
        public const string SGD_Wlan_Pmf = "wlan.pmf";
    }
}
