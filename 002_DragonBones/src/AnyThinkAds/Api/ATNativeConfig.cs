/*
 * Groups one ATNativeItemProperty per element of a native ad view: the parent container, app icon,
 * main image, title, description, ad logo and action button.
 */
namespace AnyThinkAds.Api
{
    public class ATNativeConfig
    {
        public ATNativeItemProperty parentProperty;
        public ATNativeItemProperty appIconProperty;
        public ATNativeItemProperty mainImageProperty;
        public ATNativeItemProperty titleProperty;
        public ATNativeItemProperty descProperty;
        public ATNativeItemProperty adLogoProperty;
        public ATNativeItemProperty ctaButtonProperty;
    }
}
