/*
 * Fills the media-feed template with both enum names; for example F and C give "F,C".
 */
namespace TalraTra.Zebra.Definition.Commands.ZPL
{
    public class SetMediaFeedCommand : SetZPLCommand
    {
        public SetMediaFeedCommand(MediaFeedParameter_Values powerUp, MediaFeedParameter_Values closing) :
            base(String.Format(ZbrCommandStrings.ZPL_SetMediaFeed, $"{powerUp},{closing}"))
        {
        }
    }
}
