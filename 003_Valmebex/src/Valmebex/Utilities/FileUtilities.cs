using System;
using System.IO;
using System.Windows.Forms;	//for Application.DoEvents()

namespace Valmebex.Utilities
{
	/// <summary>
	/// Summary description for FileUtilities.
	/// </summary>
	public class FileUtilities
	{
		/// <summary>
		/// recursive function to find one or more files, using a function to test if the file
		/// is a match or not
		/// </summary>
		/// <param name="OnRecurseFileHandler">The function which will determine whether to look for more files or stop.</param>
		/// <param name="objDirectoryInfo">Contains information about the starting folder.</param>
		/// <param name="objData">A user defined object.</param>
		/// <returns></returns>
		public static FileInfo RecurseFolder(RecurseFileHandler OnRecurseFileHandler, DirectoryInfo objDirectoryInfo, object objData) 
		{
			// The "*.*" filter contains '*', which is what allows subfolders to be searched.
			return RecurseFolder(OnRecurseFileHandler, new string[] {Path.Combine(objDirectoryInfo.FullName, "*.*")}, objData, true);
		}

		/// <summary>
		/// recursive function to find one or more files, using a function to test if the file
		/// is a match or not
		/// </summary>
		/// <param name="OnRecurseFileHandler">The function which will determine whether to look for more files or stop.</param>
		/// <param name="arSearchPatterns">The starting top level directories and file filters.</param>
		/// <param name="objData">A user defined object.</param>
		/// <returns></returns>
		public static FileInfo RecurseFolder(RecurseFileHandler OnRecurseFileHandler, string [] arSearchPatterns, object objData) 
		{
			return RecurseFolder(OnRecurseFileHandler, arSearchPatterns, objData, true);
		}

		/// <summary>
		/// recursive function to find one or more files, using a function to test if the file
		/// is a match or not
		/// </summary>
		/// <param name="OnRecurseFileHandler">The function which will determine whether to look for more files or stop.</param>
		/// <param name="objDirectoryInfo">Contains information about the starting folder.</param>
		/// <param name="objData">A user defined object.</param>
		/// <param name="bRecurseSubdirectories"></param>
		/// <returns></returns>
		public static FileInfo RecurseFolder(RecurseFileHandler OnRecurseFileHandler, DirectoryInfo objDirectoryInfo, object objData, 
			bool bRecurseSubdirectories) 
		{
			return RecurseFolder(OnRecurseFileHandler, new string[] {Path.Combine(objDirectoryInfo.FullName, "*.*")}, objData, bRecurseSubdirectories);
		}

		/// <summary>
		/// recursive function to find one or more files, using a function to test if the file
		/// is a match or not
		/// </summary>
		/// <param name="OnRecurseFileHandler">The function which will determine whether to look for more files or stop.</param>
		/// <param name="arSearchPatterns">The starting top level directories and file filters.</param>
		/// <param name="objData">A user defined object.</param>
		/// <param name="bRecurseSubdirectories"></param>
		/// <returns></returns>
		public static FileInfo RecurseFolder(RecurseFileHandler OnRecurseFileHandler, string[] arSearchPatterns, object objData, 
			bool bRecurseSubdirectories) 
		{
			FileInfo objFile = null;

			// Pumps UI messages during the search, so UI event handlers can run in the middle of
			// it.
			Application.DoEvents();

			if (arSearchPatterns == null)
				arSearchPatterns = new String[] {""};

			for (int i=0; i < arSearchPatterns.Length; i++)
			{
				// The first non-null result from the handler skips all remaining patterns.
				if (objFile == null)
				{
					string strDirectory = "";
					string strName = "";
					
					SplitDirectoryAndName(arSearchPatterns[i], ref strDirectory, ref strName);
					
					DirectoryInfo objDirectoryInfo = new DirectoryInfo(strDirectory);
					// An empty filter lists every file in the folder.
					FileInfo[] arFiles = (strName.Length > 0 ? objDirectoryInfo.GetFiles(strName) : objDirectoryInfo.GetFiles());
						
					foreach(FileInfo objPossibleMatch in arFiles) 
					{
						// The handler decides what counts as a match; returning non-null ends the
						// whole search.
						objFile = OnRecurseFileHandler(objPossibleMatch, objData);
						Application.DoEvents();
						if (objFile != null)
						{
							break;
						}
					}
		
					// Subfolders are searched only when the filter contains '*'. They are searched
					// through the DirectoryInfo overload, so below the top level every file is
					// offered ("*.*"), not only those matching the original filter.
					if (bRecurseSubdirectories && (objFile == null) && (strName.IndexOf('*') >= 0))
					{
						DirectoryInfo[] arDirectories = objDirectoryInfo.GetDirectories();
						foreach(DirectoryInfo objPossibleMatch in arDirectories) 
						{
							objFile = RecurseFolder(OnRecurseFileHandler, objPossibleMatch, objData, bRecurseSubdirectories);
							if (objFile != null)
							{
								break;
							}
						}
					}
				}
				else
				{
					break;
				}
			}

			return objFile;
		}

