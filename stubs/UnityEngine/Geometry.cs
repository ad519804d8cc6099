// A stand-in for the Unity engine: the Rect, Ray, RaycastHit and Plane structs.
using System;

namespace UnityEngine
{
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
    }

    // A point p lies on the plane where Dot(normal, p) + distance = 0, as in the engine.
    public struct Plane
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public bool Raycast(Ray ray, out float enter)
        {
            float d = Vector3.Dot(ray.direction, normal);
            enter = 0;
            if (Math.Abs(d) < 1e-6f)
            {
                return false;
            }
            float t = (-distance - Vector3.Dot(ray.origin, normal)) / d;
            // A plane behind the origin leaves enter at 0 here, where Unity sets the negative
            // distance; a t of exactly 0 counts as a hit here but not in Unity.
            if (t < 0)
            {
                return false;
            }
            enter = t;
            return true;
        }
    }
}
