/*
 * Manages a fixed folder under the system temp path for spool files. The folder is created on
 * access if it does not exist, CreateTempFile builds a path inside it without creating the file,
 * and PurgeFiles deletes the files at its top level.
 */
using System.IO;

namespace PrintSpooling.Printing
{
	public static class PrintTemporaryRepository
	{
		public static DirectoryInfo RepositoryDirectory
		{
			get
			{
				if (!repositoryDirectory.Exists)
				{
					repositoryDirectory.Create();
				}

				return repositoryDirectory;
			}
		}

		public static FileInfo CreateTempFile(string fileName)
		{
			return new FileInfo(Path.Combine(RepositoryDirectory.FullName, fileName));
		}

		public static void PurgeFiles()
		{
			FileInfo[] files = RepositoryDirectory.GetFiles();
			for (int i = 0; i < files.Length; i++)
			{
				files[i].Delete();
			}
		}

		static readonly DirectoryInfo repositoryDirectory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), DirectoryName));

		const string DirectoryName = "B4E95C7E-A90C-4D04-BA40-D58DBE4DD633";
	}
}
