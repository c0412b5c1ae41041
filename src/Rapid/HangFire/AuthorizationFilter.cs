/*
 * Allows dashboard access only when Hangfire's local-requests-only filter accepts the request.
 */
using Hangfire.Annotations;
using Hangfire.Dashboard;

namespace Rapid.HangFire
{
	public class AuthorizationFilter : IDashboardAuthorizationFilter
	{
		public bool Authorize([NotNull] DashboardContext context)
		{
			return new LocalRequestsOnlyAuthorizationFilter().Authorize(context);
		}
	}
}
