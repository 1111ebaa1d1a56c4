// Stand-in for Xamarin.Essentials' FeatureNotSupportedException, FeatureNotEnabledException and PermissionException (caught by the app, never thrown here).
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
