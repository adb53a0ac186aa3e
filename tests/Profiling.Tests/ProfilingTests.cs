using System.Diagnostics;

namespace Calculator.Profiling.Tests;

/// <summary>
/// Starts the built Profiling program as its own process, as a user does, with numbers on standard input.
/// </summary>
public class ProfilingTests
{
    static string Run(string input)
    {
        var start = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "Profiling.dll")])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using var process = Process.Start(start)!;
        process.StandardInput.Write(input);
        // Closing standard input gives the program end of input.
        process.StandardInput.Close();
        // Output is read to the end before waiting, so a full pipe cannot block the child.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output.Trim();
    }

    [Fact]
    public void PrintsSampleStandardDeviationOfNumbersOnAllLines()
    {
        // 'x' is skipped. The mean of 2 4 4 4 5 5 7 9 is 5, squared deviations sum to 32, and
        // sqrt(32/7) ≈ 2.138.
        Assert.Equal(2.138089935299395.ToString(), Run("2 4 x 4 4\n5 5 7 9\n"));
    }

    [Fact]
    public void SingleNumberIsNotEnoughData()
    {
        // A sample deviation divides by n - 1, which is 0 for one value.
        Assert.Equal("Not enough data to calculate standard deviation.", Run("5\n"));
    }
}
