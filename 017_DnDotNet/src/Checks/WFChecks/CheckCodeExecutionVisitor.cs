/*
 * Runs the designer IL code of a WinForms form against a live component tree, as a check-specific
 * variant of the base code-execution visitor. Any attempt to create a ComponentResourceManager or
 * ResourceManager yields a QuarovioComponentResourceManager bound to the editor controller, so
 * resource lookups go through the editor's data. Binary operations stop evaluation, method calls
 * that hit an uninitialized component are logged as warnings and skipped, and pop statements
 * tolerate an empty stack.
 */
using System;
using System.Collections.Generic;
using DraviRia;
using DraviRia.Ast;
using DotNetCoreSupport.Common;
using DnDotNet.Editor.WFEditor;
using DnDotNet.ReflectionHelper;
using Pass.AddIn.Core;

namespace DnDotNet.Checks.WFChecks
{
    /// <summary>
    /// Execute the IlCode to gain all further informations.
    /// </summary>
    public class CheckCodeExecutionVisitor : CodeExecutionVisitor
    {
        protected QuarovioEditorControler EditorControler;
        protected string TypeComponentResourceManager;
        protected string TypeResourceManager;

        internal CheckCodeExecutionVisitor(IDotNetComponent form, QuarovioEditorControler editorControler)
            : base(form)
        {
            // The full type names are computed once here, so CreateObjectInstance can compare them
            // as strings against IDotNetType.GetFullName.
            TypeComponentResourceManager = typeof(System.ComponentModel.ComponentResourceManager).FullName;
            TypeResourceManager = typeof(System.Resources.ResourceManager).FullName;
            EditorControler = editorControler;
        }

        #region Initialize

        protected override IDotNetBasicObject CreateObjectInstance(IDotNetType type, object[] args, bool isControl)
        {
            string typeName = type.GetFullName();
            // Both resource manager types map to the same replacement object; every other type
            // falls through to the base factory.
            if (TypeComponentResourceManager.Equals(typeName) || TypeResourceManager.Equals(typeName))
            {
                return new QuarovioComponentResourceManager(EditorControler, null);
            }
            return base.CreateObjectInstance(type, args, isControl);
        }
        #endregion

        protected override void Visit(BinaryOperationExpression expression)
        {
            // No binary expression is computed: evaluation is aborted through
            // NonEvaluatableExpressionException.
            throw new NonEvaluatableExpressionException("BinaryData operation not supported", true);
        }
        protected override void Visit(NewObjectExpression expression, bool runningFromDesinger)
        {
            base.Visit(expression, runningFromDesinger);
        }
        protected override void Visit(AssignExpression expression)
        {
            base.Visit(expression);
        }
        protected override void Visit(MethodCallExpression expression)
        {
            // The exception is caught so that execution continues with the next statement when a
            // control was never created; only a warning naming the component is written to the
            // log.
            try
            {
                base.Visit(expression);
            }
            catch (global::ReflectionHelper.UnInitializedComponentException exception)
            {
            	var error = string.Format("Control {0} is not initialized. Base form might be unresolved.", exception.ComponentName);
				GlobalParseData.Singleton().AppTools.WriteLog(error, ATLogType.ATLT_WARNING);
            }
        }
        protected override void Visit(PopStatement expression)
        {
            // The guard keeps a pop on an empty evaluation stack from being attempted; the popped
            // value is discarded.
            if (Stack.Count != 0)
                Stack.Pop();
        }
    }
}
