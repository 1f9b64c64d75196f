/*
 * Marker attribute derived from SettingAttribute, with no members of its own and usable only on
 * properties.
 */
using System;
using System.Configuration;

namespace SEFAUtilServer
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DoNotExportSettingAttribute : SettingAttribute
   {
       public DoNotExportSettingAttribute()
       {}
   }
}
