// Stand-in for what Unity draws: cameras, renderers, materials, lights, textures, sprites and
// particle systems keep their values and draw nothing. Cinemachine's brain puts the main camera on
// the live virtual camera, the one with the highest priority.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEngine
{
    /// <summary>A perspective camera with Unity's default 60 degree field of view.</summary>
    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = MathF.Tan(30f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((2f * pos.x / Screen.width - 1f) * aspect * tan, (2f * pos.y / Screen.height - 1f) * tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Renderer : Component
    {
        private Material instance;
        public bool enabled = true;
        /// <summary>
        /// The first read makes a new material rather than copying the renderer's shared material
        /// as Unity does.
        /// </summary>
        public Material material => instance ??= new Material();
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = new(1, 1, 1);
        public int sortingOrder;
    }

    public class Material : Object
    {
        internal Material() { }
        public Color color = new(1, 1, 1);
    }

    public class Light : Behaviour { }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) => (this.width, this.height) = (width, height);
        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object { }

    public class ParticleSystem : Component
    {
        [SerializeField] private bool emissionEnabled = true;
        [SerializeField] private float rateOverTime = 10f, rateOverDistance, startRotation;
        public bool isPlaying { get; private set; }
        public bool isEmitting => isPlaying && emissionEnabled;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public EmissionModule emission => new(this);
        public MainModule main => new(this);

        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) => this.system = system;
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
            public float rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
            public float rateOverDistance { get => system.rateOverDistance; set => system.rateOverDistance = value; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public float startRotation { get => system.startRotation; set => system.startRotation = value; }
        }
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
        public Transform Follow;

        internal static void UpdateBrain()
        {
            Camera camera = Camera.main;
            CinemachineVirtualCamera live = Object.FindObjectsByType<CinemachineVirtualCamera>(FindObjectsSortMode.None)
                .Where(v => v.enabled).OrderByDescending(v => v.Priority).FirstOrDefault();
            if (camera == null || live == null) return;
            camera.transform.position = live.transform.position;
            // The camera jumps straight to the virtual camera's transform with no blend, and
            // Follow is never read, so nothing moves the virtual camera after its target as
            // Cinemachine would.
            camera.transform.rotation = live.transform.rotation;
        }
    }
}
