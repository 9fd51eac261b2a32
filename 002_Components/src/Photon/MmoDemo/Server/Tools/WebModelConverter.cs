/*
 * Unwraps JSON envelopes whose data holds attributes and returns the attributes as one object or
 * as a list. Missing parts give defaults instead of null.
 */
using System;
using System.Collections.Generic;
using Hope.Common.Protocol;
using Newtonsoft.Json;


namespace Photon.MmoDemo.Server.Tools
{
	public static class WebModelConverter
	{
		public static T ConvertToSingle<T>(string str) where T : new()
		{
			SingleJsonData<T> singleJsonData = JsonConvert.DeserializeObject<SingleJsonData<T>>(str);
			if (singleJsonData == null)
			{
				// A null envelope or missing data gives a freshly constructed T, never null.
				return Activator.CreateInstance<T>();
			}
			if (singleJsonData.data == null)
			{
				return Activator.CreateInstance<T>();
			}
			return singleJsonData.data.attributes;
		}

		public static List<T> ConvertToList<T>(string str)
		{
			ListJsonData<T> listJsonData = JsonConvert.DeserializeObject<ListJsonData<T>>(str);
			List<T> list = new List<T>();
			// A missing envelope or data list gives an empty list.
			if (listJsonData == null || listJsonData.data == null)
			{
				return list;
			}
			foreach (JsonItem<T> jsonItem in listJsonData.data)
			{
				list.Add(jsonItem.attributes);
			}
			return list;
		}
	}
}
