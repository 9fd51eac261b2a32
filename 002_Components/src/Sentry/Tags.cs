/*
 * A serializable tag set carrying a single device identifier string.
 */
using System;

namespace Sentry
{
	[Serializable]
	public class Tags
	{
		public string deviceUniqueIdentifier;
	}
}
