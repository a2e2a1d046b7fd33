/*
 * Save list entry that records whether its save is a CloudSaveGame. A null save counts as local.
 */
using Beldavik.Saving;

namespace Beldavik.UI
{
	public class UISyncSaveGameEntry : UISaveGameEntry
	{
		public bool IsCloudSave
		{
			get;
			private set;
		}

		public override void SetSaveGame(ISaveGame saveGame)
		{
			base.SetSaveGame(saveGame);
			if (saveGame != null)
			{
				IsCloudSave = saveGame is CloudSaveGame;
			}
			else
			{
				IsCloudSave = false;
			}
		}
	}
}
