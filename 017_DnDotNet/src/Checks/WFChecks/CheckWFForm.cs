/*
 * Loads a WinForms form, in its source and/or translated version, by replaying the designer code
 * of the form and of every base form. It then runs the form checker and reports each issue against
 * the matching resource token. CheckForm creates a new QuarovioEditorControler on each call and
 * uses its controller to create the checker. LoadForm sets the controller's SelType before
 * RecursivePerformLoad, which loads base controllers first by temporarily swapping the
 * EditorControler field. Code execution is tried first, and the string-list loader is the fallback
 * when there is no code container. Issues are collected and output only for translations, and the
 * checker is disposed whether the check succeeds or fails.
 */
using System;
using System.Linq;
using DotNetCoreSupport.Common;
using Pass.AddIn.Core;
using DnDotNet.Editor.WFEditor;
using DnDotNet.ReflectionHelper;

namespace DnDotNet.Checks.WFChecks
{
    internal class CheckWFForm : IDisposable
    {
        private WFControlModel.PAIResourceE _resourceE;
        private CPAITokenCheck _checker;
        private IDotNetEditorController Controller;
        /// <summary>
        /// This field is replaced on each CheckForm call and swapped during base-form recursion, so
        /// the loaders and the output methods read the controller of the form that is currently in
        /// use.
        /// </summary>
        private QuarovioEditorControler EditorControler;

        private ICheckOptions Options;

        public CheckWFForm(WFControlModel.PAIResourceE resourceE, CPAITokenCheck checker, ICheckOptions options)
        {
            _resourceE = resourceE;
            _checker = checker;
            Options = options;
        }

        #region Check logic

        public bool CheckForm(bool isTranslation)
        {
            IDotNetCheckForm checker = null;

            try
            {
                // Only set please the necessary parameter. Further the Editor does not store the passed in infos po life cycle reason! 
                // This is solvable using a reference counting if necessary.
                EditorControler = new QuarovioEditorControler(null, _resourceE, GlobalParseData.Singleton().AddIn);
                Controller = EditorControler.GetController();

                checker = Controller.CreateFormChecker(Options, isTranslation);

                // The source form is loaded when the original is checked, or for a translation
                // when CheckSource is set; a translation checked without CheckSource loads only
                // the target.
                if (Options.CheckSource || !isTranslation)
                {
                    var sourceForm = checker.GetForm(true);
                    if (!LoadForm(PropSelectionType.PST_ORIGINAL, sourceForm))
                    {
                        // LoadForm has already reported the failure as an error, so only false is
                        // passed up.
                        return false;
                    }
                }

                if (isTranslation)
                {
                    var targetForm = checker.GetForm(false);
                    if (!LoadForm(PropSelectionType.PST_TRANSLATION, targetForm))
                        return false;

                    // PerformCheck runs only after the forms are loaded, and Reset is called only
                    // after OutputIssues has read the issues.
                    checker.PerformCheck();
                    OutputIssues(checker);
                    checker.Reset();
                }
                return true;
            }
            catch (System.Exception e)
            {
                // The exception is logged and rethrown, so callers still receive it; the finally
                // block disposes the checker in either case.
                DotNetLog.Fail(e, "");
                throw;
            }
            finally
            {
                // The checker is still null if the controller or the checker creation threw.
                if (checker != null)
                {
                    checker.Dispose();
                }
            }
        }
        #endregion

        #region Output

