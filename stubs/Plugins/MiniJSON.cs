/*
 * Stand-in for MiniJSON (Json.Deserialize), which TitleModel and InAppBillingManager call. It hands
 * on to the framework's JavaScriptSerializer and gives objects as Dictionary<string, object> and
 * arrays as List<object>; text that is not JSON gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			try
			{
				return Lists(new JavaScriptSerializer().DeserializeObject(json));
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		static object Lists(object o)
		{
			var d = o as Dictionary<string, object>;
			if (d != null)
			{
				foreach (var k in d.Keys.ToList()) d[k] = Lists(d[k]);
				return d;
			}
			var a = o as object[];
			return a != null ? a.Select(Lists).ToList() : o;
		}
	}
}
