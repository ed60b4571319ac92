// Stand-in for RhinoCommon's geometry: points, vectors, meshes, point objects and polyline curves, with only the
// members that the plug-in's C# and Python use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double DistanceTo(Point3d other) => (this - other).Length;
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    }

    public struct Point3f
    {
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool Unitize()
        {
            double length = Length;
            if (length == 0) return false;
            X /= length; Y /= length; Z /= length;
            return true;
        }
        public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    }

    public abstract class GeometryBase
    {
        public abstract ObjectType ObjectType { get; }
    }

    public class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }
        public Point3d Location { get; set; }
        public override ObjectType ObjectType => ObjectType.Point;
    }

    public struct MeshFace
    {
        public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsQuad => C != D;
    }

    public class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList();
            Faces = new MeshFaceList();
            VertexColors = new MeshVertexColorList();
        }
        public MeshVertexList Vertices { get; }
        public MeshFaceList Faces { get; }
        public MeshVertexColorList VertexColors { get; }
        public override ObjectType ObjectType => ObjectType.Mesh;
        /// <summary>
        /// Copies only vertices, faces and vertex colours, the only lists this stub's Mesh holds;
        /// RhinoCommon's DuplicateMesh also copies normals, texture coordinates and the rest of the
        /// mesh's data.
        /// </summary>
        public Mesh DuplicateMesh()
        {
            var copy = new Mesh();
            copy.Vertices.AddVertices(Vertices.Select(v => new Point3d(v.X, v.Y, v.Z)));
            copy.Faces.AddFaces(Faces);
            copy.VertexColors.SetColors(VertexColors.ToArray());
            return copy;
        }
    }

    public class MeshVertexList : List<Point3f>
    {
        public int Add(double x, double y, double z)
        {
            Add(new Point3f((float)x, (float)y, (float)z));
            return Count - 1;
        }
        public void AddVertices(IEnumerable<Point3d> vertices)
        {
            foreach (Point3d v in vertices) Add(v.X, v.Y, v.Z);
        }
    }

    public class MeshFaceList : List<MeshFace>
    {
        public int AddFace(int a, int b, int c) => AddFace(new MeshFace(a, b, c));
        public int AddFace(int a, int b, int c, int d) => AddFace(new MeshFace(a, b, c, d));
        public int AddFace(MeshFace face)
        {
            Add(face);
            return Count - 1;
        }
        public void AddFaces(IEnumerable<MeshFace> faces) => AddRange(faces);
        /// <summary>Removes the faces at the given indices; returns how many faces are left.</summary>
        public int DeleteFaces(IEnumerable<int> faceIndexes)
        {
            foreach (int i in faceIndexes.Distinct().OrderByDescending(i => i)) RemoveAt(i);
            return Count;
        }
    }

    public class MeshVertexColorList : List<Color>
    {
        public bool SetColors(Color[] colors)
        {
            Clear();
            AddRange(colors);
            return true;
        }
    }

    /// <summary>A curve; here every curve is a polyline, parameterised 0..n-1 over its n points.</summary>
    public abstract class Curve : GeometryBase
    {
        protected readonly List<Point3d> points;
        protected Curve(IEnumerable<Point3d> points) { this.points = points.ToList(); }
        public override ObjectType ObjectType => ObjectType.Curve;

        public Point3d PointAt(double t)
        {
            int i = Segment(t);
            return points[i] + (points[i + 1] - points[i]) * (t - i);
        }

        public Vector3d TangentAt(double t)
        {
            int i = Segment(t);
            Vector3d tangent = points[i + 1] - points[i];
            tangent.Unitize();
            return tangent;
        }

        /// <summary>Parameters dividing the curve into segmentCount pieces of equal length.</summary>
        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1 || points.Count < 2) return null;
            var lengths = new List<double> { 0 };
            for (int i = 1; i < points.Count; i++) lengths.Add(lengths[i - 1] + points[i].DistanceTo(points[i - 1]));
            var parameters = new List<double>();
            for (int k = includeEnds ? 0 : 1; k <= (includeEnds ? segmentCount : segmentCount - 1); k++)
            {
                double length = lengths.Last() * k / segmentCount;
                int i = Math.Max(0, Math.Min(points.Count - 2, lengths.FindLastIndex(l => l <= length)));
                double piece = lengths[i + 1] - lengths[i];
                parameters.Add(i + (piece > 0 ? Math.Min(1, (length - lengths[i]) / piece) : 0));
            }
            return parameters.ToArray();
        }

        int Segment(double t) => Math.Max(0, Math.Min(points.Count - 2, (int)Math.Floor(t)));
    }

    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(points) { }
        public int PointCount => points.Count;
        public Point3d Point(int index) => points[index];
    }
}
