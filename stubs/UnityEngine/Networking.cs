// Stand-in for UnityEngine.Networking: src only imports the namespace, so it holds one empty placeholder.
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
