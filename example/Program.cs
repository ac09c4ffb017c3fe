/*
 * Command-line front end for the carbon calculation. It parses the quantity and passes material,
 * quantity, distance and Volume|Mass to CarbonCalculator.CarbonCalc. It then prints the result's
 * lines, the material's density and a FernObject summary. A wrong argument count exits with 2, an
 * argument, invalid-operation or format error prints its message and exits with 1, and success
 * returns 0.
 */
using System;
using System.Globalization;
using Fern.Core;

// Usage: FernExample.exe "<MatTypeSpec>" <quantity> "<distance>" Volume|Mass
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 4)
        {
            Console.Error.WriteLine("usage: FernExample.exe \"<MatTypeSpec>\" <quantity> \"<distance>\" Volume|Mass");
            return 2;
        }
        try
        {
            // The invariant culture makes "7.85" parse the same under any locale; a comma decimal
            // such as "7,85" throws FormatException and exits with 1.
            var quantity = double.Parse(args[1], CultureInfo.InvariantCulture);
            var result = CarbonCalculator.CarbonCalc(args[0], quantity, args[2], args[3]);
            result.PrintOut.ForEach(Console.WriteLine);
            Console.WriteLine("Density = " + CarbonCalculator.GetDensity(args[0]).ToString(CultureInfo.InvariantCulture) + " t/m^3");
            Console.WriteLine(new FernObject { Material = result.Material, Distance = result.Distance, VolumeOrMass = result.VolumeOrMass, Volume = result.Volume, Mass = result.Mass });
            return 0;
        }
        catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
    }
}
