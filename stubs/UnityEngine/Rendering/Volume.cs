// Stand-in for UnityEngine.Rendering's Volume: the post-processing volume component; only the profile it uses is kept.
using UnityEngine;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        [SerializeField] private VolumeProfile m_Profile;

        public VolumeProfile profile
        {
            get => m_Profile;
            set => m_Profile = value;
        }
    }
}
