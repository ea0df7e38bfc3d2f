/*
 * Extends the XLabs phone service contract with sending an invitation message.
 */
using XLabs.Platform.Services;

namespace CalreRo.Interfaces
{
    public interface ILuckyPhoneService : IPhoneService
    {
        void SendInvitation(string message);
    }
}