		/// <summary>
		/// Takes a MScorlib 0.2 type search pattern and returns the directory and the filter names
		/// </summary>
		/// <param name="strFullPath">The search pattern.</param>
		/// <param name="strDirectory">The returned directory.</param>
		/// <param name="strName">The returned filter.</param>
		public static void SplitDirectoryAndName(string strFullPath, ref string strDirectory, ref string strName) 
		{
			// A wildcard pattern must contain a backslash; it is split at the last one. For
			// example, C:\Data\*.txt gives C:\Data and *.txt.
			if (strFullPath.LastIndexOfAny(new char[] {'*', '?'}) >= 0)
			{
				strDirectory = strFullPath.Substring(0, strFullPath.LastIndexOf('\\'));
				strName = strFullPath.Substring(strFullPath.LastIndexOf('\\') + 1);
			}
			else
			{
				// Without wildcards, FileInfo splits the path; the file does not need to exist.
				FileInfo objFile = new FileInfo(strFullPath);
				strDirectory = objFile.DirectoryName;
				strName = objFile.Name;
			}
		}
		
		/// <summary>
		/// recursive function to copy a directory tree  
		/// </summary>
		/// <param name="strOldPath"></param>
		/// <param name="strNewPath"></param>
		public static void DirectoryCopy(string strOldPath, string strNewPath)
		{
			string strName = strOldPath;
			// The trailing backslash is trimmed so that the name call returns the last folder
			// name. For example, C:\src\Data\ is copied into strNewPath\Data.
			if(strName.EndsWith(@"\"))
				strName = strName.Substring(0, strName.Length-1);
			strName = Path.GetFileName(strName);

			string strFullNewDir = Path.Combine(strNewPath, strName);
			// Does nothing if the folder already exists.
			Directory.CreateDirectory(strFullNewDir);

			foreach(string strFile in Directory.GetFiles(strOldPath))
			{
				string strNewFile = Path.Combine(strFullNewDir, Path.GetFileName(strFile));
				// No overwrite: an existing target file throws IOException and stops the copy
				// partway through.
				File.Copy(strFile, strNewFile);
			}
	
			// Sub-Directories
			foreach (string strDirectory in Directory.GetDirectories(strOldPath)) 
			{
				string strSubdir = strDirectory;
				if(strSubdir.EndsWith(@"\"))
					strSubdir = strSubdir.Substring(0, strSubdir.Length-1);
				strSubdir = Path.GetFileName(strSubdir);

				string strFullSubDir = Path.Combine(strOldPath, strSubdir);
				// The new folder is passed as the parent, so the subtree keeps its shape under it.
				DirectoryCopy(strFullSubDir, strFullNewDir);
			}
		}
	}
}
