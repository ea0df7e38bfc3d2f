// Stand-in for the Android device (the host): Android.Content.Context, the app's handle on the phone.
namespace Android.Content
{
    /// <summary>The app's context on the phone. Started activities are recorded and shown by the device.</summary>
    public class Context
    {
        /// <summary>Starts the activity the intent asks for: the device records it and prints it.</summary>
        public virtual void StartActivity(Intent intent)
        {
            Stubs.Device.Phone.RecordActivity(intent);
        }
    }
}
