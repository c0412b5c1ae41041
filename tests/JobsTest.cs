using System;
using System.Net;
using System.Threading.Tasks;

using Hangfire;

using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

using Xunit;

namespace Rapid.HangFire.Tests
{
	public class JobsTest : IClassFixture<WebApplicationFactory<Program>>
	{
		readonly WebApplicationFactory<Program> factory;

		public JobsTest(WebApplicationFactory<Program> factory) => this.factory = factory;

		string State(string id) => factory.Services.GetRequiredService<JobStorage>().GetConnection().GetStateData(id)?.Name;

		[Fact]
		public async Task EnqueuedJobIsPerformed()
		{
			var id = factory.Services.GetRequiredService<IBackgroundJobClient>().Enqueue(() => Console.WriteLine("job"));
			for (var i = 0; i < 100 && State(id) != "Succeeded"; i++)
				await Task.Delay(100);
			Assert.Equal("Succeeded", State(id));
		}

		[Fact]
		public async Task DashboardIsOpenAndNotReadOnly()
		{
			var client = factory.CreateClient();
			Assert.Contains("后台任务", await client.GetStringAsync("/jobs"));
			Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/hangfire")).StatusCode);
			var id = factory.Services.GetRequiredService<IBackgroundJobClient>().Schedule(() => Console.WriteLine("job"), TimeSpan.FromDays(1));
			await client.PostAsync("/jobs/jobs/actions/delete/" + id, null);
			Assert.Equal("Deleted", State(id));
		}
	}
}
