/*
 * Reads whitespace-separated numbers from standard input until end of input, then prints their
 * sample standard deviation. The mean is computed first and passed into the deviation step, with
 * all arithmetic done through MathLib.
 */
using Calculator.MathLibrary;

namespace Calculator.Profiling;

class Profiling
{
    static void Main()
    {
        var numbers = new List<double>();

        if (!Console.IsInputRedirected)
            Console.WriteLine("Enter numbers followed by EOF (New line, then Ctrl+Z then Enter on Windows):");

        while (Console.ReadLine() is { } input)
        {
            var parts = input.Split([' ', '\t', '\n'], StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                // Tokens that do not parse as a double are dropped without any message.
                if (double.TryParse(part, out var n))
                {
                    numbers.Add(n);
                }
            }
        }

        // With fewer than two values, the n-1 divisor would be zero or negative.
        if (numbers.Count < 2)
        {
            Console.WriteLine("Not enough data to calculate standard deviation.");
            return;
        }

        var mean = CalculateMean(numbers);
        var stdDev = CalculateStandardDeviation(numbers, mean);

        Console.WriteLine(stdDev);

        if (!Console.IsInputRedirected)
            Console.ReadKey();
    }

    static double CalculateMean(List<double> numbers) => MathLib.Div(numbers.Aggregate(0.0, MathLib.Add), numbers.Count);

    /// <summary>
    /// Sums each value's deviation from the mean raised to the power 2, divides by n-1 (sample
    /// form), then takes Root with degree 2.
    /// </summary>
    static double CalculateStandardDeviation(List<double> numbers, double mean) =>
        MathLib.Root(MathLib.Div(numbers.Aggregate(0.0, (acc, number) => MathLib.Add(acc, MathLib.Power(MathLib.Sub(number, mean), 2))), MathLib.Sub(numbers.Count, 1)), 2);
}
