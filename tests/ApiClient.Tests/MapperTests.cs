/*
 * Checks the AutoMapper setup two ways: the domain and client mapper configurations must each pass
 * AutoMapper's configuration validation, and a fit test with two exercises must come back
 * unchanged after mapping to the client model and back. The round trip is judged by comparing the
 * JSON serialization of the original with that of the mapped-back copy, so any property dropped or
 * altered on either leg fails the test.
 */
using System.Text.Json;
using AutoMapper;
using Domain.Entities;
using Domain.Models.FitTest;
using Xunit;

namespace ApiClient.Tests;

public class MapperTests
{
    [Fact]
    public void DomainMapsAreValid() => Domain.Mappers.MapperInitialization.Initialize().AssertConfigurationIsValid();

    [Fact]
    public void ClientMapsAreValid() => new BlazorForNative.Client.MapperInitialization().Initialize().AssertConfigurationIsValid();

    [Fact]
    public void FitTestWithExercisesMapsToClientAndBackUnchanged()
    {
        var mapper = new Mapper(new BlazorForNative.Client.MapperInitialization().Initialize());
        // Comfort and result values the client names differently (HasConcerns, Error) travel by number.
        var test = new FitTestModel
        {
            Id = 7, PersonId = 3, OperatorId = 2, OperatorName = "Op", RespiratorId = 5, MaskSize = "M", ProtocolId = 1, DeviceId = 4,
            ComfortScore = ComfortScore.Discomfort, ComfortCompetency = ComfortCompetency.No, ComfortValidation = ComfortValidation.NotRecorded,
            ExamDate = new DateTimeOffset(2024, 3, 7, 14, 5, 0, TimeSpan.FromHours(-5)), AverageAmbient = 3500.5, OverallFitFactor = 150.25,
            N95Enabled = true, Notes = "n", ResultStatus = ResultStatus.ComfortAssessmentFail, ExternalId = "x", CompanyName = "C", CanBeSynced = true,
            Exercises = { new FitTestExerciseModel { FitTestId = 7, ProtocolExerciseId = 11, DurationSeconds = 60, FitFactor = 210.5, Pass = true },
                          new FitTestExerciseModel { FitTestId = 7, ProtocolExerciseId = 12, DurationSeconds = 40, FitFactor = 95, Pass = false } },
        };

        var client = mapper.Map<Api.Client.FitTestModel>(test);
        // The domain's Discomfort and ComfortAssessmentFail arrive under the client's names
        // HasConcerns and Error.
        Assert.Equal(Api.Client.ComfortScore.HasConcerns, client.ComfortScore);
        Assert.Equal(Api.Client.ResultStatus.Error, client.ResultStatus);
        // Comparing serialized JSON covers every public property, the nested exercise list and the
        // date's offset, without a hand-written equality check.
        Assert.Equal(JsonSerializer.Serialize(test), JsonSerializer.Serialize(mapper.Map<FitTestModel>(client)));
    }
}
