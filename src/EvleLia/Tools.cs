/*
 * Builds readable debug strings for several game types, with a generic helper that appends any
 * array as a bracketed, delimited list.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace EvleLia
{
    public static class Tools
    {
        /// <summary>
        /// Appends each element followed by the delimiter, then shortens the builder by the
        /// delimiter's length to drop the last one; for {1, 2} and ", " it writes "[1, 2, " and
        /// trims it to "[1, 2]". An empty array gives "[]", and without a formatter each element
        /// goes through String.Format, with null shown as "null".
        /// </summary>
        public static StringBuilder AppendJoinedArray<T>(this StringBuilder sb, string delim, T[] ar, Func<T, string> elementStringFunc = null)
        {
            if (ar.Length < 1)
            {
                sb.Append("[]");
                return sb;
            }
            if (elementStringFunc == null)
            {
                elementStringFunc = (o) => ((o == null) ? "null" : String.Format("{0}", o));
            }
            sb.Append('[');

            foreach (var x in ar)
            {
                sb.Append(elementStringFunc(x));
                sb.Append(delim);
            }
            sb.Length -= delim.Length;

            sb.Append(']');
            return sb;
        }

        public static string DumpTileMaterial(this TileMaterial tm)
        {
            return String.Format("centerHeight: {0}, hasHeight: {1}, isTriangle: {2}, myType: {3}",
                tm.centerHeight, tm.hasHeight, tm.isTriangle, tm.myType);
        }
        public static string DumpVertMaterial(this VertMaterial vm)
        {
            return String.Format("VertMaterial {0} (type: {1})", vm.name, vm.type);
        }
        public static string DumpHeightMaterial(this HeightMaterial hm)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("HeightMaterial {0} (", hm.name);
            sb.Append("types: ");
            // Each Ints entry is formatted by DumpHeightMaterialInts, giving braces nested inside
            // the brackets.
            sb.AppendJoinedArray(", ", hm.types, DumpHeightMaterialInts);
            sb.Append(')');

            return sb.ToString();
        }
        public static string DumpHeightMaterialInts(this HeightMaterial.Ints hmi)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{ ints: ");
            sb.AppendJoinedArray(", ", hmi.ints);
            sb.AppendFormat("; middle: {0}", hmi.middle);
            sb.Append('}');

            return sb.ToString();
        }
        public static string DumpBrushSize(this BrushSize size)
        {
            return String.Format("{0} (BrushSize, size: {1})", size.name, size.size);
        }
        public static string DumpPlanetSize(this PlanetSize ps)
        {
            // Argument {4} is the mesh vertex count: it is passed last but printed right after the
            // mesh name.
            return String.Format("{0} (PlanetSize, mesh: {1} (vertexCount = {4}), planet: {2}, toEnable: {3})",
                ps.name, ps.mesh, ps.planet, ps.toEnable, ps.mesh.vertexCount);
        }
    }
}
