using RenneRix;
using Xunit;

namespace ApiClient.Tests;

public class FitFactorTests
{
    [Fact]
    public void FitFactorFromReportCounts()
    {
        // Exercise 2 is in its mask sample; a -1 ambient ends the exercise list.
        var pairs = new[] { "4000,40", "3000,0", "-1,0" }.Concat(Enumerable.Repeat("0,0", 10));
        var report = Report.FromString($"AREPORT R,2,MS,0,{string.Join(",", pairs)},00000000");

        Assert.Equal(2, report.Exercises.Length);
        // The UI reads the mask sample as Mask, Sampling and PassOne, and a phase above 1 as past the ambient sample.
        Assert.True(report.Phase == ExercisePhase.Mask && report.Phase == ExercisePhase.Sampling && report.Phase == ExercisePhase.PassOne);
        Assert.True((int)report.Phase > 1);

        var first = report.Exercises[0];
        Assert.Equal(100, FitFactor.ToNormalizedInt(first.AmbientSampleDensity / first.MaskSampleDensity));
        // A zero mask count scores as ambient / 0.1 above FitFactor.Infinity: shown as the excess, capped at 200 for N95.
        double zeroMask = report.Exercises[1].AmbientSampleDensity / 0.1 + FitFactor.Infinity;
        Assert.Equal(30000, FitFactor.ToNormalizedInt(zeroMask));
        Assert.Equal(">30000", FitFactor.ToNormalizedString(zeroMask, false));
        Assert.Equal(">200", FitFactor.ToNormalizedString(zeroMask, true));
        Assert.Equal("green", Report.FitFactorToColor(100, 100));
    }
}
