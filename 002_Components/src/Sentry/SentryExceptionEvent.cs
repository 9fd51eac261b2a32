/*
 * An event subtype that passes the exception type and breadcrumbs to the base event. It wraps a
 * single exception spec, built from the type, value and stack frames, in a container.
 */
using System.Collections.Generic;

namespace Sentry
{
	public class SentryExceptionEvent : SentryEvent
	{
		public SentryExceptionEvent(string exceptionType, string exceptionValue, List<Breadcrumb> breadcrumbs, List<StackTraceSpec> stackTrace) : base(exceptionType, breadcrumbs)
		{
			this.exception = new ExceptionContainer(new List<ExceptionSpec>
			{
				new ExceptionSpec(exceptionType, exceptionValue, stackTrace)
			});
		}

		public ExceptionContainer exception;
	}
}
