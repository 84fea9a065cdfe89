// Stand-in for Mono.Android's framework resources (Android.Resource: android.R ids, layouts and
// attributes) and Android.Manifest permission names, as far as the app names them.
namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItem2 = 17367044;
        }

        public static class Attribute
        {
            public const int TextAppearanceMedium = 16842817;
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}
