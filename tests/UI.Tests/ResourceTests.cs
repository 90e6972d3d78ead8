/*
 * Builds a service provider with localization and checks that typed localizers return the resource
 * strings for their types. Where arguments are given, they are formatted into the string.
 */
using BlazorSharedUI;
using BlazorSharedUI.Pages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Xunit;

namespace UI.Tests;

public class ResourceTests
{
    [Fact]
    public void LocalizerReadsTheResxOfItsTypeWithItsArguments()
    {
        var services = new ServiceCollection().AddLogging().AddLocalization(o => o.ResourcesPath = "Resources").BuildServiceProvider();
        // The indexer with an argument fills the name into the looked-up string, giving the full
        // question.
        Assert.Equal("Are you sure you want to delete Ada Lovelace?", services.GetRequiredService<IStringLocalizer<People>>()["Are you sure?", "Ada Lovelace"].Value);
        Assert.Equal("Employee ID", services.GetRequiredService<IStringLocalizer<SharedResource>>()["EmployeeId"].Value);
    }
}
