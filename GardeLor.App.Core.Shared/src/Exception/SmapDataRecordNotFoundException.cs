/*
 * Exception for a data record file that cannot be found. Its message is built from the path and,
 * when a list is given, from the files found in the containing folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GardeLor.App.Core.Shared.Exception
{
	public class SmapDataRecordNotFoundException : BaseJalrefenException
	{
		public SmapDataRecordNotFoundException(string filePath, System.Exception innerException = null)
			: base(GenerateMessage(filePath), innerException)
		{
		}

		public SmapDataRecordNotFoundException(string filePath, IList<string> files, System.Exception innerException = null)
			: base(GenerateMessage(filePath, files), innerException)
		{
		}

		/// <summary>
		/// Used when the containing folder itself is missing, so there are no files to list.
		/// </summary>
		private static string GenerateMessage(string filePath)
		{
			return new StringBuilder()
				.AppendLine($"DataRecord file not found on path: {filePath}.")
				.AppendLine("Containing folder doesn't exist.")
				.ToString();
		}

		private static string GenerateMessage(string filePath, IList<string> files)
		{
			var stringBuilder = new StringBuilder($"DataRecord file not found on path: {filePath}.");

			// An empty list produces a one-line note instead of a listing; otherwise each found
			// file goes on its own line.
			if (!files.Any())
			{
				return stringBuilder.AppendLine("Containing folder is empty.").ToString();
			}

			stringBuilder.AppendLine("But found following files in containing folder:");

			foreach (var file in files)
			{
				stringBuilder.AppendLine(file);
			}

			return stringBuilder.ToString();
		}
	}
}
