// Resource ids of the head's Android resources, as Debian's aapt assigns them
// (aapt package -m over Resources/ and Properties/AndroidManifest.xml); layout names keep their file case.
namespace SELDENOR.Mobile.Vote.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int icon = 0x7f020000;
            public const int p1 = 0x7f020001;
            public const int seldenor_logo = 0x7f020002;
            public const int seldenor_logo_high_contrast = 0x7f020003;
        }

        public partial class Id
        {
            public const int logo = 0x7f050000;
            public const int sponsor = 0x7f050001;
            public const int videoView = 0x7f050002;
        }

        public partial class Layout
        {
            public const int CustomActionBarTitle = 0x7f030000;
            public const int VideoActivity = 0x7f030001;
        }

        public partial class Style
        {
            public const int Theme_App = 0x7f040000;
            public const int Theme_Splash = 0x7f040001;
        }
    }
}
