/*
 * Serializable extra context holding the Unity version and screen orientation strings.
 */
using System;

namespace Sentry
{
	[Serializable]
	public class Extra
	{
		public string unityVersion;

		public string screenOrientation;
	}
}
