/// <summary>Build settings. An ad-free Android build defines AD_FREE_ANDROID.</summary>
public static class Platform
{
#if AD_FREE_ANDROID
    public static bool IsAdFreeAndroid = true;
#else
    public static bool IsAdFreeAndroid = false;
#endif
}