        /// <summary>
        /// Walks the issue groups by index until GetIssues returns null; each group passes the uid
        /// of its root control back through rootUid, and that uid is looked up as a token in the
        /// controller's resource. Groups whose uid has no token are skipped. Size and
        /// outside-parent issues are reported on the root token alone, while mnemonic and overlap
        /// issues are reported once for each other control named in the issue; mnemonic issues are
        /// reported with bResEditor false.
        /// </summary>
        private void OutputIssues(IDotNetCheckForm formChecker)
        {
            string rootUid = "";
            int i = 0;
            ICheckIssues issues;
            // Because i++ is inside the call, indices 0, 1, 2 and so on are requested in turn.
            while ((issues = formChecker.GetIssues(i++, ref rootUid)) != null)
            {
                var token = EditorControler._resourceE[rootUid];
                if (token != null)
                {
                    ICheckIssue issue;
                    int j = 0;
                    while ((issue = issues.GetIssue(j++)) != null)
                    {
                        switch (issue.Type)
                        {
                            case EIssueType.TextFitsSize:
                                OutputError(token.GetInner(), null, Messages.ChkMsgFitTextSize, true);
                                break;
                            case EIssueType.OutsideParent:
                                OutputError(token.GetInner(), null, Messages.ChkMsgOutsideParent, true);
                                break;
                            case EIssueType.Mnemonic:
                                OutputError(issue, token, EditorControler, Messages.ChkMsgDuplicateAccessKey, false);
                                break;
                            case EIssueType.Overlapped:
                                OutputError(issue, token, EditorControler, Messages.ChkMsgControlOverlap, true);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Output an error against the resource editor
        /// </summary>
        /// <param name="token"></param>
        /// <param name="token2"></param>
        /// <param name="errMsg"></param>
        private void OutputError(CPAIToken token, CPAIToken token2, string errMsg, bool bResEditor)
        {
            // When a second token is given, its description fills placeholder {0} of the message,
            // for example naming the other control of an overlap. Without a second token, errMsg
            // is passed on unformatted.
            string text = null;
            if (token2 != null)
            {
                const DescriptionFlags flags = DescriptionFlags.DSCF_CATEGORY_NAME | DescriptionFlags.DSCF_NO_ACCELERATORS | DescriptionFlags.DSCF_NO_AMPERSANDS;
                text = token2.GetDescription((int)flags);
            }
            if (text != null)
                errMsg = string.Format(errMsg, text);

            _checker.ErrorOutput(token, errMsg, bResEditor);
        }
        /// <summary>
        /// Asks the extended issue for control names from index 0 upward until it returns null, and
        /// emits one error for each name found in the resource, pairing the root token with that
        /// control's token; names with no token are skipped.
        /// </summary>
        private void OutputError(ICheckIssue issue, WFControlModel.CPAIToken2 token, QuarovioEditorControler controler, string msg, bool bResEditor)
        {
            var issue2 = issue as ICheckIssueExt;
            string id2;
            int i = 0;
            while ((id2 = issue2.GetCtrlName(i++)) != null)
            {
                var token2 = controler._resourceE[id2];
                if (token2 != null)
                {
                    OutputError(token.GetInner(), token2.GetInner(), msg, bResEditor);
                }
            }

        }
        #endregion

        #region Check Methods

        /// <summary>
        /// Try to perform load form from string list.
        /// </summary>
        /// <param name="root"></param>
        private bool TryPerformLoadByStringlist(IDotNetComponent root)
        {
            var stringLinst = new WinFormLoaderFromStringlist();
            return stringLinst.Run(root, EditorControler);
        }


        /// <summary>
        /// Returns false only when the controller offers no code data container. Otherwise the code
        /// block is executed against root with its metadata tokens, and true is returned even if
        /// the visitor skipped individual statements.
        /// </summary>
        private bool TryPerfomLoadByCode(IDotNetComponent root)
        {
            var executeCode = new CheckCodeExecutionVisitor(root, EditorControler);
            var container = EditorControler.GetCodeDataContainer();
            if (container == null)
                return false;

            executeCode.Execute(container.Block, container.MetadataTokenContainer);

            return true;
        }

        /// <summary>
        /// Apply all Properties, IMPORTANT Begin with Base Form.
        /// </summary>
        /// <param name="root"></param>
        private void RecursivePerformLoad(IDotNetComponent root)
        {
            // Base forms are loaded into the same root before the derived form, so the derived
            // form's statements are applied last and take precedence over inherited values.
            var baseControler = EditorControler.GetBaseEditorControler();
            if (baseControler != null)
            {
                // The current controller is kept here and restored after the recursive call, so
                // that the recursive call and both loaders work on the base form's data.
                var dataspace = EditorControler;
                EditorControler = baseControler;
                RecursivePerformLoad(root);
                EditorControler = dataspace;
            }

            // The string-list loader runs only when no code container exists; its result is not
            // checked.
            if (!TryPerfomLoadByCode(root))
                TryPerformLoadByStringlist(root);
        }

        /// <summary>
        /// Load specific Form e.g. Source or Target and exeute all instructions.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        private bool LoadForm(PropSelectionType type, IDotNetComponent form)
        {
            try
            {
                // SelType selects which side, original or translation, the controller serves while
                // the form is loaded.
                EditorControler.SelType = type;
                RecursivePerformLoad(form);
            }
            catch (Exception e)
            {
                // Any load exception becomes a single error on the resource's $this token carrying
                // the exception message, and returning false lets CheckForm stop.
                var resource = _resourceE.GetReadOnlyToken("$this");
                _checker.ErrorOutput(resource.GetInner(), e.Message);
                return false;
            }

            return true;
        }
        #endregion

        #region IDispose Methods
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);

        }
        private bool _disposed = false;
        #endregion

    }

}
