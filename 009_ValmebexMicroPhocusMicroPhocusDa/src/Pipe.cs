using Valmebex.MicroPhocus.MicroPhocusDatabase.Properties;
using System.Collections.Generic;
using System.Data.Entity.Spatial;

namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    /// <summary>
    /// Entity for one pipe; every descriptive column is nullable, so a pipe can be stored with only
    /// its id.
    /// </summary>
    public class Pipe
    {
        public int id { get; set; }

        /// <summary>
        /// <see cref="PipeMaterials" />
        /// </summary>
        public byte? pipe_material { get; set; }

        /// <summary>
        /// The length of the pipe
        /// </summary>
        public float? length { get; set; }

        /// <summary>
        /// The pipe diameter
        /// </summary>
        public float? diameter { get; set; }

        /// <summary>
        /// The location of the pipe
        /// </summary>
        public string location { get; set; }

        /// <summary>
        /// Parses <see cref="location"/> as a spatial string
        /// </summary>
        public DbGeography locationString => location == null ? null : DbGeography.FromText(location);

        /// <summary>
        /// Returns the common material name of the pipe
        /// </summary>
        public string GetMaterialName()
        {
            // A null material gets the same single-space fallback as an unknown value.
            if (pipe_material != null)
            {
                // Each case casts the enum to byte, so the stored byte must equal the enum's
                // ordinal, starting at zero for CastIron.
                switch (pipe_material)
                {
                    case (byte)PipeMaterials.CastIron:
                        return Files.sCastIron;
                    case (byte)PipeMaterials.Concrete:
                        return Files.sConcrete;
                    case (byte)PipeMaterials.Copper:
                        return Files.sCopper;
                    case (byte)PipeMaterials.DuctileIron:
                        return Files.sDuctileIron;
                    case (byte)PipeMaterials.DuctileIronConcreteLined:
                        return Files.sDuctileIronConcreteLined;
                    case (byte)PipeMaterials.GalvanisedIron:
                        return Files.sGalvanisedIron;
                    case (byte)PipeMaterials.HDPE:
                        return Files.sHDPE;
                    case (byte)PipeMaterials.Lead:
                        return Files.sLead;
                    case (byte)PipeMaterials.MDPE:
                        return Files.sMDPE;
                    case (byte)PipeMaterials.PVC:
                        return Files.sPVC;
                    case (byte)PipeMaterials.Steel:
                        return Files.sSteel;
                    case (byte)PipeMaterials.SteelConcreteLined:
                        return Files.sSteelConcreteLined;
                }
            }

            // A single space rather than an empty string is returned for null or unrecognised
            // material values.
            return " ";
        }

        /// <summary>
        /// Returns an empty space
        /// </summary>
        public string getAbbreviation()
        {
            return " ";
        }

        /// <summary>
        /// Enumeration for pipe materials
        /// </summary>
        public enum PipeMaterials : int
        {
            /// <summary>
            /// Ordinal values are persisted in pipe_material and index GetMaterials, so reordering
            /// or inserting members changes the meaning of stored rows and of the list order.
            /// </summary>
            CastIron,
            Concrete,
            Copper,
            DuctileIron,
            DuctileIronConcreteLined,
            GalvanisedIron,
            HDPE,
            Lead,
            MDPE,
            PVC,
            Steel,
            SteelConcreteLined
        };


        /// <summary>
        /// Returns a list of all currently supported pipe materials
        /// </summary>
        public static List<string> GetMaterials()
        {
            // WARNING: must be in the same order as their definitions above!
            return new List<string>() { Files.sCastIron, Files.sConcrete, Files.sCopper, Files.sDuctileIron, Files.sDuctileIronConcreteLined, Files.sGalvanisedIron, Files.sHDPE, Files.sLead, Files.sMDPE, Files.sPVC, Files.sSteel, Files.sSteelConcreteLined };
        }
    }
}
