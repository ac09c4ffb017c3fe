/*
 * Holds one material quantity with its distance key, volume and mass, and renders them as a single
 * summary line.
 */
using System;
using System.Globalization;

namespace Fern.Core
{
    /// <summary>
    /// A material quantity with its delivery distance, volume and mass.
    /// </summary>
    public class FernObject
    {
        public string Material { get; set; }
        public string Distance { get; set; }
        public string VolumeOrMass { get; set; }
        public double Volume { get; set; }
        public double Mass { get; set; }

        public override string ToString()
        {
            // Invariant culture keeps '.' as the decimal separator, so a Volume of 1.5 prints as
            // "1.500 m^3" in every locale.
            return string.Format(CultureInfo.InvariantCulture,
                "Fern Object: {0} | {1} | Volume={2:0.000} m^3, Mass={3:0.000} t",
                Material, Distance, Volume, Mass);
        }
    }
}
