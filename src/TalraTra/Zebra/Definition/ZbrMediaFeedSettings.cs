
/*
 * Holds the SetMediaFeed command's media feed behaviour at power-up and at closing.
 */
namespace TalraTra.Zebra.Definition;

[Command("SetMediaFeed")]
public record ZbrMediaFeedSettings(MediaFeedParameter_Values OnPowerUp,
                                   MediaFeedParameter_Values OnClosing);
