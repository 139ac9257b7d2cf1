/*
 * Caches, per type full name, whether a type can be created, so each type is probed at most once
 * between Reset calls. Reset clears the cache and reads two project flags; unless both are true,
 * TypeProbe returns true without probing or caching. Reset therefore has to run after the project
 * settings are loaded.
 */
using DotNetSetup;
using DotNetCoreSupport.Common;
using System;
using System.Collections.Generic;
using DnDotNet.ReflectionHelper;

namespace ReflectionHelper
{
    public class AppDomainTypeProber
     {
         public static Dictionary<string, bool> _Types = new Dictionary<string, bool>();
         private static bool MakeCheck = false;

        public static void Reset()
        {
            _Types = new Dictionary<string, bool>();
            ProjectSettings proj = GlobalParseData.Singleton().ProjectSettings;
            MakeCheck = proj.IsenableDReport && proj.IslogComponentTypeProbing;
        }

         public static bool TypeProbe(IDotNetType t, object[] args = null)
         {
             bool ret = true;

             if (!MakeCheck)
             {
                 return true;
             }

             String typeFullName = t.GetFullName();

             if (_Types.ContainsKey(typeFullName))
                 return _Types[typeFullName];

            // This one type is always reported as creatable and is neither probed nor cached.
            if (typeFullName.Equals("DevExpress.XtraEditors.ControlNavigator"))
            {
                return true;
            }

             var res = t.TryActivatorCreateInstance(args, false);


             if (res.IsError())
             {
                 switch (res.Error.ExceptionCode)
                 {
                     // A missing file marks the type as unusable without logging anything.
                     case DotNetCoreExceptionCode.FileNotFoundException:
                         ret = false;
                         break;

                     case DotNetCoreExceptionCode.TargetInvocationException:
                     case DotNetCoreExceptionCode.Exception:
                         // this is some warning only
                         GlobalParseData.Singleton().ParseInfos.AddExceptionLogEntry(res.Error.Message, t.ToString(), "TypeProbe");
                         ret = false;
                         break;

                     // Any other error code leaves ret true, so the type is cached as creatable.
                     default:
                         // we just don't now what happens here
                         break;
                 }
             }
             _Types[typeFullName] = ret;
             return ret;
         }
     }
}
