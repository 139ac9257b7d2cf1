using System;
using System.Collections.Generic;
using DraviRia.Ast;
using DotNetCoreSupport.Common;
using DnDotNet.Checks.WFChecks;

namespace DnDotNet.Editor.WFEditor
{
    /// <summary>
    /// Replays the decompiled InitializeComponent on the designer's root component, with the
    /// resources taken from the strings (as the form check does); failing calls are collected in
    /// Errors instead of stopping the load.
    /// </summary>
    internal class DesignerCodeExecutionVisitor : CheckCodeExecutionVisitor
    {
        private readonly IDotNetDesignerLoaderHost _host;
        private readonly bool _baseClassHandling;

        public List<string> Errors { get; } = new List<string>();

        internal DesignerCodeExecutionVisitor(IDotNetComponent root, IDotNetDesignerLoaderHost host, QuarovioEditorControler editorControler, bool baseClassHandling)
            : base(root, editorControler)
        {
            _host = host;
            _baseClassHandling = baseClassHandling;
        }

        protected override void Visit(MethodCallExpression expression)
        {
            try
            {
                base.Visit(expression);
            }
            catch (Exception ex)
            {
                if (!_baseClassHandling)
                {
                    Errors.Add(ex.Message);
                }
            }
        }
    }
}
