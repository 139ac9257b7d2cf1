/*
 * Connects a Windows Forms designer controller to one translatable resource of the host add-in.
 * Edits the resource's tokens, one per component or property, from the designer's values. The
 * constructor creates the inner controller with this object, and that controller calls back
 * through this class. ApplyResources sets CurrentToken before handing a component to the
 * controller, and GetTokenPropertyValue reads it back. Changes the designer reports come through
 * MustSaveChangedValue and SetChangedValue and are written to token geometry. Image and binary
 * references are looked up in the resource's string list and turned into objects by the
 * controller.
 */
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DnDotNet.WFControlModel;

using DraviRia;
using DotNetSetup;
using ExtensionMethods;
using DotNetCoreSupport.Common;
using static DotNetCoreSupport.Common.DotNetLog;
using System.Windows.Forms;

namespace DnDotNet.Editor.WFEditor
{
    public class QuarovioEditorControler : IDotNetEditorControllerVirt
    {

        /// <summary>
        /// Only NotSet lets IsIncompleteAutoScaleMode run its checks; ForceEdit assigns ForceEdit,
        /// and any other value makes that method return false.
        /// </summary>
        private enum ForceEditMode
        {
            NotSet,
            NoForceEdit,
            ForceEdit,
        };
        /// <summary>
        /// Created last in the constructor because the helper receives this instance and calls back
        /// into it.
        /// </summary>
        private IDotNetEditorController Controller;
        
        private CPAIAddIn _addin;
        private CPAIResourceEditor _editor;
        internal PAIResourceE _resourceE;
        /// <summary>
        /// The constructor sets this to null so the ID-to-position map is built on the first
        /// lookup, not here.
        /// </summary>
        private Dictionary<string, int> _tokenIndex = new Dictionary<string, int>();
        /// <summary>
        /// Property names that MustSaveChangedValue accepts; SetChangedValue decides separately
        /// which of them reach the token.
        /// </summary>
        private readonly HashSet<string> AllowedChangedValuesNames = new HashSet<string> { "Width", "Height", "X", "Y", "Left", "Top", "Location", "Size", "ClientSize", "RightToLeft", "RightToLeftLayout", "Anchor", "Dock","ImageAlign"};
        /// <summary>
        /// Holds the token passed to the last ApplyResources call; GetTokenPropertyValue reads
        /// values from it.
        /// </summary>
        private CPAIToken2 CurrentToken; // Current token, used for updater

        private ForceEditMode forceEdit;

        public PropSelectionType SelType { get; set; }

        public string ResourceName { get; private set; }

        public QuarovioEditorControler(CPAIResourceEditor editor, PAIResourceE resource, CPAIAddIn addin)
        {
            _resourceE = resource;
            _editor = editor;
            _addin = addin;
            _tokenIndex = null;
            // Zero until BeforeControlInit assigns the real selection type.
            SelType = 0; // Unknown at startup, is initialized in BeforeControlInit
            ResourceName = _resourceE.Inner.GetProperty(enmDefaultResourceProperties.Name) as string;
            Controller = global::ReflectionHelper.DotNetHelper.CreateDotNetEditorController(this);
        }

        public CPAIAddIn GetAddIn()
        {
            return _addin;
        }

        public CPAIProject GetProject()
        {
            return _resourceE.Inner.GetProject();
        }

        /// <summary>
        /// Walks GetToken(0), GetToken(1), … until it returns null and maps each token's ID string
        /// to its position. A repeated ID would make Dictionary.Add throw.
        /// </summary>
        private void CreateTokenIndex()
        {
            _tokenIndex=new Dictionary<string, int>();
            CPAIToken mtoken = null;
            int i=0;
            do
            {
                mtoken = _resourceE.Inner.GetToken(i, false);
                if (mtoken != null)
                {
                    string id = mtoken.GetProperty(enmTokenProperties.ID).ToString();
                    _tokenIndex.Add(id, i++);
                }
            } while (mtoken != null);
        }

