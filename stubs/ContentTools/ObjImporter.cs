// Stand-in for MonoGame's Assimp-based model importers (the arm64 native Assimp needs a newer
// glibc): reads Wavefront .obj positions, normals and texture coordinates into one mesh.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace BrariRa.ContentTools
{
    /// <summary>
    /// Imports a Wavefront OBJ file as a single mesh with one geometry (one model mesh part).
    /// </summary>
    /// <remarks>
    /// Supports v, vn, vt and f (v, v/vt, v//vn, v/vt/vn, negative indices); polygons are
    /// fan-triangulated keeping the file's winding; vt's V is flipped (OBJ V points up);
    /// materials, groups and smoothing groups are ignored.
    /// </remarks>
    [ContentImporter(".obj", DisplayName = "OBJ Importer - BrariRa", DefaultProcessor = "ModelProcessor")]
    public class ObjImporter : ContentImporter<NodeContent>
    {
        /// <inheritdoc/>
        public override NodeContent Import(string filename, ContentImporterContext context)
        {
            var identity = new ContentIdentity(filename, GetType().Name);
            var positions = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var faces = new List<string[]>();
            string name = Path.GetFileNameWithoutExtension(filename);

            foreach (string raw in File.ReadAllLines(filename))
            {
                string[] t = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (t.Length == 0 || t[0].StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                switch (t[0])
                {
                    case "v":
                        positions.Add(new Vector3(Float(t, 1), Float(t, 2), Float(t, 3)));
                        break;
                    case "vn":
                        normals.Add(Vector3.Normalize(new Vector3(Float(t, 1), Float(t, 2), Float(t, 3))));
                        break;
                    case "vt":
                        uvs.Add(new Vector2(Float(t, 1), 1f - (t.Length > 2 ? Float(t, 2) : 0f)));
                        break;
                    case "f":
                        if (t.Length < 4)
                        {
                            throw new InvalidContentException("A face needs at least three vertices: " + raw, identity);
                        }

                        faces.Add(t);
                        break;
                    case "o":
                        // Each 'o' line only renames the single mesh, and the last one wins,
                        // whereas Assimp's OBJ importer builds a separate mesh for each object.
                        name = t.Length > 1 ? t[1] : name;
                        break;
                }
            }

            MeshBuilder builder = MeshBuilder.StartMesh(name);
            foreach (Vector3 p in positions)
            {
                builder.CreatePosition(p);
            }

            int normalChannel = builder.CreateVertexChannel<Vector3>(VertexChannelNames.Normal());
            int uvChannel = builder.CreateVertexChannel<Vector2>(VertexChannelNames.TextureCoordinate(0));
            builder.SetMaterial(new BasicMaterialContent { Name = name });

            foreach (string[] face in faces)
            {
                var corners = new int[face.Length - 1][];
                for (int i = 1; i < face.Length; i++)
                {
                    corners[i - 1] = Corner(face[i], positions.Count, uvs.Count, normals.Count, identity);
                }

                Vector3 faceNormal = Vector3.Cross(
                    positions[corners[1][0]] - positions[corners[0][0]],
                    positions[corners[2][0]] - positions[corners[0][0]]);
                faceNormal = faceNormal == Vector3.Zero ? Vector3.UnitZ : Vector3.Normalize(faceNormal);

                for (int i = 1; i + 1 < corners.Length; i++)
                {
                    foreach (int[] c in new[] { corners[0], corners[i], corners[i + 1] })
                    {
                        builder.SetVertexChannelData(normalChannel, c[2] >= 0 ? normals[c[2]] : faceNormal);
                        builder.SetVertexChannelData(uvChannel, c[1] >= 0 ? uvs[c[1]] : Vector2.Zero);
                        builder.AddTriangleVertex(c[0]);
                    }
                }
            }

            MeshContent mesh = builder.FinishMesh();
            mesh.Identity = identity;
            return mesh;
        }

        private static float Float(string[] tokens, int index)
        {
            return float.Parse(tokens[index], NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>Returns zero-based {position, uv, normal} indices; -1 where absent.</summary>
        private static int[] Corner(string token, int positionCount, int uvCount, int normalCount, ContentIdentity identity)
        {
            string[] parts = token.Split('/');
            var result = new[] { -1, -1, -1 };
            int[] counts = { positionCount, uvCount, normalCount };
            for (int i = 0; i < parts.Length && i < 3; i++)
            {
                if (parts[i].Length == 0)
                {
                    continue;
                }

                int index = int.Parse(parts[i], CultureInfo.InvariantCulture);
                result[i] = index < 0 ? counts[i] + index : index - 1;
                if (result[i] < 0 || result[i] >= counts[i])
                {
                    throw new InvalidContentException("Face index out of range: " + token, identity);
                }
            }

            if (result[0] < 0)
            {
                throw new InvalidContentException("Face corner without a position: " + token, identity);
            }

            return result;
        }
    }
}
