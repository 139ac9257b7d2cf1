/*
 * Builds each target file's post-processing settings from a string property stored on that file,
 * and writes them back. The file's source type picks the branch: CHM files get a CHMTargetOptions
 * and HTML files get an HTMLTargetOptions. If the file has no stored string, CHM options are
 * copied from the source's TargetDefaults and flagged to follow the source, while HTML options are
 * only flagged to use the source encoding. TargetOptionsList reads one entry per CPAIFileOptions
 * in array order, and ToFileOptions writes them back by the same index, so both calls need the
 * same array in the same order.
 */
using System;
using System.Collections.Generic;
using Pass.AddIn.Core;

namespace BriteTia
{
    /// <summary>
    /// Post processing options of a target file
    /// </summary>
    public class TargetOptions
    {
        /// <summary>
        /// Options for CHM source files
        /// </summary>
        public CHMTargetOptions CHMOptions { get; set; }

        /// <summary>
        /// Options for HTML source files
        /// </summary>
        public HTMLTargetOptions HTMLOptions { get; set; }

        /// <summary>
        /// Creates a new TargetOptions object
        /// </summary>
        /// <param name="sourceoptions">HTML parser addin's <c>SourceOptions</c></param>
        /// <param name="fileoptions">file to post process</param>
        public TargetOptions(SourceOptions sourceoptions, CPAICustomFile fileoptions)
        {
            // At most one of CHMOptions and HTMLOptions is set; for any other source type both
            // stay null, and ToFileOptions then leaves that file untouched.
            if (sourceoptions._SourceFileType == SourceOptions.SourceFileType.CHM)
            {
                // A null or empty result means the file has no settings of its own.
                string opts = fileoptions.GetProperty("CHMOptions", PropSelectionType.PROPERTY_TARGET) as string;
                CHMOptions = new CHMTargetOptions();
                if (String.IsNullOrEmpty(opts))
                {
                    // Copy clones the source defaults member by member, so later edits to this
                    // file's options do not change the source project's TargetDefaults.
                    CHMOptions = sourceoptions.CHMOptions.TargetDefaults.Copy();
                    CHMOptions.UseSourceOptions = true;
                }
                else
                {
                    // ReadStorageString first resets to defaults, so keys missing from opts keep
                    // their default values. UseSourceOptions is set afterwards because that reset
                    // sets it to true.
                    CHMOptions.ReadStorageString(opts);
                    CHMOptions.UseSourceOptions = false;
                }
            }
            else if (sourceoptions._SourceFileType == SourceOptions.SourceFileType.HTML)
            {
                string opts = fileoptions.GetProperty("HTMLOptions", PropSelectionType.PROPERTY_TARGET) as string;
                HTMLOptions = new HTMLTargetOptions();
                if (String.IsNullOrEmpty(opts))
                {
                    // No encoding is read in this case, so htmlEncoding keeps its initial value.
                    HTMLOptions.UseSourceEncoding = true;
                }
                else
                {
                    // ReadStorage resets nothing; only lines with the key "Encoding" change
                    // htmlEncoding, and the last such line wins.
                    HTMLOptions.ReadStorage(opts);
                    HTMLOptions.UseSourceEncoding = false;
                }
            }
        }

        /// <summary>
        /// Creates a new TargetOptions object
        /// </summary>
        /// <param name="sourceoptions">HTML parser addin's <c>SourceOptions</c></param>
        /// <param name="fileoptions">file to post process</param>
        public TargetOptions(SourceOptions sourceoptions, CPAIFileOptions fileoptions)
        {
            // Same logic as the CPAICustomFile constructor, but the property is read from a
            // CPAIFileOptions without a selection type.
            if (sourceoptions._SourceFileType == SourceOptions.SourceFileType.CHM)
            {
                string opts = fileoptions.GetProperty("CHMOptions") as string;
                CHMOptions = new CHMTargetOptions();
                if (String.IsNullOrEmpty(opts))
                {
                    CHMOptions = sourceoptions.CHMOptions.TargetDefaults.Copy();
                    CHMOptions.UseSourceOptions = true;
                }
                else
                {
                    // The flag is cleared after reading, because the reset inside
                    // ReadStorageString sets it to true.
                    CHMOptions.ReadStorageString(opts);
                    CHMOptions.UseSourceOptions = false;
                }
            }
            else if (sourceoptions._SourceFileType == SourceOptions.SourceFileType.HTML)
            {
                string opts = fileoptions.GetProperty("HTMLOptions") as string;
                HTMLOptions = new HTMLTargetOptions();
                if (String.IsNullOrEmpty(opts))
                {
                    HTMLOptions.UseSourceEncoding = true;
                }
                else
                {
                    HTMLOptions.ReadStorage(opts);
                    HTMLOptions.UseSourceEncoding = false;
                }
            }
        }
    } // TargetOptions

    /// <summary>
    /// List of target file options
    /// </summary>
    public class TargetOptionsList : List<TargetOptions>
    {
        /// <summary>
        /// Loads all TargetOptions from a collection of CPAIFileOptions objects
        /// </summary>
        /// <param name="fileOptions">Collection of CPAIFileOptions objects</param>
        public static TargetOptionsList FromFileOptions(CPAIFileOptions[] fileOptions)
        {
            TargetOptionsList settings = new TargetOptionsList();
            foreach (CPAIFileOptions options in fileOptions)
            {
                // SourceOptions is built from each file's own source file options, so the CHM or
                // HTML branch is chosen separately for every file.
                TargetOptions s = new TargetOptions(new SourceOptions(options.GetSourceFileOptions()), options);
                settings.Add(s);
            }
            return settings;
        }

        /// <summary>
        /// Saves all TargetOptions to a collection of CPAIFileOptions objects
        /// </summary>
        /// <param name="fileOptions">Collection of CPAIFileOptions objects</param>
        public void ToFileOptions(CPAIFileOptions[] fileOptions)
        {
            // Entries are matched to files only by index, so on a length mismatch nothing is
            // written.
            if (Count != fileOptions.Length) return;

            for (int i = 0; i < fileOptions.Length; i++)
            {
                if (this[i].CHMOptions != null)
                {
                    // The property is removed instead of storing the defaults, so a later load
                    // takes the empty-string branch and follows the source settings again.
                    if (this[i].CHMOptions.UseSourceOptions)
                        fileOptions[i].GetCustomProperties().RemoveProperty("CHMOptions");
                    else
                    {
                        string str = this[i].CHMOptions.GetStorageString();
                        fileOptions[i].SetProperty("CHMOptions", str);
                    }
                }
                else if (this[i].HTMLOptions != null)
                {
                    if (this[i].HTMLOptions.UseSourceEncoding)
                        fileOptions[i].GetCustomProperties().RemoveProperty("HTMLOptions");
                    else
                    {
                        string str = this[i].HTMLOptions.GetStorageString();
                        // The stored value has the form "Encoding=<value>\n", which ReadStorage
                        // parses back.
                        fileOptions[i].SetProperty("HTMLOptions", str);
                    }
                }
            }
        }
    } // TargetOptionsList
}
