// Stand-in for Firebase Storage (Firebase.Storage): src/ only imports the namespace.
namespace Firebase.Storage
{
    internal class FirebaseStorage
    {
    }
}