        /// <summary>
        /// The map is built once and then reused, so later lookups skip the linear walk over the
        /// tokens. An unknown ID gives -1.
        /// </summary>
        private int GetTokenIndex(string id)
        {
            // For performance
            if (_tokenIndex==null)
            {
                CreateTokenIndex();
            }
            if ((!_tokenIndex.ContainsKey(id)))
                return -1;
            return _tokenIndex[id];
        }

        private int GetTokenIndex(CPAIToken2 token)
        {
            return GetTokenIndex(token.GetProperty(enmTokenProperties.ID).ToString());
        }

        public void SelectComponent(string componentName, bool merge)
        {
            //Basically we can do here ((CPAIResourceEditor)_editor).Select, since index in dialoog is
            // stored in idx property, but we create a fallback

            CPAIToken2 token = _resourceE[componentName];
            // A name with no token leaves the selection unchanged.
            if (token == null)
                return;

            SelectComponent(token, merge);
        }

        public void SelectComponent(CPAIToken2 token, bool merge)
        {
            // Converts the token to its list position because the editor selects by index; the
            // third argument passes the merge flag through.
            int idx = GetTokenIndex(token);
            _editor.Select(idx, true, merge);
        }

        // Try to get the original data back
        // not really nice since it is a copy of code from PLSEditorControl (SaveContents)

        public IDotNetObject AutoResolveProperty(IDotNetObject original)
        {
            // Only values carrying a form-binary reference are replaced by the resolved resource;
            // any other value, including null, is returned as it was.
            string exref = CheckGetExternalReference(original);
            if (exref == null)
                return original;

            return ExternalReference(exref);
        }

        public string GetControlResourceName(string controlName)
        {
            // Linear scan that compares the UID derived from each token ID with controlName. The
            // first match returns the token ID. With no match the name is returned unchanged.
            for (int i = 0; i < _resourceE.TokenCount; ++i)
            {
                string id = _resourceE[i].GetProperty(enmTokenProperties.ID).ToString();
                if (WPFEditor.IdHandler.GetUidById(id).Equals(controlName))
                    return id;
            }

            return controlName;
        }

        public bool GetTokenPropertyValue(string propName, string propAssemblyQualifiedName, ref DotNetObjectValue value)
        {
            // Reads from CurrentToken, so it returns values of the component last given to
            // ApplyResources. A missing value returns false and leaves value untouched.
            DotNetObjectValue? valueopt = CurrentToken.GetPropertyValue(propName, propAssemblyQualifiedName, SelType);
            if (valueopt == null)
                return false;

            value = valueopt.Value;
            return true;
        }

        public void ApplyResources(IDotNetComponent value, string objectName, PAIResourceE externalresource)
        {
            if (value==null)
                return;

            // The own resource is used unless an external resource is given.
            PAIResourceE resource = _resourceE;
            if (externalresource!=null)
            {
                resource = externalresource;
            }

            CPAIToken2 token = resource[objectName];
            if (token==null)
                return;

            string[] names= token.GetPropertyNames();

            // Assigned before the controller call, so GetTokenPropertyValue sees this token while
            // the controller applies the property names.
            CurrentToken = token;
            Controller.ApplyResources((value), names);

            // Tokens after the component's own token whose IDs start with "name." hold its simple
            // sub-properties. For "button1", a following token "button1.Text" gives prop "Text".
            int first= resource.GetTokenIndex(objectName);
            int max= resource.TokenCount;

            string dot=objectName+".";
            int skip=dot.Length;
            for (int i=first+1; i<max;++i)
            {
                token = resource[i];
                string nm = token.GetProperty(enmTokenProperties.ID) as string;
                // Ends at the first token that does not belong to this component, because the
                // sub-properties are expected to follow it directly.
                if (nm==null || (!nm.StartsWith(dot)))
                    break;

                TokenFlags flags= (TokenFlags)token.GetProperty(enmTokenProperties.Flags);
                // Also ends at the first sub-property token lacking either the simple-init-data
                // flag or the has-text flag.
                if ((flags & TokenFlags.IsSimpleInitData)==0 
                    || (flags & TokenFlags.HasText)==0)
                {
                    break;
                }

                string prop= nm.Substring(skip);
                // The text comes from the current selection type, source or translation, and its
                // newline encoding is converted for .NET before it is set.
                string val = token.GetProperty(enmTokenProperties.Text, SelType) as string;
                val = val.NewlineEncodingPassoloToDotNet();

                value.SetPropertyValue(prop, val); // this is a DotNetCoreSupport positional property
                
            }
        }


