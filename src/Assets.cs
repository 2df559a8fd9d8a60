using System.IO;
using System.Reflection;
using R2API.SoundAPI;
using UnityEngine;

namespace SVoidBarnacle
{
	internal class Assets
	{
		public static AssetBundle MainAssetBundle;

		/// <summary>
		/// Registers the embedded sound bank with SoundAPI so its sound events can be played.
		/// </summary>
		public static void PopulateAssets()
		{
			using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SVoidBarnacle.SVB.bnk"))
			{
				byte[] array = new byte[manifestResourceStream.Length];
				manifestResourceStream.Read(array, 0, array.Length);
				SoundBanks.Add(array);
			}
		}
	}
}
