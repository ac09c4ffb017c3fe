/*
 * Checks the Fern.Core calculation from its public entry points. CarbonCalc is given a material, a
 * quantity, a distance and a Volume or Mass kind, and its per-stage footprints are checked as
 * multiples of the derived mass. The tests also cover how a listed distance replaces the
 * material's own A4 figure, the density lookup, FernObject's text form, the exception types for
 * bad input, and CSV field parsing with quotes.
 */
using System;
using System.Drawing;
using Fern.Core;
using Xunit;

namespace Fern.Tests
{
    // Expected figures are worked out by hand from the rows of the shipped CSVs.
    public class CoreTests
    {
        [Fact]
        public void CarbonCalcReplacesA4ForAListedDistance()
        {
            // Ten as Volume with an expected mass of 24 means this material's density is 2.4
            // t/m^3, and every stage figure below is a per-tonne factor times 24.
            var result = CarbonCalculator.CarbonCalc("Concrete C32/40", 10, "Nationally Far  [600km]", "Volume");

            Assert.Equal("Concrete, C32/40 25% GGBS", result.Name);
            Assert.True(result.DistanceMatched);
            Assert.Equal(24, result.Mass, 9);
            // A4 = 0.0642 from the A4 table, A1-A4 = 0.12 + 0.0642, WF = 0.05 * (0.1842 + 0.022).
            Assert.Equal(0.0642 * 24, result.FootprintByStage["A4"], 9);
            Assert.Equal(0.1842 * 24, result.FootprintByStage["A1-A4"], 9);
            Assert.Equal(0.05 * 0.2062 * 24, result.FootprintByStage["WF"], 9);
            // The figures are rounded to 9 places so the exact array comparison ignores float
            // noise: 2.88 = 0.12 × 24 and 1.5408 = 0.0642 × 24, the A4 factor.
            Assert.Equal(new[] { 0, 2.88, 1.5408 }, result.Footprint.GetRange(0, 3).ConvertAll(v => Math.Round(v, 9)));
            Assert.Equal(12, result.Footprint.Count);
            Assert.Contains("A5.3[0.010] = 0.247 tCO2e", result.PrintOut);
            Assert.Equal(Color.FromArgb(197, 197, 197), result.Colour);
        }

        [Fact]
        public void CarbonCalcKeepsTheMaterialsOwnA4ForDefault()
        {
            // The kind "mass" is given in lower case; the test expects it normalised to "Mass",
            // and 7.85 t giving 1 m^3 means a density of 7.85.
            var result = CarbonCalculator.CarbonCalc("Steel Section", 7.85, "Default", "mass");

            Assert.False(result.DistanceMatched);
            Assert.Equal("Mass", result.VolumeOrMass);
            Assert.Equal(1, result.Volume, 9);
            Assert.Equal(0.032 * 7.85, result.FootprintByStage["A4"], 9);
            // The stage key is "D1 " with a trailing space, and the lookup must match it exactly.
            Assert.Equal(-0.41 * 7.85, result.FootprintByStage["D1 "], 9);
        }

        [Fact]
        public void GetDensityReadsTheMaterialRow()
        {
            Assert.Equal(0.47, CarbonCalculator.GetDensity("Timber Glulam"));
        }

        [Fact]
        public void FernObjectDescribesItselfWithThreeDecimals()
        {
            var fernObject = new FernObject { Material = "Steel Section", Distance = "Default", Volume = 1, Mass = 7.85 };

            Assert.Equal("Fern Object: Steel Section | Default | Volume=1.000 m^3, Mass=7.850 t", fernObject.ToString());
        }

        [Fact]
        public void CarbonCalcRejectsAnUnknownMaterialOrQuantityKind()
        {
            Assert.Throws<InvalidOperationException>(() => CarbonCalculator.CarbonCalc("Unobtainium", 1, "Default", "Mass"));
            Assert.Throws<InvalidOperationException>(() => CarbonCalculator.GetDensity("Unobtainium"));
            // An unknown material and an unknown quantity kind raise different exception types,
            // both of which the command-line program catches and reports with exit code 1.
            Assert.Throws<ArgumentException>(() => CarbonCalculator.CarbonCalc("Steel Section", 1, "Default", "Weight"));
        }

        [Fact]
        public void ParseCsvLineHonoursQuotes()
        {
            // A doubled quote inside a quoted field becomes one quote, a comma inside quotes stays
            // in the field, and the trailing comma yields an empty last field.
            Assert.Equal(new[] { "a,b", "say \"hi\"", "" }, CsvUtil.ParseCsvLine("\"a,b\",\"say \"\"hi\"\"\","));
        }
    }
}
