/*
 * Lists the screen anchor positions available for placing an ad.
 */
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center
    }
}
