// Stand-in for Unity's physics and camera: Rigidbody, Collider (a box), Collision, Ray, RaycastHit, Physics, Camera (orthographic).
// Contacts are not simulated: the host reports them through SendMessage.
using System;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7;
        public bool isKinematic;
        public bool useGravity = true;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }
    }

    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        // A real ray-box test against the box, in the box's own space.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var toLocal = Quaternion.Inverse(transform.rotation);
            var origin = toLocal * (ray.origin - transform.position) - center;
            var direction = toLocal * ray.direction;
            var extents = Vector3.Scale(size, transform.localScale) * 0.5f;
            var near = 0f;
            var far = maxDistance;
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { direction.x, direction.y, direction.z };
            float[] e = { extents.x, extents.y, extents.z };
            for (var i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (Math.Abs(o[i]) > e[i])
                        return false;
                    continue;
                }
                var t1 = (-e[i] - o[i]) / d[i];
                var t2 = (e[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                    return false;
            }
            // Only point is set; Unity's RaycastHit also reports distance, normal and the collider
            // hit.
            hitInfo.point = ray.origin + ray.direction * near;
            return true;
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
        public Vector3 relativeVelocity;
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
        public Vector3 point;
    }

    // An orthographic view along the camera's forward axis; orthographicSize is half the view's height.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor;

        private float UnitsPerPixel
        {
            get { return 2 * orthographicSize / Screen.height; }
        }

        /// <summary>
        /// The ray starts on the camera's own plane, with a z offset of 0, where Unity's starts on
        /// the near clip plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.rotation * Vector3.forward);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var offset = new Vector3((position.x - Screen.width * 0.5f) * UnitsPerPixel, (position.y - Screen.height * 0.5f) * UnitsPerPixel, position.z);
            return transform.position + transform.rotation * offset;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var offset = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(offset.x / UnitsPerPixel + Screen.width * 0.5f, offset.y / UnitsPerPixel + Screen.height * 0.5f, offset.z);
        }
    }
}
