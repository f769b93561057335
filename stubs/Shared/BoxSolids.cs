// Stand-in kernel for Revit's and Dynamo's solids (compiled into RevitAPI and DynamoCore): a solid is a union of axis-aligned boxes, measured on the grid their sides make.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn
{
    /// <summary>A box is {minX, minY, minZ, maxX, maxY, maxZ}; a face is its four corners {x, y, z}, counter-clockwise seen from outside.</summary>
    internal static class BoxSolids
    {
        private const double Tolerance = 1e-9;

        /// <summary>The grid lines of each axis and which cells of the grid the boxes fill.</summary>
        private static (double[][] Lines, bool[,,] Filled) Grid(IReadOnlyList<double[]> boxes)
        {
            var lines = Enumerable.Range(0, 3).Select(a => Distinct(boxes.SelectMany(b => new[] { b[a], b[a + 3] }))).ToArray();
            var filled = new bool[Math.Max(lines[0].Length - 1, 0), Math.Max(lines[1].Length - 1, 0), Math.Max(lines[2].Length - 1, 0)];
            for (var i = 0; i < filled.GetLength(0); i++)
                for (var j = 0; j < filled.GetLength(1); j++)
                    for (var k = 0; k < filled.GetLength(2); k++)
                    {
                        var centre = new[] { (lines[0][i] + lines[0][i + 1]) / 2, (lines[1][j] + lines[1][j + 1]) / 2, (lines[2][k] + lines[2][k + 1]) / 2 };
                        filled[i, j, k] = boxes.Any(b => Enumerable.Range(0, 3).All(a => b[a] < centre[a] && centre[a] < b[a + 3]));
                    }
            return (lines, filled);
        }

        private static double[] Distinct(IEnumerable<double> values)
        {
            var result = new List<double>();
            foreach (var value in values.OrderBy(v => v))
                if (result.Count == 0 || value - result[result.Count - 1] > Tolerance) result.Add(value);
            return result.ToArray();
        }

        private static IEnumerable<double[]> FilledCells((double[][] Lines, bool[,,] Filled) grid)
        {
            var (lines, filled) = grid;
            for (var i = 0; i < filled.GetLength(0); i++)
                for (var j = 0; j < filled.GetLength(1); j++)
                    for (var k = 0; k < filled.GetLength(2); k++)
                        if (filled[i, j, k]) yield return new[] { lines[0][i], lines[1][j], lines[2][k], lines[0][i + 1], lines[1][j + 1], lines[2][k + 1] };
        }

        internal static double Volume(IReadOnlyList<double[]> boxes) =>
            FilledCells(Grid(boxes)).Sum(c => (c[3] - c[0]) * (c[4] - c[1]) * (c[5] - c[2]));

        /// <summary>The outer skin: a rectangle wherever a filled cell meets an empty one (or the outside).</summary>
        internal static List<double[][]> Faces(IReadOnlyList<double[]> boxes)
        {
            var (lines, filled) = Grid(boxes);
            var counts = new[] { filled.GetLength(0), filled.GetLength(1), filled.GetLength(2) };
            bool Filled(int[] cell) => Enumerable.Range(0, 3).All(a => cell[a] >= 0 && cell[a] < counts[a]) && filled[cell[0], cell[1], cell[2]];
            var faces = new List<double[][]>();
            for (var a = 0; a < 3; a++)
            {
                int b = (a + 1) % 3, c = (a + 2) % 3;
                for (var i = 0; i <= counts[a]; i++)
                    for (var j = 0; j < counts[b]; j++)
                        for (var k = 0; k < counts[c]; k++)
                        {
                            var after = new int[3];
                            (after[a], after[b], after[c]) = (i, j, k);
                            var before = (int[])after.Clone();
                            before[a] = i - 1;
                            var (inBefore, inAfter) = (Filled(before), Filled(after));
                            if (inBefore == inAfter) continue;
                            double[] Corner(double u, double v)
                            {
                                var point = new double[3];
                                (point[a], point[b], point[c]) = (lines[a][i], u, v);
                                return point;
                            }
                            var (u0, u1, v0, v1) = (lines[b][j], lines[b][j + 1], lines[c][k], lines[c][k + 1]);
                            var corners = new[] { Corner(u0, v0), Corner(u1, v0), Corner(u1, v1), Corner(u0, v1) };
                            faces.Add(inBefore ? corners : corners.Reverse().ToArray());
                        }
            }
            return faces;
        }

        internal static double Area(double[][] face)
        {
            double[] Side(int n) => Enumerable.Range(0, 3).Select(a => face[n][a] - face[0][a]).ToArray();
            var (u, v) = (Side(1), Side(3));
            return Math.Sqrt(Math.Pow(u[1] * v[2] - u[2] * v[1], 2) + Math.Pow(u[2] * v[0] - u[0] * v[2], 2) + Math.Pow(u[0] * v[1] - u[1] * v[0], 2));
        }

        internal static double SurfaceArea(IReadOnlyList<double[]> boxes) => Faces(boxes).Sum(Area);

        /// <summary>The boxes that axis-aligned faces enclose: a grid cell is inside when a ray from its centre crosses the faces an odd number of times.</summary>
        internal static List<double[]> FromFaces(IEnumerable<double[][]> faces)
        {
            var list = faces.ToList();
            var lines = Enumerable.Range(0, 3).Select(a => Distinct(list.SelectMany(f => f.Select(p => p[a])))).ToArray();
            var crossing = list.Where(f => f.All(p => Math.Abs(p[0] - f[0][0]) <= Tolerance)).ToList();
            var cells = new List<double[]>();
            for (var i = 0; i < lines[0].Length - 1; i++)
                for (var j = 0; j < lines[1].Length - 1; j++)
                    for (var k = 0; k < lines[2].Length - 1; k++)
                    {
                        var (x, y, z) = ((lines[0][i] + lines[0][i + 1]) / 2, (lines[1][j] + lines[1][j + 1]) / 2, (lines[2][k] + lines[2][k + 1]) / 2);
                        var crossings = crossing.Count(f => f[0][0] > x && f.Min(p => p[1]) < y && y < f.Max(p => p[1]) && f.Min(p => p[2]) < z && z < f.Max(p => p[2]));
                        if (crossings % 2 == 1) cells.Add(new[] { lines[0][i], lines[1][j], lines[2][k], lines[0][i + 1], lines[1][j + 1], lines[2][k + 1] });
                    }
            return cells;
        }

        /// <summary>The common part of every pair of boxes that share volume.</summary>
        internal static List<double[]> Intersect(IEnumerable<double[]> first, IEnumerable<double[]> second) =>
            (from a in first
             from b in second
             let box = new[] { Math.Max(a[0], b[0]), Math.Max(a[1], b[1]), Math.Max(a[2], b[2]), Math.Min(a[3], b[3]), Math.Min(a[4], b[4]), Math.Min(a[5], b[5]) }
             where box[3] - box[0] > Tolerance && box[4] - box[1] > Tolerance && box[5] - box[2] > Tolerance
             select box).ToList();

        /// <summary>The shortest distance between the two unions (0 when they touch or overlap).</summary>
        internal static double Distance(IEnumerable<double[]> first, IEnumerable<double[]> second) =>
            (from a in first
             from b in second
             select Math.Sqrt(Enumerable.Range(0, 3).Sum(x => Math.Pow(Math.Max(0, Math.Max(a[x] - b[x + 3], b[x] - a[x + 3])), 2))))
            .DefaultIfEmpty(double.PositiveInfinity).Min();

        /// <summary>Each box mapped point by point, kept as the box around its mapped corners (exact for moves, scales and quarter turns).</summary>
        internal static List<double[]> Map(IEnumerable<double[]> boxes, Func<double[], double[]> map) =>
            boxes.Select(b =>
            {
                var corners = (from x in new[] { b[0], b[3] } from y in new[] { b[1], b[4] } from z in new[] { b[2], b[5] } select map(new[] { x, y, z })).ToList();
                return Enumerable.Range(0, 6).Select(n => n < 3 ? corners.Min(p => p[n]) : corners.Max(p => p[n - 3])).ToArray();
            }).ToList();
    }
}