        public bool GetObject(string objPropName, ref IDotNetObject res) // must be of type CPAIWinformControlValueEditor
        {
            // Splits at the last dot. "panel1.button1.Text" gives object "panel1.button1" and
            // property "Text". A path without a dot throws ArgumentException.
            int idx=objPropName.LastIndexOf('.');
            if (idx<0)
                throw new ArgumentException();

            string objname = objPropName.Substring(0, idx);
            string propname = objPropName.Substring(idx+1);

            if (_resourceE[objname]==null)
                return false;

            string type;
                
            type = _resourceE[objname].GetProperty(enmTokenProperties.Type) as string;
            res = _resourceE[objname].GetPropertyObject(propname, null, SelType);

            // A value that references an external resource is replaced by the resolved object, and
            // success depends only on whether that lookup found one.
            string exref = CheckGetExternalReference(res);
            if (exref != null)
            {
                res = ExternalReference(exref);
                return (res != null);
            }

            // for .Net, convert missing (simple) values from invariant culture
            if (type != null && res!=null)
                res=res.ConvertFromInvariantString(type, propname);

            // Plain values are first converted from their invariant-culture string form using the
            // token's type. Any non-null result that is not a null value counts as found.
            if (res!=null && !res.IsNull())
                return true;

            // if value is empty in source language, this may mean that the value is derived from "this"!!!! We must create a new temp
            // control of type, which is derived either from dialoge or type
            if (_resourceE[objPropName] != null && _resourceE[objPropName] != null)
            {
                // Create the new control, with the property already inited, because we assume that we only edit these properties
                WFPropertyFactory wfc=new WFPropertyFactory(_resourceE);
                
                // Fallback when the source value is empty: the factory builds the property from
                // the token at the full path's index, so an object derived from the component
                // itself can still be edited.
                var dwfc = (wfc.CreateOrAssignControl(GetTokenIndex(objPropName),null,false,this)) as WFSimpleProperty;
                res= dwfc.Obj as IDotNetObject;
                if (res!=null)
                    return true; // it's better then crashing Elnemex

                DotNetLog.Check("expecting IDotNetObject");
                return false;
            }

            return false;
        }

        public bool HasComponent(string componentName)
        {
            CPAIToken2 token = _resourceE[componentName];
            return token != null;
        }

        private bool IsComponentHasSize(TokenFlags flags)
        {
            return (flags & TokenFlags.HasSize) == TokenFlags.HasSize;
        }

        private bool IsComponentHasPosition(TokenFlags flags)
        {
            return (flags & TokenFlags.HasPosition) == TokenFlags.HasPosition;
        }

        private bool IsEmptyForm()
        {
            return _resourceE.TokenCount==0;
        }

        /// <summary>
        /// Filter the designer asks before reporting a changed property; only the geometry, layout
        /// and alignment names in the set pass.
        /// </summary>
        public bool MustSaveChangedValue(string propName)
        {
            return AllowedChangedValuesNames.Contains(propName);
        }

