/*
 * Keeps the per-file choice of whether packing uses aapt2, stored as 1 or 0 under one property
 * name. The instance methods load and save it through file options. The static check reads it
 * straight from a custom file and treats a null file or a missing property as off.
 */
using Pass.AddIn.Core;

namespace BelviVel.setup
{
    class TargetOptions
    {
        private const string UseAapt2Name = "UseAapt2";
        private const bool _UseAapt2Default = false;
        internal bool _UseAapt2 { get; set; }

        public void FromFileOptions(CPAIFileOptions fileOptions)
        {
            object prop = fileOptions.GetProperty(UseAapt2Name);
            if (prop == null)
            {
                _UseAapt2 = false;
                return;
            }
            // Any nonzero stored value reads as enabled, not just the 1 that ToFileOptions writes.
            _UseAapt2 = ((int)prop) != 0;
        }

        public void ToFileOptions(CPAIFileOptions fileOptions)
        {
            fileOptions.SetProperty(UseAapt2Name, (_UseAapt2) ? 1 : 0);
        }

        public static bool UseAapt2(CPAICustomFile customFile)
        {
            if (customFile == null) 
                return false;
            
            object prop = customFile.GetProperty(UseAapt2Name, PropSelectionType.ptsFilePropertyFirst);
            if (prop == null)
            {
                return false;
            }
            return ((int)prop) != 0;
        }
    }
}
