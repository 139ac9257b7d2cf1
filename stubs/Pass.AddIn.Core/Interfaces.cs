// Stand-in for the host application's add-in API (Pass.AddIn.Core): the interfaces the host calls on add-in components.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pass.AddIn.Core
{
    public interface IPAINetAddInBase
    {
        int LoadAddIn();
        int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin);
        int Setup();
        int Exit();
        int GetErrorText(long err, ref string text);
        int AbortFunction(int cookie);
        int ExportSettings(string filepath, enmExpSettingsReasons reason);
        int ImportSettings(string filepath, enmExpSettingsReasons reason);
    }

    public interface IPAINetParser
    {
        int GetCustomParserData(ref CPAICustomParserData parserData);
        int EditCustomFileOptions(CPAIFileOptions[] fileOptions, int select);
        int EditCustomRscOptions(CPAIResource[] resources);
        int GetTargetPathRule(int index, ref string name, ref string desc, ref string path);
        int QueryTargetPath(string par, string projectpath, string srcpath, int langid, ref string result);
    }

    public interface IPAINetCustomControls
    {
        int Destroy();
        int MapDialogRect(ref Rectangle rect, bool DLUToPixels);
        int GetCtrlRect(int inx, ref Rectangle rect, enmCtrlRectQueryType type);
        int GetEditFlags(int inx, ref enmCtrlEditFlags flags);
        int UpdateCtrl(int inx, UpdateCtrlFlags flags);
        int GetInfoData(ref CPAICCInfo info);
        int OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel);
        int UpdateVisibility();
        int OnSelChange(CPAITokenSelection tokensel, ref bool redraw);
        int IsRightToLeft(int inx, ref bool isRightToLeft);
        int OnTextInput(CPAITokenSelection toksel, string text);
        int OnFilterToken(int inx, ref bool display);
    }

    public interface IPAINetCustomEditor
    {
        int Destroy();
        int GetInfoData(ref CPAICEInfo info);
        int OnSelChange(CPAITokenSelection tokensel, ref bool redraw);
        int OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel);
        int Paint(int hdc);
        int OnSize(Size size);
        int UpdateCtrl(int inx, UpdateCtrlFlags flags);
        int OnTextInput(CPAITokenSelection toksel, string text);
        int OnFilterToken(int inx, ref bool display);
    }

    public interface IPAINetCustomGUI
    {
        IPAINetCustomControls CreateCustomControls(CPAIResourceEditor editor, CPAIResource resource, ref Form form);
        IPAINetCustomEditor CreateCustomEditor(CPAIResourceEditor editor, CPAIResource resource);
    }

    public interface IPAINetCustomProperties
    {
        int GetPropertyDefinitions(object[] names, CPAIPropertyDefinitions propdefs);
    }

    public interface IPAINetCustomResource
    {
        long GetCommonTag(int index, ref string name, ref string tagstrLeft, ref string tagstrRight, int reason, int flags);
        long RscCheckType(object restype, CPAIResData resdata);
        long RscScan(object restype, CPAIResource resource, CPAIResData resdata, int action);
    }

    public interface IPAINetEvents
    {
        uint OnProjectEvent(PassoloEvent ev, CPAIProject project);
        uint OnTokenEvent(PassoloEvent ev, CPAIProject project, CPAIToken token);
    }

    public interface IPAINetExportImport
    {
        int GetExpImpData(CExpImpData eximpdata);
        int Import(string filename, CPAIImport import);
    }

    public interface IPAINetExportWriter
    {
        int Write(string filename, CPAIStringList stringlist, CPAIExportOptions expoptions);
        int Open(string filename);
        int Close(string filename);
        int Destroy();
    }

    /// <summary>The host's extended export writer: an abstract class deriving from MarshalByRefObject.</summary>
    public abstract class IExportWriterEx : MarshalByRefObject
    {
        public abstract int Write(string filename, CPAIStringList stringlist, CPAIExportOptions expoptions);
        public abstract int Open(string filename);
        public abstract int Close(string filename);
        public abstract int Destroy();
    }

    public interface IPAINetExtProject
    {
        uint Connect(CPAIProject project);
        uint GetInfo(CPAIExtProject data);
        uint OpenFiles(string fileId, bool checkout, string targetFolder, int cookie);
        uint Close();
        uint StoreFiles(string fileid, bool checkout, string folder, int cookie);
        uint CheckInFile(string fileid);
    }

    public interface IPAINetExternalTools
    {
        IPAINetExtProject ToolOpenExtProject(string openId);
    }

    public interface IPAINetGlossaryTranslator
    {
        int Initialize();
        int Destroy();
        int GetIndexState(DateTime timestamp, CPAIGlossary glossary, CPAIProject project);
        int CreateGlossaryIndex(CPAIGlossary glossary, CPAIProject project);
        int CreateProjectIndex(string csvpath, CPAIProject project);
        int TranslateFromGlossary(CPAIGlossary glossary, CPAIProject project, string srcstr, int minmatch, CPAITranslations trans);
        int TranslateFromProject(CPAIProject project, string srcstr, int minmatch, CPAITranslations trans);
        int StoreTranslation(CPAIGlossary glossary, CPAIProject project, string srcstr, string trnstr, int lang1, int lang2, int cat);
    }

    public interface IPAINetGlossaryTranslations
    {
        IPAINetGlossaryTranslator GetGlossaryTranslator();
    }

    public interface IPAINetResourceDisplays
    {
        uint GetResourceDisplays(CPAIResource resource, ref List<CPAIResourceDisplay> displays);
        IPAINetStandardResourceInfo GetStandardResourceInfo(CPAIResource resoure, int displayId);
    }

    public interface IPAINetStandardResourceInfo
    {
        int GetData(ref string filepath, ref bool bTemporary);
        int GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len);
        int Destroy();
    }

    public interface IPAINetSegmentation
    {
        IPAINetSegmenter GetSegmenter(int landid);
    }

    public interface IPAINetSegmenter
    {
        uint MakeSegments(CPAIToken token, enmParsingTypes action, CPAITokenSegments segments);
        uint Destroy();
    }

    public interface IPAINetSpellCheck
    {
        uint SetLanguage(int langid, uint codepage);
        uint SetCustomDictionaries(string[] paths);
        uint CheckSpelling(string word, uint flags, CPAISpellCheckResult result);
        uint CheckWithDialog(string text, CPAISpellCheckResult result);
        uint Destroy();
    }

    public interface IPAINetSpelling
    {
        uint GetSpellCheckData(int langid, CPAISpellCheckData spellcheckdata);
    }

    public interface IPAINetTagging
    {
        string TagString(string str, enmTagReasons reason, enmTagMode tagmode, int flags);
        string UntagString(string tagstr, enmTagReasons reason, enmTagMode tagmode, int flags);
    }

    public interface IPAINetTokenCheck
    {
        uint BeginCheckTokens(CPAIResource resource, CPAITokenCheck checker);
        uint CheckToken(CPAIToken token, CPAIResource resource, CPAITokenCheck checker);
        uint EndCheckTokens(CPAIResource resource, CPAITokenCheck checker);
        uint GetCustomCheckOption(int check, ref string text);
    }

    public interface IPAINetTools
    {
        uint GetToolInfo(int nIndex, ref CPAIToolInfo toolInfo);
        uint ExecuteTool(int nIndex, CPAIApplicationTools apptools);
        uint ToolOptimizeLayout(int nIndex, CPAIResource resource, CPAIOptimizeLayout options);
        uint GetTaggingData(int tagFormat, ref CPAITagging data);
        uint ToolHandleExport(string format, CPAIProject project, List<CPAIExportTargetFile> files);
        int ToolSynchronizeBundle(CPAIProject project, List<CPAIExportTargetFile> files, bool bSilent);
    }

    public interface IPAINetTranslations
    {
        uint Translate(string str, int minmatch, int maxcount, CPAITranslations trans);
        uint GetTerminology(string str, CPAITranslations trans, long cookie, int minMatch, int maxDepth);
        uint GetSyncTerminology(string str, CPAITranslations trans);
        uint GetConcordances(string str, int minmatch, int maxcount, CPAITranslations trans);
        uint StoreTranslation(string srcstr, string trnstr, int lang1, int lang2, int cat, CPAIToken crtToken);
        uint GetTranslateData(CPAITranslateData transData);
        uint LookupTerminology(string str, int lang1, int lang2);
        uint StoreTerminology(string srcstr, string trnstr, int lang1, int lang2);
    }
}