        /// <summary>
        /// Returns early on empty names, empty values, a form with no tokens or an unknown
        /// component. Every call that passes those checks marks the token with a text update, even
        /// when no branch wrote a property.
        /// </summary>
        public void SetChangedValue(string componentName, string memberName, DotNetObjectValue dotNetValue, string type)
        {
            if (string.IsNullOrEmpty(componentName))
                return;

            if (string.IsNullOrEmpty(memberName))
                return;

            if (dotNetValue.IsEmpty())
                return;

            // A form with no tokens is updated automatically to position 0,0, and those values
            // must not be stored.
            if (IsEmptyForm()) // This causes auto update of dialog with X/Y==0,0, do not want this to save
                return;

            var token = _resourceE[componentName];
            if (token==null)
                return;

            // Flags are needed to look which properties are allowed to store in token
            TokenFlags tflags=(TokenFlags)token.GetProperty(enmTokenProperties.Flags);
            // Geometry is stored only when the token's flags say it has a size or position, so
            // components without them keep no such values.
            if (memberName.Equals("Width"))
            {
                if (IsComponentHasSize(tflags))
                    token.SetProperty(enmTokenProperties.Width, (int)dotNetValue.ToInt()); // updates flags
            }
            else if (memberName.Equals("Height"))
            {
                if (IsComponentHasSize(tflags))
                    token.SetProperty(enmTokenProperties.Height, (int)dotNetValue.ToInt());
            }
            else if (memberName.Equals("X")|| memberName.Equals("Left"))
            {
                if (IsComponentHasPosition(tflags))
                    token.SetProperty(enmTokenProperties.PosX, (int)dotNetValue.ToInt());
            }
            else if (memberName.Equals("Y") || memberName.Equals("Top"))
            {
                if (IsComponentHasPosition(tflags))
                    token.SetProperty(enmTokenProperties.PosY, (int)dotNetValue.ToInt());
            }
            else if (memberName.Equals("Location"))
            {
                if (IsComponentHasPosition(tflags))
                {
                    // Location is a two-part value; index 0 is the X coordinate and index 1 the Y
                    // coordinate, so a location of (12, 30) stores PosX 12 and PosY 30.
                    token.SetProperty(enmTokenProperties.PosX, (int)dotNetValue.ToInt(0));
                    token.SetProperty(enmTokenProperties.PosY, (int)dotNetValue.ToInt(1));
                }
            }
            else if (memberName.Equals("Size") || memberName.Equals("ClientSize"))
            {
                // Size and ClientSize both write the token's Width and Height, taken from parts 0
                // and 1 of the value.
                if (IsComponentHasSize(tflags))
                {
                    token.SetProperty(enmTokenProperties.Width, (int)dotNetValue.ToInt(0));
                    token.SetProperty(enmTokenProperties.Height, (int)dotNetValue.ToInt(1));
                }
            }
            else if (token.GetInner().GetProperty(memberName)!=null)
            {
                // Only these four layout properties are copied, and only when the token already
                // has the member and its custom-property definition for the given type is
                // localizable.
                if (memberName.Equals("RightToLeft")
                    || memberName.Equals("RightToLeftLayout")
                    || memberName.Equals("Anchor")
                    || memberName.Equals("Dock"))
                {
                    CustomProperty prop;
                    prop=ReflectionHelper.GlobalParseData.Singleton().ParseProps.GetCustomProperty(memberName, type);
                    if (prop!=null)
                    {
                        if (prop.Localizable)
                            token.SetProperty(memberName, dotNetValue);
                    }
                }
            }

            // Remember general changes (text), this is reset by token to export
            token.Update((uint)(TokenUpdate.Text | TokenUpdate.NotCreateSubResDll))  ;
        }

        /// <summary>
        /// Long-path variant: reads the whole file, then deletes it. Any exception gives null.
        /// </summary>
        private CodeDataContainer GetCodeDataContainer(string path)
        {
            byte[] ba = null;
            try
            {
                FileStream fs = LongPathFile.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                ba = new byte[fs.Length];
                fs.Read(ba, 0, (int)fs.Length);
                fs.Close();
                LongPathFile.DeleteFile(path);
            }
            catch
            {
                return null;
            }
            CodeDataContainer rdc=new CodeDataContainer(ba);
            return rdc;
        }

