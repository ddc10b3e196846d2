/*
 * Holds the service name strings passed to AddApiClient when the two API clients are registered.
 */
namespace Ixtenex.Quantum.Api
{
    public static class ServiceNames
    {
        public static string ClientKeyEnrollerService = "Ixtenex.ClientKeyEnroller.Api";
        public static string MailNotificationService = "Ixtenex.MailNotification.Service";
    }
}
