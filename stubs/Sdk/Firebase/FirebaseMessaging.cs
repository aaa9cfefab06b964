// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): src/ only imports the namespace.
namespace Firebase.Messaging
{
    internal static class FirebaseMessaging
    {
    }
}
