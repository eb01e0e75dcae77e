// Stand-in for UnityEngine.Rendering's VolumeProfile: a post-processing settings asset (a blank placeholder with a name).
using UnityEngine;

namespace UnityEngine.Rendering
{
    public class VolumeProfile : ScriptableObject
    {
    }
}
