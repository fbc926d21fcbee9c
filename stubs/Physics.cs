// Stand-in for Unity's UnityEngine, not the engine: a camera's screen ray and a ray cast against
// sphere colliders, with just the vector maths that these need.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3 normalized => this * (1f / MathF.Sqrt(Dot(this, this)));

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
        public float distance;
    }

    public class Camera : Component
    {
        // Vertical, in degrees.
        public float fieldOfView = 60f;

        public float aspect => (float)Screen.width / Screen.height;

        // The ray from the camera's position through a screen pixel (origin bottom left), looking down +z.
        public Ray ScreenPointToRay(Vector3 position)
        {
            var halfHeight = MathF.Tan(fieldOfView * MathF.PI / 360f);
            var x = (position.x / Screen.width * 2f - 1f) * halfHeight * aspect;
            var y = (position.y / Screen.height * 2f - 1f) * halfHeight;
            return new Ray(transform.position, new Vector3(x, y, 1f));
        }
    }

    // Centred on its transform's position.
    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        // The nearest sphere collider that the ray meets in front of its origin.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            var found = false;
            foreach (var sphere in Engine.Components.OfType<SphereCollider>())
            {
                var offset = ray.origin - sphere.transform.position;
                var b = Vector3.Dot(offset, ray.direction);
                var discriminant = b * b - Vector3.Dot(offset, offset) + sphere.radius * sphere.radius;
                if (discriminant < 0f)
                {
                    continue;
                }

                // From inside the sphere the near crossing lies behind the origin, so the far one counts.
                var root = MathF.Sqrt(discriminant);
                var distance = -b - root >= 0f ? -b - root : -b + root;
                if (distance >= 0f && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { transform = sphere.transform, distance = distance };
                }
            }

            return found;
        }
    }
}
