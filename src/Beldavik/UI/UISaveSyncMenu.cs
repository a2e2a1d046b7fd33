/*
 * Menu state that lists local and cloud save games side by side and copies them between the device
 * and the Google Play cloud store. On entry it builds both lists, first fetching the cloud list if
 * none is cached. Clicking an entry selects it and enables only the buttons that apply to it. Each
 * upload, download or delete runs as a coroutine that waits on dialogs, then clears and recreates
 * every entry so the lists match the managers again. A Disconnected handler, active only between
 * OnEnter and OnExit, empties the lists and drops the cloud cache.
 */
using System.Collections;
using Beldavik.Saving;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Beldavik.UI
{
	public class UISaveSyncMenu : MenuState
	{
		[Header("Parameters")]
		[SerializeField] private UIDialogBox m_dialogBox;
		[SerializeField] private UILoadingDialogBox m_loadingDialogBox;
		[SerializeField] private Button m_uploadButton;
		[SerializeField] private Button m_uploadAllButton;
		[SerializeField] private Button m_downloadButton;
		[SerializeField] private Button m_downloadAllButton;
		[SerializeField] private Button m_deleteButton;
		[SerializeField] private GameObject m_saveEntryTemplate;
		[SerializeField] private Transform m_localSaveEntryRoot;
		[SerializeField] private Transform m_cloudSaveEntryRoot;

		[Header("Transitions")]
		[SerializeField] private UnityEvent m_onGoBack;

		/// <summary>
		/// Null when nothing is selected. The entry's ID is an index into whichever manager it came
		/// from.
		/// </summary>
		private UISyncSaveGameEntry m_selectedEntry;

		private SaveGameManager m_saveGameManager;
		private ICloudSaveGameManager m_cloudSaveGameManager;
		/// <summary>
		/// The connection is read each time this is used, so button states reflect the connection
		/// at that moment.
		/// </summary>
		bool IsConnected => GooglePlayService.IsConnected;

		public void UploadSave()
		{
			// Only a non-empty local entry can be uploaded.
			if (m_selectedEntry != null && !m_selectedEntry.IsEmpty && !m_selectedEntry.IsCloudSave)
			{
				StartCoroutine(UploadSaveAsync());
			}
		}

		public void DownloadSave()
		{
			// Only a non-empty cloud entry can be downloaded.
			if (m_selectedEntry != null && !m_selectedEntry.IsEmpty && m_selectedEntry.IsCloudSave)
			{
				StartCoroutine(DownloadSaveAsync());
			}
		}

		public void UploadAllSaves()
		{
			StartCoroutine(UploadAllSavesAsync());
		}

		public void DownloadAllSaves()
		{
			StartCoroutine(DownloadAllSavesAsync());
		}

		public void DeleteCloudSave()
		{
			// A local entry passes this check too, and DeleteCloudSaveAsync then deletes the local
			// save instead.
			if (m_selectedEntry != null && !m_selectedEntry.IsEmpty)
			{
				StartCoroutine(DeleteCloudSaveAsync());
			}
		}

		public void GoBack()
		{
			m_onGoBack.Invoke();
		}

		public override void OnEnter()
		{
			base.OnEnter();

			// Paired with the unsubscribe in OnExit, so the handler only fires while this menu is
			// active.
			GooglePlayService.Disconnected += HandleCloudServiceDisconnected;

			// The old entry is deselected first, so OnDeselected reaches it before ClearEntries
			// destroys it.
			DeselectCurrentEntry();
			ClearEntries();
			if (m_cloudSaveGameManager.IsLoaded && !GooglePlayService.IsConnected)
			{
				//We were connected before and we have cached saves but we are no longer connected to a cloud service
				//So the cached saves are stale
				m_cloudSaveGameManager.Unload();
			}

			// A cached cloud list is built at once. Otherwise the loader coroutine builds the
			// entries after its fetch.
			if (m_cloudSaveGameManager.IsLoaded)
			{
				CreateEntries();
			}
			else
			{
				StartCoroutine(LoadCloudSaveGameManagerAsync());
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			GooglePlayService.Disconnected -= HandleCloudServiceDisconnected;
		}

		private void Start()
		{
			m_saveGameManager = SaveSystem.SaveGameManager;
			m_cloudSaveGameManager = GooglePlayService.CloudSave.SaveGameManager;

			// The template is kept hidden. CreateEntries turns it on only while it clones it.
			m_saveEntryTemplate.SetActive(false);
		}

		private void HandleCloudServiceDisconnected()
		{
			DeselectCurrentEntry();
			ClearEntries();
			// Unloading drops the cached list, so the next OnEnter fetches it again instead of
			// showing stale entries.
			m_cloudSaveGameManager.Unload();
			m_dialogBox.Open("You have been disconnected from the cloud save service!", UIDialogBox.ButtonLayout.OK);
		}

		private void CreateEntries()
		{
			// Activating the template before Instantiate makes every clone start active. The
			// template is hidden again afterward.
			m_saveEntryTemplate.SetActive(true);

			//Local saves
			for (int i = 0; i < m_saveGameManager.SaveGameCount; ++i)
			{
				ISaveGame saveGame = m_saveGameManager.GetSaveGame(i);
				UISyncSaveGameEntry entry = CreateEntry(saveGame, m_localSaveEntryRoot);
				// The ID is the index in the local manager, and DeleteCloudSaveAsync passes it
				// back to DeleteSaveGame.
				entry.ID = i;
			}

			//Cloud saves
			for (int i = 0; i < m_cloudSaveGameManager.SaveGameCount; ++i)
			{
				ISaveGame saveGame = m_cloudSaveGameManager.GetSaveGame(i);
				// The save system's own cloud slot is left out of the list. Because of that, a
				// cloud entry's ID is its index in the full cloud list, not its position on
				// screen.
				if (saveGame.UniqueID == SaveSystem.CloudStorage.SaveID)
				{
					continue;
				}

				UISyncSaveGameEntry entry = CreateEntry(saveGame, m_cloudSaveEntryRoot);
				entry.ID = i;
			}

			m_saveEntryTemplate.SetActive(false);

			m_selectedEntry = null;
			m_uploadButton.interactable = false;
			m_downloadButton.interactable = false;
			m_deleteButton.interactable = false;
			// Upload-all needs a connection and at least one local save. Download-all needs a
			// connection and at least one cloud save.
			m_uploadAllButton.interactable = IsConnected && m_saveGameManager.SaveGameCount > 0;
			m_downloadAllButton.interactable = IsConnected && m_cloudSaveGameManager.SaveGameCount > 0;
		}

		private UISyncSaveGameEntry CreateEntry(ISaveGame saveGame, Transform saveEntryRoot)
		{
			GameObject entryObj = Instantiate(m_saveEntryTemplate);
			// Passing false keeps the template's local layout under the new parent.
			entryObj.transform.SetParent(saveEntryRoot, false);
			UISyncSaveGameEntry entry = entryObj.GetComponent<UISyncSaveGameEntry>();
			entry.SetSaveGame(saveGame);
			entry.Clicked += HandleSaveGameEntrySelected;

			return entry;
		}

		private void HandleSaveGameEntrySelected(UISaveGameEntry entry)
		{
			// Deselecting first means clicking another entry, or an empty one, never leaves two
			// entries highlighted.
			DeselectCurrentEntry();

			UISyncSaveGameEntry syncEntry = entry as UISyncSaveGameEntry;

			if (entry != null && !entry.IsEmpty)
			{
				m_selectedEntry = syncEntry;

				m_selectedEntry.OnSelected();
				m_uploadButton.interactable = IsConnected && !syncEntry.IsCloudSave;
				m_downloadButton.interactable = IsConnected && syncEntry.IsCloudSave;
				// A local entry gets delete enabled even while offline, but not upload or
				// download. A cloud entry needs a connection before it can be deleted.
				m_deleteButton.interactable = (IsConnected && syncEntry.IsCloudSave) || !syncEntry.IsCloudSave;
				m_uploadAllButton.interactable = IsConnected && m_saveGameManager.SaveGameCount > 0;
				m_downloadAllButton.interactable = IsConnected && m_cloudSaveGameManager.SaveGameCount > 0;
			}
			else
			{
				m_uploadButton.interactable = false;
				m_downloadButton.interactable = false;
				m_deleteButton.interactable = false;
				m_uploadAllButton.interactable = IsConnected && m_saveGameManager.SaveGameCount > 0;
				m_downloadAllButton.interactable = IsConnected && m_cloudSaveGameManager.SaveGameCount > 0;
			}
		}

		private void ClearEntries()
		{
			while (m_localSaveEntryRoot.childCount > 0)
			{
				// DestroyImmediate removes the child at once, so childCount falls on each pass. A
				// deferred Destroy would leave the count unchanged, and the loop would never end.
				DestroyImmediate(m_localSaveEntryRoot.GetChild(0).gameObject);
			}

			while (m_cloudSaveEntryRoot.childCount > 0)
			{
				DestroyImmediate(m_cloudSaveEntryRoot.GetChild(0).gameObject);
			}

			m_selectedEntry = null;
			m_uploadButton.interactable = false;
			m_downloadButton.interactable = false;
			m_deleteButton.interactable = false;
			m_uploadAllButton.interactable = false;
			m_downloadAllButton.interactable = false;
		}

		private void DeselectCurrentEntry()
		{
			if (m_selectedEntry != null)
			{
				m_selectedEntry.OnDeselected();
				m_selectedEntry = null;
				m_uploadButton.interactable = false;
				m_downloadButton.interactable = false;
				m_deleteButton.interactable = false;
				m_uploadAllButton.interactable = IsConnected && m_saveGameManager.SaveGameCount > 0;
				m_downloadAllButton.interactable = IsConnected && m_cloudSaveGameManager.SaveGameCount > 0;
			}
		}

		private IEnumerator UploadSaveAsync()
		{
			SaveGame localSaveGame = m_selectedEntry.SaveGame as SaveGame;
			// The cloud record is looked up by the local save's UniqueID, so one game maps to one
			// cloud record.
			CloudSaveGame cloudSave = m_cloudSaveGameManager.GetSaveGame(localSaveGame.UniqueID);

			//Check with the user if the save file is more recent than the save file in the cloud (if the cloud save is any).
			if (cloudSave == null)
			{
				// With no cloud copy yet, a new record takes the local UniqueID.
				cloudSave = new CloudSaveGame();
				cloudSave.UniqueID = localSaveGame.UniqueID;
			}
			else if (cloudSave.Timestamp > localSaveGame.Timestamp)
			{
				// Overwriting a newer cloud copy needs the user's consent. Declining ends the
				// coroutine before anything changes.
				AsyncTask<bool> dlgTask = m_dialogBox.Open("A newer version of this save file exists in the cloud. Are you sure you want to overwrite it?", UIDialogBox.ButtonLayout.AcceptAndDecline);
				yield return dlgTask;

				if (!dlgTask.Value)
				{
					yield break;
				}
			}

			m_loadingDialogBox.Open("Uploading save game...");

			byte[] binaryData = null;
			byte[] screenshotData = null;
			if (!SaveSystemUtils.ReadSaveFileBytes(localSaveGame, out binaryData, out screenshotData))
			{
				// On a read failure the loading box is closed before the error dialog, and the
				// list is not rebuilt.
				m_loadingDialogBox.Close();
				yield return m_dialogBox.Open("Failed to read save game from the device!", UIDialogBox.ButtonLayout.OK);
				yield break;
			}

			cloudSave.Type = localSaveGame.Type;
			cloudSave.Title = localSaveGame.Title;
			// Copying the timestamp makes both copies equal, so a later upload or download of this
			// game asks for no confirmation.
			cloudSave.Timestamp = localSaveGame.Timestamp;
			cloudSave.Version = localSaveGame.Version;
			cloudSave.Screenshot = screenshotData;

			AsyncTask<bool> uploadTask = m_cloudSaveGameManager.AddSaveGame(cloudSave, binaryData);
			yield return uploadTask;

			// Sorting can move saves to other indices, and the entries store indices as IDs, so
			// the list is rebuilt below.
			m_cloudSaveGameManager.SortByDate();

			m_loadingDialogBox.Close();

			if (!uploadTask.Value)
			{
				yield return m_dialogBox.Open("Failed to upload save game to the cloud!", UIDialogBox.ButtonLayout.OK);
			}

			// The rebuild also runs after a failed upload.
			ClearEntries();
			CreateEntries();
		}

		private IEnumerator UploadAllSavesAsync()
		{
			// One flag gathers read and upload failures, so a single dialog reports them all after
			// the loop.
			bool anyErrors = false;

			m_loadingDialogBox.Open("Uploading save games...");
			for (int i = 0; i < m_saveGameManager.SaveGameCount; ++i)
			{
				SaveGame localSaveGame = m_saveGameManager.GetSaveGame(i);
				CloudSaveGame cloudSave = m_cloudSaveGameManager.GetSaveGame(localSaveGame.UniqueID);

				//We don't ask if we should overwrite in this method as it would be very annoying to go through if there are
				//a lot of save files to upload.
				if (cloudSave == null)
				{
					cloudSave = new CloudSaveGame();
					cloudSave.UniqueID = localSaveGame.UniqueID;
				}
				else if (cloudSave.Timestamp > localSaveGame.Timestamp)
				{
					// A cloud copy newer than the local one is skipped silently and is not counted
					// as an error.
					continue;
				}

				byte[] binaryData = null;
				byte[] screenshotData = null;
				if (!SaveSystemUtils.ReadSaveFileBytes(localSaveGame, out binaryData, out screenshotData))
				{
					anyErrors = true;
					continue;
				}

				cloudSave.Type = localSaveGame.Type;
				cloudSave.Title = localSaveGame.Title;
				cloudSave.Timestamp = localSaveGame.Timestamp;
				cloudSave.Version = localSaveGame.Version;
				cloudSave.Screenshot = screenshotData;

				AsyncTask<bool> uploadTask = m_cloudSaveGameManager.AddSaveGame(cloudSave, binaryData);
				yield return uploadTask;

				if (!uploadTask.Value)
				{
					anyErrors = true;
				}
			}

			// The list is sorted once after all uploads.
			m_cloudSaveGameManager.SortByDate();

			m_loadingDialogBox.Close();

			if (anyErrors)
			{
				yield return m_dialogBox.Open("Some of the save files could not be uploaded!", UIDialogBox.ButtonLayout.OK);
			}

			ClearEntries();
			CreateEntries();
		}

		private IEnumerator DownloadSaveAsync()
		{
			CloudSaveGame cloudSave = m_selectedEntry.SaveGame as CloudSaveGame;
			// The local counterpart is found by UniqueID. Null means the save is not on the device
			// yet.
			SaveGame localSaveGame = m_saveGameManager.GetSaveGame(cloudSave.UniqueID);

			//Check with the user if the save file is more recent than the save file on the device (if there is any).
			if (localSaveGame != null && localSaveGame.Timestamp > cloudSave.Timestamp)
			{
				AsyncTask<bool> dlgTask = m_dialogBox.Open("A newer version of this save file exists on the device. Are you sure you want to overwrite it?", UIDialogBox.ButtonLayout.AcceptAndDecline);
				yield return dlgTask;

				if (!dlgTask.Value)
				{
					yield break;
				}
			}

			m_loadingDialogBox.Open("Downloading save game...");
			AsyncTask<byte[]> downloadTask = m_cloudSaveGameManager.LoadSaveGame(cloudSave);
			yield return downloadTask;

			m_loadingDialogBox.Close();

			// A null download value marks a failed download.
			if (downloadTask.Value != null)
			{
				bool success = false;
				if (localSaveGame != null)
				{
					// An existing local save is overwritten in place.
					success = SaveSystemUtils.WriteSaveFileBytes(localSaveGame, downloadTask.Value, cloudSave.Screenshot);
				}
				else
				{
					// A new local file goes under the current profile. If there are no profiles
					// yet, one default profile is created first.
					if (SaveSystem.SaveGameManager.CharacterProfileCount == 0)
					{
						//No character profiles yet! Create one for the save game to use.
						SaveSystem.SaveGameManager.CreateDefaultCharacterProfile();
					}

					//Create a new local save file
					string filename = SaveSystemUtils.GetSavePath(m_saveGameManager.CurrentProfile, cloudSave.Type, cloudSave.UniqueID);
					success = SaveSystemUtils.WriteSaveFileBytes(filename, downloadTask.Value, cloudSave.Screenshot);
				}

				if (!success)
				{
					yield return m_dialogBox.Open("Failed to write save game to the device!", UIDialogBox.ButtonLayout.OK);
				}
			}
			else
			{
				yield return m_dialogBox.Open("Failed to download save game from the cloud!", UIDialogBox.ButtonLayout.OK);
			}

			// Rescanning lets a newly written file show up in the local manager before the list is
			// rebuilt. This also runs after a failure.
			m_saveGameManager.ScanForSaveGames();

			ClearEntries();
			CreateEntries();
		}

		private IEnumerator DownloadAllSavesAsync()
		{
			bool anyErrors = false;

			m_loadingDialogBox.Open("Downloading save games...");
			for (int i = 0; i < m_cloudSaveGameManager.SaveGameCount; ++i)
			{
				CloudSaveGame cloudSave = m_cloudSaveGameManager.GetSaveGame(i);
				SaveGame localSaveGame = m_saveGameManager.GetSaveGame(cloudSave.UniqueID);


				//We don't ask if we should overwrite in this method as it would be very annoying to go through if there are
				//a lot of save files to download. The save system's own cloud slot, hidden from the list, is left too.
				if ((localSaveGame != null && localSaveGame.Timestamp > cloudSave.Timestamp) || cloudSave.UniqueID == SaveSystem.CloudStorage.SaveID)
				{
					// Both kinds of skipped save are left out without counting as errors.
					continue;
				}

				AsyncTask<byte[]> downloadTask = m_cloudSaveGameManager.LoadSaveGame(cloudSave);
				yield return downloadTask;

				if (downloadTask.Value != null)
				{
					if (localSaveGame != null)
					{
						// Using |= keeps the flag set once any write has failed.
						anyErrors |= !SaveSystemUtils.WriteSaveFileBytes(localSaveGame, downloadTask.Value, cloudSave.Screenshot);
					}
					else
					{
						if (SaveSystem.SaveGameManager.CharacterProfileCount == 0)
						{
							//No character profiles yet! Create one for the save game to use.
							SaveSystem.SaveGameManager.CreateDefaultCharacterProfile();
						}

						//Create a new local save file
						string filename = SaveSystemUtils.GetSavePath(m_saveGameManager.CurrentProfile, cloudSave.Type, cloudSave.UniqueID);
						anyErrors |= !SaveSystemUtils.WriteSaveFileBytes(filename, downloadTask.Value, cloudSave.Screenshot);
					}
				}
				else
				{
					anyErrors = true;
				}
			}

			// The disk is rescanned once, after all writes.
			m_saveGameManager.ScanForSaveGames();

			m_loadingDialogBox.Close();

			if (anyErrors)
			{
				yield return m_dialogBox.Open("Some of save files could not be downloaded!", UIDialogBox.ButtonLayout.OK);
			}

			ClearEntries();
			CreateEntries();
		}

		IEnumerator DeleteCloudSaveAsync()
		{
			AsyncTask<bool> task = m_dialogBox.Open("Are you sure you want to delete the selected save game?", UIDialogBox.ButtonLayout.AcceptAndDecline);
			yield return task;

			// Declining leaves both stores untouched.
			if (!task.Value)
			{
				yield break;
			}

			if (m_selectedEntry.IsCloudSave)
			{
				m_loadingDialogBox.Open("Deleting cloud save...");
				// This is the cloud-manager index set in CreateEntries, which skips the hidden
				// slot without renumbering.
				AsyncTask<bool> deleteTask = m_cloudSaveGameManager.DeleteSaveGame(m_selectedEntry.ID);
				yield return deleteTask;
				m_loadingDialogBox.Close();

				if (!deleteTask.Value)
				{
					yield return m_dialogBox.Open("Failed to delete save game from the cloud!", UIDialogBox.ButtonLayout.OK);
				}
			}
			else
			{
				// A local delete shows no loading box, and its result is not checked.
				m_saveGameManager.DeleteSaveGame(m_selectedEntry.ID);
			}

			ClearEntries();
			CreateEntries();
		}

		IEnumerator LoadCloudSaveGameManagerAsync()
		{
			// Waits one frame before checking the connection and fetching.
			yield return null;

			if (IsConnected)
			{
				m_loadingDialogBox.Open("Fetching list of available cloud saves...");
				AsyncTask<bool> task = m_cloudSaveGameManager.Load();
				yield return task;
				m_loadingDialogBox.Close();

				// A null task counts as a failure.
				if (task == null || !task.Value)
				{
					yield return m_dialogBox.Open("Failed to get the available save games from the cloud!", UIDialogBox.ButtonLayout.OK);
				}
			}
			else
			{
				yield return m_dialogBox.Open("Save sync is not available! You are not connected to a Google account.", UIDialogBox.ButtonLayout.OK);
			}

			// This runs on every path, so local saves are listed even when the cloud list could
			// not be loaded.
			CreateEntries();
		}

		void Reset()
		{
			// Unity calls Reset when the component is added or reset in the editor. It gives the
			// inherited ID its default.
			ID = "UISaveSyncMenu";
		}
	}
}
