/*
 * A serializable wrapper that holds the list of exception specs under the field values.
 */
using System;
using System.Collections.Generic;

namespace Sentry
{
	[Serializable]
	public class ExceptionContainer
	{
		public ExceptionContainer(List<ExceptionSpec> arg)
		{
			this.values = arg;
		}

		public List<ExceptionSpec> values;
	}
}
