// A stand-in for Unity's 2D physics, not Unity itself: bodies that move by their velocity and
// circles that tell when they begin to overlap. There is no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool simulated = true;
    }

    public class Collider2D : Component
    {
        /// <summary>
        /// The body on this object or the nearest one above it.
        /// </summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body) return body;
                }
                return null;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    /// <summary>
    /// What each body's behaviours get: collider is the other one's, otherCollider its own.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider;
        public Collider2D otherCollider;
    }

    internal static class Physics2D
    {
        private static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        /// <summary>
        /// Moves each simulated body, then sends OnCollisionEnter2D for each pair of circles of two
        /// simulated bodies that overlap now and did not the step before.
        /// </summary>
        internal static void Step(float seconds)
        {
            var live = Engine.objects.Where(o => o && o.activeInHierarchy).SelectMany(o => o.components).ToList();
            foreach (var body in live.OfType<Rigidbody2D>().Where(b => b.simulated))
            {
                body.transform.position += (Vector3)(body.velocity * seconds);
            }
            var circles = live.OfType<CircleCollider2D>().ToList();
            var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (var i = 0; i < circles.Count; i++)
            {
                for (var j = i + 1; j < circles.Count; j++)
                {
                    CircleCollider2D a = circles[i], b = circles[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if (!bodyA || !bodyB || bodyA == bodyB || !bodyA.simulated || !bodyB.simulated) continue;
                    if ((a.transform.position - b.transform.position).magnitude >= a.radius + b.radius) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    Enter(bodyA, b, a);
                    Enter(bodyB, a, b);
                }
            }
            touching = now;
        }

        private static void Enter(Rigidbody2D body, Collider2D other, Collider2D own)
        {
            foreach (var behaviour in body.gameObject.components.OfType<MonoBehaviour>().ToList().Where(b => b.live))
            {
                Engine.Send(behaviour, "OnCollisionEnter2D", new Collision2D { collider = other, otherCollider = own });
            }
        }
    }
}
