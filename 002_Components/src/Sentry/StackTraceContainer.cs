/*
 * A serializable wrapper that stores the given stack frame list by reference.
 */
using System;
using System.Collections.Generic;

namespace Sentry
{
	[Serializable]
	public class StackTraceContainer
	{
		public StackTraceContainer(List<StackTraceSpec> frames)
		{
			this.frames = frames;
		}

		public List<StackTraceSpec> frames;
	}
}
