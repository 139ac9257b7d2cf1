/*
 * Builds the zip package uploaded for a project. It creates <temp>/<projectName>/SourceFiles, and
 * a ReferenceFiles folder when reference files exist. Added files are moved there and reference
 * files copied, then the whole project folder is zipped and the archive bytes returned. Call
 * addFile and, optionally, setTempFolder before createZipPackage. Errors are logged and produce
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;

namespace DnGroupShareExportTool
{
    public class GroupShareProjectPacker
    {
        private List<string> fileList = new List<string>();
        /// <summary>
        /// Must be non-null before createZipPackage, since createFolderStructure counts it.
        /// </summary>
        private List<string> ReferenceFiles;
        private string projectName;
        private string FilesPath;
        private string ReferencesPath;
        private string TempFolder;

        public GroupShareProjectPacker(string projectName, List<string> reference_files)
        {
            this.projectName = projectName;
            ReferenceFiles = reference_files;
        }

        public void addFile(string path)
        {
            fileList.Add(path);
        }

        public void setTempFolder(string path)
        {
            TempFolder = path;
        }

        public byte[] createZipPackage()
        {

            try
            {
                // create folder structure
                createFolderStructure();

                // move file list to project folder
                foreach (string filePath in fileList)
                {
                    // Files are moved, not copied, so they no longer exist at their original paths
                    // afterwards; a name clash throws and the package result is null.
                    File.Move(filePath, FilesPath + @"\" + getFileName(filePath));
                }

                // copy reference files to reference folder
                foreach (string filePath in ReferenceFiles)
                {
                    File.Copy(filePath, getUniqueFileName(ReferencesPath, getFileName(filePath)));
                }

                // generate zip package                
                DirectoryInfo directoryInfo = Directory.GetParent(FilesPath);
                // The archive sits beside the project folder as <projectName>.zip. Any old one is
                // deleted first because CreateFromDirectory throws when the target file exists.
                string zipFolderPath = directoryInfo.FullName + ".zip";

                File.Delete(zipFolderPath);
                ZipFile.CreateFromDirectory(directoryInfo.FullName, zipFolderPath);

                return File.ReadAllBytes(zipFolderPath);
            }
            catch (Exception ex)
            {
                AddInComponent.AppTools.WriteLog(GroupShareExportToolResources.CreateZipPackageError + "\n" + ex.ToString(), Pass.AddIn.Core.ATLogType.atltError);
            }
            return null;
        }

        public static void extractPackage(string packagePath, string destinationDir)
        {
            ZipFile.ExtractToDirectory(packagePath, destinationDir);
        }
        
        private string getFileName(string filePath)
        {
            // Both backslash and slash count as separators, so mixed paths still yield the last
            // segment.
            string[] filePathSplitted = filePath.Split('\\', '/');
            return filePathSplitted.Last();
        }

        /// <summary>
        /// Appends a counter until the name is free, e.g. when "a.txt" exists the result is
        /// "a-1.txt", then "a-2.txt".
        /// </summary>
        private string getUniqueFileName(string folder, string file_name)
        {
            string filePath = folder + @"\" + file_name;
            int counter = 0;

            while (File.Exists(filePath))
            {
                counter++;
                filePath = folder + @"\" + Path.GetFileNameWithoutExtension(file_name);
                filePath = filePath + "-" + counter;
                filePath += Path.GetExtension(file_name);
            }

            return filePath;
        }

        /// <summary>
        /// Uses the add-in temp project folder when none was set. Files left from an earlier run
        /// are deleted so they do not end up in the package, but subfolders are kept.
        /// </summary>
        private string make_folder(string name)
        {
            if(TempFolder == null)
            {
                TempFolder = AddInComponent.AppTools.GetTempProjectFolder();
            }
            DirectoryInfo it = Directory.CreateDirectory(TempFolder + "\\" + projectName + "\\" + name);
            foreach (string path in Directory.GetFiles(it.FullName))
            {
                File.Delete(path);
            }
            return it.FullName;
        }

        private void createFolderStructure()
        {
            FilesPath = make_folder("SourceFiles");

            int counter = ReferenceFiles.Count();
            if (counter > 0)
            {
                ReferencesPath = make_folder("ReferenceFiles");
            }
        }
    }
}
