/*
 * Stores system messages as one JSON file per message in the messages folder, with each file named
 * after the message's GUID, through the file helpers of the shared IO base class. Each method that
 * changes a message file first awaits a critical section keyed on that message's id and holds it
 * until it returns, so its read and write happen inside it. The two listing methods read without
 * one. The injected clock stamps when a message was last shown.
 */
using MvvmCross.Plugin.File;
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
	[Service(typeof(ISystemMessageRepo))]
	public class SystemMessageRepo : AbstractIoRepoBase, ISystemMessageRepo
	{
		private readonly IClock clock;

		public SystemMessageRepo(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, IJSONFileValidator jsonFileValidator, ILogService logService, IClock clock)
			: base(fileStorage, fileStorageAsync, jsonFileValidator, logService)
        {
			if(clock == null)
            {
				throw new ArgumentNullException(nameof(clock));
            }

			this.clock = clock;
        }

		private static string GetFilePath(Guid messageId)
			=> StorageFolders.GetMessageFile(messageId);

		/// <summary>
		/// Returns an empty list when the messages folder does not exist yet. Files whose name
		/// without extension is not a GUID are dropped, so a stray "notes.txt" is skipped while
		/// "&lt;guid&gt;.json" yields that GUID.
		/// </summary>
		public List<Guid> GetMessageIds()
        {
			var result = new List<Guid>();
			var folder = StorageFolders.GetMessagesPath();

			if(!this.FileStorage.FolderExists(folder))
            {
				return result;
            }

			IEnumerable<string>? paths = this.FileStorage.GetFilesIn(folder);

			result.AddRange(paths
				.Select(path => GetIdFromFileName(path))
				.Where(id => id != null)
				.Select(id => id!.Value));

			return result;
		}

	    public async Task DeleteAsync(Guid messageId)
        {
	        using var messageLock = await CriticalSection.CreateAsync(messageId);
	        
	        var file = GetFilePath(messageId);
	        await this.DeleteFileAsync(file);
        }

		/// <summary>
		/// Creates or overwrites the message's file with the object as given, so unlike
		/// UpdateExistingMessageAsync it also writes LastShown and UserWantsToIgnore from the
		/// caller.
		/// </summary>
		public async Task SaveAsync(SystemMessage message)
        {
			if (message == null)
            {
				throw new ArgumentNullException(nameof(message));
            }

			var filePath = SystemMessageRepo.GetFilePath(message.MessageId);
			using(var _ = await CriticalSection.CreateAsync(message.MessageId))
            {
				await WriteJsonAsync(message, filePath, true);
            }
        }

		public async Task<List<SystemMessage>> GetAllMessagesAsync()
		{
			var ret = new List<SystemMessage>();
			var folder = StorageFolders.GetMessagesPath();

			if (!this.FileStorage.FolderExists(folder))
			{
				return ret;
			}

            IEnumerable<string>? paths = this.FileStorage.GetFilesIn(folder);
			// A file that is not named after a GUID, or that reads back as null, is skipped
			// instead of failing the whole listing.
			foreach(var path in paths)
            {
				var message = await this.ReadFileAsync(path);
				if(message == null)
                {
					continue;
                }

				ret.Add(message);
            }

			return ret;
		}

		/// <summary>
		/// The path is reduced to its GUID and rebuilt through GetFilePath, so the file actually
		/// read is the canonical one for that id. A name that is not a GUID yields null without
		/// touching the disk.
		/// </summary>
		protected async Task<SystemMessage?> ReadFileAsync(string path)
        {
			var id = SystemMessageRepo.GetIdFromFileName(path);
			if (id == null)
            {
				return null;
            }

			var filename = GetFilePath(id.Value);

			return await ReadJsonAsync<SystemMessage>(filename);
		}

		private static Guid? GetIdFromFileName(string path)
        {
			var filename = Path.GetFileNameWithoutExtension(path);
			var ret = Guid.TryParse(filename, out var id);
			if(!ret)
            {
				return null;
            }

			return id;
        }

		/// <summary>
		/// When the message file cannot be read this returns without writing, so a missing message
		/// is never recreated just to record that it was shown.
		/// </summary>
		public async Task SetMessageShownAsync(Guid messageId)
        {
			using var _ = await CriticalSection.CreateAsync(messageId);

			var filePath = SystemMessageRepo.GetFilePath(messageId);

			var message = await ReadFileAsync(filePath);

			if(message == null)
            {
				return;
            }

			message.LastShown = this.clock.Now();

			await WriteJsonAsync(message, filePath, true);
		}

		/// <summary>
		/// Like SetMessageShownAsync, this does nothing for a message whose file reads back as
		/// null.
		/// </summary>
		public async Task SetMessageIgnoredAsync(Guid messageId)
		{
			using var _ = await CriticalSection.CreateAsync(messageId);

			var filePath = SystemMessageRepo.GetFilePath(messageId);

			var message = await ReadFileAsync(filePath);

			if (message == null)
			{
				return;
			}

			message.UserWantsToIgnore = true;

			await WriteJsonAsync(message, filePath, true);
		}

		/// <summary>
		/// Merges a fresh copy into the stored message. Only content, title, display window and the
		/// ignorable flag are copied, so the stored LastShown and ignore choice survive. A message
		/// with no readable stored file is skipped, not created.
		/// </summary>
		public async Task UpdateExistingMessageAsync(SystemMessage updatedMessage)
        {
			if (updatedMessage == null)
			{
				throw new ArgumentNullException(nameof(updatedMessage));
			}

			using var _ = await CriticalSection.CreateAsync(updatedMessage.MessageId);

			var filePath = SystemMessageRepo.GetFilePath(updatedMessage.MessageId);

			var existingMessage = await this.ReadFileAsync(filePath);

			if(existingMessage == null)
            {
				return;
            }

			// We don't need to update the message as it's the same
			if(updatedMessage.Content == existingMessage.Content && updatedMessage.Title == existingMessage.Title
				&& updatedMessage.ShowFrom == existingMessage.ShowFrom && updatedMessage.ShowTo == existingMessage.ShowTo
				&& updatedMessage.IsIgnorable == existingMessage.IsIgnorable)
            {
				// Returning here skips the write entirely when none of the five compared fields
				// differ.
				return;
            }

			existingMessage.Content = updatedMessage.Content;
			existingMessage.Title = updatedMessage.Title;
			existingMessage.ShowFrom = updatedMessage.ShowFrom;
			existingMessage.ShowTo = updatedMessage.ShowTo;
			existingMessage.IsIgnorable = updatedMessage.IsIgnorable;

			// a message that can't be ignored must not stay ignored
			if(!updatedMessage.IsIgnorable)
            {
				existingMessage.UserWantsToIgnore = false;
            }

			await WriteJsonAsync(existingMessage, filePath, true);
        }
    }
}
