/*
 * Starts the app in an in-memory test server and checks two things. An enqueued job must reach
 * Succeeded. The /jobs dashboard must refuse remote callers while letting loopback callers view it
 * and delete jobs.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

using Hangfire;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

using Xunit;

namespace Rapid.HangFire.Tests
{
	public class JobsTest : IClassFixture<WebApplicationFactory<Program>>
	{
		readonly WebApplicationFactory<Program> factory;

		public JobsTest(WebApplicationFactory<Program> factory) => this.factory = factory;

		/// <summary>
		/// Returns the job's current state name from the registered storage, or null if it has no
		/// state data.
		/// </summary>
		string State(string id) => factory.Services.GetRequiredService<JobStorage>().GetConnection().GetStateData(id)?.Name;

		/// <summary>
		/// Sets the remote IP on the request so each test decides whether the dashboard sees a
		/// local caller.
		/// </summary>
		Task<HttpContext> Send(string ip, string path, string method = "GET") => factory.Server.SendAsync(c =>
		{
			c.Connection.RemoteIpAddress = IPAddress.Parse(ip);
			c.Request.Method = method;
			c.Request.Path = path;
		});

		[Fact]
		public async Task EnqueuedJobIsPerformed()
		{
			var id = factory.Services.GetRequiredService<IBackgroundJobClient>().Enqueue(() => Console.WriteLine("job"));
			// Polls up to 100 times at 100 ms, giving the worker about ten seconds.
			for (var i = 0; i < 100 && State(id) != "Succeeded"; i++)
				await Task.Delay(100);
			Assert.Equal("Succeeded", State(id));
		}

		[Fact]
		public async Task DashboardIsLocalAndNotReadOnly()
		{
			// A non-loopback address must be refused with 401.
			Assert.Equal(401, (await Send("10.77.0.2", "/jobs")).Response.StatusCode);
			Assert.Contains("后台任务", await new StreamReader((await Send("127.0.0.1", "/jobs")).Response.Body).ReadToEndAsync());
			Assert.Equal(HttpStatusCode.Unauthorized, (await factory.CreateClient().GetAsync("/hangfire")).StatusCode);
			// Scheduling a day ahead keeps the job from running before the delete request.
			var id = factory.Services.GetRequiredService<IBackgroundJobClient>().Schedule(() => Console.WriteLine("job"), TimeSpan.FromDays(1));
			// Deletion only takes effect if the dashboard is not read-only, which the next
			// assertion checks.
			await Send("127.0.0.1", "/jobs/jobs/actions/delete/" + id, "POST");
			Assert.Equal("Deleted", State(id));
		}
	}
}
