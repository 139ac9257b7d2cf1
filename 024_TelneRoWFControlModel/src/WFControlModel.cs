using DnDotNet.ReflectionHelper;
using System;

namespace DnDotNet.WFControlModel
{
    /// <summary>
    /// interface visitor in visitor pattern for reducing wf controls
    /// </summary>
    public interface ICMReduceVisitor
    {
        /// <summary>
        /// Reduction visits controls, complex properties and unlinked string lists only; simple
        /// properties have no reduce method here.
        /// </summary>
        void VisitWFControl(WFControl wfControl);
        void VisitWFComplexProperties(WFComplexProperty wfComplexProperty);
        void VisitUnlinkedStringsList(WFPropertyList wpl);
    }   
    /// <summary>
    /// interface visitor in visitor pattern for WFControlModel elements
    /// </summary>
    public interface ICMVisitor
    {   
        void VisitWFControl(WFControl wfc);        
        void VisitWFSimpleProperty(WFSimpleProperty wfs);        
        void VisitWFComplexProperty(WFComplexProperty wfc);
		void VisitWFBinaryProperty(WFBinaryProperty wfb);
        void VisitUnlinkedStringsList(WFPropertyList wpl);
        /// <summary>
        /// Called once after parsing so that a visitor can finish work across elements.
        /// </summary>
        void PostParseStep();
    }
    /// <summary>
    /// interface for objects that can be visited by the WFControlModel elements
    /// </summary>
    public interface ICtlResource
    {
        /// <summary>
        /// accepts a visitor (in visitor pattern)
        /// </summary>
        /// <param name="visitor">visitor object</param>
        void Accept(ICMVisitor visitor);
    }
    /// <summary>
    /// interface of WF control properties
    /// </summary>
    public interface IWFProperty : DotNetCoreSupport.Common.IDotNetWFProperty
    {        
        string ID { get; }
        string ResName { get; }
        string Type { get; }
        object Obj { get; }
        /// <summary>
        /// Base is shared by reference between copies, not cloned.
        /// </summary>
        IWFProperty Base { get; set; }
        /// <summary>
        /// A combination of ResolvingFlags; the simple property constructors start it at Resolved.
        /// </summary>
        ResolvingFlags ResolveState { get; set; }
        bool changedFlag { get; set; }
        bool IsInfragisticsSharedProps { get; set; }
        /// <summary>
        /// accepts a visitor (in visitor pattern)
        /// </summary>
        /// <param name="visitor">visitor object</param>
        void Accept(ICMVisitor visitor);
        void Reduce(ICMReduceVisitor visitor);
        void SetData(object obj);
        string GetText();
    }
    /// <summary>
    /// Flags represented in the modifiable properties
    /// </summary>
    [Flags()]
    [Serializable()]
    public enum ModifiableFlags
    {
        //Almost every situation?
        Modifiable = 0,

        //Mark to show the route of Create___ method
        CodeInitialized = (1 << 0),

        //Private declared Control -- Assumtions~~~?!
        PrivateDeclaration = (1 << 1),

        //Inner control -- Control object property of another UserControl?!!
        InnerControl = (1 << 2),

        //Implicitly Defined Control marked as WITHEVENTS value
        LocalDeclaration = (1 << 3),

        //Differentoat between property and control
        PropertyDeclaration = (1 << 4),

        // Control or properties which are inherited
        Inherited = (1 << 5),

        // For Wpf a property of control such as a Style of the control is unevaluated
        Unevaluated = (1 << 6),

        // For Wpf a property of control is a BaseClass Handling
        BaseClassHandling = (1 << 7),
    }
}
