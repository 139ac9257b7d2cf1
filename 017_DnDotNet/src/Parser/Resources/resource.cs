/*
 * Declares the contract a parsed resource fulfils and a visitor over the concrete resource kinds.
 * IResource covers the steps from Parse through Reduce, target generation and reporting. Accept
 * passes the resource to an IVisitor, whose eight Visit methods cover the concrete kinds.
 */
namespace DnDotNet.Parser.Resources {
    using System.Windows.Forms;
    using System.Diagnostics.Eventing.Reader;
    using System.Runtime;
    using DnDotNet.ReflectionHelper;
    using ResourceReaderWriter;
	using Mono.Cecil;
	using Pass.AddIn.Core;
	using Pass.AddIn.Framework;
    using DnDotNet.Checks.WPFChecks;
    using System.Windows.Markup.Localizer;
    using System.Resources;
    public interface IResource {
        long Parse();
        void UpdateResourceData(IResource satellite);
        bool IsValidResource();
        bool ResourceContainsStrings();
        long ListContent();
        long ToFromPassolo();
        long Reduce();
        long GenerateTarget(string sourcefile, string targetfile);
        bool GenerateReport(DnDotNet.ReportStreamWriter stream);
        void Accept(IVisitor visitor);
        bool IsModified();
        string GetResourceId();
    }

    /// <summary>
    /// Adding a resource kind means adding a method here, which every IVisitor implementation must
    /// then provide.
    /// </summary>
    public interface IVisitor {
        void VisitAssemblyResource(AssemblyResource ar);
        void VisitBamlResourceContainer(BamlResourceContainer brc);
        void VisitXamlResourceContainer(XamlResourceContainer xrc);

        void VisitBinaryResource(BinaryResource br);
        void VisitDelphiResource(DelphiResource dr);

        void VisitWFFormResource(WFFormResource wr);
        void VisitWFStringTableResource(WFStringTableResource str);
        void VisitWFFailedFormResource(WFFailedFormResource ffr);
    }
}
