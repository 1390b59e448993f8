// Stand-in for Dreamteck Splines (Dreamteck.Splines): a small working replacement, called members only.
using UnityEngine;

namespace Dreamteck.Splines
{
    public struct SplinePoint
    {
        public Vector3 position;
        public Vector3 normal;

        public SplinePoint(Vector3 position)
        {
            this.position = position;
            normal = Vector3.up;
        }
    }

    public struct SplineResult
    {
        public double percent;
        public Vector3 position;
        public Vector3 direction;
        public Vector3 normal;
    }

    public class SplineComputer : MonoBehaviour
    {
        public enum Space { World, Local }

        // Kept in local space; world points are computed live from the transform.
        private SplinePoint[] points = new SplinePoint[0];

        public int pointCount
        {
            get { return points.Length; }
        }

        public void SetPoints(SplinePoint[] points, Space space = Space.World)
        {
            SplinePoint[] copy = new SplinePoint[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                copy[i] = points[i];
                if (space == Space.World)
                {
                    copy[i].position = transform.InverseTransformPoint(points[i].position);
                    copy[i].normal = Quaternion.Inverse(transform.rotation) * points[i].normal;
                }
            }
            this.points = copy;
        }

        public SplinePoint GetPoint(int index, Space space = Space.World)
        {
            SplinePoint p = points[index];
            if (space == Space.World)
            {
                p.position = transform.TransformPoint(p.position);
                p.normal = transform.rotation * p.normal;
            }
            return p;
        }

        /// <summary>
        /// Does nothing here, as points are read live; Dreamteck's rebuilds the spline's cached
        /// samples at once.
        /// </summary>
        public void RebuildImmediate()
        {
        }

        /// <summary>
        /// Sums straight distances between points, the length only a Linear Dreamteck spline would
        /// have.
        /// </summary>
        public float CalculateLength()
        {
            float length = 0f;
            for (int i = 0; i < points.Length - 1; i++)
            {
                length += Vector3.Distance(GetPoint(i).position, GetPoint(i + 1).position);
            }
            return length;
        }

        /// <summary>
        /// Treats the path as straight segments between points, like Dreamteck's Linear spline type
        /// only.
        /// </summary>
        public SplineResult Evaluate(double percent)
        {
            if (percent < 0.0) percent = 0.0;
            if (percent > 1.0) percent = 1.0;
            SplineResult result = new SplineResult();
            result.percent = percent;
            int n = points.Length;
            if (n == 0)
            {
                result.position = transform.position;
                result.direction = transform.forward;
                result.normal = transform.up;
                return result;
            }
            SplinePoint[] w = new SplinePoint[n];
            for (int i = 0; i < n; i++) w[i] = GetPoint(i);
            float target = (float)(percent * CalculateLength());
            float walked = 0f;
            float t = 0f;
            int seg = -1;
            for (int i = 0; i < n - 1; i++)
            {
                float len = Vector3.Distance(w[i].position, w[i + 1].position);
                if (len <= 0f) continue;
                seg = i;
                if (walked + len >= target)
                {
                    t = Mathf.Clamp01((target - walked) / len);
                    break;
                }
                walked += len;
                t = 1f;
            }
            if (seg < 0)
            {
                result.position = w[0].position;
                result.direction = transform.forward;
                result.normal = w[0].normal;
                return result;
            }
            SplinePoint a = w[seg];
            SplinePoint b = w[seg + 1];
            result.position = Vector3.Lerp(a.position, b.position, t);
            result.direction = (b.position - a.position).normalized;
            result.normal = Vector3.Lerp(a.normal, b.normal, t).normalized;
            return result;
        }
    }

    public class SplineFollower : MonoBehaviour
    {
        public SplineComputer computer;
        public float followSpeed;
        public bool follow = true;
        public Vector2 offset;
        public event System.Action onEndReached;

        private float distance;
        private bool endReached;
        private SplineResult result;

        public SplineResult followResult
        {
            get { return result; }
        }

        public void SetDistance(float distance)
        {
            this.distance = distance;
            endReached = false;
            if (computer == null) return;
            float length = computer.CalculateLength();
            this.distance = Mathf.Clamp(distance, 0f, length);
            Pose(length);
        }

        private void Update()
        {
            if (!follow || computer == null) return;
            float length = computer.CalculateLength();
            distance = Mathf.Clamp(distance + followSpeed * Time.deltaTime, 0f, length);
            Pose(length);
            if (!endReached && distance >= length)
            {
                endReached = true;
                if (onEndReached != null) onEndReached();
            }
        }

        private void Pose(float length)
        {
            double percent = length > 0f ? distance / length : 1.0;
            result = computer.Evaluate(percent);
            Vector3 right = Vector3.Cross(result.normal, result.direction).normalized;
            transform.position = result.position + right * offset.x + result.normal * offset.y;
            transform.rotation = Quaternion.LookRotation(result.direction, result.normal);
        }
    }
}
