/*
 * Collects the full paths of files in a folder and all its subfolders. BuildFolderList must run
 * before BuildFileList, because BuildFileList only reads folders already in FolderList. Both lists
 * are public, only grow, and are never cleared, so calling a build method twice adds duplicates.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace aPlayer2
{
    public class FileUtil
    {
        private string BasePath = string.Empty;

        public List<string> FileList = new List<string>();
        public List<DirectoryInfo> FolderList = new List<DirectoryInfo>();

        public FileUtil(string srcPath)
        {
            this.BasePath = srcPath;
        }

        private void AddFiles(DirectoryInfo srcPath)
        {
            // The srcPath argument is ignored; files come only from folders already in
            // FolderList. An unreadable folder is skipped, and the later folders are still read.
            foreach (DirectoryInfo folder in this.FolderList)
            {
                try
                {
                    foreach (FileInfo file in folder.GetFiles())
                    {
                        this.FileList.Add(file.FullName);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// Depth-first: each folder is added before its subfolders, so FolderList order is base,
        /// child, grandchild, next child. If listing a folder's subfolders fails, that folder stays
        /// in the list but its subtree is skipped, and the parent goes on to the siblings.
        /// </summary>
        private void AddFolders(DirectoryInfo srcPath)
        {
            try
            {
                this.FolderList.Add(srcPath);
                foreach (DirectoryInfo folder in srcPath.GetDirectories())
                {
                    this.AddFolders(folder);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        public void BuildFileList()
        {
            // A missing path, or a path to a file, leaves the lists unchanged.
            if (this.IsDir())
            {
                this.AddFiles(new DirectoryInfo(this.BasePath));
            }
        }

        public void BuildFolderList()
        {
            if (this.IsDir())
            {
                this.AddFolders(new DirectoryInfo(this.BasePath));
            }
        }

        public bool IsDir()
        {
            return Directory.Exists(this.BasePath);
        }

        public bool IsFile()
        {
            return File.Exists(this.BasePath);
        }
    }
}
