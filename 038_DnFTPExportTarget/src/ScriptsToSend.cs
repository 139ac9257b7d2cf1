/*
 * Collects generated FTP startup script files per user, mails each user's files over MAPI or SMTP
 * as the options choose, then copies files into the project folder. AddScript groups paths and
 * bundle names per FTPUser through UserScriptArrays, and UserScriptArray fills the subject and
 * body templates for its user. Send picks the transport and turns a null sender or any exception
 * into a failure flag. It passes that flag to WriteToProjectFolder, which then copies the files of
 * every user whose mode is not None. Throughout, a boolean selects the update texts (true) or the
 * export texts (false).
 */
using System.Net;

namespace DnFTPExportTarget
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Text;

    using Pass.AddIn.Core;

    using static AddInComponent;
    using Win32Mapi;

    /// <summary>
    /// Collects all FTP scripts to send.
    /// </summary>
    internal class ScriptsToSend
    {
        #region Data
        /// <summary>
        /// FTP Startup scripts list or arrays
        /// </summary>
        private UserScriptArrays _Scripts = new UserScriptArrays();
        #endregion

        #region Operations
        /// <summary>
        /// Adds script
        /// </summary>
        /// <param name="path">path script</param>
        /// <param name="user">this script user</param>
        public void AddScript(string path, FTPUser user, string bundlename)
      {
            // Repeated calls for the same user add to that user's entry; a path or bundle name
            // already present is not added again.
            this._Scripts.AddScript(path, user, bundlename);
      } // AddScript
        /// <summary>
        /// Sends scripts
        /// </summary>
        /// <param name="project">script project</param>
        /// <param name="options">ftp script options</param>
        public void Send(CPAIProject project, FTPOptions options, bool updateORexport)
        {
            // With nothing collected, Send returns before logging, so no mail is sent and nothing
            // is copied.
            if (this._Scripts.Count == 0)
            {
                return;
            }
         AppTools.WriteLog(Properties.Resources.strWritingScript, ATLogType.InformationUserOnly);
            // True means failure. It is set when a sender method returns true or when any
            // exception escapes it, and it is passed to WriteToProjectFolder as bCopyAll.
            bool failed = false;

         try
         {
            if (options.EMailMode == EMailMode.MAPI)
            {
                failed = this.SendMapi(options, updateORexport);
            }
            else if (options.EMailMode == EMailMode.SMTP)
            {
               failed = this.SendSMTP(options, updateORexport);
            }
         }
         catch (System.Exception ex)
         {
            AppTools.WriteLog(ex.Message, ATLogType.Failure);
            failed = true;
         }

         this.WriteToProjectFolder(project, failed);
      } // Send
        /// <summary>
        /// Sends Mapi
        /// </summary>
        /// <param name="options">EMail options</param>
        /// <returns>success</returns>
        private bool SendMapi(FTPOptions options, bool updateORexport)
        {
            if (this._Scripts.Count == 0)
            {
                return false;
            }

            Mapi outlookMapi = null;

            // Only null counts as a missing sender here; the returned true is read by Send as a
            // failure.
            if (options.EMailFrom == null)
            {
                AppTools.WriteLog(Properties.Resources.strEmptyFTPOptionsSender, ATLogType.Failure);
                return true;
            }

            // Only users whose mode, captured when their entry was created, is SendEMail are
            // mailed; the others are left for WriteToProjectFolder.
            foreach (UserScriptArray scripts in this._Scripts)
            {
                if (scripts.StartupScriptMode == StartupScriptMode.SendEMail)
                {
                    // One MAPI session is opened for the first mailed user, reused for the rest,
                    // and logged off after the loop.
                    if (outlookMapi == null)
                    {
                        outlookMapi = new Mapi();
                        outlookMapi.Logon(IntPtr.Zero);
                    }
                    outlookMapi.SetSender(options.EMailFrom, null);
                    outlookMapi.AddRecip(scripts.User.EMail, null, false);
                    outlookMapi.ShowDialog = options.MAPIDialog;

                    string subject = scripts.GetSubject(options, updateORexport);
                    string body = scripts.GetBody(options, updateORexport);                        

                    // Update mails carry no attachments; export mails attach every collected path
                    // of the user.
                    if (updateORexport == false)
                    {
                        foreach (string path in scripts.Paths)
                        {
                            outlookMapi.Attach(path);
                        }
                    }

                    // Export mails are always sent, and update mails only when SendEmailOnUpdate
                    // is set; the success log and the file deletion below run either way.
                    if ((updateORexport == false) || (options.SendEmailOnUpdate == true))
                    {
                        outlookMapi.Send(subject, body);
                    }

                    AppTools.WriteLog(string.Format(Properties.Resources.strSendScript, scripts.User.EMail), ATLogType.Success);
                    
                    // The files are removed once the user is handled, whether or not a mail went
                    // out, so a later copy of these paths by WriteToProjectFolder throws and is
                    // logged there.
                    foreach (string path in scripts.Paths)
                    {
                        File.Delete(path);
                    }
                }
            }

            if (outlookMapi != null)
            {
                outlookMapi.Logoff();
            }

            return false;
        } // SendMapi
        private bool SendSMTP(FTPOptions options, bool updateORexport)
        {
            if (this._Scripts.Count == 0)
            {
                return false;
            }

            // The port is taken straight from the options, where GetData stores 0 for a blank box.
            string host = options.SMTPHost;
            int port = options.SMTPPort;
            string from = options.EMailFrom;
            if (from == null)
            {
                AppTools.WriteLog(Properties.Resources.strEmptyFTPOptionsSender, ATLogType.Failure);
                return true;
            }
            System.Net.Mail.SmtpClient client = null;

            foreach (UserScriptArray scripts in this._Scripts)
            {
                if (scripts.StartupScriptMode == StartupScriptMode.SendEMail)
                {
                    // The client is built from the options once, for the first mailed user, and
                    // disposed after the loop.
                    if (client == null)
                    {
                        client = new System.Net.Mail.SmtpClient(host, port);
                        client.EnableSsl = options.EnableSsl;
                        System.Net.NetworkCredential nc = new NetworkCredential(options.SMTPLogin, options.SMTPPassword);
                        client.Credentials = nc;
                    }

                    // The using disposes the message, and with it the attachments opened from the
                    // paths, before those files are deleted below.
                    using (System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(@from, scripts.User.EMail))
                    {
                        message.Subject = scripts.GetSubject(options, updateORexport);
                        message.Body = scripts.GetBody(options, updateORexport);

                        if (updateORexport == false)
                        {
                            foreach (string path in scripts.Paths)
                            {
                                message.Attachments.Add(new System.Net.Mail.Attachment(path));
                            }
                        }

                        if ((updateORexport == false) || (options.SendEmailOnUpdate == true))
                        {
                            client.Send(message);
                        }
                    }

                    AppTools.WriteLog(string.Format(Properties.Resources.strSendScript, scripts.User.EMail), ATLogType.Success);

                    foreach (string path in scripts.Paths)
                    {
                        File.Delete(path);
                    }
                }
            }

            if (client != null)
            {
                client.Dispose();
            }

            return false;
        } // SendSMTP
        /// <summary>
        /// Writes startup script to project folder
        /// </summary>
        /// <param name="project">current project of ftp scripp</param>
        /// <param name="bCopyAll">copy all</param>
        private void WriteToProjectFolder(CPAIProject project, bool bCopyAll)
      {
            // The destination folder is read from the project as a string property.
            string path = project.GetProperty((ProjectProperties)(-1)) as string;

         foreach (UserScriptArray array in this._Scripts)
         {
            // Users with mode None are never copied, even when bCopyAll is set.
            if (array.User.StartupScriptMode == StartupScriptMode.None)
            {
               continue;
            }

            // Without a failure, only users set to WriteToProjectFolder are copied; after a
            // failure, the files of every non-None user are copied, e-mail users included.
            if (bCopyAll || (array.User.StartupScriptMode == StartupScriptMode.WriteToProjectFolder))
            {
               foreach (string oriPath in array.Paths)
               {
                  string fileName = Path.GetFileName(oriPath);
                  string destPath = Path.Combine(path, fileName);

                  try
                  {
                     // Overwrites any file of the same name, then removes the source, so the
                     // script ends up only in the project folder.
                     File.Copy(oriPath, destPath, true);
                     File.Delete(oriPath);

                     AppTools.WriteLog(string.Format(Properties.Resources.strCreateScript, destPath), ATLogType.Success);
                  }
                  catch (System.Exception ex)
                  {
                     // A file that fails is logged with the folder path, and the loop moves on to
                     // the next file.
                     AppTools.WriteLog(string.Format(Properties.Resources.strCannotCreateScript, path), ATLogType.Failure);
                     AppTools.WriteLog(ex.Message, ATLogType.Success);
                  }
               }
            }
         }
		} // WriteToProjectFolder
        #endregion
    } // ScriptsToSend class

    /// <summary>
    /// Holds one user's script paths and bundle names and formats that user's mail texts.
    /// </summary>
    internal class UserScriptArray
    {
        public List<string> Paths = new List<string>();
        public List<string> BundleNames = new List<string>();

        public FTPUser User
        {
            get;
            private set;
        }
        /// <summary>
        /// Copied from the user in the constructor, so later changes to the user's mode do not
        /// affect it, unlike the User.StartupScriptMode checks in WriteToProjectFolder.
        /// </summary>
        public StartupScriptMode StartupScriptMode
        {
            get;
            private set;
        }

        public UserScriptArray(FTPUser user)
        {
            this.User = user;
            this.StartupScriptMode = user.StartupScriptMode;
        }

       /// <summary>
       /// Replaces every "&lt;UserName&gt;" with the user's name and every "&lt;BundleNames&gt;"
       /// with the bundle names, each followed by a line break. Example: bundles A and B turn
       /// "Files: &lt;BundleNames&gt;" into "Files: A", a line break, "B" and another line break.
       /// </summary>
       public string FormatText(string text, FTPOptions options)
       {
          text = text.Replace("<UserName>", this.User.Name);
          StringBuilder builder = new StringBuilder();
          foreach (string bundlename in this.BundleNames)
          {
             builder.AppendLine(bundlename);
          }

          text = text.Replace("<BundleNames>", builder.ToString());
          return text;
       }

       /// <summary>
       /// True selects the update subject and false the export subject; GetBody chooses between the
       /// bodies the same way.
       /// </summary>
       public string GetSubject(FTPOptions options, bool updateORexport)
        {
            if (updateORexport == true)
            {
                return this.FormatText(options.EMailSubjectUpdate, options);
            }
            else
            {
                return this.FormatText(options.EMailSubjectExport, options);
            }
        }

        public string GetBody(FTPOptions options, bool updateORexport)
        {
            if (updateORexport == true)
            {
                return this.FormatText(options.EMailBodyUpdate, options);
            }
            else
            {
                return this.FormatText(options.EMailBodyExport, options);
            }
        }
    }

    /// <summary>
    /// List of user script arrays
    /// </summary>
    internal class UserScriptArrays : List<UserScriptArray>
    {
        /// <summary>
        /// Finds the entry by comparing User with ==, keeping the last match. Without a match a new
        /// entry is appended, so when users are added only through this method each user has a
        /// single entry.
        /// </summary>
        public void AddScript(string path, FTPUser user, string bundlename)
        {
            UserScriptArray array = null;
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].User == user)
                {
                    array = this[i];
                }
            }
            if (array == null)
            {
                array = new UserScriptArray(user);
                this.Add(array);
            }
            if (!array.Paths.Contains(path))
            {
                array.Paths.Add(path);
            }
            if (!array.BundleNames.Contains(bundlename))
            {
                array.BundleNames.Add(bundlename);
            }
        }
    }
}
