// Stand-in for the Unity engine: cameras (orthographic), renderers, colliders and physics rays.
// Nothing is drawn: lights, particles, sprites, materials and Camera.Render only hold their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// An orthographic camera; rect is its share of the game screen.
    /// </summary>
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5;

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        public int pixelWidth => (int)pixelRect.width;

        public float aspect => pixelRect.width / pixelRect.height;

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 view = ToView(position);
            Vector3 origin = transform.position + transform.right * (view.x * orthographicSize * aspect) + transform.up * (view.y * orthographicSize);
            return new Ray(origin, transform.forward);
        }

        /// <summary>
        /// The pixel where a world point shows; z is its distance in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            Rect pixels = pixelRect;
            float x = Vector3.Dot(offset, transform.right) / (orthographicSize * aspect);
            float y = Vector3.Dot(offset, transform.up) / orthographicSize;
            return new Vector3(pixels.x + (x + 1) / 2 * pixels.width, pixels.y + (y + 1) / 2 * pixels.height, Vector3.Dot(offset, transform.forward));
        }

        public void Render()
        {
        }

        // A pixel as -1 to 1 across the camera's rect.
        private Vector2 ToView(Vector3 position)
        {
            Rect pixels = pixelRect;
            return new Vector2((position.x - pixels.x) / pixels.width * 2 - 1, (position.y - pixels.y) / pixels.height * 2 - 1);
        }
    }

    public class Renderer : Component
    {
        public Material material = new Material();

        /// <summary>
        /// The mesh's box in its own space: a unit cube unless set.
        /// </summary>
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>
        /// The world box of the mesh.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 min = localBounds.min;
                Vector3 max = localBounds.max;
                var result = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                    result.Encapsulate(transform.TransformPoint(corner));
                }
                return result;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public SpriteRenderer()
        {
            // A sprite is a flat unit quad.
            localBounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0));
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material(Material source)
        {
            color = source.color;
        }

        internal Material()
        {
        }
    }

    public class Light : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        private Vector3 shapeScale = Vector3.one;

        public ShapeModule shape => new ShapeModule(this);

        public void Stop()
        {
            // No particles are simulated, so there are none to stop.
        }

        /// <summary>
        /// A view on its particle system, as the engine's: setting through a copy sets the system.
        /// </summary>
        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Vector3 scale
            {
                get => system.shapeScale;
                set => system.shapeScale = value;
            }
        }
    }

    /// <summary>
    /// A unit box in its object's space.
    /// </summary>
    public class BoxCollider : Component
    {
    }

    public struct RaycastHit
    {
        public float distance;
        public Transform transform;
    }

    public static class Physics
    {
        /// <summary>
        /// Every active box collider the ray enters in front of its origin.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (GameObject gameObject in Engine.Objects.Where(g => g.activeInHierarchy && g.GetComponent<BoxCollider>() != null))
            {
                Transform t = gameObject.transform;
                Vector3 origin = t.InverseTransformPoint(ray.origin);
                Vector3 direction = t.InverseTransformPoint(ray.origin + ray.direction) - origin;
                double enter = double.NegativeInfinity, exit = double.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    double o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    double d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
                    if (Math.Abs(d) < 1e-9)
                    {
                        if (Math.Abs(o) > 0.5)
                        {
                            exit = double.NegativeInfinity;
                        }
                        continue;
                    }
                    double t1 = (-0.5 - o) / d, t2 = (0.5 - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter >= 0 && enter <= exit)
                {
                    hits.Add(new RaycastHit { distance = (float)enter, transform = t });
                }
            }
            return hits.ToArray();
        }
    }
}
