// Stand-in for the Firebase app core (Firebase): the dependency check finds everything available at once.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            Debug.Log("[Firebase] CheckAndFixDependenciesAsync: " + DependencyStatus.Available);
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
