// Stand-in for UnityEngine's Renderer, SpriteRenderer, MeshRenderer, Material, Sprite, Camera, RenderSettings and
// ParticleSystem: nothing is drawn; each keeps the values the game sets and reads. Art is a blank placeholder with a name
// (new Sprite { name = "x" }, new Material { name = "y" }).
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Sprite : Object
    {
        /// <summary>The sprite's pixel rectangle (a placeholder is 100 x 100).</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 100f, 100f);
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Material material
        {
            // Gives the stored material itself, unlike Unity, where reading material first gives
            // this renderer its own copy of the shared material.
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] materials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.components)
                    if (c is Camera cam && !c.isDestroyed && cam.isActiveAndEnabled && c.CompareTag("MainCamera")) return cam;
                return null;
            }
        }

        public float orthographicSize
        {
            get => m_OrthographicSize;
            set => m_OrthographicSize = value;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public class ParticleSystem : Component
    {
        private bool emitting;

        public bool isEmitting => emitting;
        /// <summary>
        /// Stop clears isPlaying at once here, unlike Unity, where the default Stop keeps isPlaying
        /// true until the emitted particles have died.
        /// </summary>
        public bool isPlaying => emitting;

        public void Play() => emitting = true;
        public void Stop() => emitting = false;
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Math.Clamp(value, 0f, 1f);
        }

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public bool blocksRaycasts
        {
            get => m_BlocksRaycasts;
            set => m_BlocksRaycasts = value;
        }
    }
}
