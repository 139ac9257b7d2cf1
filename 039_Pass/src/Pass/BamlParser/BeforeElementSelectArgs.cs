/*
 * Event data that carries the uid string given at construction, exposed read-only through Uid and
 * stored exactly as passed, null included.
 */
using System;
using System.Windows;
using DotNetCoreSupport.Common;
namespace Pass.BamlParser
{
    public class BeforeElementSelectArgs : EventArgs
    {
        private string _uid;
        public BeforeElementSelectArgs(string uid)
        {
            _uid = uid;
        }
        public string Uid
        {
            get
            {
                return _uid;
            }
        }
        
    }

}
