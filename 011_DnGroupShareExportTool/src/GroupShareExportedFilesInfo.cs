/*
 * Carries the single source language and the list of target languages of an export. TrgLang starts
 * empty, so entries can be added without a null check.
 */
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using Garletor.Community.GroupShareKit;
using Garletor.Community.GroupShareKit.Models;
using Garletor.Community.GroupShareKit.Http;
using Garletor.Community.GroupShareKit.Models.Response;
using DnGroupShareExportTool.UI;

namespace DnGroupShareExportTool
{
    public class GroupShareExportedFilesInfo
    {
        public String SrcLang;
        public List<String> TrgLang = new List<String>();
    }
}
