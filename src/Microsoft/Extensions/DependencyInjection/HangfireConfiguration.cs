/*
 * Registers Hangfire with its serializer and console logging plus a background processing server,
 * then mounts the dashboard at /jobs behind the local-only filter. Both extension methods return
 * the global Hangfire configuration, so callers can chain more settings such as storage.
 */
using System;

using Hangfire;
using Hangfire.AspNetCore;

using Microsoft.AspNetCore.Builder;

namespace Microsoft.Extensions.DependencyInjection
{
	using Rapid.HangFire;

	public static class HangfireConfiguration
	{
		public static Microsoft.Extensions.Configuration.IConfiguration Configuration { get; set; }

		public static string ConnectionString { get; set; }

		public static IGlobalConfiguration AddHangfire(this IServiceCollection services)
		{
			services.AddHangfire(
				configuration => configuration
				.SetDataCompatibilityLevel(CompatibilityLevel.Version_170)
				.UseSimpleAssemblyNameTypeSerializer()
				.UseRecommendedSerializerSettings()
				.UseLogProvider(new Hangfire.Logging.LogProviders.ColouredConsoleLogProvider()));

			services.AddHangfireServer();
			return GlobalConfiguration.Configuration;
		}
		public static IGlobalConfiguration UseHangfire(this IApplicationBuilder app)
		{
			var dashboardOption = new DashboardOptions
			{
				DashboardTitle = "后台任务",
				DisplayStorageConnectionString = false,
				TimeZoneResolver = new DefaultTimeZoneResolver(),
				Authorization = [new AuthorizationFilter()],
				IsReadOnlyFunc = (_) => false
			};
			app.UseHangfireDashboard("/jobs", dashboardOption);
			// UseEndpoints needs routing middleware earlier in the pipeline; this maps a second
			// dashboard route at Hangfire's default path, without the options above.
			app.UseEndpoints(endpoints => { endpoints.MapHangfireDashboard(); });
			return GlobalConfiguration.Configuration;
		}

		#region Obsolete
		/// <summary>
		/// No-op that hands back the same configuration, so existing call chains still compile.
		/// </summary>
		public static IGlobalConfiguration UseSerilogLogProvider(this IGlobalConfiguration configuration) => configuration;
		#endregion
	}
}
