// Stand-in for Unity's 2D physics: BoxCollider2D, Rigidbody2D (moved each frame by velocity and gravity; a kinematic
// one by its velocity alone, meeting nothing; a collider without a body stops it, with no bounce), OnCollisionEnter2D
// when a body's collider starts touching another, Physics2D.GetRayIntersection, RaycastHit2D, Collision2D and
// LayerMask.NameToLayer.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal bool Live { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1, 1);

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        /// <summary>World bounds from position, size and lossy scale.</summary>
        internal void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale, p = transform.position;
            float cx = p.x, cy = p.y;
            float hx = System.Math.Abs(m_Size.x * s.x) / 2, hy = System.Math.Abs(m_Size.y * s.y) / 2;
            min = new Vector2(cx - hx, cy - hy);
            max = new Vector2(cx + hx, cy + hy);
        }

        internal bool Contains(Vector2 p)
        {
            Bounds(out Vector2 min, out Vector2 max);
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        }

        internal bool Overlaps(BoxCollider2D other)
        {
            Bounds(out Vector2 amin, out Vector2 amax);
            other.Bounds(out Vector2 bmin, out Vector2 bmax);
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y;
        }
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] bool m_IsKinematic;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

        internal bool Moves { get { return !m_IsKinematic && gameObject.activeInHierarchy; } }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D collider) { this.collider = collider; }
        /// <summary>The other collider.</summary>
        public Collider2D collider { get; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        const float Gravity = -9.81f;

        /// <summary>The nearest enabled BoxCollider2D (in z) on an active object under the ray's point.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance)
        {
            BoxCollider2D best = null;
            float bestDistance = 0;
            foreach (var box in Engine.colliders)
            {
                if (!box.Live || !box.Contains(ray.origin)) continue;
                float d = (box.transform.position.z - ray.origin.z) * ray.direction.z;
                if (d < 0 || d > distance || best != null && d >= bestDistance) continue;
                best = box;
                bestDistance = d;
            }
            return new RaycastHit2D { collider = best };
        }

        /// <summary>A body that has run into a collider without a body is pushed back out along the shallower axis and
        /// loses its speed into it (a wall or a floor holds it; the default material does not bounce).</summary>
        static void Stop(Rigidbody2D body, BoxCollider2D box, BoxCollider2D wall)
        {
            box.Bounds(out Vector2 amin, out Vector2 amax);
            wall.Bounds(out Vector2 bmin, out Vector2 bmax);
            float left = amax.x - bmin.x, right = bmax.x - amin.x, down = amax.y - bmin.y, up = bmax.y - amin.y;
            float dx = left < right ? -left : right, dy = down < up ? -down : up;
            Vector3 p = body.transform.position;
            Vector2 v = body.velocity;
            if (System.Math.Abs(dx) < System.Math.Abs(dy))
            {
                p.x += dx;
                if (v.x * (left < right ? 1 : -1) > 0) v.x = 0;
            }
            else
            {
                p.y += dy;
                if (v.y * (down < up ? 1 : -1) > 0) v.y = 0;
            }
            body.transform.position = p;
            body.velocity = v;
        }

        /// <summary>One frame: moves the bodies, then sends OnCollisionEnter2D for each pair that starts touching.</summary>
        internal static void Step()
        {
            float dt = Time.deltaTime;
            var bodies = Engine.bodies.ToArray();
            foreach (var body in bodies)
            {
                if (body.isKinematic && body.gameObject.activeInHierarchy)
                    body.transform.position = body.transform.position + (Vector3)(body.velocity * dt);
                if (!body.Moves) continue;
                body.velocity = body.velocity + new Vector2(0, Gravity * dt);
                body.transform.position = body.transform.position + (Vector3)(body.velocity * dt);
                var box = body.GetComponent<BoxCollider2D>();
                if (box == null || !box.Live) continue;
                foreach (var other in Engine.colliders)
                    if (other != box && other.Live && other.GetComponent<Rigidbody2D>() == null && box.Overlaps(other)) Stop(body, box, other);
            }
            var pairs = new List<(BoxCollider2D, BoxCollider2D)>();
            foreach (var body in bodies)
            {
                var box = body.Moves ? body.GetComponent<BoxCollider2D>() : null;
                if (box == null || !box.Live) continue;
                foreach (var other in Engine.colliders)
                {
                    if (other == box || !other.Live || !box.Overlaps(other)) continue;
                    var pair = box.order < other.order ? (box, other) : (other, box);
                    if (!pairs.Contains(pair)) pairs.Add(pair);
                }
            }
            var started = pairs.FindAll(p => !touching.Contains(p));
            touching.Clear();
            touching.UnionWith(pairs);
            foreach (var (a, b) in started)
            {
                if (a.Live) a.gameObject.Deliver("OnCollisionEnter2D", new Collision2D(b));
                if (b.Live) b.gameObject.Deliver("OnCollisionEnter2D", new Collision2D(a));
            }
        }
    }

    public struct LayerMask
    {
        /// <summary>Unity's built-in layers and the game's "Area" layer; -1 for other names.</summary>
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "UI": return 5;
                case "Area": return 8;
                default: return -1;
            }
        }
    }
}