        public CodeDataContainer GetCodeDataContainer()
        {
            CPAIStringList stringlist = _resourceE.Inner.GetStringList();
            object nameobj = _resourceE.Inner.GetProperty(enmDefaultResourceProperties.Name);
            // Asks the string list for the resource file of this resource in the temporary
            // language directory. Having none returns null.
            string resFileName = stringlist.GetResFile(_addin, enmResFileStoreType.CPAIResFileStoreTypeTempDirLanguage, nameobj as string);
            if (resFileName == null)
                return null;
            try
            {
                FileStream fs = new FileStream(resFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                byte[] ba = new byte[fs.Length];
                fs.Read(ba, 0, (int)fs.Length);
                fs.Close();
                return new CodeDataContainer(ba);
            }
            catch (PathTooLongException)
            {
                // Only a path that is too long is retried through the long-path helper, and that
                // helper also deletes the file after reading. Other I/O errors propagate to the
                // caller.
                return GetCodeDataContainer(resFileName);
            }
        }
        public QuarovioEditorControler GetBaseEditorControler()
        {
            // The base form is found through the first token's source file property, mapped to a
            // full type name and looked up as a "Dialog.NET" resource.
            var dlg= _resourceE[0]; // root should be TopLevelControlDesignerDialog
            if (dlg==null)
            {
                return null;
            }
            // We look into project for correct component
            var filename = dlg.GetProperty(ReflectionHelper.enmDotNetTokenProperties.SourceFile) as string;
            // Returns null when the root token, its source file or the matching resource is
            // missing.
            if (filename==null)
                return null;

            var prop=_resourceE.FindResource("Dialog.NET", ResNameMapper.RelaxedFullQualifiedAssmblyNameToFullName(filename));
            if (prop == null)
                return null;
            
            // The new controller shares this editor and add-in but works on the base form's
            // resource.
            return new QuarovioEditorControler(_editor, prop, _addin); // copied from CommandResFileEdit
        }

        private string CheckGetExternalReference(IDotNetObject data)
        {
            if (data==null)
                return null;

            return data.GetFormBinaryReference();
        }

        public IDotNetObject ExternalReference(string exref)
        {
            CPAIStringList list = _resourceE.Inner.GetStringList(); // Resource specific or in project windows
            if (list == null)
                return null;

            (CPAIResource ext, string type) = FindResource(exref, list);
            // A reference with no matching resource gives null.
            if (ext == null)
                return null;

            // Only byte-array content is handed to the controller, together with the type name
            // found by FindResource; conversion errors yield null.
            object objdata = ext.GetProperty(enmDefaultResourceProperties.Content);
            if (!(objdata is byte[]))
                return null;

            try
            {
                byte[] data = objdata as byte[];
                return Controller.GetResourceFromBinary(data, type);
            }
            catch
            {

            }

            return null;
        }

        static (CPAIResource,string) FindResource(string exref, CPAIStringList stringlist)
        {
            // Searches the kinds in a fixed order, bitmap first and binary last. The first
            // resource found wins, and its type name is the one later used to decode the bytes.
            CPAIResource ext = stringlist.FindResource(enmResourceType.CPAIResTypeBitmap, exref);
            if (ext != null)
                return (ext, "Bitmap");

            ext = stringlist.FindResource(enmResourceType.CPAIResTypeIcon, exref);
            if (ext != null)
                return (ext, "Icon");

            ext = stringlist.FindResource("Gif", exref);
            if (ext != null)
                return (ext, "Gif");

            ext = stringlist.FindResource("Jpeg", exref);
            if (ext != null)
                return (ext, "Jpeg");

            ext = stringlist.FindResource("Png", exref);
            if (ext != null)
                return (ext, "Png");

            ext = stringlist.FindResource("Wmf", exref);
            if (ext != null)
                return (ext, "Wmf");

            ext = stringlist.FindResource("Emf", exref);
            if (ext != null)
                return (ext, "Emf");

            ext = stringlist.FindResource("ImageStream", exref);
            if (ext != null)
                return (ext, "ImageStream");

            ext = stringlist.FindResource("Binary", exref);
            if (ext != null)
                return (ext, "Binary");

            return (null,null);
        }

        // DesignerController
        internal IDotNetEditorController GetController()
        {
            return Controller;
        }

        public PropSelectionType GetCurrentDisplay()
        {
            // When the auto-scale data is incomplete, a request to show the translation is
            // answered with the source view.
            PropSelectionType seltype=_editor.GetCurrentDisplay();

            if (IsIncompleteAutoScaleMode() && seltype==PropSelectionType.SelTranslation)
                return PropSelectionType.SelSource;

            return seltype;
        }

        // only valid for the current IDotNetComponent value (e.g. from ApplyResources)
        public CPAIToken2 GetTokenForUpdate(int index)
        {
            // Indices outside 0..TokenCount-1 give null instead of reaching the indexer.
            if (index < 0 || index >= _resourceE.TokenCount)
                return null;

            return _resourceE[index];

        }

        // only valid for the current IDotNetComponent value (e.g. from ApplyResources)
        public CPAIToken2 GetTokenForUpdate(string id)
        {
            return _resourceE[id];
        }

        // only valid for the current IDotNetComponent value
        public CPAIToken2 GetReadOnlyToken(int index)
        {
            // Same bounds check as GetTokenForUpdate, but returns the read-only form of the token.
            if (index < 0 || index >= _resourceE.TokenCount)
                return null;
            return _resourceE.GetReadOnlyToken(index);
        }

        // only valid for the current IDotNetComponent value
        public CPAIToken2 GetReadOnlyToken(string id)
        {
            return _resourceE.GetReadOnlyToken(id);
        }

        public bool IsUnresolvedBaseForm()
        {
            // An empty form or a form without a "$this" token counts as an unresolved base form;
            // otherwise the token's UnresolvedBaseForm flag decides.
            if (IsEmptyForm())
                return true;

            var token=_resourceE["$this"];
            if (token==null)
                return true;

            return ((TokenFlags)token.GetProperty(enmTokenProperties.Flags) & TokenFlags.UnresolvedBaseForm) != 0;
        }

        public void ForceEdit()
        {
            forceEdit = ForceEditMode.ForceEdit;
        }

        public bool IsIncompleteAutoScaleMode()
        {
            // Any value other than NotSet turns the check off, so after ForceEdit the form is
            // always reported as complete.
            if (forceEdit != ForceEditMode.NotSet)
                return false;
            var token = _resourceE["$this"];
            if (token == null)
                return true; // no base form, assume edit

            // Missing AutoScaleDimensions, or a value the helper treats as the special magic
            // dimension, count as complete.
            DotNetObjectValue? asd = token.GetPropertyValue("AutoScaleDimensions");
            if (asd == null || global::ReflectionHelper.DotNetHelper.IsAutoScaleMagicDimension(asd.Value.Text))
                return false;

            var flags = (TokenFlags)token.GetProperty(enmTokenProperties.Flags);
            // Incomplete only when the token is flagged as having an incomplete auto-scale mode
            // and has no font.
            if ((flags & TokenFlags.IsIncompleteAutoScaleMode) != 0 && !token.IsFontExists())
                return true;

            return false;
        }

        public string GetSourceFilePath()
        {
            return _resourceE.GetSourceFilePath();
        }

        public void RebuildEditor()
        {
            _editor.Rebuild();
        }

        public bool ResourceExists(string controlName)
        {
            return _resourceE[controlName] != null;
        }
    }
}
