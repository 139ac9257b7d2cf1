/*
 * Reads the five check switches from the token checker once, in the constructor, and exposes them
 * read-only. The fields are readonly and are filled through ref arguments, which C# permits only
 * inside the constructor. IsPerformCheck is true when any of the four layout or mnemonic checks is
 * on, and CheckSource alone does not trigger it.
 */
using DotNetCoreSupport.Common;
using Pass.AddIn.Core;

namespace DnDotNet.Checks.WFChecks
{
    public class CheckOptions : ICheckOptions
    {
        private readonly bool _checkControlSize;
        private readonly bool _checkControlOverlap;
        private readonly bool _checkControlOutside;
        private readonly bool _checkMnemonic;
        private readonly bool _checkSource;

        public CheckOptions(CPAITokenCheck checker)
        {
            checker.GetOption((int)enmCheckOptions.CKOP_CHECK_CONTROL_SIZE, ref _checkControlSize);
            checker.GetOption((int)enmCheckOptions.CKOP_CHECK_CONTROL_OVERLAP, ref _checkControlOverlap);
            checker.GetOption((int)enmCheckOptions.CKOP_CHECK_CONTROL_OUTSIDE, ref _checkControlOutside);
            checker.GetOption((int)enmCheckOptions.CKOP_CHECK_MNEMONIC, ref _checkMnemonic);
            checker.GetOption((int)enmCheckOptions.CKOP_CHECK_SOURCE, ref _checkSource);
        }

        public bool CheckControlSize
        {
            get { return _checkControlSize; }
        }

        public bool CheckControlOverlap
        {
            get { return _checkControlOverlap; }
        }

        public bool CheckControlOutside
        {
            get { return _checkControlOutside; }
        }

        public bool CheckMnemonic
        {
            get { return _checkMnemonic; }
        }

        public bool CheckSource
        {
            get { return _checkSource; }
        }

        public bool IsPerformCheck
        {
            // Example: with only CheckSource enabled this returns false, so CheckWpfResource
            // returns before it loads anything.
            get { return _checkControlSize || _checkControlOverlap || _checkControlOutside || _checkMnemonic; }
        }
    }
}
