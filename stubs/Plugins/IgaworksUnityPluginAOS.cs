/*
 * Stand-in for the IGAWorks (Adbrix) Android plug-in that AD_IGAWorks and InAppBillingManager call.
 * It prints what it records.
 */
using UnityEngine;

namespace IgaworksUnityAOS
{
	public static class IgaworksUnityPluginAOS
	{
		public static void InitPlugin() { Debug.Log("IGAWorks: init plugin"); }

		public static class Common
		{
			public static void startApplication() { Debug.Log("IGAWorks: start application"); }
			public static void startSession() { Debug.Log("IGAWorks: start session"); }
			public static void endSession() { Debug.Log("IGAWorks: end session"); }
		}

		public static class Adbrix
		{
			public static void firstTimeExperience(string name) { Debug.Log("IGAWorks: first time experience " + name); }
			public static void retention(string name) { Debug.Log("IGAWorks: retention " + name); }
			public static void buy(string name) { Debug.Log("IGAWorks: buy " + name); }
		}
	}
}
