// Replacement for the XLabs library (XLabs.Platform.Services): IPhoneService and PhoneService, the phone's abilities.
namespace XLabs.Platform.Services
{
    /// <summary>What the phone can do.</summary>
    public interface IPhoneService
    {
        /// <summary>Whether the phone can send text messages.</summary>
        bool CanSendSMS { get; }
    }

    /// <summary>The phone service of the device stand-in, which can send text messages.</summary>
    public class PhoneService : IPhoneService
    {
        /// <summary>True: the device stand-in sends SMS (as an Intent).</summary>
        public bool CanSendSMS
        {
            get { return true; }
        }
    }
}
