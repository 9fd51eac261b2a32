/*
 * Serializable SDK name and version fields, each with a fixed default string.
 */
using System;

namespace Sentry
{
	[Serializable]
	public class SdkVersion
	{
		public string name = "sentry.unity.lite";

		public string version = "0.0.5";
	}
}
