using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace Fern.Core
{
    /// <summary>
    /// The full result of a single CarbonCalc run - GWP, section qty, A4 lookup, mass, volume, etc.
    /// </summary>
    public class CarbonCalcResult
    {
        public string Material { get; set; }
        public string Name { get; set; }
        public string Distance { get; set; }
        public bool DistanceMatched { get; set; }
        public string VolumeOrMass { get; set; }

        public double Volume { get; set; }
        public double Mass { get; set; }

        public List<string> PrintOut { get; set; } = new List<string>();
        public List<double> Footprint { get; set; } = new List<double>();
        public Dictionary<string, double> FootprintByStage { get; set; } = new Dictionary<string, double>();
        public Color Colour { get; set; }
    }

    /// <summary>
    /// Computes the embodied carbon (GWP) of a material quantity using the IStructE material
    /// database and the distance-based A4 emissions CSV.
    /// </summary>
    public static class CarbonCalculator
    {
        // CSV filenames as they appear in the source folders.
        private const string MaterialCsvResourceSuffix = "IStructE Material Data.csv";
        private const string A4CsvResourceSuffix = "A4_Emissions.csv";

        // Stages accumulated into the result, in order.
        private static readonly string[] Stages = { "Biogenic Carbon", "A1-A3", "A4", "WF", "C2", "C34.1 ", "C34.2", "C3/C4", "C2-C4", "D1 ", "A1-A4", "A-C" };

        // Data, loaded once.
        private static readonly List<Dictionary<string, string>> MaterialDatabase = CsvUtil.ReadEmbeddedCsvAsDictionaries(MaterialCsvResourceSuffix, 1);
        private static readonly List<Dictionary<string, string>> A4Database = CsvUtil.ReadEmbeddedCsvAsDictionaries(A4CsvResourceSuffix, 0);

        /// <summary>
        /// Compute the GWP breakdown for a material/quantity.
        ///
        /// material       - "MatTypeSpec" value from the material CSV.
        /// quantity       - the volume or mass amount.
        /// distance       - a key into the A4 database; used to recalculate A4 and A1-A4.
        /// volumeOrMass   - "Volume" if quantity is a volume (m^3), "Mass" if quantity is a mass (tonnes).
        /// </summary>
        public static CarbonCalcResult CarbonCalc(string material, double quantity, string distance, string volumeOrMass)
        {
            bool isVolume;
            if (string.Equals(volumeOrMass, "Volume", StringComparison.OrdinalIgnoreCase))
                isVolume = true;
            else if (string.Equals(volumeOrMass, "Mass", StringComparison.OrdinalIgnoreCase))
                isVolume = false;
            else
                throw new ArgumentException($"volumeOrMass must be \"Volume\" or \"Mass\", got \"{volumeOrMass}\".", nameof(volumeOrMass));

            // Look up the material row and copy it so we can update it (e.g. A4, A1-A4) without mutating the cached database.
            var row = new Dictionary<string, string>(FindMaterialRow(material));

            var name = row.TryGetValue("Name", out var foundName) ? foundName : string.Empty;
            var density = ParseDouble(row, "Density", material);
            double volume, mass;
            if (isVolume)
            {
                volume = quantity;
                mass = volume * density;
            }
            else
            {
                mass = quantity;
                // A density of zero gives an infinite or NaN volume here, with no exception.
                volume = mass / density;
            }

            var printOut = new List<string>
            {
                material,
                $"Volume = {FormatNumber(volume)} m^3",
                $"Mass = {FormatNumber(mass)} t"
            };

            // Recalculate A4 (transport emissions) for the requested distance and the combined A1-A4.
            var distanceMatched = false;
            // Every A4 row is scanned, not just the first hit, so if the A4 table lists a distance
            // twice, the last matching row sets A4. With no match, the material's own A4 and A1-A4
            // values stay as they are and DistanceMatched stays false.
            foreach (var r in A4Database)
            {
                // The match is exact and case-sensitive, so "50 km" and "50km" are different keys.
                if (r.TryGetValue("Distance", out var dist) && dist == distance)
                {
                    distanceMatched = true;
                    r.TryGetValue("ECF", out var ecf);
                    // A missing ECF column counts as zero transport emissions. An empty ECF string
                    // still makes the ParseDouble call below throw.
                    row["A4"] = ecf ?? "0";

                    var a1a3 = ParseDouble(row, "A1-A3", material);
                    var a4 = ParseDouble(row, "A4", material);
                    // A1-A4 is rebuilt from the new A4 so the waste-factor stage uses the
                    // transport figure for the requested distance. "R" formatting round-trips the
                    // double exactly. For example, A1-A3 0.5 plus A4 0.032 gives "0.532".
                    row["A1-A4"] = (a1a3 + a4).ToString("R", CultureInfo.InvariantCulture);
                }
            }
            printOut.Add($"Distance = {distance}");

            // Accumulate the per-stage GWP, converting each kgCO2e/unit value into tCO2e (* mass).
            var footprint = new List<double>();
            var footprintByStage = new Dictionary<string, double>();
            // Footprint follows the order of Stages, so callers can read it by index.
            // FootprintByStage uses the same names, including the trailing spaces in "C34.1 " and
            // "D1 ".
            foreach (var stage in Stages)
            {
                double gwp;
                // The WF stage is a waste allowance on A1-A4 plus C2-C4, not a per-tonne column of
                // its own. For example, a waste factor of 0.05 with A1-A4 = 0.5 and C2-C4 = 0.1
                // gives 0.03 per tonne, and 3 tCO2e for 100 t. It is printed as A5.3 but stored
                // under "WF".
                if (stage == "WF")
                {
                    var waste = ParseDouble(row, "WF", material);
                    printOut.Add($"Waste Factor = {FormatNumber(waste)}");
                    var a1a4 = ParseDouble(row, "A1-A4", material);
                    var c2c4 = ParseDouble(row, "C2-C4", material);
                    var wastegwp = waste * (a1a4 + c2c4);
                    gwp = wastegwp * mass;
                    printOut.Add($"A5.3[{FormatNumber(wastegwp)}] = {FormatNumber(gwp)} tCO2e");
                    footprint.Add(gwp);
                    footprintByStage[stage] = gwp;
                }
                else
                {
                    // Every stage name, trailing spaces included, must appear exactly as a column
                    // header in the material CSV, or ParseDouble throws.
                    var stageValue = ParseDouble(row, stage, material);
                    gwp = stageValue * mass;
                    printOut.Add($"{stage}[{FormatNumber(stageValue)}] = {FormatNumber(gwp)} tCO2e");
                    footprint.Add(gwp);
                    footprintByStage[stage] = gwp;
                }
            }

            var colour = ParseColour(row, material);

            return new CarbonCalcResult
            {
                Material = material,
                Name = name,
                Distance = distance,
                DistanceMatched = distanceMatched,
                VolumeOrMass = isVolume ? "Volume" : "Mass",
                Volume = volume,
                Mass = mass,
                PrintOut = printOut,
                Footprint = footprint,
                FootprintByStage = footprintByStage,
                Colour = colour
            };
        }

        /// <summary>Finds the full material-database row whose MatTypeSpec matches material.</summary>
        private static Dictionary<string, string> FindMaterialRow(string material)
        {
            Dictionary<string, string> match = null;
            foreach (var r in MaterialDatabase)
            {
                // If several rows share a MatTypeSpec, the last one wins.
                if (r.TryGetValue("MatTypeSpec", out var spec) && spec == material)
                    match = r;
            }
            if (match == null)
                throw new InvalidOperationException($"Material \"{material}\" was not found in the IStructE material database (column \"MatTypeSpec\").");
            return match;
        }

        /// <summary>
        /// Looks up the density for a material. Matches the row by its exact "MatTypeSpec" value,
        /// identically to CarbonCalc.
        /// </summary>
        /// <remarks>
        /// The math is identical to <see cref="CarbonCalc"/>'s density lookup: for a
        /// Volume-based calculation, Mass = Volume * Density; for a Mass-based calculation,
        /// Volume = Mass / Density.
        /// </remarks>
        public static double GetDensity(string material)
        {
            return ParseDouble(FindMaterialRow(material), "Density", material);
        }

        private static double ParseDouble(Dictionary<string, string> row, string key, string material)
        {
            if (!row.TryGetValue(key, out var value) || string.IsNullOrWhiteSpace(value))
                throw new InvalidOperationException($"Material \"{material}\" is missing a value for \"{key}\" in the material database.");
            // The invariant culture means the CSV must use '.' decimals whatever the machine
            // locale.
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
                throw new InvalidOperationException($"Material \"{material}\"'s value for \"{key}\" (\"{value}\") could not be parsed as a number.");
            return result;
        }

        private static Color ParseColour(Dictionary<string, string> row, string material)
        {
            if (!row.TryGetValue("Colour", out var value) || string.IsNullOrWhiteSpace(value))
                throw new InvalidOperationException($"Material \"{material}\" is missing a value for \"Colour\" in the material database.");
            var parts = value.Split('_');
            if (parts.Length < 3 ||
                !int.TryParse(parts[0], out var r) ||
                !int.TryParse(parts[1], out var g) ||
                !int.TryParse(parts[2], out var b))
            {
                throw new InvalidOperationException($"Material \"{material}\"'s \"Colour\" value (\"{value}\") could not be parsed - expected \"R_G_B\", e.g. \"197_197_197\".");
            }
            // Color.FromArgb throws if any component lies outside 0 to 255. Fields after the third
            // one are ignored.
            return Color.FromArgb(r, g, b);
        }

        /// <summary>Formats a number to three decimals, without "-0.000" for tiny negatives.</summary>
        private static string FormatNumber(double value)
        {
            var s = value.ToString("0.000", CultureInfo.InvariantCulture);
            // Values between -0.0005 and 0 would otherwise print with a minus sign.
            return s == "-0.000" ? "0.000" : s;
        }
    }
}
