using Api.Client;
using Api.Client.Factories;
using Blazored.LocalStorage;
using Blazored.Modal;
using BlazorSharedUI;
using BlazorSharedUI.Pages;
using Bunit;
using Microsoft.Extensions.DependencyInjection;

using Xunit;

namespace UI.Tests;

public class PeopleDeleteTests
{
    private class ClientFactory(IClient client) : BaseClientFactory
    {
        public override IClient GetClient() => client;
    }

    [Fact]
    public void DeleteAsksDangerModalAndDeletesOnlyOnConfirm()
    {
        var people = new List<PersonSummaryModel> { new() { Id = 7, Name = "Ada Lovelace", Status = PersonStatus.UpToDate } };
        var deleted = new List<int>();
        var client = Fake<IClient>.Create(
            (nameof(IClient.Person_GetSummaryAsync), () => Task.FromResult<IList<PersonSummaryModel>>(people.ToList())),
            (nameof(IClient.Person_DeleteAsync), (int id) =>
            {
                deleted.Add(id);
                people.RemoveAll(p => p.Id == id);
                return Task.FromResult(true);
            }));
        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddLocalization();
        ctx.Services.AddBlazoredLocalStorage();
        ctx.Services.AddBlazoredModal();
        ctx.Services.AddSingleton<BaseClientFactory>(new ClientFactory(client));
        ctx.Services.AddSingleton(Fake<IAppState>.Create());
        var cut = ctx.Render<CascadingBlazoredModal>(p => p.AddChildContent<People>());

        cut.WaitForAssertion(() => Assert.Contains("Ada Lovelace", cut.Markup));
        cut.Find("i.fa-trash").ParentElement!.Click();
        cut.Find(".blazored-modal .btn-melnelix-default").Click();
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".blazored-modal")));
        Assert.Empty(deleted);
        Assert.Contains("Ada Lovelace", cut.Markup);

        cut.Find("i.fa-trash").ParentElement!.Click();
        cut.Find(".blazored-modal .btn-melnelix-danger").Click();
        cut.WaitForAssertion(() => Assert.DoesNotContain("Ada Lovelace", cut.Markup));
        Assert.Equal([7], deleted);
        Assert.Empty(cut.FindAll(".blazored-modal"));
    }
}
