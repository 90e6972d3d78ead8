/*
 * Loads every fit test once after rendering and buckets the latest due date of each person,
 * protocol and respirator into completed, upcoming and overdue totals. The markup reads these
 * totals through the three getters. After the load, StateHasChanged triggers a re-render so the
 * totals appear. The counters are only ever incremented, so the totals are correct only because
 * the load runs once.
 */
using Api.Client;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.JSInterop;


namespace BlazorSharedUI.Pages
{
    public partial class FitTestDashboard
    {
        /// <summary>
        /// Set before the API call is awaited, so later renders skip the setup, including the one
        /// that StateHasChanged triggers.
        /// </summary>
        private bool tablesInitialized;
        private int CompletedTests = 0;
        private int UpComingTests = 0;
        private int OverDueTests = 0;

        protected IClient ApiClient => ClientFactory.GetClient();

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
	        if (!tablesInitialized)
            {
		        await JSRuntime.InvokeVoidAsync( "initDataTables");
		        tablesInitialized = true;

		        // If the result is null, all three counters stay at zero.
		        var TotalFitTests = await ApiClient.FitTest_ListAsync();
		        if (TotalFitTests != null)
		        {
			        CalculateTestCount(TotalFitTests);
		        }

		        StateHasChanged();
            }

            if (firstRender)
            {
                logger.Information("I am in fit test");
            }

            // This runs after every render, not only the first.
            await AppState.setHasComfortAssessment();
        }

        private void CalculateTestCount(IList<FitTestReportModel> totalFitTests)
        {
            // Maps each person id to its (protocol, respirator) pairs, and each pair to the latest
            // due date seen for it.
            Dictionary<int, Dictionary<Tuple<int, int>, DateTimeOffset>> map = new Dictionary<int, Dictionary<Tuple<int, int>, DateTimeOffset>>();

            foreach (var fitTest in totalFitTests)
            {
                var personId = fitTest.PersonId;
                // A missing protocol or respirator becomes 0, so it shares a key with a real id of
                // 0.
                var protocolId = fitTest.ProtocolId ?? 0;
                var respiratorId = fitTest.RespiratorId ?? 0;

                var identifier = Tuple.Create(protocolId,respiratorId);

                if (map.ContainsKey(personId)) 
                {
                    if (map[personId].ContainsKey(identifier))
                    {
                        // Keeps the maximum due date: for two tests due in 10 and 40 days for the
                        // same pair, only the 40-day date is kept.
                        if (fitTest.DueDate > map[personId][identifier])
                        {
                            map[personId][identifier] = fitTest.DueDate;
                        }
                    }
                    else
                    {
                        map[personId][identifier] = fitTest.DueDate;
                    }
                }
                else
                {
                    map[personId] = new Dictionary<Tuple<int, int>, DateTimeOffset>();
                    map[personId][identifier] = fitTest.DueDate;
                }
            }

            foreach (var kvp in map)
            {
                // get map of each pair of protocol and respirator
                foreach (var innerKvp in kvp.Value)
                {
                    // latest fit test date
                    var currentFitTestDate = innerKvp.Value;

                    // A due date more than 31 days ahead, such as 40 days, counts as completed;
                    // one 31 days ahead or less, such as 10, counts as upcoming.
                    if (currentFitTestDate > DateTimeOffset.Now)
                    {
                        if (currentFitTestDate.Subtract(DateTimeOffset.Now).TotalDays > 31)
                        {
                            this.CompletedTests += 1;
                        }
                        else
                        {
                            this.UpComingTests += 1;
                        }
                    }
                    else
                    {
                        // A past due date counts as overdue only within 90 days; one that is 100
                        // days past is counted nowhere.
                        if (DateTimeOffset.Now.Subtract(currentFitTestDate).TotalDays <= 90)
                        {
                            this.OverDueTests += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 until the first load has finished.
        /// </summary>
        protected int GetOverdueTestCount()
        {
            return this.OverDueTests;
        }

        protected int GetUpcomingTestCount()
        {
            return this.UpComingTests;
        }

        protected int GetCompletedTestCount()
        {
            return this.CompletedTests;
        }
    }
}
