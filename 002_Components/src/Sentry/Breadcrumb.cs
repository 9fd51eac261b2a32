/*
 * A serializable timestamp-and-message record, plus a helper that reads the last entries of a
 * 100-slot ring buffer in order.
 */
using System;
using System.Collections.Generic;

namespace Sentry
{
	[Serializable]
	public class Breadcrumb
	{
		public Breadcrumb(string timestamp, string message)
		{
			this.timestamp = timestamp;
			this.message = message;
		}

		public static List<Breadcrumb> CombineBreadcrumbs(Breadcrumb[] breadcrumbs, int index, int number)
		{
			List<Breadcrumb> list = new List<Breadcrumb>(number);
			// This wraps the start slot: index 5 with number 10 gives 95, so slots 95 to 99 and
			// then 0 to 4 are read.
			int num = (index + 100 - number) % 100;
			for (int i = 0; i < number; i++)
			{
				list.Add(breadcrumbs[(i + num) % 100]);
			}
			return list;
		}

		public const int MaxBreadcrumbs = 100;

		public string timestamp;

		public string message;
	}
}
