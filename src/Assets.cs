/*
 * Copies the embedded sound bank resource into a byte array and registers it with R2API's
 * SoundBanks.Add, disposing the stream afterward.
 */
using System.IO;
using System.Reflection;
using R2API.SoundAPI;
using UnityEngine;

namespace SVoidBarnacle
{
	internal class Assets
	{
		public static AssetBundle MainAssetBundle;

		public static void PopulateAssets()
		{
			using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SVoidBarnacle.SVB.bnk"))
			{
				byte[] bank = new byte[manifestResourceStream.Length];
				manifestResourceStream.Read(bank, 0, bank.Length);
				SoundBanks.Add(bank);
			}
		}
	}
}
