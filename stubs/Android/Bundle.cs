// Stand-in for the Android device (the host): Android.OS.Bundle, the saved state handed to OnCreate.
namespace Android.OS
{
    /// <summary>Saved activity state; the device always starts with an empty one.</summary>
    public class Bundle
    {
    }
}
