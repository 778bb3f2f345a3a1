// Stand-in for HelixToolkit.Wpf's MeshBuilder (not served): builds a triangle mesh from boxes.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Collects positions, triangle indices and (optionally) normals and texture coordinates.
    /// </summary>
    public class MeshBuilder
    {
        private readonly Point3DCollection m_Positions = new Point3DCollection();
        private readonly Int32Collection m_TriangleIndices = new Int32Collection();
        private readonly Vector3DCollection m_Normals;
        private readonly PointCollection m_TextureCoordinates;

        public MeshBuilder(bool generateNormals, bool generateTextureCoordinates)
        {
            if (generateNormals)
            {
                m_Normals = new Vector3DCollection();
            }
            if (generateTextureCoordinates)
            {
                m_TextureCoordinates = new PointCollection();
            }
        }

        /// <summary>
        /// Adds an axis-aligned box around center with the given lengths along x, y and z.
        /// </summary>
        public void AddBox(Point3D center, double xlength, double ylength, double zlength)
        {
            Vector3D x = new Vector3D(xlength / 2, 0, 0);
            Vector3D y = new Vector3D(0, ylength / 2, 0);
            Vector3D z = new Vector3D(0, 0, zlength / 2);
            AddFace(center + x, y, z, x);
            AddFace(center - x, -y, z, -x);
            AddFace(center + y, -x, z, y);
            AddFace(center - y, x, z, -y);
            AddFace(center + z, x, y, z);
            AddFace(center - z, x, -y, -z);
        }

        /// <summary>
        /// The mesh built so far.
        /// </summary>
        public MeshGeometry3D ToMesh(bool freeze)
        {
            MeshGeometry3D mesh = new MeshGeometry3D
            {
                Positions = m_Positions.Clone(),
                TriangleIndices = m_TriangleIndices.Clone()
            };
            if (m_Normals != null)
            {
                mesh.Normals = m_Normals.Clone();
            }
            if (m_TextureCoordinates != null)
            {
                mesh.TextureCoordinates = m_TextureCoordinates.Clone();
            }
            if (freeze)
            {
                mesh.Freeze();
            }
            return mesh;
        }

        /// <summary>
        /// A rectangle around faceCentre spanned by ±u and ±v, facing along normal.
        /// </summary>
        private void AddFace(Point3D faceCentre, Vector3D u, Vector3D v, Vector3D normal)
        {
            int first = m_Positions.Count;
            m_Positions.Add(faceCentre - u - v);
            m_Positions.Add(faceCentre + u - v);
            m_Positions.Add(faceCentre + u + v);
            m_Positions.Add(faceCentre - u + v);
            m_TriangleIndices.Add(first);
            m_TriangleIndices.Add(first + 1);
            m_TriangleIndices.Add(first + 2);
            m_TriangleIndices.Add(first);
            m_TriangleIndices.Add(first + 2);
            m_TriangleIndices.Add(first + 3);
            if (m_Normals != null)
            {
                normal.Normalize();
                for (int i = 0; i < 4; i++)
                {
                    m_Normals.Add(normal);
                }
            }
            if (m_TextureCoordinates != null)
            {
                m_TextureCoordinates.Add(new System.Windows.Point(0, 1));
                m_TextureCoordinates.Add(new System.Windows.Point(1, 1));
                m_TextureCoordinates.Add(new System.Windows.Point(1, 0));
                m_TextureCoordinates.Add(new System.Windows.Point(0, 0));
            }
        }
    }
}
